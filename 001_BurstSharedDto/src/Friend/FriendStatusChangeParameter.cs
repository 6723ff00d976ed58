/*
 * Names, by UID, the user whose friend setting is to be changed.
 */
namespace Burst.Shared.Dto.Friend
{
    public class FriendStatusChangeParameter
    {
        /// <summary>
        /// フレンドの設定を変更する対象のUID
        /// </summary>
        public int TargetUid { get; set; }
    }
}
