/*
 * Shows the battle's gold total as a six-digit counter and plays a grow-then-shrink pulse on an
 * image for each gain. AddGold queues each gain, and a single coroutine runner works through that
 * queue. For the gain at the head, the runner counts the label up over IncrementTime and only then
 * removes it, so gains count in arrival order and each starts from the total the one before it
 * reached. The pulse runs separately: each gain cancels the running pulse and starts a new
 * scale-up to MaxScale chained into a scale-down to 1. Every subscription goes into _disposable,
 * which OnDestroy disposes to stop any running animation.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UniRx; // Unity上での非同期処理を書きやすくするライブラリ
using UnityEngine;
using UnityEngine.UI;
using EasingFunctions = Assets.Scripts.Core.EasingFunctions;

/// <summary>
/// バトル中のゴールド量を管理するクラス。
/// 獲得ゴールドに応じた、本体の拡大と数字のインクリメントを担う。
/// </summary>
public class UIGoldCountController : MonoBehaviour
{
    /// <summary>
    /// スケール拡大時間(秒)
    /// </summary>
    private const float ScaleUpTime = 0.08f;

    /// <summary>
    /// スケール縮小時間(秒)
    /// </summary>
    private const float ScaleDownTime = 0.2f;

    /// <summary>
    /// ゴールド表示インクリメント時間(秒)
    /// </summary>
    private const float IncrementTime = 0.28f;

    /// <summary>
    /// ゴールド拡大時の拡大係数上限値
    /// </summary>
    private const float MaxScale = 1.8f;

    /// <summary>
    /// ゴールドテキスト
    /// </summary>
    public Text GoldLabel;

    /// <summary>
    /// 拡大縮小を適用するUI画像のRectTransform
    /// </summary>
    public RectTransform ImageRectTransform;

    /// <summary>
    /// コンポーネント破棄時にdisposeを呼ぶ
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// 現在のゴールド数
    /// </summary>
    public int Gold { get; private set; }

    /// <summary>
    /// (Unity) GameObject生成時に実行される
    /// </summary>
    private void Awake()
    {
        // バトル開始時点で覚える表示用のゴールド数
        Gold = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.DisplayGold;
        // Writes the starting total at once, so the label is right before any gain arrives.
        SetGoldLabel();
    }

    /// <summary>
    /// ゴールドテキストを編集する
    /// </summary>
    private void SetGoldLabel()
    {
        if (!GoldLabel) return;
        // The 000000 format pads to at least six digits: 42 shows as 000042, while 1234567 keeps
        // all seven digits.
        GoldLabel.text = string.Format("{0:000000}", Gold);
    }

    /// <summary>
    /// 数え上げを待っている獲得ゴールド。先頭が数え上げ中
    /// </summary>
    private readonly System.Collections.Generic.Queue<int> _pendingGold = new System.Collections.Generic.Queue<int>();

    /// <summary>
    /// 実行中の拡大縮小
    /// </summary>
    private IDisposable _scaleSubscription;

    /// <summary>
    /// 獲得したゴールドを加算する。数え上げは先の分が終わってから順に行い、画像は獲得のたびに拡大してから縮小する
    /// </summary>
    public void AddGold(int addGold)
    {
        // The gain stays queued while it is counted; the runner removes it only after its count
        // has ended.
        _pendingGold.Enqueue(addGold);
        // Each count starts from the total the one before it reached, so no gain is lost.
        if (_pendingGold.Count == 1)
        {
            // A count of 1 means the queue was empty and no runner is active, so one is started
            // here; later gains just wait in the queue for that runner.
            Observable.FromCoroutine(IncrementPendingAsync).Subscribe().AddTo(_disposable);
        }

        // A new gain cuts the running scale-up short; the scale-down starts from that size.
        if (_scaleSubscription != null) _scaleSubscription.Dispose();
        // Disposing the previous subscription raises its cancel token, so the running scale
        // coroutine stops at its next check. SelectMany starts the scale-down only after the
        // scale-up emits, and the empty error handler drops any error.
        _scaleSubscription = Observable.FromCoroutine<Unit>((observer, cancel) => ScaleUpAsync(observer, cancel))
            .SelectMany(_ => Observable.FromCoroutine<Unit>((observer, cancel) => ScaleDownAsync(observer, cancel)))
            .Subscribe(_ => { }, ex => { })
            .AddTo(_disposable);
    }

    /// <summary>
    /// 待っている獲得ゴールドを順に数え上げる
    /// </summary>
    private IEnumerator IncrementPendingAsync()
    {
        while (_pendingGold.Count > 0)
        {
            // Peek keeps the gain in the queue while it counts, so AddGold sees a non-zero count
            // and starts no second runner. ToYieldInstruction(false) does not throw when a count
            // fails, so the loop still goes on to the next gain.
            yield return Observable.FromCoroutine<Unit>((observer, cancel) => IncrementAsync(observer, cancel, _pendingGold.Peek()))
                .ToYieldInstruction(false);
            _pendingGold.Dequeue();
        }
    }

    /// <summary>
    /// ゴールドテキストの数字を指定した数の分、60fpsの中でインクリメントさせる
    /// </summary>
    private IEnumerator IncrementAsync(IObserver<Unit> observer, CancellationToken cancel, int addGold)
    {
        var startTime = Time.time;
        // The clock is advanced by adding Time.deltaTime each frame instead of rereading
        // Time.time.
        var currentTime = Time.time;
        var easingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.Linear);

        // Both ends are read when this gain's count starts, after the previous gain has set its
        // final total.
        float fromValue = Gold;
        float toValue = Gold + addGold;

        // インクリメント処理
        while (currentTime < startTime + IncrementTime)
        {
            // On cancel the label keeps whatever in-between total it last showed, and nothing is
            // emitted.
            if (cancel.IsCancellationRequested) yield break;

            try
            {
                var percentage = (currentTime - startTime) / IncrementTime;
                // Linear interpolation truncated to int: starting from 100 with a gain of 50, at
                // 0.14 s into the 0.28 s run the percentage is 0.5 and Gold becomes 125.
                Gold = (int) easingFunction.Calculate(fromValue, toValue, percentage);
                SetGoldLabel();
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // 例外発生時(エラー系)はゴールドテキストの更新を諦めて、最終値をセットして終了する
                Gold = (int) toValue;
                SetGoldLabel();
                observer.OnError(ex);
                yield break;
            }

            // Waits one frame between steps.
            yield return null;
        }

        if (cancel.IsCancellationRequested) yield break;

        // 最終値をセットして終了
        Gold = (int) toValue;
        // Sets the exact end total, because the last step inside the loop always uses a percentage
        // below 1.
        SetGoldLabel();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// スケールを拡大させる
    /// </summary>
    private IEnumerator ScaleUpAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        // With no image assigned, the pulse ends at once without emitting.
        if (!ImageRectTransform) yield break;

        var startTime = Time.time;
        var currentTime = Time.time;
        var scaleEasingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.EaseInOutCubic);

        // Starting from the current scale lets an interrupted pulse grow from wherever the last
        // one left it, instead of jumping back to 1.
        var startScale = ImageRectTransform.localScale;
        var toScale = new Vector3(MaxScale, MaxScale, startScale.z);

        while (currentTime < startTime + ScaleUpTime)
        {
            if (cancel.IsCancellationRequested) yield break;

            try
            {
                var percentage = (currentTime - startTime) / ScaleUpTime;
                // Only the x component is eased, and it is applied to both x and y, so a
                // non-uniform start scale becomes uniform; z is kept.
                var scale = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                ImageRectTransform.localScale = new Vector3(scale, scale, startScale.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // 例外発生時(エラー系)は拡大を諦めて、最終値をセットして終了する
                ImageRectTransform.localScale = toScale;
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        if (cancel.IsCancellationRequested) yield break;

        // 最終値をセットして終了
        if (ImageRectTransform) ImageRectTransform.localScale = toScale;
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// スケールを縮小させる
    /// </summary>
    private IEnumerator ScaleDownAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        if (!ImageRectTransform) yield break;

        var startTime = Time.time;
        var currentTime = Time.time;
        var scaleEasingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.EaseOutElastic);

        var startScale = ImageRectTransform.localScale;
        // Shrinks from whatever scale the scale-up reached back to 1 on x and y.
        var toScale = new Vector3(1.0f, 1.0f, startScale.z);

        while (currentTime < startTime + ScaleDownTime)
        {
            if (cancel.IsCancellationRequested) yield break;

            try
            {
                var percentage = (currentTime - startTime) / ScaleDownTime;
                var scale = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                ImageRectTransform.localScale = new Vector3(scale, scale, startScale.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // 例外発生時(エラー系)は縮小を諦めて、最終値をセットして終了する
                ImageRectTransform.localScale = toScale;
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        if (cancel.IsCancellationRequested) yield break;

        // 最終値をセットして終了
        if (ImageRectTransform) ImageRectTransform.localScale = toScale;
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// (Unity) GameObject破棄前に実行される
    /// </summary>
    private void OnDestroy()
    {
        // Disposing the composite cancels every counting and scaling coroutine still running, so
        // none of them touches the label or the transform after destroy.
        if (_disposable != null) _disposable.Dispose();
    }
}
