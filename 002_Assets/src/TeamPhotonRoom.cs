/*
 * Creates and joins two-player team rooms, using the lobby component on the same object.
 * CreateRoom names the room after the own Uid and publishes the host's TeamPhotonPlayerProperties
 * both as a player property and, serialized, as a lobby-visible room property. JoinRoom sets only
 * the player property and joins by id. Photon callbacks then pass the other side's properties to
 * UITeamRecruitManager on the host or to UITeamSearchManager on the joiner, and failures end
 * loading and offer a return to TeamMemberScene. _isHost, set in CreateRoom and cleared in
 * OnLeftRoom, tells OnJoinedRoom which side it runs on.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core.Serialization;
using Burst.Shared.Dto.Team;
using Photon;
using PhotonWrapper;
using UniRx;
using UnityEngine;
using System.Linq;
using Burst.Shared.Dto.User;
using Assets.Scripts.Core.Utility;

[RequireComponent(typeof(TeamPhotonLobby))]
public class TeamPhotonRoom : Photon.PunBehaviour
{
    /// <summary>
    /// Player property key under which each client stores its serialized
    /// TeamPhotonPlayerProperties.
    /// </summary>
    internal const string UserKey = "RoomUserDto";

    private TeamPhotonLobby _lobby;
    private bool _isHost;
    private int _myUid;
    private string _roomId;

    private void Awake()
    {
        // The lobby sits on the same object (RequireComponent); the own Uid names the room and the
        // player properties.
        this._lobby = GetComponent<TeamPhotonLobby>();
        this._myUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        // Only this room's events reach the team handler while the room exists.
        PhotonNetwork.OnEventCall += TeamPhotonEventHandler.On;
    }

    private void OnDestroy()
    {
        // Undoes the subscription from Awake so that events stop reaching the team handler once
        // this component is destroyed.
        PhotonNetwork.OnEventCall -= TeamPhotonEventHandler.On;
    }

    /// <summary>
    ///     部屋を作成する。
    /// </summary>
    /// <param name="teamName">チーム名。</param>
    public void CreateRoom(string teamName)
    {
        // Rooms can be created only from inside the lobby; otherwise the call does nothing.
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        this._isHost = true;

        #region レコードチェック

        var user = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
        var equipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;
        // The leader is the equipped character whose Id matches LeaderEquipId; with no match, no
        // room is made.
        var leaderCharacter = equipCharacters.FirstOrDefault(x => x.Id == user.LeaderEquipId);
        if(leaderCharacter == null)
        {
            NoticeManager.Instance.Error("リーダーが設定されていません。");

            return;
        }

        #endregion

        // The own Uid as a string becomes the room name; a name already in use ends in
        // OnPhotonCreateRoomFailed.
        this._roomId = this._myUid.ToString();

        var host = new TeamPhotonPlayerProperties
        {
            Uid = this._myUid,
            Nickname = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            TeamName = teamName,
            LeaderId = leaderCharacter.CharacterMasterDto.Id,
            ElementType = leaderCharacter.CharacterMasterDto.Element,
            Location = this._lobby.MyLocation,
        };
        // The host data is listed for the lobby so SearchRooms can filter by host without joining;
        // two players means the host and one joiner.
        var roomOptions = new RoomOptions
        {
            cleanupCacheOnLeave = true,
            customRoomProperties = new ExitGames.Client.Photon.Hashtable()
            {
                { TeamPhotonLobby.RoomParameterKey, DefaultSerializer.Serialize(new TeamPhotonRoomProperties { Host = host }) }
            },
            customRoomPropertiesForLobby = new[] { TeamPhotonLobby.RoomParameterKey },
            isOpen = true,
            isVisible = true,
            maxPlayers = 2
        };
        
        PhotonNetwork.player.SetSerializedProperty(UserKey, host);
        // Loading stays up until OnCreatedRoom or OnPhotonCreateRoomFailed ends it.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        PhotonNetwork.CreateRoom(this._roomId, roomOptions, PhotonNetwork.lobby);
    }

    public override void OnCreatedRoom()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    /// <summary>
    ///     部屋に参加する。
    /// </summary>
    public void JoinRoom(string roomId)
    {
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        var user = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
        var equipCharacters = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;
        var leaderCharacter = equipCharacters.FirstOrDefault(x => x.Id == user.LeaderEquipId);
        if (leaderCharacter == null)
        {
            NoticeManager.Instance.Error("リーダーが設定されていません。");

            return;
        }

        this._roomId = roomId;
        // Unlike the host's properties, the joiner's carry no TeamName.
        var newUser = new TeamPhotonPlayerProperties
        {
            Uid = this._myUid,
            Nickname = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname,
            LeaderId = leaderCharacter.CharacterMasterDto.Id,
            ElementType = leaderCharacter.CharacterMasterDto.Element,
            Location = this._lobby.MyLocation,
        };
        PhotonNetwork.player.SetSerializedProperty(UserKey, newUser);
        // Loading is ended in OnJoinedRoom or OnPhotonJoinRoomFailed.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        PhotonNetwork.JoinRoom(this._roomId);
    }

    public override void OnJoinedRoom()
    {
        // OnJoinedRoom also fires for the creator after CreateRoom, so only a joiner reads the
        // host from the room property and reports the join.
        if(!this._isHost)
        {
            var host = PhotonNetwork.room.GetDeserializedProperty<TeamPhotonRoomProperties>(TeamPhotonLobby.RoomParameterKey).Host;
            SingletonMonoBehaviour<UITeamSearchManager>.Instance.OnJoinSuccess(host);
        }

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // On the host this is the joiner's property set in JoinRoom; a player without it is
        // ignored.
        var player = newPlayer.GetDeserializedProperty<TeamPhotonPlayerProperties>(TeamPhotonRoom.UserKey);

        if (player == null)
        {
            return;
        }

        SingletonMonoBehaviour<UITeamRecruitManager>.Instance.OnReceiveJoin(player);
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // The room creator is the master client, so a switch means the host has left; the joiner
        // leaves too, and the search screen is told if it exists.
        PhotonNetwork.LeaveRoom();
        if (SingletonMonoBehaviour<UITeamSearchManager>.Instance)
        {
            SingletonMonoBehaviour<UITeamSearchManager>.Instance.OnReceiveLeaveRecruiter();
        }
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

        // codeAndMsg[0] holds the error code, shown after a line break.
        var message = string.Format("部屋の作成に失敗しました。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", message, string.Join(Environment.NewLine, "チーム", "メンバーへ"), () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene", 0f, null);
        });
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }

    public override void OnLeftRoom()
    {
        // Cleared so that a later join from this client is treated as a joiner in OnJoinedRoom.
        this._isHost = false;
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // A leave that UITeamRecruitManager started itself, marked by IsManagedLeaveRoom, is not
        // reported back to it.
        if(SingletonMonoBehaviour<UITeamRecruitManager>.Instance != null && SingletonMonoBehaviour<UITeamRecruitManager>.Instance.IsManagedLeaveRoom == false)
        {
            SingletonMonoBehaviour<UITeamRecruitManager>.Instance.OnReceiveLeaveSearcher();
        }
    }

    /// <summary>
    /// 部屋に参加できなかった。
    /// </summary>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        var message = string.Format("既に募集を終了しています。{1}[エラーコード:{0}]", codeAndMsg[0], Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", message, string.Join(Environment.NewLine, "チーム", "メンバーへ"), () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene", 0f, null);
        });
    }

    private static void OnPause(bool pause)
    {
        // On pause, a client in a room disconnects; on resume, a notice offers the way back to
        // TeamMemberScene.
        if (pause)
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.Disconnect();
            }
        }
        else
        {
            NoticeManager.Instance.CreateNotice("接続エラー", "サーバーから切断されました。", string.Join(Environment.NewLine, "チーム", "メンバーへ"), () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene", 0f, null);
            });
        }
    }

    private static void OnError(Exception ex)
    {
    }
}
