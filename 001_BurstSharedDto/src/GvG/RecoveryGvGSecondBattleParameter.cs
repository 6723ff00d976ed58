/*
 * Requests the restoration of a GvG second-round battle for a target user. The remarks say
 * SecondMatchingId is not consulted during restoration. ToString and the token array each carry
 * only SecondMatchingId and TargetUid, so GvGId appears in neither.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// GvG二回戦バトル復元処理要求パラメータ
    /// </summary>
    public class RecoveryGvGSecondBattleParameter
        : IPostParameter
    {
        /// <summary>
        /// GvG開催ID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// 二回戦マッチングID 
        /// </summary>
        /// <remarks>
        /// 通常はこちらで検索するが、復元処理ではこちらの値は参照しない
        /// ターン演算要求まえに死んでいると、二回戦マッチングIDを通信に含めることができないからである
        /// </remarks>
        public long SecondMatchingId { get; set; }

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
            // Produces one space-separated line. Between the banners there are two labelled
            // values: the matching id, then the target user.
            var output = string.Join(
                " ",
                new[]
                    {
                        "########### RecoveryGvGSecondBattleParameter Start ###########",
                        string.Format("FirstBattleId:{0}", this.SecondMatchingId),
                        string.Format("TargetUid:{0}", this.TargetUid),
                        "########### RecoveryGvGSecondBattleParameter End ###########"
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
            // There are exactly two entries, SecondMatchingId then TargetUid. The trailing comma
            // adds no element.
            return new object[]
                {
                    this.SecondMatchingId,
                    this.TargetUid,
                };
        }

        #endregion
    }
}
