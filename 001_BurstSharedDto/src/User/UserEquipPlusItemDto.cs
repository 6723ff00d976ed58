/*
 * Holds how many of one enhancement item a user owns together with its master data, printed as
 * labelled lines.
 */
using Burst.Shared.Dto.Item;
using System;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得強化アイテムDtoクラス
    /// </summary>
    public class UserEquipPlusItemDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// 所持数
        /// </summary>
        public int ItemCount { get; set; }
        /// <summary>
        /// 強化アイテムDtoクラス
        /// </summary>
        public PlusItemMasterDto PlusItemMaster { get; set; }

        public override string ToString()
        {
            // PlusItemMaster prints through its own ToString on the line after its label; a null
            // master leaves that line empty.
            return String.Join(
                Environment.NewLine,
                "########### UserEquipPlusItemDto Start ###########",
                $"Uid:{Uid}",
                $"ItemCount:{ItemCount}",
                $"[PlusItemMasterDto]{Environment.NewLine + PlusItemMaster}",
                "########### UserEquipPlusItemDto End ###########"
                );
        }
    }
}
