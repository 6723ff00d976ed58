/*
 * Carries what is needed to retry a GvG first-round battle: the event, the battle, the stage and
 * area, and whether this is a continue. ToString writes all five values on one banner-framed line
 * for inspection. TokenProperties returns the same five values in declaration order.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// GvG一次戦再挑戦パラメーター
    /// </summary>
    public class RestartGvGFirstRoundBattleParameter
        : IPostParameter
    {
        /// <summary>
        /// GvG開催ID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// 一次戦バトルID
        /// </summary>
        public long FirstBattleId { get; set; }

        /// <summary>
        /// ステージID
        /// </summary>
        public int StageId { get; set; }

        /// <summary>
        /// エリアID
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// コンティニュー可否
        /// </summary>
        public bool IsContinued { get; set; }

        #region Override Method(ToString)

        /// <summary>
        /// テスト用
        /// </summary>
        /// <returns>info string</returns>
        public override string ToString()
        {
            // Each value is formatted with string.Format under its own label, and the array is
            // then joined with single spaces. IsContinued therefore prints as "True" or "False".
            string output = string.Join(" ", new[]
                                                 {
                                                     "########### RestartGvGFirstBattleParameter Start ###########",
                                                     string.Format("GvGId:{0}", this.GvGId),
                                                     string.Format("RaidId:{0}", this.FirstBattleId),
                                                     string.Format("StageId:{0}", this.StageId),
                                                     string.Format("AreaId:{0}", this.AreaId),
                                                     string.Format("IsContinued:{0}", this.IsContinued),
                                                     "########### RestartGvGFirstBattleParameter End ###########"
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
            // There are five entries in declaration order, ending with IsContinued as a boxed
            // bool. Any consumer that reads by index relies on this exact order.
            return new object[]
                {
                    this.GvGId,
                    this.FirstBattleId,
                    this.StageId,
                    this.AreaId,
                    this.IsContinued
                };
        }

        #endregion
    }
}
