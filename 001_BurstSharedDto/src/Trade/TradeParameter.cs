/*
 * Carries the target user ID and the item chosen for a trade as a two-element token array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Trade;

namespace Burst.Shared.Dto.Trade
{
    /// <summary>
    /// トレード
    /// </summary>
    public class TradeParameter : IPostParameter
    {

        /// <summary>
        /// ユーザーID
        /// </summary>
        public int TargetUid { get; set; }
        /// <summary>
        /// トレード用指定アイテム
        /// </summary>
        public TradeSelectItemDto TradeItem { get; set; }

        public object[] TokenProperties()
        {
            // TradeItem goes in as one object reference and is not expanded into its own values; a
            // null TradeItem stays as a null entry.
            return new object[]
            {
                TargetUid,
                TradeItem
            };
        }
    }
}
