/*
 * Holds one search string that may be either a friend UID or a nickname.
 */
namespace Burst.Shared.Dto.Friend
{
    public class FriendSearchParameter
    {
        public string FriendUidOrNickname { get; set; } //フレンドUIDまたはニックネーム
    }
}
