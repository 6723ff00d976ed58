/*
 * Moves the second background image back and forth along a diagonal without end, on an object kept
 * alive across scene loads. Start records the image's resting local position and launches the
 * loop. Each pass of the coroutine eases the image 60 units up and right over two seconds, snaps
 * it to the end point, and eases it back over two more seconds. It then snaps it home and emits
 * once before completing, so RepeatSafe starts the next pass. Start, StartAnimation and
 * StopAnimation share one subscription handle, and disposing it cancels the running coroutine.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class Background : SingletonMonoBehaviour<Background>
{
    /// <summary>
    /// Seconds for each half of the loop rather than a speed, so one full out-and-back pass takes 4
    /// s.
    /// </summary>
    private const float AnimationSpeed = 2f;
    private const float SquareSize = 60f;

    public Image BackgroundImage1;
    public Image BackgroundImage2;
    public RectTransform BackgroundImage2RectTransform;

    /// <summary>
    /// Non-null while a loop is subscribed, and used by StartAnimation and StopAnimation as the
    /// running flag.
    /// </summary>
    IDisposable _animationDisposable;

    float _defaultLocalPositionX;
    float _defaultLocalPositionY;

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);

        // 初期値
        _defaultLocalPositionX = BackgroundImage2RectTransform.localPosition.x;
        _defaultLocalPositionY = BackgroundImage2RectTransform.localPosition.y;

        _animationDisposable = AnimationAsync()
            .RepeatSafe()
            .Subscribe();
    }

    public void StartAnimation()
    {
        // Guard keeps a second loop from running alongside the first and fighting over the same
        // position.
        if (_animationDisposable != null) { return; }

        _animationDisposable = AnimationAsync()
            .RepeatSafe()
            .Subscribe();
    }

    public void StopAnimation()
    {
        if (_animationDisposable == null) { return; }

        _animationDisposable.Dispose();
        // Clearing the handle is what lets a later StartAnimation subscribe again.
        _animationDisposable = null;
    }

    IObservable<Unit> AnimationAsync()
    {
        return UniRx.Observable.FromCoroutine<Unit>(Animation);
    }

    // Bソリッドを移動
    IEnumerator Animation(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        // Elapsed time is accumulated from Time.deltaTime rather than reread, so the first frame
        // gets percentage 0, and with AnimationSpeed 2 a frame 1 s in gets 0.5.
        var currentTime = Time.time;

        // 加速(Linear)
        var function = EasingFunctionFactory.Create(EaseType.Linear);

        // ease関数の始点
        var fromX = _defaultLocalPositionX;
        var toX = _defaultLocalPositionX + SquareSize;

        var fromY = _defaultLocalPositionY;
        var toY = _defaultLocalPositionY + SquareSize;

        while (currentTime < startTime + AnimationSpeed)
        {
            // Set once the subscription is disposed, which ends the coroutine with the image left
            // where it stands.
            if (cancel.IsCancellationRequested) { yield break; }

            var percentage = (currentTime - startTime) / AnimationSpeed;

            // イージングで算出した現在の値
            var currentX = function.Calculate(fromX, toX, percentage);
            var currentY = function.Calculate(fromY, toY, percentage);

            // 算出した現在の値で代入
            BackgroundImage2RectTransform.localPosition = new Vector3(currentX, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop exits with percentage still below 1, so the exact end point is assigned before
        // the return leg.
        BackgroundImage2RectTransform.localPosition = new Vector3(toX, toY);
        startTime = Time.time;
        currentTime = Time.time;

        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) { yield break; }

            var percentage = (currentTime - startTime) / AnimationSpeed;

            // イージングで算出した現在の値
            var currentX = function.Calculate(toX, fromX, percentage);
            var currentY = function.Calculate(toY, fromY, percentage);

            // 算出した現在の値で代入
            BackgroundImage2RectTransform.localPosition = new Vector3(currentX, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        BackgroundImage2RectTransform.localPosition = new Vector3(fromX, fromY);

        // Emitting and completing ends one pass, and RepeatSafe then subscribes again for the
        // next.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
