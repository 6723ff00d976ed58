/*
 * Holds how many of one evolution item a user owns together with that item's master data, printed
 * as labelled lines.
 */
using Burst.Shared.Dto.Item;
using System;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得進化アイテムDtoクラス
    /// </summary>
    public class UserEquipEvolutionItemDto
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
        /// 進化アイテムDtoクラス
        /// </summary>
        public EvolutionItemMasterDto EvolutionItemMaster { get; set; }

        public override string ToString()
        {
            // The master prints through its own ToString on the line after its
            // [EvolutionItemMasterDto] label, or leaves that line empty when null.
            return String.Join(
                Environment.NewLine,
                "########### UserEquipEvolutionItemDto Start ###########",
                $"Uid:{Uid}",
                $"ItemCount:{ItemCount}",
                $"[EvolutionItemMasterDto]{Environment.NewLine + EvolutionItemMaster }",
                "########### UserEquipEvolutionItemDto End ###########"
                );
        }
    }
}
