/*
 * Runs app startup as a coroutine on a singleton component. It checks whether the device is
 * genuine, loads or creates device credentials, waits for the asset cache, and sets cache limits
 * and device-specific settings. It then fetches startup settings from the server and initializes
 * the AssetBundle manager before loading TopScene. The server request and the bundle
 * initialization each pass a retry action to ApiUtil.OnFail on failure. Start does not receive
 * callbacks; it polls GlobalObject.SettingsItem and the assetBundleInitialized flag, and the scene
 * changes only after both are set.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Startup;
using Burst.Shared.NotGaming.Dto;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;


[DisallowMultipleComponent]
public class StartupInitializer : SingletonMonoBehaviour<StartupInitializer> {

    /// <summary>
    /// This is 300 MiB, or 314,572,800 bytes, and is applied as Caching.maximumAvailableDiskSpace.
    /// </summary>
    private const long MaximumAvailableDiskSpace = 300*1024*1024;
    /// <summary>
    /// The number of seconds in 14 days (60*60*24*14 = 1,209,600), applied as
    /// Caching.expirationDelay.
    /// </summary>
    private const int ExpirationDelay = 60*60*24*14;
    //アクセスされないキャッシュは削除

    private bool assetBundleInitialized;

    private IEnumerator Start() {
        //クローン端末対応
        if (!Application.genuine) {
            NoticeManager.Instance.Error("対応端末ではありません。", null, "閉じる");

            // The marker key means the non-genuine report is posted only while the key is absent,
            // so it is sent once, but the error notice still appears on every launch.
            if (!PlayerPrefs.HasKey("%Q1HtFc.Y9OkRw1+")) {
                PlayerPrefs.SetInt("%Q1HtFc.Y9OkRw1+", 1);

                UnityUnhandledExceptionDto dto = new UnityUnhandledExceptionDto {
                    Count = 1,
                    DeviceModel = GlobalObject.DeviceModel,
                    OperatingSystem = GlobalObject.OperatingSystem,
                    AppVersion = Assets.Scripts.Configuration.ClientSettings.GetAppVersion(),
                    AppEnvironment = Assets.Scripts.Configuration.ClientSettings.GetEnvironment(),
                    Platform = GlobalObject.Platform.ToString(),
                    Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo == null ? 0 : SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid,
                    SceneName = "Startup",
                    Condition = "Application.genuine == false",
                    Trace = "Application.genuine == false"
                };

                // Subscribe starts the post, and nothing is done with its result.
                ObservableAPI.PostNotGamingApiAsync<UnityUnhandledExceptionDto>("api/unityunhandledlog", dto)
                    .Subscribe();
            }
        }

        //プレイヤーキーがなければ作成をする
        if (!PlayerPrefs.HasKey("?0naoRGE&P&kty9z")) {
            // The new id and password are each a GUID in lowercase with its hyphens removed, which
            // gives 32 hex characters.
            SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid = Guid.NewGuid().ToString().ToLower().Replace("-", String.Empty);
            SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword = Guid.NewGuid().ToString().ToLower().Replace("-", String.Empty);
            // Setting the marker here means a device that gets fresh credentials never takes the
            // cache-cleaning branch below.
            PlayerPrefs.SetInt("=M!z88YAvOUen1mq", 1);
        }else {
            SingletonMonoBehaviour<GlobalObject>.Instance.DeviceGuid = PlayerPrefs.GetString("?0naoRGE&P&kty9z");
            SingletonMonoBehaviour<GlobalObject>.Instance.DevicePassword = PlayerPrefs.GetString("Wx3-qBrOpf2SiM3I");
            // A device that already has credentials but lacks this marker has its whole asset
            // cache cleared once, and then it gets the marker.
            if (!PlayerPrefs.HasKey("=M!z88YAvOUen1mq")) {
                Caching.CleanCache();
                PlayerPrefs.SetInt("=M!z88YAvOUen1mq", 1);
            }

        }

        //マルチタッチを防ぐ
        Input.multiTouchEnabled = false;

        // キャッシュ機能のチェック
        if (!Caching.enabled) {
            NoticeManager.Instance.Error("対応端末ではありません。", null, "閉じる");
            // Without caching, startup stops here after the error notice, and TopScene is never
            // loaded.
            yield break;
        }

        // The cache limits below are applied only after the cache reports that it is ready.
        while (!Caching.ready) {
            yield return null;
        }

        // GlobalObjectの作成
        if (!SingletonMonoBehaviour<GlobalObject>.Exists) {
            // Creates the GlobalObject host only when no instance exists yet.
            var globalObject = new GameObject { name = "GlobalObject" };
            globalObject.AddComponent<GlobalObject>();
        }

        Caching.maximumAvailableDiskSpace = MaximumAvailableDiskSpace;
        Caching.expirationDelay = ExpirationDelay;

        // 端末依存設定の初期化
        Core.DeviceModelSettings.IDeviceModelSettings deviceModelSettings = Core.DeviceModelSettings.DeviceModelSettingsFactory.Create(GlobalObject.DeviceModel);
        deviceModelSettings.StartUpSetting();
        
        //Disposableのサーバー設定の完了を待っている
        yield return new WaitForSeconds(0.1f);

        // RequestApi returns at once, and its response is seen only by polling SettingsItem below.
        RequestApi();

        // Checks once per frame until a successful startup response sets SettingsItem; if the
        // request keeps failing, startup stays here.
        while (SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem == null) {
            yield return null;
        }
        

        // AssetBundleManagerを初期化する
        yield return StartCoroutine(InitializeAssetBundle());

        // InitializeAssetBundle can finish after an error without setting the flag, because its
        // retry starts a separate coroutine, so this loop waits for that later success.
        while (!assetBundleInitialized) {
            yield return null;
        }

        Application.LoadLevel("TopScene");
    }

    private IEnumerator InitializeAssetBundle() {
        // The error handler passed to OnErrorRetry does nothing, and retries happen up to 3 times,
        // 2 seconds apart. A final error goes to ApiUtil.OnFail, whose action starts this
        // coroutine again, and only a success sets assetBundleInitialized.
        yield return AssetBundleManager.Initialize()
            .OnErrorRetry<Unit,Exception>(ex => {}, 3, TimeSpan.FromSeconds(2f))
            .StartAsCoroutine(_ => { assetBundleInitialized = true; }, ex => {

                ApiUtil.OnFail(ex, () => {
                StartCoroutine(InitializeAssetBundle());
            });
        });
    }

    private static void RequestApi() {
        // Because RequestApi passes itself to OnFail as the retry action, this call runs again on
        // every retry.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(true);

        // The 5-second Timeout turns a slow response into an error, which goes to ApiUtil.OnFail.
        ObservableAPI.GetApiAsync<StartupDto>("api/StartupApi/Get")
            .Timeout(TimeSpan.FromSeconds(5))
            .Subscribe(dto => {
                SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = dto.FlexibleAppSettingsItem;
            }, ex => {
                ApiUtil.OnFail(ex, RequestApi);
            });
    }
}
