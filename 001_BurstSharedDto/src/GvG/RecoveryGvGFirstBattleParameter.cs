/*
 * Requests the restoration of a GvG first-round battle for a target user. The remarks say
 * FirstBattleId is not consulted during restoration, yet it still appears in both ToString and the
 * token array. Both methods read the three properties in declaration order.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    ///  バトル復元処理要求パラメータ
    /// </summary>
    public class RecoveryGvGFirstBattleParameter
        : IPostParameter
    {
        /// <summary>
        /// GvG開催ID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// 一次戦バトルID
        /// </summary>
        /// <remarks>
        /// 通常はこちらで検索するが、復元処理ではこちらの値は参照しない
        /// ターン演算要求まえに死んでいると、一次戦バトルIDを通信に含めることができないからである
        /// </remarks>
        public long FirstBattleId { get; set; }

        /// <summary>
        /// 対象ユーザーUID 
        /// </summary>
        public int TargetUid { get; set; }

        #region Override Method(ToString)

        /// <summary>
        /// テスト用
        /// </summary>
        /// <returns>info string</returns>
        public override string ToString()
        {
            // Builds a single space-separated line between start and end banners, with each
            // property written as "Name:value".
            var output = string.Join(
                " ",
                new[]
                    {
                        "########### RecoveryGvGFirstBattleParameter Start ###########",
                        string.Format("GvGId:{0}", this.GvGId),
                        string.Format("FirstBattleId:{0}", this.FirstBattleId),
                        string.Format("TargetUid:{0}", this.TargetUid),
                        "########### RecoveryGvGFirstBattleParameter End ###########"
                    });
            return output;
        }

        #endregion

        #region Public Method(TokenProperties)

        /// <summary>
        /// トークンの取得
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Index order is GvGId, FirstBattleId, TargetUid. The trailing comma after TargetUid
            // adds no element, so the array has three entries.
            return new object[]
                {
                    this.GvGId,
                    this.FirstBattleId,
                    this.TargetUid,
                };
        }

        #endregion
    }
}
