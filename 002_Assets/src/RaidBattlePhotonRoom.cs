/*
 * Manages the Photon room for one raid, named after the raid id. CreateRoom, JoinRoom and
 * ReJoinRoom each record the host, publish the local user's RaidRoomUserDto as a serialized player
 * property under RaidRoomUserDtoKey, and request the room with the same options. ChangeScene and
 * GetPlayerList later read that property back. Awake must run first, since each entry method and
 * IsHost compare against the Uid cached there. Photon callbacks turn failures into notices that
 * lead back to RaidModeScene, and leaving during a battle leads to HomeScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;

using UnityEngine;
using PhotonWrapper;

[RequireComponent(typeof(RaidBattlePhotonLobby))]
public class RaidBattlePhotonRoom : Photon.PunBehaviour
{
    /// <summary>
    /// ChangeScene and GetPlayerList write the same text as a literal rather than using this
    /// constant, so they only match while the two strings are identical.
    /// </summary>
    internal const string RaidRoomUserDtoKey = "RaidRoomUserDto";
    /// <summary>
    /// CreateRoom sets this to the own Uid, while JoinRoom and ReJoinRoom take it from the room's
    /// dto. IsHost depends on it.
    /// </summary>
    public int HostUid;
    private int _myUid;
    private RaidBattlePhotonLobby _lobby;

    public Dictionary<DeckPosition, RaidRoomUserDto> FixedUsers { get; set; }
    public bool IsHost { get { return HostUid == _myUid; } }

    private void Awake()
    {
        // The lobby sits on the same object (RequireComponent); the own Uid is what IsHost and the
        // RaidRoomUserDto compare against.
        _lobby = GetComponent<RaidBattlePhotonLobby>();
        _myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
    }


    /// <summary>
    /// Does nothing outside a lobby. It shows an error notice and stops when the deck has no
    /// characters or no quest is chosen.
    /// </summary>
    public void CreateRoom(long raidId, UserDeckDto userDeck, BattleConstBase.RaidRoomSharedType roomSharedType, RaidQuestMasterDto questMaster)
    {
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }
        // The leader is the deck entry with the lowest DeckPositionId. For example, with positions
        // 3, 1 and 2 the entry at position 1 is chosen, and its character id becomes
        // LeaderCharacterId.
        var leader = userDeck.UserDeckDetails.OrderBy(x => x.DeckPositionId).FirstOrDefault();
        if (leader == null)
        {
            NoticeManager.Instance.Error("キャラクターが設定されていません", null, "閉じる");
            return;
        }
        if (questMaster == null)
        {
            NoticeManager.Instance.Error("クエストが選択されていません", null, "閉じる");
            return;
        }

        // This is set only after every check has passed, so a rejected call leaves the previous
        // host unchanged.
        HostUid = _myUid;

        // The raid id doubles as the Photon room name. Raid 12345 gives the room "12345".
        var roomName = raidId;
        // 自分の情報を送る
        var self = new RaidRoomUserDto()
        {
            RoomId = roomName,
            HostUid = _myUid,
            Uid = _myUid,
            SceneState = "RaidModeScene",
            UserName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            Rank = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank,
            LeaderCharacterId = leader.UserEquipCharacter.CharacterMasterDto.Id
        };
        // The dto is stored on the local player before the room request is made.
        PhotonNetwork.player.SetSerializedProperty(RaidRoomUserDtoKey, self);

        RoomOptions options = new RoomOptions();
        // In PUN this keeps a leaving player's cached events and objects in the room instead of
        // removing them.
        options.cleanupCacheOnLeave = false;
        // Lobby listings expose only the RaidBattleRoomParameter room property.
        options.customRoomPropertiesForLobby = new string[] { "RaidBattleRoomParameter" };
        options.isOpen = true;
        options.isVisible = true;
        options.maxPlayers = BattleConst.RaidMaxPlayerCount;
        // The outcome arrives through OnCreatedRoom and OnJoinedRoom, or through
        // OnPhotonCreateRoomFailed.
        PhotonNetwork.CreateRoom(roomName.ToString(), options, PhotonNetwork.lobby);
    }

    public override void OnCreatedRoom()
    {
    }
    /// <summary>
    /// 入室
    /// </summary>
    public IEnumerator JoinRoom(UserRaidBattleDto room, int selectDeckId)
    {
        // This is an iterator with no yield return, so its whole body runs in the first step when
        // started as a coroutine. Calling it without iterating does nothing.
        if (!PhotonNetwork.insideLobby)
        {
            yield break;
        }

        // The deck is looked up by the selected id among the user's global decks. An unknown id
        // shows a notice.
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.FirstOrDefault(x => x.DeckId == selectDeckId); ;

        if (userDeck == null)
        {
            NoticeManager.Instance.Error("パーティを選択していません", null, "閉じる");
            yield break;
        }

        var leader = userDeck.UserDeckDetails.OrderBy(x => x.DeckPositionId).FirstOrDefault();
        if (leader == null)
        {
            NoticeManager.Instance.Error("選択したパーティにキャラクターが設定されていません", null, "閉じる");
            yield break;
        }


        // IsHost stays false unless the room's host Uid is this user's own.
        HostUid = room.HostUid;

        var self = new RaidRoomUserDto()
        {
            RoomId = room.RaidId,
            Uid = _myUid,
            SceneState = "RaidModeScene",
            UserName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            Rank = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank,
            LeaderCharacterId = leader.UserEquipCharacter.CharacterMasterDto.Id
        };

        // 自分の情報を送る
        PhotonNetwork.player.SetSerializedProperty(RaidRoomUserDtoKey, self);

        RoomOptions options = new RoomOptions();
        options.cleanupCacheOnLeave = false;
        options.customRoomPropertiesForLobby = new string[] { "RaidBattleRoomParameter" };
        options.isOpen = true;
        options.isVisible = true;
        options.maxPlayers = BattleConst.RaidMaxPlayerCount;
        // Joins the room named by the raid id, or creates it with the same options if none exists.
        // A failure ends in OnPhotonJoinRoomFailed.
        PhotonNetwork.JoinOrCreateRoom(room.RaidId.ToString(), options, PhotonNetwork.lobby);
    }
    /// <summary>
    /// 再入室
    /// </summary>
    public IEnumerator ReJoinRoom(UserRaidBattleDto mineBattle)
    {
        // Unlike JoinRoom, this method uses First, so a missing member entry, deck or deck detail
        // throws InvalidOperationException instead of showing a notice.
        if (!PhotonNetwork.insideLobby)
        {
            yield break;
        }

        HostUid = mineBattle.HostUid;

        // Uses the deck that the existing battle member record for this user joined with.
        var deckId = mineBattle.BattleMemberDtos.First(x => x.JoinUid == _myUid).DeckId;
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(x => x.DeckId == deckId);
        var leader = userDeck.UserDeckDetails.OrderBy(x => x.DeckPositionId).First();
        var self = new RaidRoomUserDto()
        {
            RoomId = mineBattle.RaidId,
            HostUid = _myUid,
            Uid = _myUid,
            SceneState = "RaidModeScene",
            UserName = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            Rank = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Rank,
            LeaderCharacterId = leader.UserEquipCharacter.CharacterMasterDto.Id,
        };


        // 自分の情報を送る
        PhotonNetwork.player.SetSerializedProperty(RaidRoomUserDtoKey, self);

        RoomOptions options = new RoomOptions();
        options.cleanupCacheOnLeave = false;
        options.customRoomPropertiesForLobby = new string[] { "RaidBattleRoomParameter" };
        options.isOpen = true;
        options.isVisible = true;
        options.maxPlayers = BattleConst.RaidMaxPlayerCount;
        PhotonNetwork.JoinOrCreateRoom(mineBattle.RaidId.ToString(), options, PhotonNetwork.lobby);
    }

    public void ChangeScene(string scene)
    {
        // Read, modify and write back: only SceneState changes, and the other fields are
        // republished as stored. This relies on an entry method having stored the dto first.
        var self = PhotonNetwork.player.GetDeserializedProperty<RaidRoomUserDto>("RaidRoomUserDto");
        self.SceneState = scene;
        PhotonNetwork.player.SetSerializedProperty("RaidRoomUserDto", self);
    }

    public List<RaidRoomUserDto> GetPlayerList()
    {
        // Each player's dto is returned in ascending Photon player ID order.
        return PhotonNetwork.playerList.OrderBy(x => x.ID).Select(x => x.GetDeserializedProperty<RaidRoomUserDto>("RaidRoomUserDto")).ToList();
    }
    public override void OnJoinedRoom()
    {
        UpdatePlayerListDisplay();
    }

    private void UpdatePlayerListDisplay()
    {

    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        UpdatePlayerListDisplay();
        // A newcomer that has no dto is ignored.
        var dto = newPlayer.GetDeserializedProperty<RaidRoomUserDto>(RaidRoomUserDtoKey);
        if (dto == null)
        {
            return;
        }
        // Only during a battle, when BattleManager exists, the new player's leader battle icon
        // bundle is downloaded.
        if (SingletonMonoBehaviour<BattleManager>.Instance)
        {
            StartCoroutine(SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadSpriteIcon(null, new[] { CharacterAssetBundle.GetBattleIconAssetBundlePath(dto.LeaderCharacterId) }, false));
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // Slot 0 of codeAndMsg supplies the error code, and {1} inserts line breaks. The notice
        // button runs OnErrorRedirect.
        var msg = string.Format("部屋の作成に失敗しました。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", msg, string.Format("レイド{0}TOPへ", Environment.NewLine), OnErrorRedirect, String.Empty, null);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }
    public override void OnLeftRoom()
    {

        // Outside a battle nothing happens. Host and guest alike get the same notice, which loads
        // HomeScene.
        if (SingletonMonoBehaviour<BattleManager>.Instance)
        {

            if (IsHost)
            {
                NoticeManager.Instance.CreateNoticeShort(String.Empty, "退出しました。", "確認", () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"), String.Empty);
            }
            else
            {
                NoticeManager.Instance.CreateNoticeShort(String.Empty, "退出しました。", "確認", () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"), String.Empty);
            }
        }
    }
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // The message tells the user the room has already been dissolved or is full, followed by
        // the error code.
        var msg = string.Format("既に解散しているか、{1}または定員に達しています。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", msg, string.Format("レイド{0}TOPへ", Environment.NewLine), OnErrorRedirect, String.Empty, null);
    }

    private static void OnErrorRedirect()
    {
        // Any loading display still showing is ended before the scene change.
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
    }
}
