/*
 * Runs the tutorial's first download screen. Start keeps the device awake, shows the progress
 * panel, loops the progress light, plays the voices for each Tips page and requests the asset
 * bundles and Tips. The next button plays the opening from an asset bundle and then moves on to
 * the next step. The sleep setting saved in Start is restored when the opening begins and again on
 * destroy.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;

public partial class TutorialDownloadController
{
    private void Start()
    {
        // ダウンロード中は画面を消さない
        _sleepTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ProgressPanel.SetActive(true);
        NextButton.gameObject.SetActive(false);
        NextButton.OnClickResistOverlapAction(() => StartCoroutine(PlayOpening()));

        // ダウンロードが終わるまで進捗の光を往復させる
        _animationSpeed = 0.6f;
        _isStartProgressAnimation = true;
        // The light animation is added to _disposable, not bound to this component's lifetime.
        MoveLightAsync().RepeatSafe().Subscribe().AddTo(_disposable);

        // Tipsのページを開く度にそのページの音声を流す
        UIScrollViewController.CurrentContent
            .Subscribe(page =>
            {
                Voice[] voices;
                // Pages without an entry in _voices play nothing; voice subscriptions go to
                // TopManager's VoiceDisposable rather than to this object.
                if (_voices.TryGetValue(page, out voices))
                {
                    SingletonMonoBehaviour<TopManager>.Instance.VoiceDisposable.Add(gameObject.PlayVoiceAsync(voices).Subscribe());
                }
            })
            .AddTo(this);

        RequestApi();
        StartCoroutine(OnBeforeFadeinSwitchPanel());
    }

    private void OnDestroy()
    {
        Screen.sleepTimeout = _sleepTimeout;
    }

    /// <summary>
    /// 最初にダウンロードするアセットバンドルとTipsを取得する
    /// </summary>
    private void RequestApi()
    {
        // The third argument true is passed through to ApiUtil.OnFail, with RequestApi as the
        // retry action.
        ObservableAPI.GetApiAsync<TutorialFirstDownloadDto>("api/TopApi/TutorialFirstDownload")
            .Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, RequestApi, true));
    }

    /// <summary>
    /// オープニングを流してから次（キャラクター選択）へ進む。読み込めなければそのまま進む
    /// </summary>
    private IEnumerator PlayOpening()
    {
        Screen.sleepTimeout = _sleepTimeout;
        NextButton.gameObject.SetActive(false);
        IntroductionPanel.SetActive(false);
        OnOpeningPanel.SetActive(true);

        GameObject openingPrefab = null;
        // Load errors are swallowed and leave openingPrefab null, so the flow goes on without the
        // opening.
        yield return ObservableAssetBundle.LoadAssetBundleAsync<GameObject>(_openingAssetBundleStruct)
            .StartAsCoroutine(x => openingPrefab = x, ex => { });

        if (openingPrefab != null)
        {
            var opening = Instantiate(openingPrefab);
            opening.transform.SetParent(OnOpeningPanel.transform, false);
            _openingController = opening.GetComponent<OpeningController>();

            yield return new WaitUntil(() => _openingController.IsFinishedOpening.Value);
        }

        // The opening bundle is unloaded whether or not it loaded, before moving on.
        AssetBundleManager.UnloadAssetBundle(_openingAssetBundleStruct.AssetBundlePath, true);
        SingletonMonoBehaviour<TopManager>.Instance.GoToNext();
    }
}
