/*
 * Blinks a background canvas group for an idle alert. The alpha fades from 1 to 0.5 and back, 0.3
 * seconds each way, and then waits 0.1 seconds. UniRx repeats the cycle until StopAnimation
 * disposes the subscription or the object is destroyed. The fades use real time since startup, so
 * Unity's time scale does not slow them.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIMultiStayPrefabController : MonoBehaviour
{
    private readonly IEasingFunction Function = EasingFunctionFactory.Create(EaseType.Linear);
    private const float ChangeProcTime = 0.3f;
    public CanvasGroup BackGroundCanvasGroup;

    private IDisposable _disposableDot;

    /// <summary>
    /// 放置アラートの瞬きを、StopAnimation されるまで繰り返す
    /// </summary>
    public void StartAnimation()
    {
        // The empty handlers ignore values and errors, and AddTo ties the subscription to this
        // object's lifetime. Each call keeps only the newest handle.
        _disposableDot = Observable.FromCoroutine<Unit>(ChangeAlpha)
            .RepeatSafe()
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }

    /// <summary>
    /// The disposal runs on the enumerator's first step, so the caller must start or iterate it for
    /// the blink to stop.
    /// </summary>
    public IEnumerator StopAnimation()
    {
        if (_disposableDot == null)
        {
            yield break;
        }

        _disposableDot.Dispose();
        _disposableDot = null;
    }

    private IEnumerator ChangeAlpha(IObserver<Unit> observer, UniRx.CancellationToken cancel)
    {
        //瞬き
        var alphaStart = 1f;
        var alphaEnd = 0.5f;
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        while (currentTime < startTime + ChangeProcTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ChangeProcTime;
                BackGroundCanvasGroup.alpha = Function.Calculate(alphaStart, alphaEnd, percentage);
                // This sets currentTime to the current real time. For example, 0.15 seconds in,
                // the progress is 0.5 and the linear alpha is 0.75.
                currentTime += Time.realtimeSinceStartup - currentTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        startTime = Time.realtimeSinceStartup;
        currentTime = Time.realtimeSinceStartup;
        while (currentTime < startTime + ChangeProcTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ChangeProcTime;
                BackGroundCanvasGroup.alpha = Function.Calculate(alphaEnd, alphaStart, percentage);
                currentTime += Time.realtimeSinceStartup - currentTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        yield return BattleYielders.WaitForSeconds(0.1f);
        // Emitting a value and completing the cycle lets RepeatSafe resubscribe and start the next
        // blink.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
