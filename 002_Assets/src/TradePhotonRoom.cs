/*
 * Manages the Photon room for a two-person trade: the host creates a room named after its own Uid,
 * and the partner joins it by that name. Both sides first store their profile (Uid, nickname,
 * leader character, element, location) as a serialized player property. The host also copies its
 * profile into a room property that the lobby list exposes. Photon callbacks then drive the trade
 * UI: success or failure ends the loading overlay the request started, the host learns of the
 * partner when that player connects, and a departure or failure sends the user back to the trade
 * screen.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Serialization;
using Burst.Shared.Dto.Character;
using ExitGames.Client.Photon;
using PhotonWrapper;
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TradePhotonLobby))]
public class TradePhotonRoom : Photon.PunBehaviour
{
    /// <summary>
    /// Key of the player custom property that carries each member's serialized profile, read back
    /// for a joining player in OnPhotonPlayerConnected.
    /// </summary>
    internal const string UserKey = "RoomUserDto";
    /// <summary>
    /// Host plus one partner. It is passed as the room's player limit, so a further join attempt
    /// fails and reaches OnPhotonJoinRoomFailed.
    /// </summary>
    internal const int MaxRoomMemberCount = 2;
    TradePhotonLobby _lobby;
    /// <summary>
    /// Set in CreateRoom and cleared in OnLeftRoom. OnJoinedRoom also fires for the room's creator,
    /// and this flag lets it skip reading the host profile there.
    /// </summary>
    bool _isHost;
    int _myUid;
    /// <summary>
    /// Name of the current room: the own Uid as a string when hosting, or the id passed to JoinRoom
    /// when joining.
    /// </summary>
    string _roomId;

    private void Awake()
    {
        // The lobby sits on the same object (RequireComponent); the own Uid names the room.
        _lobby = GetComponent<TradePhotonLobby>();
        _myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        // Only this room's events reach the trade handler while the room exists.
        PhotonNetwork.OnEventCall += TradePhotonEventHandler.On;
    }

    private void OnDestroy()
    {
        // Removes the handler added in Awake, so a destroyed room component stops forwarding trade
        // events.
        PhotonNetwork.OnEventCall -= TradePhotonEventHandler.On;
    }


    /// <summary>
    /// Does nothing outside the lobby. When LeaderEquipId matches none of the equipped characters,
    /// it shows an error notice and returns before _isHost, the room name or any property is set.
    /// </summary>
    public void CreateRoom()
    {
        if (!PhotonNetwork.insideLobby) return;

        var myUser = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
        var equips = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;
        var equip = equips.FirstOrDefault(x => x.Id == myUser.LeaderEquipId);
        if (equip == null)
        {
            NoticeManager.Instance.Error("リーダーが設定されていません。");
            return;
        }
        _isHost = true;

        // Because the room name is the host's Uid, a joining player has to pass this Uid string to
        // JoinRoom.
        _roomId = _myUid.ToString();

        var properties = new TradePhotonPlayerProperties()
        {
            Uid = _myUid,
            Nickname = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            LeaderId = equip.CharacterMasterDto.Id,
            ElementType = equip.CharacterMasterDto.Element,
            Location = _lobby.MyLocation,
        };
        // cleanupCacheOnLeave drops a leaving player's cached events. Listing TradeRoomParameter
        // in customRoomPropertiesForLobby lets players still in the lobby read the host profile
        // from the room list before they join.
        var option = new RoomOptions()
        {
            cleanupCacheOnLeave = true,
            customRoomProperties = new Hashtable()
            {
                {"TradeRoomParameter", DefaultSerializer.Serialize(new TradePhotonRoomProperties()
                {
                    Host = properties,
                })},
            },
            customRoomPropertiesForLobby = new string[] { "TradeRoomParameter" },
            isOpen = true,
            isVisible = true,
            maxPlayers = MaxRoomMemberCount,
        };

        // The profile is set on the local player before the request, so it is already present when
        // the other member reads it under UserKey.
        PhotonNetwork.player.SetSerializedProperty(UserKey, properties);
        // The overlay is closed in OnCreatedRoom on success or in OnPhotonCreateRoomFailed on
        // failure.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        PhotonNetwork.CreateRoom(_roomId, option, PhotonNetwork.lobby);
    }

    public override void OnCreatedRoom()
    {
        // Once Photon confirms the room, the host's trade UI switches to recruiting mode.
        SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectTradeType(TradeType.Recruit);
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    /// <summary>
    /// Works like CreateRoom, with the same lobby and leader checks and the same profile under
    /// UserKey. However, _isHost stays false and no room properties are written.
    /// </summary>
    public void JoinRoom(string roomId)
    {
        if (!PhotonNetwork.insideLobby) return;

        var myUser = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
        var equips = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;
        var equip = equips.FirstOrDefault(x => x.Id == myUser.LeaderEquipId);
        if (equip == null)
        {
            NoticeManager.Instance.Error("リーダーが設定されていません。");
            return;
        }

        _roomId = roomId;

        var properties = new TradePhotonPlayerProperties()
        {
            Uid = _myUid,
            Nickname = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            LeaderId = equip.CharacterMasterDto.Id,
            ElementType = equip.CharacterMasterDto.Element,
            Location = _lobby.MyLocation,
        };

        PhotonNetwork.player.SetSerializedProperty(UserKey, properties);
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        PhotonNetwork.JoinRoom(_roomId);
    }

    /// <summary>
    /// Runs for both host and joiner. Only the joiner reads the profile the host wrote into the
    /// room property, shows the host's nickname and moves the UI on to user selection.
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (!_isHost)
        {
            var properties = PhotonNetwork.room.GetDeserializedProperty<TradePhotonRoomProperties>("TradeRoomParameter");
            var hostParam = properties.Host;
            SingletonMonoBehaviour<UITradeManager>.Instance.TargetNickname = hostParam.Nickname;
            SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectUser();
        }
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    /// <summary>
    /// On the host, reports the newly joined partner's profile to the trade UI. A player without a
    /// stored profile is ignored.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        var properties = newPlayer.GetDeserializedProperty<TradePhotonPlayerProperties>(UserKey);
        if (properties == null) return;
        SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveJoinUser(properties);
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        var properties = newMasterClient.GetDeserializedProperty<TradePhotonPlayerProperties>(UserKey);
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        // codeAndMsg[0] is Photon's error code, and argument {1} is a line break, so the code
        // appears on its own line after the message.
        var msg = string.Format("部屋の作成に失敗しました。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice(
            titleText: "接続エラー",
            detailText: msg,
            okButtonText: string.Join(Environment.NewLine, new[] { "トレード", "TOPへ" }),
            okButtonAction: () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene"); },
            cancelButtonText: string.Empty);
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
    }

    public override void OnLeftRoom()
    {
        // Clearing the flag lets this component later join another room as a non-host.
        _isHost = false;
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Unless the trade UI marked this departure as its own managed cancel, losing the partner
        // ends the trade: this side leaves the room and the UI is told. The flag is reset either
        // way, so it covers only one disconnect.
        var properties = otherPlayer.GetDeserializedProperty<TradePhotonPlayerProperties>(UserKey);

        if (!SingletonMonoBehaviour<UITradeManager>.Instance.IsManagedCancel)
        {
            PhotonNetwork.LeaveRoom();
            SingletonMonoBehaviour<UITradeManager>.Instance.OnReceiveLeaveTrade();
        }
        SingletonMonoBehaviour<UITradeManager>.Instance.IsManagedCancel = false;
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        // Any join failure, including a room that is full or closed, is reported with the same
        // recruitment-ended message plus the error code.
        var msg = string.Format("既に募集を終了しています。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice(
            titleText: "接続エラー",
            detailText: msg,
            okButtonText: string.Join(Environment.NewLine, new[] { "トレード", "TOPへ" }),
            okButtonAction: () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene"); },
            cancelButtonText: string.Empty);
    }

    /// <summary>
    /// Going to the background while in a room disconnects from Photon. Returning from the
    /// background shows a disconnection notice whose action reloads the trade scene.
    /// </summary>
    static void OnPauseHandler(bool pause)
    {
        if (pause)
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.Disconnect();
            }
        }
        else
        {
            NoticeManager.Instance.CreateNotice(
                titleText: "接続エラー",
                detailText: "サーバーから切断されました。",
                okButtonText: string.Join(Environment.NewLine, new[] { "トレード", "TOPへ" }),
                okButtonAction: () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene"); },
                cancelButtonText: string.Empty);
        }
    }

    static void OnErrorHandler(Exception ex)
    {
    }
}
