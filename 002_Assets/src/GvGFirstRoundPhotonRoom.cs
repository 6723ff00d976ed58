/*
 * Manages the Photon room for a GvG first-round battle: creating, joining or rejoining a room
 * named after the first battle id, and publishing the local player's GvGFirstRoundRoomUserDto as a
 * serialized player property. CreateRoom, JoinRoom and ReJoinRoom each do nothing outside a lobby.
 * Each sets HostUid and stores the property before it sends the room request. IsHost compares
 * HostUid with the Uid read in Awake. ChangeScene and GetPlayerList read the same property back,
 * and a failed create or join shows a notice whose button returns the player to the GvG top scene.
 */
using Assets.Scripts;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.User;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using System;

/// <summary>
/// Requires the lobby component on the same GameObject; the lobby field below takes it on Awake.
/// </summary>
[RequireComponent(typeof(GvGFirstRoundPhotonLobby))]
public class GvGFirstRoundPhotonRoom : Photon.PunBehaviour
{
    /// <summary>
    /// Property key for every player's room DTO; the setters and getters in this class all use it,
    /// so readers and writers stay matched.
    /// </summary>
    internal const string GvGFirstRoundRoomUserDtoKey = "GvGFirstRoundRoomUserDto";

    /// <summary>
    /// 編成Dtoリスト
    /// </summary>
    public Dictionary<DeckPosition, GvGFirstRoundRoomUserDto> FixedUsers { get; set; }

    // host
    public int HostUid;

    /// <summary>
    /// Read once in Awake, so IsHost and the DTOs built by the room methods are only valid after
    /// Awake has run.
    /// </summary>
    private int _myUid;

    private GvGFirstRoundPhotonLobby _lobby;

    /// <summary>
    /// True when _myUid, the own Uid taken on Awake, matches HostUid.
    /// </summary>
    public bool IsHost { get { return this.HostUid == this._myUid; } }

    private void Awake()
    {
        _lobby = GetComponent<GvGFirstRoundPhotonLobby>();
        _myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
    }

    /// <summary>
    /// Shows an error and returns before changing any state if the deck has no details. Otherwise
    /// the local player becomes host and the room is created under the battle id's decimal text, so
    /// a firstBattleId of 123 gives the room name "123".
    /// </summary>
    public void CreateRoom(long firstBattleId, UserDeckDto userDeck)
    {
        if (!PhotonNetwork.insideLobby) return;

        // The leader is the detail with the lowest DeckPositionId: for positions 3, 1 and 2 the
        // detail at 1 is used, and an empty deck gives null.
        var myCharaDetail = userDeck
            .UserDeckDetails
            .OrderBy(x => x.DeckPositionId)
            .FirstOrDefault();

        if (myCharaDetail == null)
        {
            NoticeManager.Instance.Error("キャラクターが設定されていません", null, "閉じる");
            return;
        }

        this.HostUid = _myUid;
        var firstBattleID = firstBattleId;

        // 自分のプロパティ情報を設定
        var myProp = new GvGFirstRoundRoomUserDto()
        {
            RoomId = firstBattleID,
            HostUid = this._myUid,
            Uid = this._myUid,
            SceneState = "GvGFirstRoundScene",
            UserName = GlobalObject.Instance.UserInfo.Nickname,
            Rank = GlobalObject.Instance.UserInfo.Rank,
            LeaderCharacterId = myCharaDetail.UserEquipCharacter.CharacterMasterDto.Id
        };

        // The DTO is stored on the local player before the room request is sent.
        PhotonWrapper.PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey, myProp);

