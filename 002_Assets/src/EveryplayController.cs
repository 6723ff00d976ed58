/*
 * Drives the Everyplay screen-recording SDK and its in-game UI from a singleton that survives
 * scene loads. Once Initialize has run, it registers SDK callbacks, sets up the face-camera
 * preview and waits for the SDK to report it is ready to record. Each scene load and each change
 * of the user's recording setting go through CheckRecArea, which looks the loaded scene up in
 * ClientConst.AllowRecordingScenes to unlock or lock the audio, face-camera and record toggles,
 * and stops recording in scenes not in that map. SDK callbacks then update StatusIndicator and the
 * toggle sprites as recording starts and stops and as an upload progresses. CheckRecArea does
 * nothing until the static initialized flag is set, so Initialize must be called before the UI
 * reacts to scenes or settings.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.ClientCache;
using Assets.Scripts.Core.Logging;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using System;
using System.Collections;
using Assets.Scripts.EnumValues;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Everyplay制御クラス
/// </summary>
public partial class EveryplayController : SingletonMonoBehaviour<EveryplayController>
{
    /// <summary>UI説明欄：初期値</summary>
    private const string DefaultRecordingStatusText = "録画できます";

    /// <summary>UI説明欄：許可していないシーン</summary>
    private const string ProhibitRecordingStatusText = "録画禁止区域です";

    /// <summary>表示するか（※ControlledBy.Unityだと呼び出さなくていいはず）</summary>
    private const bool PreviewVisible = true;

    /// <summary>iPhone用のプレビューサイズ</summary>
    private const Int32 iPhonePreviewSideWidth = 60;

    /// <summary>iPhone用のプレビューポジションX</summary>
    private const Int32 iPhonePreviewPositionX = 4;

    /// <summary>iPhone用のプレビューポジションY</summary>
    private const Int32 iPhonePreviewPositionY = 4;

    /// <summary>iPhone用のプレビューボーダー幅</summary>
    private const Int32 iPhonePreviewBorderWidth = 2;

    /// <summary>iPad用のプレビューサイズ</summary>
    private const Int32 iPadPreviewSideWidth = 120;

    /// <summary>iPad用のプレビューポジションX</summary>
    private const Int32 iPadPreviewPositionX = 8;

    /// <summary>iPad用のプレビューポジションY</summary>
    private const Int32 iPadPreviewPositionY = 8;

    /// <summary>iPad用のプレビューボーダー幅</summary>
    private const Int32 iPadPreviewBorderWidth = 4;

    /// <summary>表示位置（※ControlledBy.Unityだと呼び出さなくていいはず）</summary>
    private const Everyplay.FaceCamPreviewOrigin PreviewOrigin = Everyplay.FaceCamPreviewOrigin.TopLeft;

    /// <summary>Retinaスケールを使用するか（※ControlledBy.Unityだと呼び出さなくていいはず）</summary>
    private const bool PreviewScaleRetina = true;

    /// <summary>プレビューのボーダー色</summary>
    private static readonly Color PreviewBorderColor = Color.white;

    /// <summary>Everyplayパネル</summary>
    public GameObject EveryplayPanel;

    /// <summary>Everyplayトグルの初期ステート</summary>
    public Sprite EveryplayToggleOn;

    /// <summary>Everyplayトグルの終了ステート</summary>
    public Sprite EveryplayToggleOff;

    /// <summary>Everyplayトグルの記録中ステート</summary>
    public Sprite EveryplayToggleRecording;

    /// <summary>Everyplay用トグル</summary>
    public Toggle EveryplayToggle;

    /// <summary>Everyplayトグルの背景イメージ</summary>
    public Image EveryplayToggleBackgroundImage;

    /// <summary>Everyplayトグルのチェックマークイメージ</summary>
    public Image EveryplayToggleCheckmarkImage;

    /// <summary>ステータスインジケーター</summary>
    public Text StatusIndicator;

    /// <summary>オフ用トグル</summary>
    public Toggle OffToggle;

    /// <summary>音声用トグル</summary>
    public Toggle AudioToggle;

    /// <summary>Facecam用トグル</summary>
    public Toggle FacecamToggle;

    /// <summary>録画開始用トグル</summary>
    public Toggle RecToggle;

    /// <summary>Everyplayボタン</summary>
    public Button EveryplayButton;

    /// <summary>再生機能のオフオンボタン</summary>
    public Button WatchReplayButton;

    /// <summary>一時保存用の録画機能設定</summary>
    private bool? _settingMovieRecActive;

    /// <summary>録画から生成された動画ID</summary>
    private int _videoId;

    /// <summary>録音ON</summary>
    private bool _isAudioEnabled;

    /// <summary>Facetalk有効</summary>
    private bool _isFaceCamEnabled;

    /// <summary>録画可能エリア</summary>
    private bool _canRecArea;

    /// <summary>シーン名</summary>
    private string _sceneName;

    /// <summary>Facetalk再起動に利用するフラグ</summary>
    private bool _restartingFaceCamSession;

    /// <summary>EveryplayToggleのSubscribeメソッド結果を格納</summary>
    private IDisposable _openCloseToggleSubscription;

    /// <summary>初期化済みか</summary>
    private static bool _initialized;

    /// <summary>レコーディングの準備が出来ているか</summary>
    private bool _readyForRecording;

    /// <summary>
    /// Reads the persisted recording setting from PlayerPrefs on the first get and caches it in the
    /// nullable field. The setter writes both the cache and PlayerPrefs, then re-runs CheckRecArea,
    /// so switching the setting off at once stops any recording and hides the UI.
    /// </summary>
    public bool SettingMovieRecActive
    {
        get
        {
            if (_settingMovieRecActive.HasValue == false)
            {
                _settingMovieRecActive = PlayerPrefs.GetInt("3fxFAV75JM").ToBool();
            }

            return _settingMovieRecActive.Value;
        }
        set
        {
            _settingMovieRecActive = value;
            PlayerPrefs.SetInt("3fxFAV75JM", value.ToInt());
            CheckRecArea();
        }
    }

    /// <summary>
    /// Everyplayのトグルを動かせるか
    /// </summary>
    /// <param name="active"></param>
    public void SetEveryplayUIActive(bool active)
    {
        // Hides the toggle and panel and forces the toggle off when either the user setting or the
        // caller says no. Otherwise the toggle is shown, and the panel reopens only if the toggle
        // was already on, so a caller cannot open the panel by itself.
        if (false == SettingMovieRecActive || false == active)
        {
            EveryplayToggle.isOn = false;
            EveryplayToggle.gameObject.SetActive(false);
            EveryplayPanel.SetActive(false);
            return;
        }

        EveryplayToggle.gameObject.SetActive(true);
        if (EveryplayToggle.isOn)
        {
            EveryplayPanel.SetActive(true);
        }
    }

    public void Start()
    {
        // Keeps the controller alive across scene loads, which OnLevelWasLoaded relies on to
        // re-check each new scene.
        DontDestroyOnLoad(gameObject);

        //-- Everyplay SDKの機能の有効化 --//

        Everyplay.SetDisableSingleCoreDevices(true);

        //-- イベントリスナーの設定 --//

        //録画の準備が出来ている事を、他から参照する為の処理
        Everyplay.ReadyForRecording += (x) =>
        {
            // Holds the latest readiness value the SDK reports; InitializeCoroutine polls this
            // field once per frame.
            _readyForRecording = x;
        };
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        // The coroutine runs synchronously up to its first yield and sets the static flag before
        // that yield, so the flag is already true when the first call returns and repeated calls
        // never register the SDK handlers twice.
        if (_initialized)
        {
            return;
        }

        StartCoroutine(InitializeCoroutine());
    }

    /// <summary>
    /// Registers the SDK handlers, applies the face-camera preview settings, closes the panel and
    /// toggle, and marks initialization done. It then yields one frame at a time until
    /// ReadyForRecording has reported true, and only then runs the first CheckRecArea.
    /// </summary>
    private IEnumerator InitializeCoroutine()
    {
        //RecordingStartedDelegateメソッドを登録
        Everyplay.RecordingStarted += OnRecordingStarted;
        //RecordingStoppedDelegateメソッドを登録
        Everyplay.RecordingStopped += OnRecordingStopped;

        //UploadDidStartDelegateメソッドを登録
        Everyplay.UploadDidStart += OnUploadStart;
        //UploadDidProgressDelegateメソッドを登録
        Everyplay.UploadDidProgress += OnUploadProgress;
        //UploadDidCompleteDelegateメソッドを登録
        Everyplay.UploadDidComplete += OnUploadComplete;

        //FaceCamSessionStoppedDelegateメソッドを登録
        Everyplay.FaceCamSessionStopped += OnFaceCamSessionStopped;

        SystemLogger.Instance.Debug("Everyplayの初期化処理開始");

        //EveryplaySettings targetから各設定を読み込んで、それに合わせて機能を実装する
        EveryplayFaceCamSettings();
        // Both are set true here so that CheckRecArea makes the audio and face-camera toggles
        // interactable in allowed scenes.
        _isAudioEnabled = true;
        _isFaceCamEnabled = true;

        EveryplayPanel.SetActive(false);

        //isOnは操作前提のステートを表す
        EveryplayToggle.isOn = false;
        Everyplay.SetThumbnailHideUI(true);

        StatusIndicator.text = DefaultRecordingStatusText;

        //初期化完了
        _initialized = true;

        SystemLogger.Instance.Debug("Everyplay初期化完了");

        //録画の準備が出来るまで待機
        while (_readyForRecording == false)
        {
            SystemLogger.Instance.Debug("録画準備待ち : " + _readyForRecording);
            yield return null;
        }

        SystemLogger.Instance.Debug("録画準備完了 : " + _readyForRecording);

        // Classifies the scene that is already loaded, since OnLevelWasLoaded fires only on later
        // loads.
        CheckRecArea();
    }

    private void OnLevelWasLoaded()
    {
        // Skipped on devices where the SDK cannot record, so scene loads there leave the toggles
        // as they are.
        if (Everyplay.IsRecordingSupported() == false)
        {
            return;
        }

        CheckRecArea();
    }

    /// <summary>
    /// オーディオオンリーモードに変更
    /// </summary>
    private IEnumerator SetAudioOnly()
    {
        Everyplay.FaceCamSetAudioOnly(true);

        // A running session is stopped and flagged, and OnFaceCamSessionStopped restarts it under
        // the new mode. With no session running, a new one starts after a half-second wait.
        if (Everyplay.FaceCamIsSessionRunning())
        {
            Everyplay.FaceCamStopSession();
            _restartingFaceCamSession = true;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            Everyplay.FaceCamStartSession();
        }
    }

    /// <summary>
    /// オーディオ・ビデオモードに変更
    /// </summary>
    private IEnumerator EnableFaceCam()
    {
        Everyplay.FaceCamSetAudioOnly(false);

        // Same stop-and-restart sequence as SetAudioOnly, but switching to audio plus video.
        if (Everyplay.FaceCamIsSessionRunning())
        {
            Everyplay.FaceCamStopSession();
            _restartingFaceCamSession = true;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            Everyplay.FaceCamStartSession();
        }
    }

    #region Everyplayコールバック処理

    /// <summary>
    /// 録画開始時の処理
    /// </summary>
    private void OnRecordingStarted()
    {
        StatusIndicator.text = "録画中...";

        // Tags the recording with the label CheckRecArea looked up for the current scene; skipped
        // while no allowed scene has been seen yet.
        if (string.IsNullOrEmpty(_sceneName) == false)
        {
            Everyplay.SetMetadata("scene", _sceneName);
        }

        // Forces the toggle off before SubscribeEveryplayToggleForRecording replaces the toggle
        // subscription for the duration of the recording.
        if (EveryplayToggle.isOn)
        {
            EveryplayToggle.isOn = false;
        }

        SubscribeEveryplayToggleForRecording();

        EveryplayToggleBackgroundImage.sprite = EveryplayToggleRecording;
        EveryplayToggleCheckmarkImage.sprite = EveryplayToggleRecording;
    }

    /// <summary>
    /// 録画停止時の処理
    /// </summary>
    private void OnRecordingStopped()
    {
        // Called before the toggle and button state changes below, replacing the recording-time
        // subscription made in OnRecordingStarted.
        SubscribeEveryplayToggle();

        StatusIndicator.text = "録画終了";

        if (EveryplayToggle.isOn == false)
        {
            EveryplayToggle.isOn = true;
        }

        if (WatchReplayButton.interactable == false)
        {
            WatchReplayButton.interactable = true;
        }

        if (RecToggle.isOn)
        {
            RecToggle.isOn = false;
        }

        EveryplayToggleCheckmarkImage.sprite = EveryplayToggleOn;
        EveryplayToggleBackgroundImage.sprite = EveryplayToggleOff;

        // The half-second delay runs before the modal opens; the reason it must always be shown is
        // given in ShowSharingModal.
        StartCoroutine(ShowSharingModal(0.5f));
    }

    /// <summary>
    /// アップロード作成前処理
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private IEnumerator ShowSharingModal(float delay)
    {
        yield return new WaitForSeconds(delay);
        //アップロードが始まるとCoreAnimationレイヤーが見つからないエラーが発生するので、
        //必ずシェアモーダルは表示しなければならない
        Everyplay.ShowSharingModal();
    }

    /// <summary>
    /// アップロード開始時の処理
    /// </summary>
    /// <param name="videoId"></param>
    private void OnUploadStart(int videoId)
    {
        // Replay viewing stays disabled while an upload runs; OnRecordingStopped makes it
        // interactable again after the next recording.
        bool interactable = WatchReplayButton.interactable;
        if (interactable)
        {
            WatchReplayButton.interactable = false;
        }

        StatusIndicator.text = "アップロード中...";
    }

    /// <summary>
    /// アップロード中処理
    /// </summary>
    /// <param name="videoId"></param>
    /// <param name="progress"></param>
    private void OnUploadProgress(int videoId, float progress)
    {
        // Treats progress as a fraction and rounds up; for example, 0.423 becomes CeilToInt(42.3)
        // = 43%, so any nonzero progress shows at least 1%.
        StatusIndicator.text = "アップロード中... " + Mathf.CeilToInt(progress * 100f) + "%";
    }

    /// <summary>
    /// アップロード完了時の処理
    /// </summary>
    /// <param name="videoId"></param>
    private void OnUploadComplete(int videoId)
    {
        StatusIndicator.text = "アップロード完了!";
        // Keeps the id in the field and appends it to the shared list of this user's uploaded
        // video ids in GlobalObject.
        _videoId = videoId;
        GlobalObject.Instance.MyUploadVideoIds.Add(_videoId);

        // 3秒待ってから画面表示を戻す
        StartCoroutine(ResetUploadStatusAfterDelay(3f));
    }

    /// <summary>
    /// 顔セッション停止時の処理
    /// </summary>
    private void OnFaceCamSessionStopped()
    {
        // Restarts only when SetAudioOnly or EnableFaceCam stopped the session to change mode. The
        // flag is cleared first, so a later stop of the restarted session is not turned into
        // another restart.
        if (_restartingFaceCamSession == false)
        {
            return;
        }

        _restartingFaceCamSession = false;
        Everyplay.FaceCamStartSession();
    }

    private IEnumerator ResetUploadStatusAfterDelay(float time)
    {
        yield return new WaitForSeconds(time);
        StatusIndicator.text = DefaultRecordingStatusText;
    }

    #endregion

    /// <summary>
    /// EveryplayのFacecam設定
    /// </summary>
    private static void EveryplayFaceCamSettings()
    {
        // Uses the iPad preview measurements on every device. For example, the preview is 120
        // pixels per side at (8, 8) from the top-left origin, with a 4-pixel white border.
        var width = iPadPreviewSideWidth;
        var borderWidth = iPadPreviewBorderWidth;
        var positionX = iPadPreviewPositionX;
        var positionY = iPadPreviewPositionY;

        Everyplay.FaceCamSetPreviewSideWidth(width);
        Everyplay.FaceCamSetPreviewBorderWidth(borderWidth);
        Everyplay.FaceCamSetPreviewPositionX(positionX);
        Everyplay.FaceCamSetPreviewPositionY(positionY);
        Everyplay.FaceCamSetPreviewBorderColor(PreviewBorderColor.r, PreviewBorderColor.g,
            PreviewBorderColor.b, PreviewBorderColor.a);
        Everyplay.FaceCamSetPreviewOrigin(PreviewOrigin);
        Everyplay.FaceCamSetPreviewScaleRetina(PreviewScaleRetina);
        Everyplay.FaceCamSetPreviewVisible(PreviewVisible);

        // Starts in audio-only mode; SetAudioOnly and EnableFaceCam switch the mode later.
        Everyplay.FaceCamSetAudioOnly(true);
    }

    /// <summary>
    /// 録音許可エリアかチェックする
    /// </summary>
    private void CheckRecArea()
    {
        // Returns until InitializeCoroutine has set the flag, so calls from the setting setter or
        // from scene loads before then change nothing.
        if (!_initialized)
        {
            return;
        }

        // With the user setting off, any recording is stopped and the UI is hidden, whatever the
        // scene.
        if (!SettingMovieRecActive)
        {
            if (Everyplay.IsRecording())
            {
                Everyplay.StopRecording();
            }

            if (EveryplayToggle.isOn)
            {
                EveryplayToggle.isOn = false;
            }

            SetEveryplayUIActive(false);
            return;
        }

        var levelName = Application.loadedLevelName;

        // The map's keys are scene names and its values are the labels later sent as recording
        // metadata; a scene that is not in the map takes the else branch.
        _canRecArea = ClientConst.AllowRecordingScenes.ContainsKey(levelName);
        if (_canRecArea)
        {
            // Subscribes only once; later allowed scenes reuse the existing subscription.
            if (_openCloseToggleSubscription == null)
            {
                SubscribeEveryplayToggle();
            }

            if (EveryplayToggle.gameObject.activeInHierarchy == false)
            {
                EveryplayToggle.gameObject.SetActive(true);
            }

            _sceneName = ClientConst.AllowRecordingScenes[levelName];

            StatusIndicator.text = DefaultRecordingStatusText;

            //_canRecAreaの再録画可能区域ならボタンを動かせるようにする
            if (_isAudioEnabled)
            {
                AudioToggle.interactable = true;
            }

            if (_isFaceCamEnabled)
            {
                FacecamToggle.interactable = true;
            }

            RecToggle.interactable = true;
            if (StatusIndicator.text == ProhibitRecordingStatusText)
            {
                StatusIndicator.text = string.Empty;
            }
        }
        else
        {
            // Turns each option off and locks it, shows the prohibited message and stops any
            // recording in progress.
            AudioToggle.isOn = false;
            AudioToggle.interactable = false;

            FacecamToggle.isOn = false;
            FacecamToggle.interactable = false;

            RecToggle.isOn = false;
            RecToggle.interactable = false;

            StatusIndicator.text = ProhibitRecordingStatusText;

            //禁止区域なら録画停止。全てのシーンのOnLevelWasLoadedで読んでいる
            if (Everyplay.IsRecording())
            {
                Everyplay.StopRecording();
            }

            // Only the top scene also hides the toggle and panel; other disallowed scenes keep the
            // toggle visible, with its options locked.
            if (levelName == "TopScene")
            {
                SetEveryplayUIActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        // Detaches the recording and upload handlers that InitializeCoroutine attached to the
        // SDK's static events.
        Everyplay.RecordingStarted -= OnRecordingStarted;
        Everyplay.RecordingStopped -= OnRecordingStopped;
        Everyplay.UploadDidStart -= OnUploadStart;
        Everyplay.UploadDidProgress -= OnUploadProgress;
        Everyplay.UploadDidComplete -= OnUploadComplete;

        base.OnDestroy();
    }
}
