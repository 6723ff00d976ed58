/*
 * Runs the tutorial's first asset download and shows its progress. OnSuccess stores the tips list,
 * sets the slider maximum to the bundle count and starts a coroutine that loads and releases each
 * bundle in turn, updating the slider and percentage text after each one. A separate coroutine
 * waits for the tips, builds the horizontal tips scroll view, then refreshes the progress text. A
 * light sprite sweeps along the slider fill through an observable coroutine whose duration grows
 * with progress. Once every bundle is done, any held subscriptions are disposed, the light is
 * hidden, and two seconds later the progress panel gives way to the Next button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Top;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public partial class TutorialDownloadController : TopAbstractController
{
    /// <summary>
    /// Inset in local units at both ends of the fill rect: the light starts 16 right of the fill's
    /// left edge and stops 16 left of its right edge.
    /// </summary>
    private const float AdjustX = 16f;

    public GameObject IntroductionPanel;
    public GameObject OnOpeningPanel;
    private OpeningController _openingController;

    /// <summary>
    /// Static, so the opening's bundle path and asset name are shared by every instance.
    /// </summary>
    private static readonly AssetBundleStruct _openingAssetBundleStruct = new AssetBundleStruct
    {
        AssetBundlePath = "top/opening",
        AssetName = "opening",
    };

    public GameObject ProgressPanel;
    public Slider ProgressSlider;
    public Text[] LoadingTexts;
    public Button NextButton;

    public GameObject TipsPrefab;
    public UIScrollViewController UIScrollViewController;

    private TutorialTipsMasterDto[] _tutorialTipsMasters;

    public Font SystemFont;
    public Font BurstFont;

    /// <summary>
    /// Set true only after the download loop has gone through every bundle.
    /// </summary>
    private bool _isFinishedDownload;
    /// <summary>
    /// Count of bundles processed so far; it becomes the slider value and the basis of the
    /// percentage.
    /// </summary>
    private float _sliderValue;
    private bool _isStartProgressAnimation;

    public Image ProgressLight;
    private RectTransform _progressLightRectTransform;

    /// <summary>
    /// Length in seconds of one light sweep in MoveLight.
    /// </summary>
    private float _animationSpeed;
    private int _progress;

    private int _sleepTimeout;

    /// <summary>
    /// Holds subscriptions that DownloadAssetBundle disposes at the end, but only when it holds at
    /// least one.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public override TopAbstractController CurrentController
    {
        get { return this; }
    }

    public override TopAbstractController NextController
    {
        get { return SingletonMonoBehaviour<TopManager>.Instance.TutorialCharacterSelectController; }
    }

    public override string Title
    {
        get { return string.Empty; }
    }

    private readonly Dictionary<int, Voice[]> _voices = new Dictionary<int, Voice[]>
    {
        { 0,new[] { Voice.個性溢れるたくさんのキャラクターがあなたの遊びを彩ります } },
        { 1,new[] { Voice.ワールドギミックはステージ毎に攻略の特色があるコマンドアクションRPGです } },
        { 2,new[] { Voice.クエストを進めていくと本格的なアニメーションムービーを鑑賞する事ができます } },
        { 3,new[] { Voice.クエストは最大5人でプレイする事もできます } },
    };

    private void Awake()
    {
        Init();
        _progressLightRectTransform = ProgressLight.rectTransform;
    }

    private void OnSuccess(TutorialFirstDownloadDto result)
    {
        // Storing the tips here ends the wait loop in OnBeforeFadeinSwitchPanel.
        _tutorialTipsMasters = result.TutorialTipsMasters;
        // The maximum is set before the coroutine starts, so every SetProgress call divides by the
        // bundle count.
        ProgressSlider.maxValue = result.AssetBundleMasters.Count();

        StartCoroutine(DownloadAssetBundle(result.AssetBundleMasters));
    }

    /// <summary>
    /// Called by the scroll view for each item it creates, with the item's instance and its tips
    /// record.
    /// </summary>
    private static void SetTipsDataToScrollView(GameObject targetObj, TutorialTipsMasterDto data, int index)
    {
        var view = targetObj.GetComponent<TutorialTipsPrefabController>();
        view.Set(data);
    }

    private IEnumerator DownloadAssetBundle(IEnumerable<AssetBundleMasterDto> assetBundles)
    {
        foreach (var assetBundle in assetBundles)
        {
            var request = AssetBundleManager.LoadAssetAsync<object>(assetBundle.AssetBundlePath, assetBundle.AssetName);
            // A null request is not waited on, so the download still runs through every bundle and
            // reaches the flag, the Next button and the hidden progress panel.
            while (request != null && !request.IsDone())
            {
                yield return null;
            }

            // Each bundle is released with its loaded objects before the next one is requested.
            AssetBundleManager.UnloadAssetBundle(assetBundle.AssetBundlePath, true);

            _sliderValue++;
            SetProgress();

            if (_isStartProgressAnimation)
            {
                // Speed is the fraction done plus 0.6, so after 3 of 10 bundles one sweep lasts
                // 0.9 s and later sweeps grow slower.
                _animationSpeed = _sliderValue / ProgressSlider.maxValue + 0.6f;
            }
        }

        _isFinishedDownload = true;

        if (0 < _disposable.Count)
        {
            _disposable.Dispose();
            ProgressLight.gameObject.SetActive(false);
        }

        // The progress panel, and with it the completed text, stays visible for 2 s before the
        // Next button replaces it.
        yield return new WaitForSeconds(2f);
        ProgressPanel.SetActive(false);
        NextButton.gameObject.SetActive(true);
    }

    private IEnumerator OnBeforeFadeinSwitchPanel()
    {
        // Polls once per frame until OnSuccess has stored the tips.
        while (_tutorialTipsMasters == null)
        {
            yield return null;
        }

        yield return StartCoroutine(
           UIScrollViewController.CreateScrollView(
               _tutorialTipsMasters,
               TipsPrefab,
               SetTipsDataToScrollView,
               ScrollViewType.Horizontal));

        // Runs after the scroll view is built because SetProgress skips texts that are not active
        // in the hierarchy.
        SetProgress();
    }

    private void SetProgress()
    {
        ProgressSlider.value = _sliderValue;
        // With 3 of 8 bundles the value is 37.5, which is floored to 37. Because of the floor, 100
        // is reached only when every bundle is done.
        _progress = (int)Math.Floor((_sliderValue / ProgressSlider.maxValue) * 100);
        LoadingTexts.ForEach(x =>
        {
            if (!x.gameObject.activeInHierarchy)
            {
                return;
            }

            // Only exactly 100 shows the completed text; every other value shows the downloading
            // text with its percentage.
            x.text = _progress != 100
                ? $"ダウンロード中 {_progress}%"
                : "ダウンロード完了";
        });
    }

    private IObservable<Unit> MoveLightAsync()
    {
        // Wraps MoveLight so that it emits once and then completes after a full sweep.
        return Observable.FromCoroutine<Unit>(MoveLight);
    }

    private IEnumerator MoveLight(IObserver<Unit> observer, CancellationToken cancel)
    {
        var rect = ProgressSlider.fillRect.rect;
        var fromX = rect.xMin + AdjustX;
        _progressLightRectTransform.localPosition = new Vector3(fromX, _progressLightRectTransform.localPosition.y);
        // The light is shown only once progress is above 5%.
        ProgressLight.enabled = 5 < _progress;

        var function = EasingFunctionFactory.Create(EaseType.Linear);

        var startTime = Time.time;
        var currentTime = Time.time;
        // Time advances by adding deltaTime rather than re-reading Time.time, and the cancel check
        // runs every frame.
        while (currentTime < startTime + _animationSpeed)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            var percentage = (currentTime - startTime) / _animationSpeed;
            // The end point is read from the fill rect each frame because the fill keeps growing
            // while downloads continue.
            var positionX = function.Calculate(fromX, ProgressSlider.fillRect.rect.xMax - AdjustX, percentage);
            _progressLightRectTransform.localPosition =
                new Vector3(positionX, _progressLightRectTransform.localPosition.y);

            currentTime += Time.deltaTime;

            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        // Snaps the light to the exact end point, since the loop exits before reaching a
        // percentage of 1.
        _progressLightRectTransform.localPosition = new Vector3(
            ProgressSlider.fillRect.rect.xMax - AdjustX, _progressLightRectTransform.localPosition.y);

        ProgressLight.enabled = false;

        // Waits 0.5 s before signalling the observer.
        yield return new WaitForSeconds(0.5f);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