        // Only the "GvGFirstRoundRoomParameter" room property is listed for the lobby. JoinRoom
        // and ReJoinRoom build the same options, so a room they create matches one made here.
        var roomOptions = new RoomOptions
        {
            cleanupCacheOnLeave = false,
            customRoomPropertiesForLobby
                = new[] {"GvGFirstRoundRoomParameter"},
            isOpen = true,
            isVisible = true,
            maxPlayers = 10
        };
        PhotonNetwork.CreateRoom(firstBattleID.ToString(), roomOptions, PhotonNetwork.lobby);
    }

    public override void OnCreatedRoom()
    {
    }

    /// <summary>
    /// Looks up the chosen deck among the user's decks and shows an error for a missing deck or an
    /// empty one. HostUid comes from the room's DTO rather than from the local user, and the DTO
    /// built here leaves its own HostUid unset.
    /// </summary>
    public void JoinRoom(UserGvGFirstBattleDto room, int selectDeckId)
    {
        if (!PhotonNetwork.insideLobby) return;

        var myDeckDto = GlobalObject.Instance.UserDecks.FirstOrDefault(x => x.DeckId == selectDeckId);

        if (myDeckDto == null)
        {
            NoticeManager.Instance.Error("パーティを選択していません", null, "閉じる");
            return;
        }

        var myCharaDetail = myDeckDto.UserDeckDetails.OrderBy(x => x.DeckPositionId).FirstOrDefault();

        if (myCharaDetail == null)
        {
            NoticeManager.Instance.Error("選択したパーティにキャラクターが設定されていません", null, "閉じる");
            return;
        }

        this.HostUid = room.HostUid;

        // 自分のプロパティ情報を設定
        var myProp = new GvGFirstRoundRoomUserDto
        {
            RoomId = room.FirstBattleId,
            Uid = _myUid,
            SceneState = "GvGFirstRoundScene",
            UserName = GlobalObject.Instance.UserInfo.Nickname,
            Rank = GlobalObject.Instance.UserInfo.Rank,
            LeaderCharacterId = myCharaDetail.UserEquipCharacter.CharacterMasterDto.Id,
        };

        PhotonWrapper.PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey, myProp);

        var roomOptions = new RoomOptions
        {
            cleanupCacheOnLeave = false,
            customRoomPropertiesForLobby
                = new[] { "GvGFirstRoundRoomParameter" },
            isOpen = true,
            isVisible = true,
            maxPlayers = 10
        };
        // JoinOrCreateRoom creates a room with the same name and options when none exists under
        // that name, instead of failing the join.
        PhotonNetwork.JoinOrCreateRoom(room.FirstBattleId.ToString(), roomOptions, PhotonNetwork.lobby);
    }

    /// <summary>
    /// 再入室処理
    /// </summary>
    /// <param name="mineBattle">入室する部屋</param>
    public void ReJoinRoom(UserGvGFirstBattleDto mineBattle)
    {
        if (!PhotonNetwork.insideLobby) return;

        this.HostUid = mineBattle.HostUid;

        // ID選別
        var deckId = mineBattle.BattleMemberDtos.First(x => x.JoinUid == _myUid).DeckId;

        var myDeckDto = GlobalObject.Instance.UserDecks.First(x => x.DeckId == deckId);

        var myCharaDetail = myDeckDto.UserDeckDetails.OrderBy(x => x.DeckPositionId).First();

        // 自分のプロパティ情報を設定
        var myProp = new GvGFirstRoundRoomUserDto
        {
            RoomId = mineBattle.FirstBattleId,
            HostUid = this._myUid,
            Uid = _myUid,
            SceneState = "GvGFirstRoundScene",
            UserName = GlobalObject.Instance.UserInfo.Nickname,
            Rank = GlobalObject.Instance.UserInfo.Rank,
            LeaderCharacterId = myCharaDetail.UserEquipCharacter.CharacterMasterDto.Id
        };

        PhotonWrapper.PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey, myProp);

        var roomOptions = new RoomOptions
        {
            cleanupCacheOnLeave = false,
            customRoomPropertiesForLobby
                = new[] { "GvGFirstRoundRoomParameter" },
            isOpen = true,
            isVisible = true,
            maxPlayers = 10
        };
        PhotonNetwork.JoinOrCreateRoom(mineBattle.FirstBattleId.ToString(), roomOptions, PhotonNetwork.lobby);
    }

    /// <summary>
    /// Reads the DTO back, updates only SceneState and writes the whole DTO again. It relies on an
    /// earlier room method having stored the property.
    /// </summary>
    public void ChangeScene(string scene)
    {
        var myProp = PhotonWrapper.PhotonExtensions
            .GetDeserializedProperty<GvGFirstRoundRoomUserDto>(PhotonNetwork.player, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey);
        myProp.SceneState = scene;
        PhotonWrapper.PhotonExtensions.SetSerializedProperty(PhotonNetwork.player, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey, myProp);
    }

    /// <summary>
    /// 現在の部屋にいるプレイヤーのメタ情報を全て取得する
    /// </summary>
    /// <returns>プレイヤーID順に並べたGvGFirstRoundRoomUserDtoのリスト</returns>
    public List<GvGFirstRoundRoomUserDto> GetPlayerList()
    {
        // Returns one entry per player in the room, sorted by Photon player ID, not by join order
        // or Uid.
        return PhotonNetwork.playerList
            .OrderBy(x => x.ID)
            .Select(x => PhotonWrapper.PhotonExtensions.GetDeserializedProperty<GvGFirstRoundRoomUserDto>(x, GvGFirstRoundPhotonRoom.GvGFirstRoundRoomUserDtoKey))
            .ToList();
    }

    public override void OnJoinedRoom()
    {
        this.UpdatePlayerListDisplay();
    }

    void UpdatePlayerListDisplay()
    {
    }

    /// <summary>
    /// When the newcomer has a DTO and a BattleManager exists, a coroutine starts downloading the
    /// battle icon bundle for the newcomer's leader character.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        this.UpdatePlayerListDisplay();

        var propDto = PhotonWrapper.PhotonExtensions
            .GetDeserializedProperty<GvGFirstRoundRoomUserDto>(newPlayer, GvGFirstRoundRoomUserDtoKey);

        if (propDto == null) return;

        if (BattleManager.Instance)
        {
            StartCoroutine(CharacterLoader.Instance.DownLoadSpriteIcon(null,
                new[] { CharacterAssetBundle.GetBattleIconAssetBundlePath(propDto.LeaderCharacterId) }, false));
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // Only the first element of codeAndMsg, the error code, goes into the message. The button
        // runs OnErrorRedirect, and the empty string passed as cancel text sets no cancel label.
        var desc = $"部屋の作成に失敗しました。{Environment.NewLine}[エラーコード:{codeAndMsg[0]}]";
        NoticeManager.Instance.CreateNotice("接続エラー", desc, $"レイド{Environment.NewLine}TOPへ",
            OnErrorRedirect, string.Empty);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }

    /// <summary>
    /// Acts only while a BattleManager exists. The host and non-host branches show the same notice
    /// and load HomeScene on OK.
    /// </summary>
    public override void OnLeftRoom()
    {
        if (BattleManager.Instance)
        {
            if (IsHost)
            {
                NoticeManager.Instance.CreateNoticeShort(string.Empty, $"退出しました。", "確認",
                    okButtonAction: () =>
                    {
                        GlobalNavigatorController.Instance.LoadScene("HomeScene");
                    }, cancelButtonText: string.Empty);
            }
            else
            {
                NoticeManager.Instance.CreateNoticeShort(string.Empty, $"退出しました。", "確認",
                    okButtonAction: () =>
                    {
                        GlobalNavigatorController.Instance.LoadScene("HomeScene");
                    }, cancelButtonText: string.Empty);
            }
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // The message covers a room that has been disbanded and a room that is full, and shows the
        // code from codeAndMsg[0].
        var desc = $"既に解散しているか、{Environment.NewLine}または定員に達しています。{Environment.NewLine}[エラーコード:{codeAndMsg[0]}]";
        NoticeManager.Instance.CreateNotice("接続エラー", desc, $"レイド{Environment.NewLine}TOPへ",
            OnErrorRedirect, string.Empty);
    }

    private static void OnErrorRedirect()
    {
        // The loading state is ended, if active, before GvGTopScene is loaded. Then the GvG home
        // BGM starts.
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance
            .LoadScene("GvGTopScene");

        BgmController.Play(BGM.聖戦ホームテーマ);
    }

    #region GvGFirstRoundRoomScene

    /// <summary>
    /// BattleListSceneから遷移して来た時に実行する
    /// </summary>
    public static void CreateRoom()
    {
    }
    #endregion
}
