/*
 * Runs the exclamation mark shown during a chase chance. OnShow bounces its scale up and then
 * hands control to the Animator. OnHideAsync shrinks it over five seconds while draining the
 * battle's chase rest time, stopping early on cancellation or when the attack ends. On every exit,
 * including errors, it runs the completion callback, hides the mark and returns it to the
 * spawner's pool. A subscription made on each enable ties the animation-start event to a sound
 * effect.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// 特別チェイスアクションビックリマーク
/// </summary>
public class ChaseExclamationController : ObservableTriggerBase
{
    /// <summary>
    /// Full scale that the mark grows to and shrinks from; HideRate is the hidden scale.
    /// </summary>
    const float ShowRate = 0.8f;
    const float HideRate = 0f;

    public Animator SelfAnimator;
    public SpriteRenderer ExclamationSprite;

    Subject<Unit> _onAnimationStart;

    public IObservable<Unit> OnAnimationStartAsObservable()
    {
        // The subject is created lazily, so a subscriber and OnAnimationStart always share one
        // instance once either has run.
        return _onAnimationStart ?? (_onAnimationStart = new Subject<Unit>());
    }

    void OnEnable()
    {
        // アニメーションが有効だとスポーン時にshowアニメも発火してしまうので無効化し、次のフレームで有効する
        SelfAnimator.enabled = false;

        // A fresh subscription is made on each enable, and the previous one ended at disable, so a
        // pooled mark plays one sound per event.
        OnAnimationStartAsObservable().TakeUntilDisable(this)
            .Subscribe(x =>
            {
                // このスクリプトが無効化されたら勝手に購読解除される
                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionExclamationSe();
            }, ex =>
            {
            });
    }

    void OnAnimationStart()
    {
        // Without a subject nobody has subscribed yet, so the event is dropped.
        if (_onAnimationStart != null)
        {
            _onAnimationStart.OnNext(Unit.Default);
        }
    }

    public IEnumerator OnShow()
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        const float scaleUpTime = 0.15f;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInBounce);
        // Time advances by deltaTime instead of rereading Time.time; for example, 0.075 s in gives
        // a percentage of 0.5 of the 0.15 s bounce toward 0.8.
        while (currentTime < startTime + scaleUpTime)
        {
            var percentage = (currentTime - startTime) / scaleUpTime;
            var scale = easingFunction.Calculate(HideRate, ShowRate, percentage);

            transform.localScale = new Vector3(scale, scale);

            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop exits before the percentage reaches 1, so the scale is snapped to the exact
        // full value.
        transform.localScale = new Vector3(ShowRate, ShowRate);

        // The Animator is switched on only now, after OnEnable turned it off.
        SelfAnimator.enabled = true; 
    }

    public IEnumerator OnHideAsync(IObserver<Unit> observer, CancellationToken cancel, Action completeAction)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        const float scaleDownTime = 5f;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutSine);
        while (currentTime < startTime + scaleDownTime)
        {
            if (cancel.IsCancellationRequested || SingletonMonoBehaviour<BattleManager>.Instance.IsAttackEnd)
            {
                break;
            }

            try
            {
                var percentage = (currentTime - startTime) / scaleDownTime;
                var scale = easingFunction.Calculate(ShowRate, HideRate, percentage);

                transform.localScale = new Vector3(scale, scale);

                var diff = Time.deltaTime;
                currentTime += diff;

                // Each frame's delta is subtracted from the chase rest time, so a full run removes
                // about five seconds.
                SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.DecrementRestTime(diff);
            }
            catch (Exception ex)
            {
                // The error path does the same cleanup as a normal exit and then reports the
                // exception instead of completing.
                if (completeAction != null)
                {
                    completeAction();
                }

                // Unity's bool check on this skips the cleanup when the object has already been
                // destroyed.
                if (this)
                {
                    transform.localScale = new Vector3(0f, 0f);
                    gameObject.SetActive(false);
                    SingletonMonoBehaviour<ChaseActionSpawner>.Instance.AddUsedObject(this);
                }

                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        // キャンセル後も消す
        if (completeAction != null)
        {
            completeAction();
        }

        if (this)
        {
            transform.localScale = new Vector3(0f, 0f);
            gameObject.SetActive(false);
            SingletonMonoBehaviour<ChaseActionSpawner>.Instance.AddUsedObject(this);
        }

        // A cancelled run still cleans up but emits neither OnNext nor OnCompleted, whereas an
        // early break because the attack ended does emit both.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
        if (_onAnimationStart != null)
        {
            // Completes the animation-start stream when the object is destroyed, so any remaining
            // subscribers finish.
            _onAnimationStart.OnCompleted();
        }
    }
}
