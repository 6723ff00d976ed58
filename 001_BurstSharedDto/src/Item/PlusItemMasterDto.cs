/*
 * Master data for a plus item, a character-strengthening patch item: its equipment master ID,
 * category, level, name and plus value. It also provides a multi-line dump of all five for
 * logging.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Item
{
    /// <summary>
    /// プラスアイテム（キャラクター強化Patchアイテム）マスターDto
    /// </summary>
    public class PlusItemMasterDto
    {
        public int Id { get; set; } //装備マスターID
        public PlusItemCategory Category { get; set; } //カテゴリー
        public int Level { get; set; } //レベル
        public string Name { get; set; } //名前
        public int PlusNum { get; set; } //＋数値

        /// <summary>
        /// Writes each property on its own line between start and end marker lines. Category prints
        /// by its enum name through string.Format.
        /// </summary>
        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, new[]
            {
                "########### PlusItemMasterDto Start ###########",
                string.Format("Id:{0}", Id),
                string.Format("Category:{0}", Category),
                string.Format("Level:{0}", Level),
                string.Format("Name:{0}", Name),
                string.Format("PlusNum:{0}", PlusNum),
                "########### PlusItemMasterDto End ###########",
            });
        }
    }
}
