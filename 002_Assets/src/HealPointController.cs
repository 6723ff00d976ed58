/*
 * Displays a heal amount as text that fades in, holds, fades out and rises at the same time.
 * ShowHideAsync makes the canvas group transparent and writes the number. It then runs the fade-in
 * followed by the fade-out alongside the rise, each as a UniRx coroutine that emits one value and
 * completes. The fades share SelfCanvasGroup.alpha and the rise owns transform.position. Init
 * subscribes to the stream: on normal completion OnHideAsync calls HideCompleteAction, and on
 * error Init's handler calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class HealPointController : MonoBehaviour
{
    /// <summary>
    /// Alpha bounds for both fades: the fade-in eases from HideAlpha to ShowAlpha and the fade-out
    /// the other way.
    /// </summary>
    public const float ShowAlpha = 1.0f;
    public const float HideAlpha = 0.0f;
    /// <summary>
    /// Seconds per fade; WaitTime is the hold before fading out, and OnMoveUpAsync also uses its
    /// value as the rise height in world units.
    /// </summary>
    public const float AnimationTime = 0.5f;
    public const float WaitTime = 0.8f;

    public CanvasGroup SelfCanvasGroup;
    public Text HealPointText;

    readonly Color32 _color = new Color32(140, 245, 0, 255);

    /// <summary>
    /// 隠し終わったタイミングで呼ばれるAction
    /// </summary>
    public Action HideCompleteAction { get; set; }

    void OnEnable()
    {
        // 色を初期化できないのでOnEnableで初期化
        HealPointText.color = _color;
    }

    /// <summary>
    /// Alpha is set to transparent before the stream is built, so the fade-in starts from 0 even if
    /// an earlier run left another value.
    /// </summary>
    public IObservable<Unit[]> ShowHideAsync(int healPoint)
    {
        // 透明処理
        SelfCanvasGroup.alpha = HideAlpha;

        // 回復数反映
        HealPointText.text = healPoint.ToString();

        // SelectMany subscribes the hide coroutine once the show coroutine emits its single value,
        // so the fades run in sequence while the rise runs in parallel; WhenAll emits after both
        // branches finish. TakeUntilDisable ends the stream when this component is disabled,
        // cancelling coroutines still running.
        return Observable.WhenAll(
            Observable.FromCoroutine<Unit>((observer, cancel) => OnShowAsync(observer, cancel))
            .SelectMany(Observable.FromCoroutine<Unit>((observer, cancel) => OnHideAsync(observer, cancel))),
            Observable.FromCoroutine<Unit>((observer, cancel) => OnMoveUpAsync(observer, cancel))
        ).TakeUntilDisable(this);
    }

    /// <summary>
    /// Shows the number once; HideCompleteAction runs when it has faded, or at once if showing fails.
    /// </summary>
    public void Init(int healPoint)
    {
        // The empty OnNext handler is enough on success, since OnHideAsync itself invokes
        // HideCompleteAction after the fade-out.
        ShowHideAsync(healPoint).Subscribe(_ => { }, ex =>
        {
            if (HideCompleteAction != null)
            {
                HideCompleteAction();
            }
        });
    }

    /// <summary>
    /// Rises linearly by 0.8 over 1.8 s, which is 0.5 fade-in + 0.8 hold + 0.5 fade-out, so the
    /// rise spans the whole show-and-hide sequence.
    /// </summary>
    IEnumerator OnMoveUpAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var startPosition = transform.position;
        var endPosition = startPosition + new Vector3(0.0f, WaitTime);

        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

        while (currentTime < startTime + 1.8f)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                // Progress counts summed frame deltas rather than rereading the clock: 0.9 s in,
                // it is 0.5. The loop can end short of 1, so the snap after the loop sets the
                // exact end.
                var percentage = (currentTime - startTime) / 1.8f;
                var positionY = easingFunction.Calculate(startPosition.y, endPosition.y, percentage);
                // The two-argument Vector3 leaves z at 0 whatever z the object started with.
                transform.position = new Vector3(startPosition.x, positionY);

                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }
        // A cancelled run exits without OnNext or OnCompleted, so WhenAll never emits and
        // HideCompleteAction is not called.
        if (cancel.IsCancellationRequested || observer == null)
        {
            yield break;
        }

        if (transform)
        {
            transform.position = endPosition;
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Fades alpha from 0 to 1 with EaseInCubic, then emits once so SelectMany starts the hide.
    /// </summary>
    IEnumerator OnShowAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInCubic);

        while (currentTime < startTime + AnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / AnimationTime;
                var alpha = easingFunction.Calculate(HideAlpha, ShowAlpha, percentage);
                SelfCanvasGroup.alpha = alpha;

                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }
        if (cancel.IsCancellationRequested || observer == null)
        {
            yield break;
        }

        if (SelfCanvasGroup)
        {
            SelfCanvasGroup.alpha = ShowAlpha;
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Holds for WaitTime at full alpha, fades to 0 with EaseOutCubic, then calls
    /// HideCompleteAction before the stream's own completion.
    /// </summary>
    IEnumerator OnHideAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        yield return BattleYielders.WaitForSeconds(WaitTime);

        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutCubic);

        while (currentTime < startTime + AnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / AnimationTime;
                var alpha = easingFunction.Calculate(ShowAlpha, HideAlpha, percentage);
                SelfCanvasGroup.alpha = alpha;

                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        if (cancel.IsCancellationRequested || observer == null)
        {
            yield break;
        }

        if (SelfCanvasGroup)
        {
            SelfCanvasGroup.alpha = HideAlpha;
        }

        if (HideCompleteAction != null)
        {
            HideCompleteAction();
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
