/*
 * Groups a user's evolution items under one category and level and prints the group with each
 * item's own text.
 */
using static Burst.Shared.Common.AppCode;
using System;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得進化アイテム一覧Dtoクラス
    /// </summary>
    public class UserEquipEvolutionItemListDto
    {
        /// <summary>
        /// カテゴリID
        /// </summary>
        public EvolutionItemCategory Category { get; set; }
        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// ユーザー取得進化アイテムDtoクラス配列
        /// </summary>
        public UserEquipEvolutionItemDto[] UserEquipEvolutionItems { get; set; }

        public override string ToString()
        {
            // A null array gives an empty string; otherwise every item is prefixed by
            // [UserEquipEvolutionItems] and a newline, with a blank line between items, so the
            // label appears once as the section header and again before each item.
            var evolutionItems = UserEquipEvolutionItems == null ? string.Empty :
                string.Join(Environment.NewLine + Environment.NewLine, UserEquipEvolutionItems.Select(x => $"[UserEquipEvolutionItems]{Environment.NewLine + x.ToString()}").ToArray());

            return String.Join(
                Environment.NewLine,
                "########### UserEquipEvolutionItemListDto Start ###########",
                $"Category:{Category}",
                $"Level:{Level}",
                $"[UserEquipEvolutionItems]{Environment.NewLine + evolutionItems}",
                "########### UserEquipEvolutionItemListDto End ###########"
                );
        }
    }
}
