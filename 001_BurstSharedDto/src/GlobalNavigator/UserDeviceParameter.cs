namespace Burst.Shared.Dto.GlobalNavigator
{
    /// <summary>
    /// グローバルナビゲーターから、端末情報からユーザーDBに登録する
    /// </summary>
    public class UserDeviceParameter : IPostParameter
    {
        /// <summary>
        /// ソーシャルユーザーID
        /// </summary>
        public string SocialUserId { get; set; }

        /// <summary>
        /// 端末GUID
        /// </summary>
        public string DeviceGuid { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 端末情報
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// OS情報
        /// </summary>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// 初期状態を引き継ぎ時点かを判別する値
        /// </summary>
        /// <remarks>true: 初期状態 / false: 初期状態ではない</remarks>
        public bool IsReset { get; set; }

        /// <summary>
        /// AccessTokenに使用するプロパティを格納した配列
        /// </summary>
        public object[] TokenProperties()
        {
            // The token covers the account identity, the password and the reset flag in this
            // order. DeviceModel and OperatingSystem are excluded, so changing them does not alter
            // the token.
            return new object[]
            {
                SocialUserId,
                DeviceGuid,
                Password,
                IsReset
            };
        }
    }
}
