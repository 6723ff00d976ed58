/*
 * Reports the result of a second-round GvG battle: an error code and message, team names and Holy
 * point totals for each side, per-position damage summaries for both sides, Holy points gained,
 * and an all-dead bonus. TokenProperties turns each dictionary into a space-separated string
 * sorted by key. It returns those strings with the bonus as a positional array. ErrorCode and
 * ErrorMessage are not part of that array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
    public class GvGSecondRoundBattleResultDto : IApiResultDto
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        public BattleApiErrorCode ErrorCode { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// チーム名  ※ギルメンIDの参照が必要な場合は何も指定しない
        /// </summary>
		public Dictionary<BattleConstBase.PlayerType, string> TeamNames { get; set; }

        /// <summary>
        /// 現在の合計Holy数
        /// </summary>
        public Dictionary<BattleConstBase.PlayerType, int> TotalHolyPoint { get; set; }

        /// <summary>
        /// 自キャラの戦闘結果概要 ※攻撃などの結果は含んでいません
        /// </summary>
        public Dictionary<DeckPosition, DamagePointSummaryDto> PlayerDamagePointSummaries { get; set; }

        /// <summary>
        /// 敵キャラクターの戦闘結果概要 ※攻撃などの結果は含んでいません
        /// </summary>
        public Dictionary<DeckPosition, DamagePointSummaryDto> EnemyDamagePointSummaries { get; set; }

        /// <summary>
        /// 獲得したHoly数
        /// </summary>
        public Dictionary<BattleConstBase.PlayerType, int> GotHolyPoint { get; set; }

        /// <summary>
        /// 全滅させたことによるボーナス得点
        /// </summary>
        public int AddAllDeadBonusHolyPoint { get; set; }

        public object[] TokenProperties()
        {
            // Only null is checked, but an empty dictionary still yields an empty string, because
            // joining an empty array returns one. Keys are ordered by the integer value of
            // PlayerType and printed as that number, a dash and the name, so {1: "B", 0: "A"}
            // gives "0-A 1-B".
            var teamNamesAsString = TeamNames != null
                                    ? string.Join(" ", TeamNames.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray())
                                    : string.Empty;
            var totalHolyPointAsString = TotalHolyPoint != null
                                    ? string.Join(" ", TotalHolyPoint.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray())
                                    : string.Empty;
            // Damage summaries use the same key-dash-value form, keyed by DeckPosition, and each
            // value is rendered by DamagePointSummaryDto's own ToString.
            var playerDamagePointSummariesAsString = PlayerDamagePointSummaries != null
                                    ? string.Join(" ", PlayerDamagePointSummaries.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray())
                                    : string.Empty;
            var enemyDamagePointSummariesAsString = EnemyDamagePointSummaries != null
                                    ? string.Join(" ", EnemyDamagePointSummaries.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray())
                                    : string.Empty;
            var gotHolyPointAsString = GotHolyPoint != null
                                    ? string.Join(" ", GotHolyPoint.OrderBy(x => x.Key).Select(x => (int)x.Key + "-" + x.Value.ToString()).ToArray())
                                    : string.Empty;


            // Returns six entries, and AddAllDeadBonusHolyPoint is the only one passed as a number
            // rather than a string.
            return new object[]
            {
                teamNamesAsString,
                totalHolyPointAsString,
                playerDamagePointSummariesAsString,
                enemyDamagePointSummariesAsString,
                gotHolyPointAsString,
                AddAllDeadBonusHolyPoint
            };
        }
    }
}
