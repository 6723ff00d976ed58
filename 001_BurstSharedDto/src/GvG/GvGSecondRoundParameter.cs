/*
 * Identifies one GvG second-round match by event id, data revision and matching id. It gives a
 * readable ToString and a three-value token array in a fixed order.
 */
namespace Burst.Shared.Dto.GvG
{
    public class GvGSecondRoundParameter
        : IPostParameter
    {
        /// <summary>
        /// GvG開催ID
        /// </summary>
        public int GvGId { get; set; }

        /// <summary>
        /// データリビジョン
        /// </summary>
        public long DataRivision { get; set; }

        /// <summary>
        /// 二回戦マッチングID 
        /// </summary>
        public long SecondMatchingId { get; set; }

        #region Override Method(ToString)

        /// <summary>
        /// テスト用
        /// </summary>
        /// <returns>info string</returns>
        public override string ToString()
        {
            // Joins a start banner, one "Name:value" entry per property and an end banner, all
            // with single spaces. The output is one line.
            var output = string.Join(
                " ",
                new[]
                    {
                        "########### GvGSecondRoundParameter Start ###########",
                        string.Format("GvGId:{0}", this.GvGId),
                        string.Format("DataRivision:{0}", this.DataRivision),
                        string.Format("SecondMatchingId:{0}", this.SecondMatchingId),
                        "########### GvGSecondRoundParameter End ###########"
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
            // The token order is GvGId, DataRivision, SecondMatchingId, and index position is the
            // only thing that identifies each value.
            return new object[]
                {
                    this.GvGId,
                    this.DataRivision,
                    this.SecondMatchingId
                };
        }

        #endregion
    }
}
