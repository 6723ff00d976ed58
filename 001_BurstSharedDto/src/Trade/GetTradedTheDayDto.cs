namespace Burst.Shared.Dto.Trade
{
    /// <summary>
    /// 本日トレードを行ったかDtoクラス
    /// </summary>
    public class GetTradedTheDayDto
    {
        /// <summary>
        /// トレードを行ったか
        /// </summary>
        public bool IsTraded { get; set; }
    }
}
