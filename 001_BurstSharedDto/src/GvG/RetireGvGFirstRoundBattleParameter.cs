/*
 * Carries only the first-round battle id for a retire request. ToString frames that id between
 * banners. TokenProperties returns it as the single token value.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 一次戦リタイアパラメーター
    /// </summary>
    public class RetireGvGFirstRoundBattleParameter
        : IPostParameter
    {
        /// <summary>
        /// バトルID（ホスト側ではロック判定に使用する）
        /// </summary>
        public long FirstBattleId { get; set; }

        #region Override Method(ToString)

        /// <summary>
        /// テスト用
        /// </summary>
        /// <returns>info string</returns>
        public override string ToString()
        {
            // Only the battle id is printed, between the start and end banners, joined by spaces.
            string output = string.Join(" ", new[]
                                                 {
                                                     "########### RetireGvGFirstBattleParameter Start ###########",
                                                     string.Format("FirstBattleId:{0}", this.FirstBattleId),
                                                     "########### RetireGvGFirstBattleParameter End ###########"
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
            // Returns a one-element array holding FirstBattleId. The trailing comma adds no
            // element.
            return new object[]
                {
                    this.FirstBattleId,
                };
        }

        #endregion
    }
}
