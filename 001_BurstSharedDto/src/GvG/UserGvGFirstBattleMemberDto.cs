/*
 * Holds one participant's state inside a first-round battle: deck slot, current and maximum HP,
 * holy points, escape time, ranking, loss flag and count, rank, name, leader character, total
 * attack and defense, and an attached recovery request. ToString renders it as one log line, which
 * is nested inside UserGvGFirstBattleDto's string. That line in turn nests the leader character's
 * and the recovery request's own strings.
 */
using System;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// バトルに参加するチーム単位でのメンバー情報
    /// </summary>
    public class UserGvGFirstBattleMemberDto
    {
        /// <summary>
        /// バトル戦ID
        /// </summary>
        public long FirstBattleId { get; set; }
        /// <summary>
        /// 参加するユーザーのUserId
        /// </summary>
        public int JoinUid { get; set; }
        /// <summary>
        /// 参加するユーザーのデッキポジション(1~3位置が入る)
        /// </summary>
        public int DeckId { get; set; }
        /// <summary>
        /// HP
        /// </summary>
        public int HitPoint { get; set; }
        /// <summary>
        /// 最大HP
        /// </summary>
        public int MaxHitPoint { get; set; }
        /// <summary>
        /// 聖杯ポイント数
        /// </summary>
        public int HolyPoint { get; set; }
        /// <summary>
        /// 離脱時間
        /// </summary>
        public DateTime? EscapeTime { get; set; }
        /// <summary>
        /// 順位
        /// </summary>
        public int? Ranking { get; set; }
        /// <summary>
        /// 負けかどうか
        /// </summary>
        public bool IsLose { get; set; }
        /// <summary>
        /// 敗北回数
        /// </summary>
        public int LoseCount { get; set; }
        /// <summary>
        /// ユーザーランク
        /// </summary>
        public int Rank { get; set; }
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// リーダーキャラクター
        /// </summary>
        public UserEquipCharacterDto LeaderDto { get; set; }
        /// <summary>
        /// 攻撃力
        /// </summary>
        public int TotalAttackPower { get; set; }
        /// <summary>
        /// 防御力
        /// </summary>
        public int TotalDefensePower { get; set; }
        /// <summary>
        /// 回復申請情報
        /// </summary>
        public UserGvGFirstRecoveryRequestDto RecoveryRequestDto { get; set; }

        public override string ToString()
        {
            // EscapeTime prints as ticks, with null giving 0. A null Ranking prints 0, so an
            // unranked member and one with Ranking 0 look the same. NickName is not printed, and a
            // null LeaderDto or RecoveryRequestDto prints nothing after its label. LeaderDto and
            // RecoveryRequestDto are formatted through their own ToString. Any change there
            // changes this line, every line that embeds it, and the token values of
            // UserGvGFirstRoundDto.
            return string.Join(" ",
                "########### UserGvGFirstBattleMemberDto Start ###########",
                string.Format("FirstBattleId:{0}", FirstBattleId),
                string.Format("JoinUid:{0}", JoinUid),
                string.Format("DeckId:{0}", DeckId),
                string.Format("HitPoint:{0}", HitPoint),
                string.Format("MaxHitPoint:{0}", MaxHitPoint),
                string.Format("HolyPoint:{0}", HolyPoint),
                string.Format("EscapeTime:{0}", EscapeTime == null ? 0 : ((DateTime)EscapeTime).Ticks),
                string.Format("Ranking:{0}", Ranking ?? 0),
                string.Format("IsLose:{0}", IsLose),
                string.Format("LoseCount:{0}", LoseCount),
                string.Format("Rank:{0}", Rank),
                string.Format("LeaderDto:{0}", LeaderDto),
                string.Format("TotalAttackPower:{0}", TotalAttackPower),
                string.Format("TotalDefensePower:{0}", TotalDefensePower),
                string.Format("RecoveryRequestDto:{0}", RecoveryRequestDto),
                "########### UserGvGFirstBattleMemberDto End ###########"
            );
        }
    }
}
