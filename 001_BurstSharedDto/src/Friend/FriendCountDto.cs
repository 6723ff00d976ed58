/*
 * Carries a user's current friend count alongside the maximum number of friends allowed.
 */
namespace Burst.Shared.Dto.Friend
{
    public class FriendCountDto
    {
        public int FriendCount { get; set; } //現在のフレンド数
        public int MaxFriendCount { get; set; } //フレンド数最大数
    }
}
