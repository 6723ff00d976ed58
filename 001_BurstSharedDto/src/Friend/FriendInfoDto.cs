/*
 * Bundles the current friend count and its cap with three arrays of friend users: established
 * friends, and the two lists of pending applications.
 */
namespace Burst.Shared.Dto.Friend
{
    public class FriendInfoDto
    {
        public int FriendCount { get; set; } //現在のフレンド数
        public int MaxFriendNum { get; set; } //フレンド数最大数
        public FriendUserDto[] FriendList { get; set; } //フレンド一覧
        public FriendUserDto[] AppliedList { get; set; } //申請フレンド一覧
        public FriendUserDto[] RequestList { get; set; } //申請元フレンド一覧
    }
}
