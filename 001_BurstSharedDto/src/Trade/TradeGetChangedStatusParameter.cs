/*
 * Carries the trade ID whose changes are to be fetched, as a one-element token array holding the
 * boxed long.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;

namespace Burst.Shared.Dto.Trade
{
    /// <summary>
    /// 変更情報取得パラメータDTOクラス
    /// </summary>
    public class TradeGetChangedStatusParameter : IPostParameter
    {
        /// <summary>
        /// トレードID
        /// </summary>
        public long TradeId { get; set; }

        public object[] TokenProperties()
        {
            return new object[]
            {
                TradeId
            };
        }
    }
}
