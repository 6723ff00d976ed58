/*
 * Carries the outcome of one arena battle: rank before and after, the win flag, the opponent's
 * name, points gained, the reward item and per-position damage summaries for both teams.
 * TokenProperties flattens these into an object array in a fixed order, as IApiResultDto requires.
 * It turns the two dictionaries into strings whose content does not depend on dictionary iteration
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Arena
{
    /// <summary>
    /// アリーナ結果Dto
    /// </summary>
    public class ArenaResultDto : IApiResultDto
    {
        /// <summary>
        /// アリーナランク(前)
        /// </summary>
        public ExpDto BeforeArenaRank { get; set; }

        /// <summary>
        /// アリーナランク(後)
        /// </summary>
        public ExpDto AfterArenaRank { get; set; }

        /// <summary>
        /// バトルに勝利したかどうか
        /// </summary>
        public bool IsWon { get; set; }

        /// <summary>
        /// バトルを行った相手ユーザ名
        /// </summary>
        public string TargetUserName { get; set; }

        /// <summary>
        /// 獲得したアリーナポイント
        /// </summary>
        public int RawAddArenaPoint { get; set; }

        /// <summary>
        /// 獲得したアイテム
        /// </summary>
        public ItemDto RewardItem { get; set; }

        /// <summary>
        /// 自チームのダメージポイントリスト
        /// </summary>
        public Dictionary<DeckPosition, DamagePointSummaryDto> PlayerDamagePointSummaries { get; set; }

        /// <summary>
        /// 相手チームのダメージポイントリスト
        /// </summary>
        public Dictionary<DeckPosition, DamagePointSummaryDto> EnemyDamagePointSummaries { get; set; }

        /// <summary>
        /// Get Token Properties.
        /// </summary>
        /// <returns>Token Properties</returns>
        public object[] TokenProperties()
        {
            // Entries are sorted by DeckPosition and each is written as the key's integer value, a
            // hyphen and the summary's string form, separated by spaces; keys 2 and 1 give "1-…
            // 2-…". A null dictionary and an empty one both yield an empty string.
            var playerDamagePointSummariesToken = PlayerDamagePointSummaries == null ? string.Empty : string.Join(" ", PlayerDamagePointSummaries.OrderBy(x => x.Key).Select(x => $"{(int) x.Key}-{x.Value}").ToArray());
            var enemyDamagePointSummariesToken = EnemyDamagePointSummaries == null ? string.Empty : string.Join(" ", EnemyDamagePointSummaries.OrderBy(x => x.Key).Select(x => $"{(int) x.Key}-{x.Value}").ToArray());

            // The element order here is the token order, so moving or adding an entry changes the
            // returned sequence.
            return new object[]
            {
                BeforeArenaRank,
                AfterArenaRank,
                IsWon,
                TargetUserName,
                RawAddArenaPoint,
                RewardItem,
                playerDamagePointSummariesToken,
                enemyDamagePointSummariesToken
            };
        }
    }
}
