/*
 * Scene controller for the top screen, kept as a singleton. At start it waits for the navigator,
 * shows loading, initializes asset bundles, fires the startup settings request and starts the
 * sound. It then chooses between the first-time panel and downloading the returning user's data.
 * Both paths end in OnDownloaded, which stores the server data in GlobalObject and fades to the
 * title panel. Panels register themselves as CurrentController, and GoToNext, GoToTarget and
 * SwitchPanel move between them, handing the fade itself to the tutorial panel's controller.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using Burst.Shared.Dto.Gacha;
using System;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GlobalNavigator;
using Burst.Shared.Dto.Startup;
using Burst.Shared.Dto.Top;
using static Burst.Shared.Common.AppCode;
using UnityEngine.UI;
using Assets.Scripts.Configuration;

public class TopManager : SingletonMonoBehaviour<TopManager>
{
    public GameObject MainCanvas;
    public TopController TopController;
    public TopIncrementalDownloadController TopIncrementalDownloadController;
    public TutorialStateManager TutorialStateManager;

    public GameObject TutorialPanelPrefab;
    public GameObject TopFirstTimePrefab;
    public GameObject SystemVoicePrefab;

    /// <summary>
    /// GameObject.Find looks these names up, and the same constants are assigned to the created
    /// objects. Later calls therefore find an object already there instead of creating another, as
    /// long as it is active.
    /// </summary>
    private const string TutorialStateManagerName = "TutorialStateManager";
    private const string TutorialPanelPrefabName = "TutorialPanelPrefab";
    private const string TopFirstTimePanelPrefabName = "TopFirstTimePanel";
    private const string SystemVoicePanelPrefabName = "SysmtemVoicePanel";

    private GlobalObject _globalObject;

    private TutorialPanelPrefabController _tutorialPanelPrefabController;
    public TutorialNicknameController TutorialNicknameController { get; private set; }
    public TutorialDownloadController TutorialDownloadController { get; private set; }
    public TutorialCharacterSelectController TutorialCharacterSelectController { get; private set; }
    public TutorialStartController TutorialStartController { get; private set; }
    private TopFirstTimeController _topFirstTimeController;
    private GameObject _systemVoicePanel;

    public TopAbstractController CurrentController { get; set; }

    public TutorialCharacterDto[] TutorialCharacters { get; set; }

    public CompositeDisposable VoiceDisposable { get; set; }

    public bool IsDownloaded { get; set; }

    private void Awake()
    {
        // DisposeAndNew clears this composite without disposing it, so it can keep taking new
        // entries.
        VoiceDisposable = new CompositeDisposable();

        base.Awake();
    }

    private IEnumerator Start()
    {
        _globalObject = SingletonMonoBehaviour<GlobalObject>.Instance;

        // The navigator comes with the scene; waiting one frame at a time avoids using it before
        // it exists.
        while (SingletonMonoBehaviour<GlobalNavigatorController>.Instance == null)
        {
            yield return null;
        }

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(true);

        // Waits for asset bundle setup before anything below runs. The startup request is not
        // awaited, so SettingsItem may still be unset when CheckNewInstall shows the first-time
        // panel.
        yield return StartCoroutine(InitializeAssetBundle());

        RequestStartupApi();

        SystemSeController.Play(SystemSE.バードサウンド);

        BgmController.Play(BGM.メインテーマ);

        CheckNewInstall();
    }

    private IEnumerator InitializeAssetBundle()
    {
        // OnErrorRetry retries a failed initialization with a two-second delay, up to its count of
        // 3. If it still fails, ApiUtil.OnFail gets a callback that restarts this whole coroutine.
        yield return AssetBundleManager.Initialize()
            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
            .StartAsCoroutine(_ => { }, ex => ApiUtil.OnFail(ex, () => { StartCoroutine(InitializeAssetBundle()); }, canRetryOnly: true));
    }

    public void CheckNewInstall()
    {
        // Both saved keys must exist. TopFirstTimeController writes them together after the
        // tutorial user is created, and with only one present the first-time panel is shown again.
        if (PlayerPrefs.HasKey("?0naoRGE&P&kty9z") && PlayerPrefs.HasKey("Wx3-qBrOpf2SiM3I"))
        {
            _globalObject.DeviceGuid = PlayerPrefs.GetString("?0naoRGE&P&kty9z");
            _globalObject.DevicePassword = PlayerPrefs.GetString("Wx3-qBrOpf2SiM3I");
            DownloadUserData();

            return;
        }

        // As the first sibling, the panel draws behind the canvas's other children.
        var panel = Instantiate(TopFirstTimePrefab);
        panel.name = TopFirstTimePanelPrefabName;
        panel.transform.SetParent(MainCanvas.transform, false);
        panel.transform.SetAsFirstSibling();
        _topFirstTimeController = panel.GetComponent<TopFirstTimeController>();

        // Tutorial objects are created here only if GlobalObject already reports a tutorial.
        // OnDownloaded calls this again after the user data arrives.
        CreateTutorialObjects();

        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(null, new[] { _topFirstTimeController.gameObject }, string.Empty, string.Empty, null, null, null, null));
    }

    public void OnDownloaded(TopDto data)
    {
        TutorialCharacters = data.TutorialCharacters;
        // Stores the reply in GlobalObject and marks the data as downloaded before the tutorial
        // objects are created and the title panel is shown.
        _globalObject.Set(data.TutorialUser, data.UserInfo, data.UserDecks, data.UserEquipCharacters);
        _globalObject.LevelMasters = data.LevelMasters;

        IsDownloaded = true;

        CreateTutorialObjects();
        // CurrentController is null when no panel has run Init yet, and in that case nothing is
        // passed to hide.
        var currentObj = CurrentController == null ? null : new[] { CurrentController.gameObject };
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(currentObj, new[] { TopController.gameObject }, string.Empty, string.Empty, null, null, null, null));

        // EndLoading only runs when the navigator exists and is still loading.
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance && SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }
    }

    public void GoToNext()
    {
        // Requires CurrentController and its NextController to be set. For example, from
        // TopIncrementalDownloadController this fades to TopController with an empty title.
        StartCoroutine(SwitchPanel(new[] { CurrentController.gameObject }, new[] { CurrentController.NextController.gameObject }, CurrentController.NextController.Title));
    }

    public void GoToTutorialStart()
    {
        StartCoroutine(SwitchPanel(new[] { CurrentController.gameObject }, new[] { TutorialStartController.gameObject }, "チュートリアル開始"));
    }

    public void GoToTarget()
    {
        // Always fades out from TopController rather than CurrentController, since the title tap
        // is what calls this.
        var currentObj = TopController;
        TopAbstractController nextObj;
        // Needs the TutorialUser that OnDownloaded stores in GlobalObject.
        var state = _globalObject.TutorialUser.TutorialStatus;

        switch (state)
        {
            case TutorialState.DownloadResource:
            case TutorialState.DownloadResourceTransfer:
                nextObj = TutorialDownloadController;
                break;

            case TutorialState.SelectCharacter:
                nextObj = TutorialCharacterSelectController;
                break;

            case TutorialState.Battle:
                nextObj = TutorialStartController;
                break;

            case TutorialState.PartyMemberChange:
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyFusionScene");
                return;

            case TutorialState.InputNickname:
                nextObj = TutorialNicknameController;
                break;

            // Any status not listed above leaves the tutorial flow for the home scene.
            default:
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                return;
        }

        // The target's Title is passed to SwitchPanel as nextTitle.
        StartCoroutine(SwitchPanel(new[] { currentObj.gameObject }, new[] { nextObj.gameObject }, nextObj.Title));
    }

    private void CreateTutorialObjects()
    {
        if (_globalObject.IsTutorial)
        {
            // Create tutorial panel
            if (!GameObject.Find(TutorialPanelPrefabName))
            {
                var panel = Instantiate(TutorialPanelPrefab);
                panel.name = TutorialPanelPrefabName;
                panel.transform.SetParent(MainCanvas.transform, false);

                // The tutorial controllers are assigned only in the call that creates the panel,
                // and later calls keep the earlier references.
                _tutorialPanelPrefabController = panel.GetComponent<TutorialPanelPrefabController>();
                TutorialNicknameController = _tutorialPanelPrefabController.TutorialNicknameController;
                TutorialDownloadController = _tutorialPanelPrefabController.TutorialDownloadController;
                TutorialCharacterSelectController = _tutorialPanelPrefabController.TutorialCharacterSelectController;
                TutorialStartController = _tutorialPanelPrefabController.TutorialStartController;
            }

            if (!GameObject.Find(TutorialStateManagerName))
            {
                var temp = Instantiate(TutorialStateManager);
                temp.name = TutorialStateManagerName;
            }

            if (!GameObject.Find(SystemVoicePanelPrefabName))
            {
                _systemVoicePanel = Instantiate(SystemVoicePrefab);
                _systemVoicePanel.name = SystemVoicePanelPrefabName;
                _systemVoicePanel.transform.SetParent(MainCanvas.transform, false);
                _systemVoicePanel.transform.SetAsFirstSibling();
            }
        }
    }

    public void DisposeAndNew()
    {
        // With no composite or no entries, it returns early and the system voice panel keeps its
        // state.
        if (VoiceDisposable == null || VoiceDisposable.Count == 0)
        {
            return;
        }

        // Clear disposes every entry but leaves the composite usable for new ones.
        VoiceDisposable.Clear();

        SwitchSystemVoicePanel(false);
    }

    public IEnumerator SwitchPanel(GameObject[] current, GameObject[] next, string nextTitle = "", IEnumerator onStart = null, IEnumerator onBeforeFadeIn = null, IEnumerator onComplete = null)
    {
        // Requires _tutorialPanelPrefabController, which CreateTutorialObjects assigns only in
        // tutorial mode. The optional coroutines are passed through unchanged.
        yield return StartCoroutine(_tutorialPanelPrefabController.SwitchPanel(current, next, nextTitle, onStart, onBeforeFadeIn, onComplete));
    }

    public void SwitchSystemVoicePanel(bool isActive)
    {
        // Unity's null check also skips a panel that was never created or has been destroyed.
        if (_systemVoicePanel)
        {
            _systemVoicePanel.SetActive(isActive);
        }
    }

    private static void RequestStartupApi()
    {
        // The request times out after 10 seconds, and on any failure OnFail may call this again,
        // starting a fresh request.
        ObservableAPI.GetApiAsync<StartupDto>("api/StartupApi/Get")
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(dto =>
            {
                SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = dto.FlexibleAppSettingsItem;
            }, ex => ApiUtil.OnFail(ex, () => RequestStartupApi(), canRetryOnly: true));
    }

    private void DownloadUserData()
    {
        var param = new UserDeviceParameter
            {
                DeviceGuid = SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid,
                Password = SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword
            };

        // Returning users fetch their data with the saved credentials. A warning is logged only
        // when the environment is Dev or Stg, and failures give OnFail a callback that repeats the
        // whole request.
        ObservableAPI.PostApiAsync<UserDeviceParameter, TopDto>("api/TopApi/Get", param)
            .Subscribe(data =>
            {
                switch (ClientSettings.GetEnvironment())
                {
                    case "Dev":
                        EditorOnly.LogWarning("開発環境で起動しています");
                        break;

                    case "Stg":
                        EditorOnly.LogWarning("ステージング環境で起動しています");
                        break;
                }

                OnDownloaded(data);
            }, ex => ApiUtil.OnFail(ex, () => { DownloadUserData(); }, canRetryOnly: true));
    }
}
