namespace Burst.Shared.Dto.PushNotification
{
    /// <summary>
    /// プッシュ通知用のデバイストークンをやり取りするDTO
    /// </summary>
    public class DeviceTokenDto
    {
        /// <summary>
        /// プッシュ通知用のデバイストークン
        /// </summary>
        public string DeviceToken { get; set; }
    }
}
