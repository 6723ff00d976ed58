/*
 * Holds shared multi-quest state as a singleton: the sanctuary flag, the typed pass code, the
 * lobby, room and events components, a map from Photon actor IDs to user UIDs, and the deck-slot
 * assignment. CreateActorIds must run before TryGetUid, which reads the map it builds.
 * GetRoomUsers removes duplicate room users by Uid, gets an ordered character list from
 * CreateMember and assigns characters to deck positions. OnDestroy tears down the lobby object and
 * the events component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.User;
using PhotonWrapper;

/// <summary>
///     マルチクエストPhotonManager.
/// </summary>
public class MultiQuestPhotonManager : SingletonMonoBehaviour<MultiQuestPhotonManager>
{
    /// <summary>
    ///     聖域クエストならtrue.
    /// </summary>
    public bool IsSanctuaryQuest;

    /// <summary>
    ///     入力された合言葉.
    /// </summary>
    public string InputPassCode { get; set; }

    /// <summary>
    ///     ロビー.
    /// </summary>
    public MultiQuestPhotonLobby Lobby;

    /// <summary>
    ///     ルーム.
    /// </summary>
    public MultiQuestPhotonRoom Room;

    /// <summary>
    ///     各ユーザーのActorId.
    /// </summary>
    private Dictionary<int, int> ActorIds { get; set; }

    /// <summary>
    ///     イベント.
    /// </summary>
    public MultiQuestPhotonEvents Events;

    /// <summary>
    ///     ロビーにて人数分生成できるのでIDを取得する場合はこちらで対応.
    /// </summary>
    /// <param name="senderId">PhotonNetwork.PlayerList.ID.</param>
    /// <param name="uid">一致したUid.</param>
    /// <returns>一致したかどうか.</returns>
    public bool TryGetUid(int senderId, out int uid)
    {
        // ActorIds is unset until CreateActorIds has run, so that call must come first.
        if (this.ActorIds.ContainsKey(senderId))
        {
            uid = this.ActorIds[senderId];
            return true;
        }

        // -1 marks a sender with no known Uid.
        uid = -1;
        return false;
    }

    /// <summary>
    ///     ActorIdの生成.
    /// </summary>
    public void CreateActorIds()
    {
        // This records the player list as it is now; players who join later are missing until it
        // is called again. Each player must carry a "RoomUserDto" property.
        this.ActorIds = PhotonNetwork.playerList
            .ToDictionary(x => x.ID, y => y.GetDeserializedProperty<RoomUserDto>("RoomUserDto").Uid);
    }

    /// <summary>
    ///     協力クエストに参加する場合は、デッキ最初の装備キャラクター取り出したい.
    /// </summary>
    /// <param name="roomUsers">ルーム参加しているプレイヤー.</param>
    /// <param name="playUsers">ゲーム参加するプレイヤー.</param>
    /// <returns>参加する装備キャラ.</returns>
    public List<UserEquipCharacterDto> CreateMember(List<RoomUserDto> roomUsers, RoomUserDto[] playUsers)
    {
        var list = new List<UserEquipCharacterDto>();
        // The loop goes position first: for each position value, it takes each player's next
        // equipped character. With players A and B holding three characters each, the list becomes
        // A1, B1, A2, B2, A3, B3. A player without an Nth character is skipped in that round.
        var userDeckPositions = Enum.GetValues(typeof(DeckPosition));
        foreach (int deckPositionId in userDeckPositions)
        {
            for (int i = 0; i < playUsers.Length; i++)
            {
                // 得られたroomUserのデッキから順番にキャラを取り出したい
                var first = playUsers[i].UserDeck.UserDeckDetails
                    .Where(x => x.EquipCharacterId != 0)
                    .OrderBy(x => x.DeckPositionId)
                    .Skip(deckPositionId - 1)
                    .FirstOrDefault();

                if (first == null)
                {
                    continue;
                }

                list.Add(first.UserEquipCharacter);
            }
        }

        return list;
    }

    /// <summary>
    ///     1ユーザー1キャラクターの前提が覆った場合、ダンジョンに入る際の装備キャラクターを取得する処理.
    /// </summary>
    /// <param name="roomUsers">Roomで取得したルームメンバー.</param>
    /// <returns>RoomUserと装備キャラの引き当てたリスト.</returns>
    public Dictionary<DeckPosition, RoomUserDto> GetRoomUsers(List<RoomUserDto> roomUsers)
    {
        var playUsers = roomUsers.Distinct(x => x.Uid).ToArray();
        var membersCharacterDtos = this.CreateMember(roomUsers, playUsers);

        var userDeckPositions = Enum.GetValues(typeof(DeckPosition));
        var roomUserDic = new Dictionary<DeckPosition, RoomUserDto>();
        for (int i = 0; i < userDeckPositions.Length; i++)
        {
            int deckPositionId;
            UserEquipCharacterDto deckCharacter;
            RoomUserDto tmpUser;
            // Loop index i fills deck position i + 1.
            var deckPosition = (DeckPosition)(i + 1);

            // The first slots go one per player. Member index i is player i's first character only
            // if every player gave one in the first round. With two players and four positions,
            // slots 1 and 2 get A1 and B1, and slots 3 and 4 get A2 and B2 through the else
            // branch.
            if (i < playUsers.Length)
            {
                deckPositionId = i + 1;
                deckCharacter = membersCharacterDtos[i];
                // OrderNumber is written to the source entry as well as to the new DTO.
                playUsers[i].OrderNumber = i + 1;

                tmpUser = new RoomUserDto
                {
                    RoomId = playUsers[i].RoomId,
                    ConnectionId = playUsers[i].ConnectionId,
                    DeckPosition = deckPositionId,
                    Uid = playUsers[i].Uid,
                    OrderNumber = i + 1,
                    UserDeck = playUsers[i].UserDeck,
                    UserName = playUsers[i].UserName,
                    Rank = playUsers[i].Rank,
                    UserCharacterDto = deckCharacter,
                    ArenaRankName = playUsers[i].ArenaRankName,
                };

                roomUserDic.Add((DeckPosition)deckPositionId, tmpUser);
            }
            else
            {
                // When there are fewer characters than positions, the extra slots are left out, so
                // the dictionary can have fewer entries than DeckPosition has values.
                if (membersCharacterDtos.Count <= i)
                {
                    continue;
                }

                deckCharacter = membersCharacterDtos[i];
                // The owner is found by the character's Uid, which gives the copied user fields
                // for that slot.
                var user = roomUsers.First(x => x.Uid == deckCharacter.Uid);

                tmpUser = new RoomUserDto
                {
                    ConnectionId = user.ConnectionId,
                    RoomId = user.RoomId,
                    OrderNumber = user.OrderNumber,
                    Uid = user.Uid,
                    DeckPosition = (int)deckPosition,
                    UserName = user.UserName,
                    Rank = user.Rank,
                    UserDeck = user.UserDeck,
                    UserCharacterDto = deckCharacter,
                    ArenaRankName = user.ArenaRankName,
                };

                roomUserDic.Add(deckPosition, tmpUser);
            }
        }

        return roomUserDic;
    }

    /// <summary>
    ///     ルームユーザー.
    /// </summary>
    public Dictionary<DeckPosition, RoomUserDto> RoomUsers;

    /// <summary>
    ///     Destroy.
    /// </summary>
    private void OnDestroy()
    {
        // Unity's bool check is false if Lobby is unassigned or already destroyed. Destroying its
        // GameObject runs the lobby's OnDestroy, which disconnects from Photon.
        if (this.Lobby)
        {
            Destroy(this.Lobby.gameObject);
        }

        // Only the Events component is removed, not its GameObject.
        Destroy(this.Events);
        base.OnDestroy();
    }
}
