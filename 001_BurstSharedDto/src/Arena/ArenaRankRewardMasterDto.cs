/*
 * Describes one arena rank reward. It holds the item given at a rank (equipment category, id,
 * count and name), the arena points needed, an optional date it was received, and an optional
 * character detail. ToString flattens all of this onto one debug line.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using System;
using System.Linq;

namespace Burst.Shared.Dto.Arena
{
    public class ArenaRankRewardMasterDto
    {
        public int ArenaRank { get; set; }

        public string ArenaRankName { get; set; }

        public EquipCategory EquipCategory { get; set; }

        public int ItemId { get; set; }

        public int ItemCount { get; set; }

        public string ItemName { get; set; }

        public int NeedArenaPoint { get; set; }

        public DateTime? GetDate { get; set; }

        public UserEquipCharacterDto DetailCharacterDto { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // The enum is printed as its number and the nullable date as DateTime ticks, with 0
            // when GetDate is null. DetailCharacterDto is printed through its own ToString, and a
            // null detail prints as an empty string because that is how interpolation treats null.
            return string.Join(" ",
                "########### ArenaRankRewardMasterDto Start ###########",
                $"ArenaRank:{ArenaRank}",
                $"ArenaRankName:{ArenaRankName}",
                $"EquipCategory:{(int)EquipCategory}",
                $"ItemId:{ItemId}",
                $"ItemCount:{ItemCount}",
                $"ItemName:{ItemName}",
                $"NeedArenaPoint:{NeedArenaPoint}",
                $"GetDate:{(GetDate.HasValue ? GetDate.Value.Ticks : 0)}",
                $"DetailCharacterDto:{DetailCharacterDto}",
                "########### ArenaRankRewardMasterDto End ###########"
            );
        }
    }
}
