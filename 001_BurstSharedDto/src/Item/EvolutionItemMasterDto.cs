/*
 * Master data for a character evolution item: its equipment master ID, category, level, element
 * and name. It also provides a multi-line dump of all five values for logging.
 */
using System;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Item
{
    /// <summary>
    /// キャラクター進化（EvolutionPatch）マスターDto
    /// </summary>
    public class EvolutionItemMasterDto
    {
        public int Id { get; set; } //装備マスターID
        public EvolutionItemCategory Category { get; set; } //カテゴリー
        public int Level { get; set; } //レベル
        public ElementType Element { get; set; } //属性
        public string Name { get; set; } //名前

        /// <summary>
        /// Writes each property on its own line between start and end marker lines. The enum fields
        /// go through string.Format, so they print by name, or as a number when the value is not a
        /// defined member.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, new[]
            {
                "########### EvolutionItemMasterDto Start ###########",
                string.Format("Id:{0}", Id),
                string.Format("Category:{0}", Category),
                string.Format("Level:{0}", Level),
                string.Format("Element:{0}", Element),
                string.Format("Name:{0}", Name),
                "########### EvolutionItemMasterDto End ###########",
            });
        }
    }
}
