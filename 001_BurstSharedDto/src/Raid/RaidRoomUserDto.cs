/*
 * Plain data for one user in a raid room; IsHost is not stored but computed by comparing HostUid
 * with Uid.
 */
namespace Burst.Shared.Dto.Raid
{
    public class RaidRoomUserDto
    {
        public long RoomId { get; set; }
        public int HostUid { get; set; }
        public int Uid { get; set; }
        public bool IsHost { get { return HostUid == Uid; } }
        public string SceneState { get; set; }
        public int Rank { get; set; }
        public string UserName { get; set; }
        public int LeaderCharacterId { get; set; }
    }
}
