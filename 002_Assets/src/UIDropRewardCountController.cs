/*
 * Counts and displays soul and treasure pickups during battle, starting from the values held in
 * the BattleDataHolder singleton. Each increment updates the two-digit label and plays a pop on
 * the matching icon: a scale-up to MaxScale followed by an elastic return to 1. The pop is built
 * from two coroutines chained as observables. Starting a new pop disposes the previous one for
 * that icon, which cancels its coroutines mid-animation.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIDropRewardCountController : MonoBehaviour
{
    /// <summary>
    /// Durations in seconds of the scale-up and the scale-down; MaxScale is the peak x and y scale.
    /// </summary>
    private const float FadeInTime = 0.08f;
    private const float FadeOutTime = 0.2f;
    private const float MaxScale = 1.8f;

    public int SoulCount { get; private set; }

    public Text SoulLabel;

    public int TresureCount { get; private set; }

    public Text TresureLabel;

    public RectTransform SoulImageTransform;

    public RectTransform TreasureImageTransform;


    void Awake()
    {
        // Counting continues from the totals held by the data holder, read here before any
        // increment.
        SoulCount = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.DisplaySoul;
        TresureCount = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.DisplayTreasure;

        SetSoulLabel();
        SetTreasureLabel();
    }

    void SetSoulLabel()
    {
        // Example: 7 shows "07" and 123 shows "123".
        SoulLabel.text = string.Format("{0:00}", SoulCount);
    }

    void SetTreasureLabel()
    {
        TresureLabel.text = string.Format("{0:00}", TresureCount);
    }

    private IDisposable _soulDisposable;

    public void IncrementSoulCount()
    {

        SoulCount += 1;
        SetSoulLabel();
        // Disposing the earlier pop sets its cancel token, so rapid pickups restart from the
        // current scale instead of running two pops at once.
        if (_soulDisposable != null)
        {
            _soulDisposable.Dispose();
        }
        // SelectMany starts the scale-down once the scale-up emits, and First completes after the
        // first value from the chain. If either step errors, the icon is left at MaxScale.
        _soulDisposable = Observable
            .FromCoroutine<Unit>((observer, cancel) => ScaleUpAsync(observer, cancel, SoulImageTransform))
            .SelectMany(Observable.FromCoroutine<Unit>((observer, cancel) => ScaleDownAsync(observer, cancel, SoulImageTransform)))
            .First()
            .Subscribe(
                _ =>
                {
                },
                ex =>
                {
                    if (SoulImageTransform)
                    {
                        SoulImageTransform.localScale = new Vector3(MaxScale, MaxScale, SoulImageTransform.localScale.z);
                    }
                });
    }

    private IDisposable _treasureDisposable;

    public void IncrementTresureCount()
    {

        TresureCount += 1;
        SetTreasureLabel();
        if (_treasureDisposable != null)
        {
            _treasureDisposable.Dispose();
        }
        // Plays the same pop sequence on the treasure icon.
        _treasureDisposable = Observable
            .FromCoroutine<Unit>((observer, cancel) => ScaleUpAsync(observer, cancel, TreasureImageTransform))
            .SelectMany(Observable.FromCoroutine<Unit>((observer, cancel) => ScaleDownAsync(observer, cancel, TreasureImageTransform)))
            .First()
            .Subscribe(
                _ =>
                {
                },
                ex =>
                {
                    if (TreasureImageTransform)
                    {
                        TreasureImageTransform.localScale = new Vector3(MaxScale, MaxScale, TreasureImageTransform.localScale.z);
                    }
                });
    }

    /// <summary>
    /// Shared by both icons. Unity's destroyed-object check ends the coroutine at once, with no
    /// notification, if the transform is gone.
    /// </summary>
    IEnumerator ScaleUpAsync(IObserver<Unit> observer, CancellationToken cancel, Transform rectTransform)
    {
        if (!rectTransform)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;
        var scaleEasingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutCubic);
        var startScale = rectTransform.localScale;
        var toScale = new Vector3(MaxScale, MaxScale, startScale.z);

        while (currentTime < startTime + FadeInTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }
            // Example: 0.04 seconds in, the percentage is 0.04 / 0.08 = 0.5. currentTime advances
            // by Time.deltaTime, so the pop follows scaled game time.
            var percentage = (currentTime - startTime)/FadeInTime;
            try
            {
                var scale = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                rectTransform.localScale = new Vector3(scale, scale, startScale.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // An easing or transform error is passed to the observer, which ends the chain.
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }
        // The last loop frame stops short of 1, so the end scale is set explicitly once the time
        // is up.
        if (rectTransform)
        {
            rectTransform.localScale = toScale;
        }
        // This OnNext is what lets the chained scale-down start.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Mirrors ScaleUpAsync, easing from the current scale back to 1 over FadeOutTime with an
    /// elastic curve; a cancel exits without emitting.
    /// </summary>
    IEnumerator ScaleDownAsync(IObserver<Unit> observer, CancellationToken cancel, Transform rectTransform)
    {
        if (!rectTransform)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;
        var scaleEasingFunction = EasingFunctionFactory.Create(EaseType.EaseOutElastic);
        var startScale = rectTransform.localScale;
        var toScale = new Vector3(1.0f, 1.0f, startScale.z);

        while (currentTime < startTime + FadeOutTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }
            var percentage = (currentTime - startTime)/FadeOutTime;
            try
            {
                var scale = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                rectTransform.localScale = new Vector3(scale, scale, startScale.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        if (rectTransform)
        {
            rectTransform.localScale = toScale;
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

}
