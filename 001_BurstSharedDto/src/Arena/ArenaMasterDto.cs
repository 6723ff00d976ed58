/*
 * Describes one arena rank: its rank number, its name, the name of the highest rank, and the
 * rarity and deck cost limits that apply there. ToString prints every property on one line for
 * debugging.
 */
namespace Burst.Shared.Dto.Arena
{
    public class ArenaMasterDto
    {
        public int ArenaRank { get; set; }

        public string ArenaRankName { get; set; }

        public string MaxArenaRankName { get; set; }

        public int LimitRarity { get; set; }

        public int LimitDeckCost { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // All five properties are joined with single spaces between start and end banners, so
            // one log line holds the whole record.
            return string.Join(" ",
                "########### UserArenaDto Start ###########",
                $"ArenaRank:{ArenaRank}",
                $"ArenaRankName:{ArenaRankName}",
                $"MaxArenaRankName:{MaxArenaRankName}",
                $"LimitRarity:{LimitRarity}",
                $"LimitDeckCost:{LimitDeckCost}",
                "########### UserArenaDto End ###########"
            );
        }
    }
}
