/*
 * Snapshot of a raid limit gauge: its mode, current value and current cast turn. Only ToString is
 * provided, for logs.
 */
using Burst.Shared.Dto.Battle.Const;
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドリミッドゲージDTO.
    /// </summary>
    public class RaidLimitGaugeDto
    {
        /// <summary>ゲージ種別</summary>
        public BattleConstBase.LimitGimmickModeType ModeType { get; set; }

        /// <summary>現在ゲージ値</summary>
        public int CurrentGaugeValue { get; set; }

        /// <summary>現在ターン数</summary>
        public int CurrentCastTurn { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ModeType is cast to int, so the log shows its number rather than the enum name. The
            // two counters print as plain integers between start and end markers.
            return string.Join(" ",
                                "########### RaidLimitGaugeDto Start ###########",
                                string.Format("ModeType:{0}", (int)ModeType),
                                string.Format("CurrentGaugeValue:{0}", CurrentGaugeValue),
                                string.Format("CurrentCastTurn:{0}", CurrentCastTurn),
                                "########### RaidLimitGaugeDto End ###########"
                                );
        }
    }
}
