using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザープッシュ通知設定Dtoクラス
    /// </summary>
    public class UserPushNotificationConfigDto
    {
        /// <summary>
        /// プッシュ通知種別
        /// </summary>
        public PushNotificationCategory Category { get; set; }

        /// <summary>
        /// 通知可能可否
        /// </summary>
        public bool NotificationEnabled { get; set; }
    }
}
