/*
 * Request carrying the exchange id picked at the medal exchange. That id is the only token value.
 */
namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドメダル交換所
    /// </summary>
    public class RaidExchangeInfo : IPostParameter
    {
        /// <summary>交換ID</summary>
        public int ExchangeId { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            return new object[] { ExchangeId };
        }
    }
}
