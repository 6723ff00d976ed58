/*
 * Records one first-round boss battle: who started it, its stage and area, its time limit, and
 * when it was cleared or retired. It also holds the quest master row, the participating members
 * and the boss's maximum and current HP. ToString produces a log line that nests the quest row and
 * each member's string. UserGvGFirstRoundDto joins these lines into its token values.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// チーム単位でのGvGバトル情報
    /// </summary>
    public class UserGvGFirstBattleDto
    {
        /// <summary>
        /// 1回戦バトルID
        /// </summary>
        public long FirstBattleId { get; set; }
        /// <summary>
        /// GvGの種類ID
        /// </summary>
        public int GvGId { get; set; }
        /// <summary>
        /// バトル開始したユーザーのUserId
        /// </summary>
        public int HostUid { get; set; }
        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }
        /// <summary>
        /// エリアID
        /// </summary>
        public int AreaId { get; set; }
        /// <summary>
        /// 制限時間
        /// </summary>
        public DateTime TimeLimit { get; set; }
        /// <summary>
        /// 倒した時間
        /// </summary>
        public DateTime? ClearDate { get; set; }
        /// <summary>
        /// 撤退時間
        /// </summary>
        public DateTime? RetireDate { get; set; }

        /// <summary>
        /// 1回戦で利用するクエストマスター情報
        /// </summary>
        public GvGFirstQuestMasterDto GvGQuestMasterDto { get; set; }
        /// <summary>
        /// The members taking part in this battle; ToString sorts them by JoinUid.
        /// </summary>
        public UserGvGFirstBattleMemberDto[] BattleMemberDtos { get; set; }

        /// <summary>
        /// 最大のボスHP
        /// </summary>
        public int MaxEnemyHp { get; set; }
        /// <summary>
        /// 現在のボスHP
        /// </summary>
        public int CurrentEnemyHp { get; set; }

        public override string ToString()
        {
            // Null and empty arrays both give an empty section. Otherwise members are sorted by
            // JoinUid and each one gets the prefix "[BattleMemberDtos]-".
            var battleMemberDtosStr = BattleMemberDtos == null || !BattleMemberDtos.Any() ? string.Empty : string.Join(" ",
                BattleMemberDtos.OrderBy(x => x.JoinUid).Select(x => "[BattleMemberDtos]-" + x));

            // Dates print as tick counts, so no date format is involved; a null ClearDate or
            // RetireDate prints 0. A null GvGQuestMasterDto prints nothing after its label. GvGId
            // is not included in the line.
            return string.Join(" ",
                "########### UserGvGFirstBattleDto Start ###########",
                string.Format("FirstBattleId:{0}", FirstBattleId),
                string.Format("HostUid:{0}", HostUid),
                string.Format("StageId:{0}", StageId),
                string.Format("AreaId:{0}", AreaId),
                string.Format("TimeLimit:{0}", TimeLimit.Ticks),
                string.Format("ClearDate:{0}", ClearDate == null ? 0 : ((DateTime)ClearDate).Ticks),
                string.Format("RetireDate:{0}", RetireDate == null ? 0 : ((DateTime)RetireDate).Ticks),
                string.Format("GvGQuestMasterDto:{0}", GvGQuestMasterDto),
                string.Format("BattleMemberDtos:{0}", battleMemberDtosStr),
                string.Format("MaxEnemyHp:{0}", MaxEnemyHp),
                string.Format("CurrentEnemyHp:{0}", CurrentEnemyHp),
                "########### UserGvGFirstBattleDto End ###########"
            );
        }
    }
}
