/*
 * Groups a user's enhancement items under one level and prints the level followed by every item's
 * own text.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得強化アイテム一覧Dtoクラス
    /// </summary>
    public class UserEquipPlusItemListDto
    {
        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// ユーザー取得強化アイテムDtoクラス配列
        /// </summary>
        public UserEquipPlusItemDto[] UserEquipPlusItems { get; set; }

        public override string ToString()
        {
            // A null array gives an empty section; otherwise each item is labelled
            // [UserEquipPlusItems] and separated from the next by a blank line.
            var plusItems = UserEquipPlusItems == null ? string.Empty :
                string.Join(Environment.NewLine + Environment.NewLine, UserEquipPlusItems.Select(x => $"[UserEquipPlusItems]{Environment.NewLine + x.ToString()}").ToArray());

            return String.Join(
                Environment.NewLine,
                "########### UserEquipPlusItemListDto Start ###########",
                $"Level:{Level}",
                $"[UserEquipPlusItems]{Environment.NewLine + plusItems}",
                "########### UserEquipPlusItemListDto End ###########"
                );
        }
    }
}
