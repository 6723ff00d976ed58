using System.Collections.Generic;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 2回戦バトル情報
    /// </summary>
    public class UserGvGSecondBattleDto
    {
        /// <summary>
        /// GVG_ID
        /// </summary>
        public int GvGId { get; set; }
        /// <summary>
        /// コマンド実行タイムスタンプ(JST)
        /// </summary>
        public long TimeStamp { get; set; }
        /// <summary>
        /// 攻撃対象ユーザのUID
        /// </summary>
        public int TargetUid { get; set; }
        /// <summary>
        /// 現在の自分のターン数
        /// </summary>
        public int CurrentTurnCount { get; set; }
        /// <summary>
        /// 行動回数
        /// </summary>
        public Burst.Shared.Common.AppCode.GvGAttackTurnCountType AttackTurnCount { get; set; }
        /// <summary>
        /// 各ターン毎にえた聖杯ポイント 自チーム分
        /// </summary>
        public Dictionary<int, int> GotHolyPointsBySelfForTurn { get; set; }
        /// <summary>
        /// 各ターン毎にえた聖杯ポイント 相手チーム分
        /// </summary>
        public Dictionary<int, int> GotHolyPointsByTargetForTurn { get; set; }
        /// <summary>
        /// 全滅ボーナスで得た聖杯ポイント
        /// </summary>
        public int GotAllDeadBonusHolyPoint { get; set; }
        /// <summary>
        /// ターン毎で相手チームが全滅しているかどうか
        /// </summary>
        public Dictionary<int, bool> UpdateTargetData { get; set; }
        /// <summary>
        /// ターン毎で自チームが全滅しているかどうか
        /// </summary>
        public Dictionary<int, bool> UpdateSelfData { get; set; }

        /// <summary>
        /// ターン毎で自チームが全滅しているかどうか
        /// </summary>
        public Dictionary<int, bool> IsSelfAllDead { get; set; }
        /// <summary>
        /// ターン毎で相手チームが全滅しているかどうか
        /// </summary>
        public Dictionary<int, bool> IsTargetAllDead { get; set; }
        /// <summary>
        /// 相手チームが全滅した時にチームへ加算する聖杯ポイント更新情報
        /// </summary>
        public Dictionary<int, bool> UpdateHolyPointByAllDeadTeam { get; set; }
        /// <summary>
        /// バトル行動で聖杯ポイントが加算したかどうか
        /// </summary>
        public Dictionary<int, bool> IncrementGvGSecondHolyPoint { get; set; }
    }
}
