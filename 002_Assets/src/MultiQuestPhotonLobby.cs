/*
 * Connects to Photon when the component starts, then finds multi-quest rooms and keeps them in
 * Rooms. Start turns off automatic lobby joining and connects if needed, and records the player's
 * location and search distance. OnConnectedToMaster then calls JoinLobby, and OnJoinedLobby then
 * calls SearchRoom. SearchRoom filters the live room list using the pass code and quest type from
 * QuestSelectManager, the team and friend data from GlobalObject, and the values recorded in
 * Start. If connecting fails or the connection drops, a notice appears whose button calls
 * OnErrorRedirect. Destroying the component disconnects.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using PhotonWrapper;
using UniRx;

/// <summary>
///     協力クエスト PUN.
/// </summary>
public class MultiQuestPhotonLobby : Photon.PunBehaviour
{
    /// <summary>
    ///     ゲームバージョン.
    /// </summary>
    private static readonly string GameVersion =
        string.Concat(Assets.Scripts.Configuration.ClientSettings.GetEnvironment(), "1.0");

    /// <summary>
    ///     クエストロビー.
    /// </summary>
    private static readonly TypedLobby MultiQuestLobby = new TypedLobby("MultiQuest", LobbyType.Default);

    /// <summary>
    ///     表示する部屋の最大件数.
    /// </summary>
    private const int MaxDisplayRoomCount = 4;

    /// <summary>
    ///     部屋パラメータのキー.
    /// </summary>
    internal const string MultiQuestRoomParameterKey = "MultiQuestRoomParameter";

    /// <summary>
    ///     探索時の現在地検知距離.
    /// </summary>
    private float _canSearchMeter;

    /// <summary>
    ///     初回OnReceivedRoomListUpdateを実効したかどうか.
    /// </summary>
    public bool IsFirstReceivedOnReceivedRoomListUpdate;

    /// <summary>
    ///     自分の位置座標.
    /// </summary>
    public Assets.Scripts.Core.GeoLocation MyLocation { get; private set; }

    /// <summary>
    ///     部屋情報.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, Burst.Shared.Dto.MultiQuest.MultiQuestRoomParameter> Rooms
    {
        get;
        private set;
    }

    /// <summary>
    ///     聖域クエストならtrue.
    /// </summary>
    private static bool IsSanctuaryQuest
    {
        get
        {
            // Exists is checked first so the manager's Instance is never touched when no manager
            // exists, and the property is false in that case.
            return Assets.Scripts.Components.Common.SingletonMonoBehaviour<MultiQuestPhotonManager>.Exists &&
                   Assets.Scripts.Components.Common.SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.IsSanctuaryQuest;
        }
    }

    /// <summary>
    ///     初期化.
    /// </summary>
    private void Start()
    {
        if (!PhotonNetwork.connected)
        {
            // With auto-join off, entering the lobby depends on OnConnectedToMaster calling
            // JoinLobby, which joins the "MultiQuest" typed lobby.
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }

        // SearchRoom's distance filter reads these two values, and they are set only here, so the
        // location is not refreshed between searches.
        this.MyLocation = Assets.Scripts.Core.GeoLocation.GetGeoLocation();
        this._canSearchMeter =
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem
                .MultiSearchMeterQuest;
    }

    /// <summary>
    ///     PUNへ接続したときの挙動.
    /// </summary>
    public override void OnConnectedToPhoton()
    {
    }

    /// <summary>
    ///     PUNへ接続失敗したときの挙動.
    /// </summary>
    /// <param name="cause">エラーの内容.</param>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // Argument {1} is a line break, so the bracketed error code appears on its own line after
        // the text.
        var message = string.Format(
            "サーバーへ接続できませんでした。{1}[エラーコード:{0}]", (int)cause, System.Environment.NewLine);
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        var backText = IsSanctuaryQuest
            ? string.Format("聖域{0}TOPへ", System.Environment.NewLine)
            : string.Format("クエスト{0}TOPへ", System.Environment.NewLine);
        // OnErrorRedirect is the callback for the notice's back button, whose label depends on the
        // sanctuary flag.
        NoticeManager.Instance.CreateNotice("接続エラー", message, backText, OnErrorRedirect, string.Empty);
    }

    /// <summary>
    ///     PUNから切断されたときの挙動.
    /// </summary>
    /// <param name="cause">エラーの内容.</param>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        var message = string.Format(
            "サーバーから切断されました。{1}[エラーコード:{0}]", (int)cause, System.Environment.NewLine);
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        var backText = IsSanctuaryQuest
            ? string.Format("聖域{0}TOPへ", System.Environment.NewLine)
            : string.Format("クエスト{0}TOPへ", System.Environment.NewLine);
        NoticeManager.Instance.CreateNotice("接続エラー", message, backText, OnErrorRedirect, string.Empty);
    }

    /// <summary>
    ///     ロビーへ入る.
    /// </summary>
    public void JoinLobby()
    {
        // If not yet connected, the call does nothing; once the connection is made,
        // OnConnectedToMaster calls this method again.
        if (!PhotonNetwork.connected)
        {
            return;
        }

        PhotonNetwork.JoinLobby(MultiQuestLobby);
    }

    /// <summary>
    ///     Photonへ接続成功したときの挙動.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        this.JoinLobby();
    }

    /// <summary>
    ///     Photonのロビーに入ったら部屋を検索する.
    /// </summary>
    public override void OnJoinedLobby()
    {
        // Rooms is refreshed here once per lobby join; later refreshes need an outside call to
        // SearchRoom.
        this.SearchRoom();
    }

    /// <summary>
    ///     合言葉と該当の部屋条件をもとに部屋検索する.
    /// </summary>
    public void SearchRoom()
    {
        var passCode = Assets.Scripts.Components.Common.SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPassCode;
        var isSanctuary =
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType ==
            Burst.Shared.Common.AppCode.QuestType.聖域;
        // A null friend list becomes an empty array so the Contains check below does not throw.
        var friendUids = Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.FriendUids ??
                         new int[] { };
        // The comparison is inclusive: with _canSearchMeter at 500, a distance of exactly 500
        // passes. The distance is in whatever unit GetDistanceTo returns.
        System.Func<float, bool> locationFunc = distance => distance <= this._canSearchMeter;

        // A room must be open, visible and not full. It must then match by team, by having a
        // friend as host, or by being within range. Its pass code must equal the typed one. In a
        // normal search, sanctuary rooms are excluded; in a sanctuary search, the room must be a
        // sanctuary room with the selected sanctuary type. After Shuffle, at most four rooms are
        // kept: if ten pass, six are dropped. Rooms are keyed by room name.
        this.Rooms = PhotonNetwork.GetRoomList()
            .Where(x => x.open)
            .Where(x => x.visible)
            .Where(x => x.maxPlayers > x.playerCount)
            .Select(x => new
            {
                x.name,
                param = x.GetDeserializedProperty<Burst.Shared.Dto.MultiQuest.MultiQuestRoomParameter>(
                    MultiQuestRoomParameterKey)
            })
            .Where(x =>
                x.param.TeamId == Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.TeamId ||
                friendUids.Contains(x.param.HostUid) ||
                locationFunc(new Assets.Scripts.Core.GeoLocation(x.param.Latitude, x.param.Longitude).GetDistanceTo(
                    this.MyLocation)))
            .Where(x => x.param.PassCode == passCode)
            .Where(x =>
                !isSanctuary
                    ? x.param.QuestMaster.QuestType != Burst.Shared.Common.AppCode.QuestType.聖域
                    : x.param.QuestMaster.QuestType == Burst.Shared.Common.AppCode.QuestType.聖域 &&
                      x.param.SanctuaryType ==
                      Assets.Scripts.Components.Common.SingletonMonoBehaviour<QuestSelectManager>.Instance.
                          SelectedSanctuaryType)
            .Shuffle()
            .Take(MaxDisplayRoomCount)
            .ToDictionary(x => x.name, x => x.param);
    }

    /// <summary>
    ///     探索した部屋から引数に一致するRoomInfoを返します.
    /// </summary>
    /// <param name="hostUid">ホストUid.</param>
    /// <returns>一致したRoomInfo.</returns>
    public Burst.Shared.Dto.MultiQuest.MultiQuestRoomParameter GetRoom(int hostUid)
    {
        // Reads the live room list rather than Rooms and applies only the open, visible and
        // not-full checks. It returns the first room hosted by hostUid, or the default value if
        // there is none.
        return PhotonNetwork.GetRoomList()
            .Where(x => x.open)
            .Where(x => x.visible)
            .Where(x => x.maxPlayers > x.playerCount)
            .Select(x => new
            {
                x.name,
                param = x.GetDeserializedProperty<Burst.Shared.Dto.MultiQuest.MultiQuestRoomParameter>(
                    MultiQuestRoomParameterKey)
            })
            .Select(x => x.param)
            .FirstOrDefault(x => x.HostUid == hostUid);
    }

    /// <summary>
    ///     PUN内でルーム情報リストを更新したときの挙動.
    /// </summary>
    public override void OnReceivedRoomListUpdate()
    {
        // The flag is only set to true, never cleared in this class, so it means at least one
        // room-list update has arrived.
        this.IsFirstReceivedOnReceivedRoomListUpdate = true;
    }

    /// <summary>
    ///     UserCCCU超過の際はAPIを発火しログを仕込む.
    /// </summary>
    public override void OnPhotonMaxCccuReached()
    {
        // The CCU limit is reported through the unhandled-exception log endpoint, with fixed
        // Condition and Trace strings and a count of 1.
        var dto = new Burst.Shared.NotGaming.Dto.UnityUnhandledExceptionDto
        {
            Count = 1,
            DeviceModel = GlobalObject.DeviceModel,
            OperatingSystem = GlobalObject.OperatingSystem,
            AppVersion = Assets.Scripts.Configuration.ClientSettings.GetAppVersion(),
            AppEnvironment = Assets.Scripts.Configuration.ClientSettings.GetEnvironment(),
            Platform = GlobalObject.Platform.ToString(),
            Uid = Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.Uid,
            SceneName = "MultiQuestPhotonLobby",
            Condition = "OnPhotonMaxCccuReached",
            Trace = "OnPhotonMaxCccuReached"
        };

        // Subscribe is what starts the post; the response is ignored.
        ObservableAPI.PostNotGamingApiAsync
            <Burst.Shared.NotGaming.Dto.UnityUnhandledExceptionDto>("api/unityunhandledlog", dto)
            .Subscribe();
    }

    /// <summary>
    /// エラー時のリダイレクト処理
    /// </summary>
    private static void OnErrorRedirect()
    {
        // The loading indicator is ended only if it is still showing, because both failure
        // callbacks already end it before showing the notice.
        if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        BgmController.Play(Assets.Scripts.EnumValues.BGM.ホームテーマ, 0, 0, 0);

        // The scene depends on the manager's sanctuary flag, which is false when no manager
        // exists.
        string scene = IsSanctuaryQuest ? "SanctuaryQuestSelectScene" : "QuestSelectScene";
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(scene);
    }

    /// <summary>
    /// 終了時の後始末
    /// </summary>
    private void OnDestroy()
    {
        // Disconnecting here means the next lobby's Start sees no connection and connects again.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }
}
