namespace Burst.Shared.Dto.GlobalNavigator
{
    /// <summary>
    /// グローバルナビゲーターから、端末情報をユーザーDBに登録した際の返却値
    /// </summary>
    public class UserDeviceCreateResult
    {
        /// <summary>
        /// ユーザーUID
        /// </summary>
        /// <remarks>端末情報からユーザーUIDが特定できない場合、nullにて返却する</remarks>
        public int? Uid { get; set; }
    }
}
