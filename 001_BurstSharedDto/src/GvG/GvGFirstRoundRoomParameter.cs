/*
 * Bundles the values needed to create a first-round room: room and host ids, host name, pass code,
 * deck position, a latitude and longitude pair, a total maximum enemy hit point, an end time, the
 * host's leader character and the quest master row. It has no behaviour of its own.
 */
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// ルーム作成時の引数
    /// </summary>
    public class GvGFirstRoundRoomParameter
    {
        public long RoomId { get; set; }
        public int HostUid { get; set; }
        public string HostName { get; set; }
        public string PassCode { get; set; }
        public long UniqueId { get; set; }
        public int DeckPosition { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public int TotalMaxEnemyHitPoint { get; set; }
        public System.DateTime EndDateTime { get; set; }
        public UserEquipCharacterDto LeaderCharacter { get; set; }
        public GvGFirstQuestMasterDto QuestMaster { get; set; }
    }
}
