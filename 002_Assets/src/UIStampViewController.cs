/*
 * Runs the battle stamp panel. Create loads up to ten stamp sprites per StampCategoryType into a
 * shared dictionary, builds one scroll-view sheet per category, and leaves the panel closed. The
 * execution button toggles the panel through the OnShow and OnHide coroutines, which scale the
 * content vertically and flip _isShow, while scroll-view drag and motion feed CanExecute.
 * CreateStampMessage reads received stamps from the same dictionary, so Create must finish before
 * messages can appear. OnDestroy unloads the same bundle paths that PrepareRoutine loaded.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIStampViewController : MonoBehaviour
{
    /// <summary>
    /// Upper bound on live stamp message objects; once the list exceeds it, CreateStampMessage
    /// destroys the oldest one.
    /// </summary>
    private const int MaxStampLogCount = 20;

    /// <summary>
    /// スタンプパネルの開閉ボタン
    /// </summary>
    public Button ExecutionButton;

    /// <summary>
    /// Fetched from ExecutionButton on first use and cached, so OnShow and OnHide can swap the open
    /// and close sprites.
    /// </summary>
    private Image _buttonImage;

    private Image ButtonImage
    {
        get
        {
            return _buttonImage ?? (_buttonImage = ExecutionButton.GetComponent<Image>());
        }
    }

    /// <summary>
    /// Becomes true when OnShow completes and false when OnHide completes; the button click uses it
    /// to choose which coroutine to start.
    /// </summary>
    private bool _isShow;

    /// <summary>
    /// 自身のスクロールビュー
    /// </summary>
    public UIScrollViewController ScrollView;

    /// <summary>
    /// スタンプパネルのPrefab
    /// </summary>
    public GameObject StampSheetPrefab;

    /// <summary>
    /// スタンプメッセージのPrefab
    /// </summary>
    public GameObject StampMessagePrefab;

    public RectTransform StampMessageRectTransform; // Inspectorから設定

    /// <summary>
    /// UIの準備が完了しているか
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// 実行可能か
    /// </summary>
    public bool CanExecute { get; private set; }

    public Sprite OpenButtonSprite;

    public Sprite CloseButtonSprite;

    /// <summary>
    /// 表示されているスタンプ
    /// </summary>
    private readonly Dictionary<
        Tuple<StampCategoryType, string>,
        Sprite
        > _stamps = new Dictionary<
            Tuple<StampCategoryType, string>,
            Sprite
        >();

    /// <summary>
    /// 表示されたスタンプオブジェクトのリスト
    /// </summary>
    private readonly List<GameObject> _stampObjectList = new List<GameObject>();

    /// <summary>
    /// Wires the button and the scroll view once at startup; each subscription ends when this
    /// component is destroyed.
    /// </summary>
    private IEnumerator Start()
    {
        var animator = ExecutionButton.GetComponent<Animator>();

        ExecutionButton
            .OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                animator.SetTrigger("KeyUp");
            });

        // Because _isShow changes only when a coroutine finishes, the choice follows the last
        // completed open or close.
        ExecutionButton
            .OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                StartCoroutine((_isShow) ? OnHide() : OnShow());
            },
            ex => { });

        // The anonymous type compares by value, so ObserveEveryValueChanged emits only when
        // IsDragging or IsMoving flips; values that OnShow and OnHide set on CanExecute therefore
        // hold until the next such change.
        ScrollView
            .ObserveEveryValueChanged(x => new { IsDragging = x.IsDragging.Value, IsMoving = x.IsMoving.Value })
            .TakeUntilDestroy(this)
            .Subscribe(x =>
            {
                CanExecute = !x.IsDragging && !x.IsMoving;
            },
            ex => { });

        yield break;
    }

    /// <summary>
    /// スタンプパネルを開く演出のコルーチン
    /// </summary>
    public IEnumerator OnShow()
    {
        // Switches to the close sprite and blocks execution for the length of the animation.
        ButtonImage.sprite = CloseButtonSprite;
        CanExecute = false;

        // The parent container must be active before scaling, since Create and OnHide leave it
        // inactive.
        ScrollView.transform.parent.gameObject.SetActive(true);
        ScrollView.ScrollViewDotGroup.SetActive(true);

        var startTime = Time.time;
        var currentTime = Time.time;
        var duration = 0.25f; // アニメーションの所要時間

        IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseInCubic);
        // Starts collapsed to zero height so the panel grows from nothing.
        ScrollView.ScrollViewContent.transform.localScale = new Vector3(1f, 0f);
        while (currentTime < startTime + duration)
        {
            // Elapsed time is accumulated from Time.deltaTime; e.g., 0.125 s into the 0.25 s run
            // gives a percentage of 0.5 for the easing function.
            var percentage = (currentTime - startTime) / duration;
            var scale = easingFunction.Calculate(0f, 1f, percentage);
            ScrollView.ScrollViewContent.transform.localScale = new Vector3(1f, scale);
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop stops before the percentage reaches 1, so full scale is set explicitly.
        ScrollView.ScrollViewContent.transform.localScale = new Vector3(1f, 1f);

        CanExecute = true;
        _isShow = true;
    }

    /// <summary>
    /// スタンプパネルを閉じる演出のコルーチン
    /// </summary>
    public IEnumerator OnHide()
    {
        // While the scroll view is still moving, the close is skipped entirely, and the sprite,
        // CanExecute and _isShow stay unchanged.
        if (ScrollView.IsMoving.Value)
        {
            yield break;
        }

        ButtonImage.sprite = OpenButtonSprite;
        CanExecute = false;
        ScrollView.ScrollViewDotGroup.SetActive(false);

        var startTime = Time.time;
        var currentTime = Time.time;
        var duration = 0.25f; // アニメーションの所要時間

        IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutCubic);
        while (currentTime < startTime + duration)
        {
            var percentage = (currentTime - startTime)/duration;
            // Mirrors OnShow with the range reversed, shrinking the height from 1 toward 0.
            var scale = easingFunction.Calculate(1f, 0f, percentage);
            ScrollView.ScrollViewContent.transform.localScale = new Vector3(1f, scale);
            currentTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to zero height because the loop ends short of the last step, then the container is
        // deactivated.
        ScrollView.ScrollViewContent.transform.localScale = new Vector3(1f, 0f);

        ScrollView.transform.parent.gameObject.SetActive(false);

        _isShow = false;
    }

    /// <summary>
    /// スクロールビューを生成
    /// </summary>
    public IEnumerator Create()
    {
        // Each enum value becomes one sheet, in the order Enum.GetValues returns them.
        var categories = Enum.GetValues(typeof (StampCategoryType))
            .Cast<StampCategoryType>();
        // The object is activated before any coroutine starts, because Unity cannot start
        // coroutines on an inactive GameObject.
        gameObject.SetActive(true);

        yield return BattleYielders.WaitForEndOfFrame();

        // The sheets show the loaded stamp images, so the stamps are loaded first.
        yield return StartCoroutine(PrepareRoutine());

        // Each sheet prefab receives this controller and its category value through SetData.
        yield return StartCoroutine(ScrollView.CreateScrollView(
            categories,
            StampSheetPrefab,
            (targetObject, data, index) =>
            {
                var stampSheetController = targetObject.GetComponent<StampSheetPrefabController>();
                stampSheetController.SetData(this, data);
            },
            ScrollViewType.Horizontal));

        // The scroll view's CanvasGroup is shown while its parent is switched off, so the panel
        // stays closed until the button runs OnShow; IsReady turns true only after all of this.
        var canvasGroup = ScrollView.GetComponent<CanvasGroup>();
        canvasGroup.Show();
        ScrollView.transform.parent.gameObject.SetActive(false);
        IsReady = true;
    }

    /// <summary>
    /// スタンプの画像を取得
    /// </summary>
    public bool TryGetStamp(StampCategoryType category, int stampId, out Sprite sprite)
    {
        // A lookup succeeds only when the id's decimal text equals an AssetName that
        // PrepareRoutine stored for that category; e.g., id 3 matches only an asset named "3".
        var key = Tuple.Create(category, stampId.ToString());

        if (_stamps.ContainsKey(key))
        {
            sprite = _stamps[key];
            return true;
        }

        sprite = null;
        return false;
    }

    /// <summary>
    /// Loads stamp sprites one at a time. Each failed load is retried with growing waits, and after
    /// repeated failures the routine waits on an error notice until the user picks retry.
    /// </summary>
    private IEnumerator PrepareRoutine()
    {
        var time = Time.realtimeSinceStartup;

        // 当面スタンプパネルは全キャラ分表示するので取得はまとめて
        foreach (
            var category in ((StampCategoryType[])Enum.GetValues(typeof (StampCategoryType))))
        {
            var unboxedCategory = category;
            // Bundle numbers 1 to 10 are requested for every category; OnDestroy unloads the same
            // range.
            var assetBundleStructs
                = Enumerable.Range(1, 10)
                    .Select(x => BattleAssetBundle.GetStampAssetBundlePath(unboxedCategory, x))
                    .ToArray();

            for (var i = 0; i < assetBundleStructs.Length; i++)
            {
                var index = i;
                var isSucceed = false;
                var retryCount = 0;

                while (!isSucceed)
                {
                    // The wait is retryCount squared in seconds: 1 s, 4 s and 9 s before the
                    // second, third and fourth attempts.
                    if (retryCount > 0)
                    {
                        // 連続でエラーになった回数に応じて待ち時間を増やす
                        var waitSeconds = Mathf.Pow(retryCount, 2)*1;
                        yield return BattleYielders.WaitForSeconds(waitSeconds);
                    }

                    // On success the sprite is stored under its category and asset name and the
                    // loop ends; on failure retryCount goes up.
                    yield return StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(
                        assetBundleStructs[index],
                        sprite =>
                        {
                            _stamps.Add(
                                Tuple.Create(unboxedCategory, assetBundleStructs[index].AssetName),
                                sprite);
                            isSucceed = true;
                        },
                        () =>
                        {
                            retryCount++;
                            isSucceed = false;
                        }));

                    // After one to three failures the loop goes straight back to another attempt;
                    // after the fourth failure the error notice path below runs.
                    if (retryCount <= 3)
                    {
                        continue;
                    }

                    // ここからエラーダイアログ
                    var isClicked = false;

                    // Polls every 0.2 s and opens a notice only when none is showing and the
                    // battle has no network error. Pressing retry resets retryCount, so the next
                    // attempt runs with no delay and again gets three quick retries.
                    while (!isClicked)
                    {
                        if (!isClicked &&
                            !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf &&
                            !SingletonMonoBehaviour<BattleManager>.Instance.Battle.HasNetworkError)
                        {
                            // ロード中画面をここで閉じておかないと1回目だけ閉じられる
                            GlobalNavigatorController.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort(
                                "エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                                "リトライ",
                                () =>
                                {
                                    retryCount = 0;
                                    isClicked = true;
                                    GlobalNavigatorController.Instance.StartLoading();
                                });
                        }

                        yield return BattleYielders.WaitForSeconds(0.2f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unloads the stamp bundle paths for numbers 1 to 10 of each category, mirroring
    /// PrepareRoutine, with true passed to UnloadAssetBundle.
    /// </summary>
    private void OnDestroy()
    {
        foreach (
            var category in ((StampCategoryType[])Enum.GetValues(typeof (StampCategoryType))))
        {
            var unboxedCategory = category;
            Enumerable.Range(1, 10)
                .Select(x => BattleAssetBundle.GetStampAssetBundlePath(unboxedCategory, x))
                .ForEach(x => AssetBundleManager.UnloadAssetBundle(x.AssetBundlePath, true));
        }
    }

    /// <summary>
    /// 送られたスタンプを表示し、表示後はスタンプログへ移す
    /// </summary>
    public void CreateStampMessage(int userId, string userName, StampCategoryType category, int stampId)
    {
        Sprite sprite;
        // Stamps that are not in the loaded set are dropped without any message.
        if (!TryGetStamp(category, stampId, out sprite))
        {
            return;
        }

        // Parented under StampMessageRectTransform with worldPositionStays false, so the prefab
        // keeps its local layout.
        var stampObject = Instantiate(StampMessagePrefab, StampMessageRectTransform, false);
        var controller = stampObject.GetComponent<StampMessagePrefabController>();
        controller.SetSprite(sprite, userName);

        // The log keeps the newest MaxStampLogCount stamps; older ones are removed.
        _stampObjectList.Add(stampObject);
        // E.g., the 21st message raises the count to 21, so the first entry is destroyed and the
        // list returns to 20.
        if (_stampObjectList.Count > MaxStampLogCount)
        {
            Destroy(_stampObjectList[0]);
            _stampObjectList.RemoveAt(0);
        }

        // Runs the show coroutine and then the hide coroutine in sequence, ignoring errors; AddTo
        // ties the subscription to stampObject, so destroying a trimmed message also stops its
        // animation.
        Observable.FromCoroutine<Unit>((observer, cancel) => controller.OnShowAsync(observer, cancel))
            .SelectMany(_ => Observable.FromCoroutine<Unit>((observer, cancel) => controller.OnHideAsync(observer, cancel, userId, userName)))
            .Subscribe(_ => { }, ex => { })
            .AddTo(stampObject);
    }
}
