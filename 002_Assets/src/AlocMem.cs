/*
 * Builds a multi-line debug text block and writes it to the Text found under StatsPanel. The block
 * holds the tutorial user's Uid, Photon room and traffic figures, Unity's raw location and the
 * location actually used, screen size, memory and GC figures, a slow-frame ranking, the latest
 * HTTP request details, AssetBundle cache size, pushed JSON, the NtpDateTime clock and the raid
 * end time. Start destroys this component's GameObject as soon as it runs. SetExceptionText
 * replaces the whole block with an exception's message and stack trace, but only after
 * SetStatsText has located the Text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// メモリ確認用
/// </summary>
public class AlocMem : SingletonMonoBehaviour<AlocMem>
{
    public GameObject StatsPanel;

    /// <summary>
    /// 遅いFPSのランキングで記録するレコード数
    /// </summary>
    const int MinFpsRankingDisplayCount = 3;

    private bool _show;

    private Text _statsText;

    private float _lastCollect = 0;
    private int _lastCollectNum = 0;
    private float _delta = 0;
    /// <summary>
    /// Shown as seconds and as 1f / _lastDeltaTime fps; while it is still 0 that division gives an
    /// infinite float rather than an exception.
    /// </summary>
    private float _lastDeltaTime = 0f;
    /// <summary>
    /// Byte counts that SetStatsText divides by 1,000,000 (decimal MB, not 1024²), so 52,400,000 is
    /// shown as 52.4MB.
    /// </summary>
    private int _allocMem = 0;
    private int _collectAlloc = 0;
    private int _peakAlloc = 0;
    /// <summary>
    /// 遅いFPSのランキング KeyにFPSが入る
    /// </summary>
    private Dictionary<int, Tuple<float, float, int, bool>> _minFpsRanking = new Dictionary<int, Tuple<float, float, int, bool>>();

    /// <summary>
    /// PushされたJson
    /// </summary>
    public string PushJson { set; get; }

    /// <summary>
    /// 接続先URL
    /// </summary>
    public string HttpRequestUrl { set; get; }

    /// <summary>
    /// レスポンスタイム
    /// </summary>
    public string HttpResponseTime { set; get; }

    /// <summary>
    /// エラーメッセージ
    /// </summary>
    public string HttpErrorMessage { set; get; }

    /// <summary>
    /// 現在のレイドの終了日時
    /// </summary>
    public DateTime? RaidEndDateTime { set; get; }

    // Use this for initialization
    void Start()
    {
        // AlocMemのオブジェクトを破棄してstaticを消滅させる
        Destroy(gameObject);
    }

    public void Click()
    {
    }

    private void SetStatsText(float fps)
    {
        var stats = new StringBuilder();

        var globalObject = SingletonMonoBehaviour<GlobalObject>.Instance;
        if (globalObject != null && globalObject.TutorialUser != null)
        {
            // Both GlobalObject and its TutorialUser may be absent, and the Uid line is then left
            // out.
            stats.AppendFormat("Uid:{0}\n", globalObject.TutorialUser.Uid);
        }

        // Traffic stats are switched on at every call, so the LongestDelta values read just below
        // come from stats that are enabled.
        PhotonNetwork.networkingPeer.TrafficStatsEnabled = true;
        stats.AppendLine("Photon inRoom:" + PhotonNetwork.inRoom);
        stats.AppendLine(string.Format(
            "Photon LongestDelta Sending:{0} Dispatching:{1}",
            PhotonNetwork.networkingPeer.TrafficStatsGameLevel.LongestDeltaBetweenSending,
            PhotonNetwork.networkingPeer.TrafficStatsGameLevel.LongestDeltaBetweenDispatching
        ));

        var location = Input.location;
        // Unity's raw location is always shown; the location the game uses comes from GeoLocation
        // and is shown only once LocationServiceManager reports it as validated.
        stats.AppendLine(string.Format("Unityの位置情報 許可:{0} 緯度:{1} 経度:{2}", location.isEnabledByUser, location.lastData.latitude, location.lastData.longitude));

        if (LocationServiceManager.Validated)
        {
            var gpsLocation = GeoLocation.GetGeoLocation();
            stats.AppendLine(string.Format("使用される位置情報 緯度:{0} 経度:{1}", gpsLocation.Latitude, gpsLocation.Longitude));
        }

        stats.AppendFormat("幅：{0}px　", Screen.width); stats.AppendFormat("高：{0}px\n", Screen.height);

        stats.AppendLine(string.Format("メモリ使用量:{0}MB 最大:{1}MB",
            (_allocMem / 1000000F).ToString("0.0"),
            (_peakAlloc / 1000000F).ToString("0.0")));
        stats.AppendLine(string.Format("GC 頻度:{0}秒毎 メモリ量:{1}MB deltaTime:{2}秒({3}fps)",
            _delta.ToString("0.00"),
            (_collectAlloc / 1000000F).ToString("0.0"),
            _lastDeltaTime.ToString("0.000"),
            (1f / _lastDeltaTime).ToString("0.0")
            ));

        stats.AppendFormat("{0}fps\n", fps.ToString("0.0"));

        // Each entry prints its Key as the rank, then Item1 as fps, Item2 as seconds since start,
        // Item3 as the frame number, and "GC" when Item4 is true.
        foreach (var drop in _minFpsRanking)
        {
            stats.AppendFormat("{0}番遅いFPS {1}fps 開始{2}秒後 {3}frame目 {4}{5}"
                , drop.Key, drop.Value.Item1.ToString("0.0"), drop.Value.Item2.ToString("0.00"), drop.Value.Item3, drop.Value.Item4 ? "GC" : string.Empty
                , Environment.NewLine);
        }

        // Each HTTP string is appended only when it is non-empty, so a missing response time or
        // error message adds no blank line.
        if (!string.IsNullOrEmpty(HttpRequestUrl))
        {
            stats.AppendLine(HttpRequestUrl);
        }

        if (!string.IsNullOrEmpty(HttpResponseTime))
        {
            stats.AppendLine(HttpResponseTime);
        }

        if (!string.IsNullOrEmpty(HttpErrorMessage))
        {
            stats.AppendLine(HttpErrorMessage);
        }

        //キャッシュの使用量
        {
            double occupied = Caching.spaceOccupied;
            // Divides the byte count by 1024 twice to get MB, e.g. 3,145,728 becomes 3; the
            // "##.##" format drops leading zeros, so 0.5 shows as ".5MB" and 0 shows as just "MB".
            Enumerable.Range(1, 2).ForEach(x => occupied /= 1024d);
            stats.AppendLine(string.Format("AssetBundle cache using:{0} ",
                occupied.ToString("##.##") + "MB"
                ));
        }

        if (!string.IsNullOrEmpty(PushJson))
        {
            stats.AppendLine(PushJson);
        }

        // Labelled as the device's current time, but the value comes from the NtpDateTime
        // singleton's Now.
        stats.AppendLine("端末現在日時：" + SingletonMonoBehaviour<NtpDateTime>.Instance.Now.ToString("yyyy/MM/dd HH:mm:ss"));

        if (RaidEndDateTime != null)
        {
            stats.AppendLine("レイドリミット：" + RaidEndDateTime.Value.ToString("yyyy/MM/dd HH:mm:ss"));
        }

        // The Text is looked up lazily on the first call and cached; a destroyed Text also tests
        // false, which triggers a fresh lookup.
        if (!_statsText)
        {
            _statsText = StatsPanel.GetComponentInChildren<Text>();
        }

        if (_statsText)
        {
            _statsText.text = stats.ToString();
        }
    }

    private void SetExceptionText(Exception exception)
    {
        // _statsText is only assigned inside SetStatsText, so an exception passed in before that
        // first call is not shown.
        if (_statsText && exception != null)
        {
            _statsText.text = string.Format("{0}\n{1}", exception.Message, exception.StackTrace);
        }
    }
}
