/*
 * Connects to Photon and joins the "Team" lobby so that team rooms can be listed. Start connects
 * only when no connection exists, and because automatic lobby joining is turned off,
 * OnConnectedToMaster then joins the typed lobby. SearchRooms filters the lobby's room list by
 * friends and by distance from MyLocation, which Start fills. Connection failures show a notice
 * whose button loads TeamMemberScene, and OnDestroy disconnects when the scene is left.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Serialization;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using Burst.Shared.NotGaming.Dto;
using Photon;
using PhotonWrapper;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TeamPhotonLobby : Photon.PunBehaviour
{
    /// <summary>
    /// 展示する部屋の最大数。
    /// </summary>
    private const int MaxDisplayRoomCount = 3;
    /// <summary>
    /// Photonのバージョン。
    /// </summary>
    private const string GameVersion = "1.0";
    /// <summary>
    /// Joined in OnConnectedToMaster; TeamPhotonRoom.CreateRoom passes the current lobby, so the
    /// rooms it creates are listed here.
    /// </summary>
    private static readonly TypedLobby TypeLobby = new TypedLobby("Team", LobbyType.Default);
    /// <summary>
    /// Key of the serialized TeamPhotonRoomProperties in each room's custom properties;
    /// TeamPhotonRoom exposes this key to the lobby so SearchRooms can read the host.
    /// </summary>
    internal const string RoomParameterKey = "TeamRoomParameter";

    private float _canSearchMeter;

    public GeoLocation MyLocation { get; private set; }

    private void Start()
    {
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }

        this.MyLocation = GeoLocation.GetGeoLocation();
        // Search radius for hosts who are not friends, read once here from settings.
        this._canSearchMeter = SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem.MultiSearchMeterTeam;
    }

    public override void OnConnectedToPhoton()
    {
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // The cause is printed as its integer value after a line break, since {1} is the newline
        // and {0} the code.
        var message = string.Format("サーバーへ接続できませんでした。{1}[エラーコード:{0}]", ((int) cause), Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", message, string.Join(Environment.NewLine, "チーム", "メンバーへ"), () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene", 0f, null);
        });
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        var message = string.Format("サーバーから切断されました。{1}[エラーコード:{0}]", ((int) cause), Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", message, string.Join(Environment.NewLine, "チーム", "メンバーへ"), () =>
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene", 0f, null);
        });
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby(TypeLobby);
    }

    public override void OnJoinedLobby()
    {
    }

    public TeamPhotonRoomProperties[] SearchRooms()
    {
        // Before the lobby is joined, an empty array is returned.
        if (!PhotonNetwork.insideLobby)
        {
            return new TeamPhotonRoomProperties[0];
        }

        // A null friend list becomes empty, so then only distance can admit a room.
        var uids = SingletonMonoBehaviour<GlobalObject>.Instance.FriendUids ?? new int[0];
        var rooms = PhotonNetwork.GetRoomList();
        // Keeps open, visible rooms with a free slot whose host is a friend or within the search
        // radius, then picks up to three at random; e.g. five matching rooms give three, two give
        // both.
        return rooms
            .Where(x => x.open)
            .Where(x => x.visible)
            .Where(x => x.maxPlayers > x.playerCount)
            .Select(x => x.GetDeserializedProperty<TeamPhotonRoomProperties>(RoomParameterKey))
            .Where(x => uids.Contains(x.Host.Uid) || x.Host.Location.GetDistanceTo(this.MyLocation) <= this._canSearchMeter)
            .Shuffle()
            .Take(MaxDisplayRoomCount)
            .ToArray();
    }

    public override void OnReceivedRoomListUpdate()
    {
        var rooms = PhotonNetwork.GetRoomList();
    }

    /// <summary>
    ///  Photonの最大接続数が到達したとき。
    /// </summary>
    public override void OnPhotonMaxCccuReached()
    {
        var trace = "OnPhotonMaxCccuReached";
        var content = new UnityUnhandledExceptionDto
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = GlobalObject.Platform.ToString(),
            Uid = SingletonMonoBehaviour<GlobalObject>.Instance.Uid,
            SceneName = "TeamPhotonLobby",
            Condition = "OnPhotonMaxCccuReached",
            Trace = trace
        };

        // The response is not observed.
        ObservableAPI.PostNotGamingApiAsync("api/unityunhandledlog", content).Subscribe();
    }

    /// <summary>
    /// Photonから切断された時の処理（画面ごとに差し替える）。
    /// </summary>
    public static UnityEngine.Events.UnityEvent OnDisconnect;

    private void OnDisconnectedFromPhoton()
    {
        // OnDisconnect is static and may be unset, so it is invoked only when a screen has
        // assigned it.
        if (OnDisconnect != null)
        {
            OnDisconnect.Invoke();
        }
    }

    private void OnDestroy()
    {
        // シーンから離れる場合処理。

        if (PhotonNetwork.connected)
        {
            // Leaving the scene closes the connection, so the next Start connects again.
            PhotonNetwork.Disconnect();
        }
    }
}
