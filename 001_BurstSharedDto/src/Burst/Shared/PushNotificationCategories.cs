namespace Burst.Shared
{
    /// <summary>
    /// プッシュ通知のカテゴリを管理する静的クラス
    /// </summary>
    public static class PushNotificationCategories
    {
        /// <summary>
        /// おしゃべり通知用のカテゴリID
        /// </summary>
        public const string Talk = "talk";

        /// <summary>
        /// フレンド申請通知用のカテゴリID
        /// </summary>
        public const string FriendApply = "friendApply";
    }
}
