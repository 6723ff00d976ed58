using static Burst.Shared.Common.AppCode;


namespace Burst.Shared.Dto.AutoSell
{
    /// <summary>
    /// 自動売却設定
    /// </summary>
    public class AutoSellSettingsDto
    {
        /// <summary>
        /// フラグ
        /// </summary>
        public AutoSellFlags AutoSellFlags { get; set; }
    }
}
