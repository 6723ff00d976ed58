/*
 * Blinks a whole CanvasGroup by its alpha: it fades from 1 to 0, holds, fades back to 1 and holds,
 * with each step lasting AnimationSpeed, 2 seconds per cycle. StartAnimation stops any running
 * loop and subscribes to the Blink coroutine as a repeating observable; StopAnimation disposes it
 * and restores full opacity.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// Alpha値の点滅制御
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class BlinkWithAlphaController : MonoBehaviour
{
    /// <summary>
    /// アニメ再生時間
    /// </summary>
    private const float AnimationSpeed = 0.5f;

    /// <summary>
    /// 対象
    /// </summary>
    private CanvasGroup _target;

    /// <summary>
    /// アニメーションの管理用
    /// </summary>
    private IDisposable _animationDisposable;

    /// <summary>
    /// 初期化
    /// </summary>
    // ReSharper disable once UnusedMember.Local
    private void Awake()
    {
        // RequireComponent guarantees a CanvasGroup, so this lookup is not null.
        _target = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// アニメーション開始
    /// </summary>
    public void StartAnimation()
    {
        // Stopping first disposes any earlier subscription, so one loop at most drives the alpha.
        StopAnimation();
        _animationDisposable = AnimationAsync().RepeatSafe().Subscribe().AddTo(this);
    }

    /// <summary>
    /// アニメーション停止
    /// </summary>
    public void StopAnimation()
    {
        // When nothing is running, alpha is left unchanged rather than reset to 1.
        if (_animationDisposable == null)
        {
            return;
        }

        _animationDisposable.Dispose();
        _animationDisposable = null;

        _target.alpha = 1;
    }

    /// <summary>
    /// アニメーションイベントを作成
    /// </summary>
    /// <returns>アニメーションイベント</returns>
    private IObservable<Unit> AnimationAsync()
    {
        return Observable.FromCoroutine<Unit>(Blink);
    }

    /// <summary>
    /// 点滅
    /// </summary>
    /// <param name="observer">observer</param>
    /// <param name="cancel">キャンセルトークンを受け取ります。</param>
    /// <returns>enumerator</returns>
    private IEnumerator Blink(IObserver<Unit> observer, CancellationToken cancel)
    {
        _target.alpha = 1;

        var function = EasingFunctionFactory.Create(EaseType.Linear);

        // 点滅・FadeIn
        var startTime = Time.time;
        var currentTime = Time.time;

        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            // Progress is summed frame time over AnimationSpeed, starting at 0; the loop ends
            // before 1, so alpha is set to 0 exactly after the loop.
            var percentage = (currentTime - startTime) / AnimationSpeed;
            var alpha = function.Calculate(1, 0, percentage);
            _target.alpha = alpha;

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Checked again after the loop, because the subscription may be disposed during the final
        // yield.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        _target.alpha = 0;

        yield return new WaitForSeconds(AnimationSpeed);

        // 点滅・FadeOut
        startTime = Time.time;
        currentTime = Time.time;

        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var alpha = function.Calculate(0, 1, percentage);
            _target.alpha = alpha;

            currentTime += Time.deltaTime;
            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        _target.alpha = 1;

        yield return new WaitForSeconds(AnimationSpeed);

        // 終了
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
