namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー情報構築DTOクラス
    /// </summary>
    public class CreateUserInfoDto
    {
        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// デバイストークン
        /// </summary>
        public string DeviceToken { get; set; }
    }
}
