/*
 * Describes a recovery request raised by a user in a first-round battle: how often they had been
 * defeated, whether it was cancelled, and who accepted it. It is attached to a battle member, and
 * its ToString becomes part of that member's log line.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 回復申請情報
    /// </summary>
    public class UserGvGFirstRecoveryRequestDto
    {
        /// <summary>
        /// 1回戦バトルID
        /// </summary>
        public long FirstBattleId { get; set; }
        /// <summary>
        /// 申請者となるユーザーID
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// 1回戦で倒された回数
        /// </summary>
        public int FirstLoseCount { get; set; }
        /// <summary>
        /// 回復申請キャンセルしたかどうか
        /// </summary>
        public bool IsCancel { get; set; }
        /// <summary>
        /// 回復申請を受けたユーザーのUserId
        /// </summary>
        public int? AcceptUid { get; set; }
        /// <summary>
        /// 回復申請を受けたユーザー名
        /// </summary>
        public string AcceptUserName { get; set; }

        public override string ToString()
        {
            // Values appear in the order FirstBattleId, Uid, FirstLoseCount, IsCancel, AcceptUid
            // and AcceptUserName, each after the label on its own line. A null AcceptUid prints 0
            // and a null name prints nothing.
            return string.Join(" ",
                "########### UserGvGFirstRecoveryRequestDto Start ###########",
                string.Format("FirstBattleId:{0}", FirstBattleId),
                string.Format("HostUid:{0}", Uid),
                string.Format("StageId:{0}", FirstLoseCount),
                string.Format("AreaId:{0}", IsCancel),
                string.Format("ClearDate:{0}", AcceptUid ?? 0),
                string.Format("MaxEnemyHp:{0}", AcceptUserName),
                "########### UserGvGFirstRecoveryRequestDto End ###########"
            );
        }
    }
}
