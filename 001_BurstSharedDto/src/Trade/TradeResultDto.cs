/*
 * Returns a trade's ID and whether it completed, as a token array and as space-separated text.
 */
using static Burst.Shared.Common.AppCode;
using System.Linq;

namespace Burst.Shared.Dto.Trade
{
    /// <summary>
    /// トレード判定結果
    /// </summary>
    public class TradeResultDto : IApiResultDto
    {
        /// <summary>
        /// トレードID
        /// </summary>
        public long TradeId { get; set; }
        /// <summary>
        /// トレード完了可否
        /// </summary>
        public bool IsComplete { get; set; }

        public override string ToString()
        {

            // The text is built from TokenProperties, so TradeId 12 with IsComplete true prints as
            // "12 True".
            return string.Join(" ", this.TokenProperties()
                .Where(x => x != null)
                .Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            return new object[]
            {
                TradeId,
                IsComplete
            };
        }
    }
}
