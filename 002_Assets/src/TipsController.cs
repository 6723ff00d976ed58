/*
 * Pops up a battle tip from the quest's tips master, rocks its background back and forth until it
 * is hidden, then shrinks and destroys it. ShowTips fills in the title, content and icon, then
 * chains the scale-in coroutine into an endlessly repeated pair of opposite shakes and keeps the
 * subscription in _disposable. HideTips disposes that chain and starts the shrink, which ends by
 * destroying the game object.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TipsController : MonoBehaviour
{
    const float ShowScale = 1f; // TipsWidget を表示を始める大きさ（画像サイズ）
    const float HideScale = 0f; // TipsWidget を非表示を始める大きさ（画像サイズ）
    const float MinRotation = -0.2f; // 最小回転量
    const float MaxRotation = 0.2f; // 最大回転量

    const float ShowAnimationTime = 0.25f; // Tipsの表示時間
    const float HideAnimationTime = 0.25f; // Tipsの非表示時間
    const float ShakeAnimationTime = 0.2f; // Tipsの振動開始時間

    public RectTransform SelfRectTransform;
    public Text TitleText; // タイトル テキスト
    public Text ContentText; // コンテンツ テキスト
    public Sprite TipsImage; // Tips画像
    public Sprite StoryImage; // Story画像
    public Image Icon; // Tipsアイコン
    public GameObject BackGround; // TipsWindow背景 振動に使用(孫子オブジェクト)

    private IDisposable _disposable;

    public void ShowTips()
    {
        gameObject.SetActive(true);
        // Scale starts at 0; if there is no BattleDataHolder or no tips master, the window stays
        // active at scale 0 and nothing animates.
        SetScale(HideScale);

        if (!SingletonMonoBehaviour<BattleDataHolder>.Instance ||
            SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.QuestTipsMaster == null)
        {
            return;
        }

        QuestTipsMasterDto tipsMaster = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.QuestTipsMaster;
        // The title is wrapped in 【】 brackets.
        TitleText.text = string.Format("【{0}】", tipsMaster.Title);
        ContentText.text = tipsMaster.Content;
        // Story tips get StoryImage and every other type gets TipsImage. The show coroutine then
        // feeds a pair of shakes, -0.2 to 0.2 and back, that repeats until disposed.
        Icon.sprite = tipsMaster.TipsType == BattleConstBase.BattleTipsType.Story ? StoryImage : TipsImage;

        // ランダム振動
        var randomMotion = Observable.FromCoroutine<Unit>((observer, cancel) => OnShakeAsync(observer, cancel, MinRotation, MaxRotation))
            .SelectMany(Observable.FromCoroutine<Unit>((observer, cancel) => OnShakeAsync(observer, cancel, MaxRotation, MinRotation)))
            .First()
            .RepeatSafe();

        // 縮小(開始)→振動を無限ループ
        _disposable = Observable.FromCoroutine<Unit>(OnShowAsync)
            .SelectMany(randomMotion)
            .Subscribe(_ => { }, ex => { });
    }

    /// <summary>
    /// _disposable is null if ShowTips returned early or was never called. Otherwise disposing it
    /// cancels the running show or shake coroutine.
    /// </summary>
    public void HideTips()
    {
        if (_disposable != null)
        {
            _disposable.Dispose();
        }

        // The shrink runs as a coroutine on UIRootManager's singleton rather than on this
        // component.
        SingletonMonoBehaviour<UIRootManager>.Instance.StartCoroutine(OnHide());
    }

    /// <summary>
    /// Tips振動
    /// startVal、endValを入れ替えることでランダム振動が可能
    /// 初期値：-0.2減少、+0.2増加
    /// </summary>
    /// <param name="observer">通知を受け取るオブザーバー</param>
    /// <param name="cancel">キャンセル判定</param>
    /// <param name="startVal">振動開始値</param>
    /// <param name="endVal">振動終了値</param>
    /// <returns></returns>
    IEnumerator OnShakeAsync(IObserver<Unit> observer, CancellationToken cancel, float startVal, float endVal)
    {
        // The shake measures time with Time.realtimeSinceStartup, so unlike the show and hide
        // animations it ignores Time.timeScale.
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutSine);

        while (currentTime < startTime + ShakeAnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                // Cancel only breaks the loop, so OnNext and OnCompleted still run afterwards.
                break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ShakeAnimationTime;
                // The Z angle eases with EaseOutSine between the two values; from -0.2 to 0.2,
                // halfway through (0.1 s) it is already past 0.
                var rotat = easingFunction.Calculate(startVal, endVal, percentage);
                BackGround.transform.localRotation = Quaternion.Euler(0f, 0f, rotat);
                // This sets currentTime to the present real time, so progress is elapsed real
                // seconds divided by 0.2.
                currentTime += Time.realtimeSinceStartup - currentTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    IEnumerator OnShowAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);

        // Scale goes back to 0 so the grow always starts from nothing.
        SetScale(HideScale);

        while (currentTime < startTime + ShowAnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ShowAnimationTime;
                // Grows from 0 to 1 with EaseInOutBack over 0.25 s; for example, 0.125 s in gives
                // progress 0.5.
                var scale = easingFunction.Calculate(HideScale, ShowScale, percentage);
                SetScale(scale);

                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        // The final frame can fall short, so the scale is forced to exactly 1.
        SetScale(ShowScale);
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    IEnumerator OnHide()
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuint);

        SetScale(ShowScale);

        // The shrink has no cancel check or error handling; it eases from 1 to 0 with EaseOutQuint
        // over 0.25 s of scaled time.
        while (currentTime < startTime + HideAnimationTime)
        {
            var percentage = (currentTime - startTime) / HideAnimationTime;
            var scale = easingFunction.Calculate(ShowScale, HideScale, percentage);
            SetScale(scale);
            currentTime += Time.deltaTime;

            yield return null;
        }

        SetScale(HideScale);

        Object.Destroy(gameObject);
    }

    void SetScale(float scale)
    {
        // Skips when SelfRectTransform is unassigned or destroyed.
        if (!SelfRectTransform)
        {
            return;
        }

        SelfRectTransform.localScale = new Vector3(scale, scale, 1f);
    }
}
