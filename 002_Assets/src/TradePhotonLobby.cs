/*
 * Connects to Photon Cloud if needed, joins the "Trade" typed lobby once the master server is
 * reached, and lets callers list nearby trade rooms through SearchRooms. Start records this
 * device's location and the search radius from settings, and SearchRooms later compares these
 * against each room host's stored location. Connection failures show a notice leading back to
 * HomeScene, a reached CCU limit is reported to a logging API, and destroying the component
 * disconnects from Photon.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core;
using Burst.Shared.NotGaming.Dto;
using PhotonWrapper;
using UniRx;
using UnityEngine;


/// <summary>
/// PhotonCloudネットワーク上にロビーを作成し、
/// 入室すると自動的にルーム一覧の取得を開始します。
/// </summary>
public class TradePhotonLobby : Photon.PunBehaviour
{
    /// <summary>タイプロビー</summary>
    private static readonly TypedLobby TypeLobby = new TypedLobby("Trade", LobbyType.Default);

    /// <summary>最大表示ルーム数</summary>
    private const int MaxDisplayRoomCount = 3;

    /// <summary>PhotonCloudのゲームバージョン</summary>
    private const string GameVersion = "1.0";

    /// <summary>PhotonCloudのカスタムルームプロパティに設定するKey。</summary>
    internal const string RoomParameterKey = "TradeRoomParameter";

    /// <summary> 自分の場所 </summary>
    public GeoLocation MyLocation { get; private set; }

    /// <summary>
    /// The largest host distance SearchRooms accepts; it is read from MultiSearchMeterTrade in
    /// Start and is 0 before that.
    /// </summary>
    private float _canSearchMeter;

    private void Start()
    {
        // Photonに未接続なら接続する
        if (!PhotonNetwork.connected)
        {
            // Automatic lobby joining is off because OnConnectedToMaster joins the "Trade" typed
            // lobby explicitly; Photon only groups clients that connect with the same GameVersion.
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }
        // Captured once, so later movement is not reflected in SearchRooms until the component
        // starts again.
        MyLocation = GeoLocation.GetGeoLocation();
        _canSearchMeter = SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem.MultiSearchMeterTrade;
    }

    /// <summary>
    /// Photonのネットワークへ接続が成功した時 (ネームサーバーに繋がった時)
    /// </summary>
    public override void OnConnectedToPhoton()
    {
    }

    /// <summary>
    /// Photonのネットワークへ接続が失敗した時 (ネームサーバーに繋がらなかった時)
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // The DisconnectCause is shown to the user as its integer value.
        var message = $"サーバーへ接続できませんでした。{Environment.NewLine}[エラーコード:{(int) cause}]";
        NoticeManager.Instance.CreateNotice("接続エラー", message, "ホームへ", 
            () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"), string.Empty);
    }

    /// <summary>
    /// Photonのネットワークから切断された時 (マスターサーバーに繋がらなかった時)
    /// </summary>
    /// <param name="cause"></param>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        var message = $"サーバーから切断されました。{Environment.NewLine}[エラーコード:{(int)cause}]";
        NoticeManager.Instance.CreateNotice("接続エラー", message, "ホームへ",
            () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"), string.Empty);
    }

    public override void OnConnectedToMaster()
    {
        // Joining this typed lobby means GetRoomList lists only rooms in the "Trade" lobby.
        PhotonNetwork.JoinLobby(TypeLobby);
    }

    public override void OnJoinedLobby()
    {
    }

    /// <summary>
    /// 条件に合うルーム情報を検索する
    /// </summary>
    public TradePhotonRoomProperties[] SearchRooms()
    {
        // ロビーに入っていないならここで終了。
        if (!PhotonNetwork.insideLobby) return new TradePhotonRoomProperties[0];

        // ロビーに存在するルーム一覧を適応条件を使って絞り込む
        var rooms = PhotonNetwork.GetRoomList();
        // Filters run in order: open, visible, not full, then the host location from the room
        // property must lie within _canSearchMeter of MyLocation. The survivors are shuffled and
        // at most MaxDisplayRoomCount are kept, so 5 matching rooms give a random 3 and 2 give
        // both.
        return
            rooms.Where(x => x.open)
                .Where(x => x.visible)
                .Where(x => x.maxPlayers > x.playerCount)
                .Select(x => x.GetDeserializedProperty<TradePhotonRoomProperties>(RoomParameterKey))
                .Where(x => x.Host.Location.GetDistanceTo(MyLocation) <= _canSearchMeter)
                .Shuffle()
                .Take(MaxDisplayRoomCount)
                .ToArray();
    }

    /// <summary>
    /// ルーム情報が更新された時。
    /// </summary>
    public override void OnReceivedRoomListUpdate()
    {
        // ロビーに存在するルーム一覧を更新
        var rooms = PhotonNetwork.GetRoomList();
    }

    public override void OnPhotonMaxCccuReached()
    {
        // The report uses the lobby class name as SceneName and the callback name as Condition and
        // Trace, with Count 1.
        var error = new UnityUnhandledExceptionDto()
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = ClientSettings.GetAppVersion(),
            AppEnvironment = ClientSettings.GetEnvironment(),
            Platform = GlobalObject.Platform.ToString(),
            Uid = SingletonMonoBehaviour<GlobalObject>.Instance.Uid,
            SceneName = $"{nameof(TradePhotonLobby)}",
            Condition = $"{nameof(OnPhotonMaxCccuReached)}",
            Trace = $"{nameof(OnPhotonMaxCccuReached)}",
        };
        // Subscribe starts the POST, and nothing waits for or inspects the result.
        ObservableAPI.PostNotGamingApiAsync("api/unityunhandledlog", error).Subscribe();
    }

    /// <summary>
    /// シーン遷移するときなどに、Photonのネットワークから切断を行います
    /// </summary>
    void OnDestroy()
    {
        // Only disconnects when connected, so destroying the lobby before any connection exists
        // does nothing.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }
}
