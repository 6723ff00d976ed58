/*
 * Loops a blink on a button: the image fades in while the label turns from yellow to black, holds,
 * then fades back out. StartAnimation wraps the Blink coroutine as an observable that repeats
 * after each finished cycle and keeps its subscription in one CompositeDisposable; StopAnimation
 * disposes that subscription and restores the hidden image with yellow text. One cycle is four
 * AnimationSpeed steps, 2 seconds in total: fade in, hold, fade out, hold.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点滅ボタン制御
/// </summary>
public class BlinkButtonController : MonoBehaviour
{
    /// <summary>
    /// アニメ再生時間
    /// </summary>
    private const float AnimationSpeed = 0.5f;

    /// <summary>
    /// 点滅対象
    /// </summary>
    public Image BlinkImage;

    /// <summary>
    /// テキスト
    /// </summary>
    public Text SelfText;

    /// <summary>
    /// 管理
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// 表示色
    /// </summary>
    private readonly Color _showColor = new Color(255, 255, 255, 1);

    /// <summary>
    /// 非表示色
    /// </summary>
    private readonly Color _hideColor = new Color(255, 255, 255, 0);

    /// <summary>
    /// アニメーション開始
    /// </summary>
    public void StartAnimation()
    {
        // The previous subscription is disposed first, so two loops never write the colours at
        // once.
        DisposeAndNew();
        // RepeatSafe subscribes again after each completed cycle, and AddTo also ends the loop
        // when this GameObject is destroyed.
        _disposable.Add(AnimationAsync().RepeatSafe().Subscribe().AddTo(this));
    }

    /// <summary>
    /// アニメーション停止
    /// </summary>
    public void StopAnimation()
    {
        // After disposal the image is left hidden and the text yellow, which is also the state
        // each cycle starts from.
        DisposeAndNew();

        BlinkImage.color = _hideColor;
        SelfText.color = Color.yellow;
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
        // Each cycle resets to the hidden state, so a restart after a stop begins from the same
        // colours.
        BlinkImage.color = _hideColor;
        SelfText.color = Color.yellow;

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

            // Progress comes from summed frame deltas: the first frame is at 0, and the loop ends
            // before reaching 1, so the final colour is set after the loop.
            var percentage = (currentTime - startTime) / AnimationSpeed;
            var imageAlpha = function.Calculate(0, 1, percentage);
            var textColor = Color.Lerp(Color.yellow, Color.black, percentage);

            BlinkImage.color = new Color(255, 255, 255, imageAlpha);
            SelfText.color = textColor;

            currentTime += Time.deltaTime;
            yield return null;
        }
        // Cancellation is checked again after the loop, because disposal can happen during the
        // last frame's yield.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        BlinkImage.color = _showColor;
        SelfText.color = Color.black;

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
            var imageAlpha = function.Calculate(1, 0, percentage);
            var textColor = Color.Lerp(Color.black, Color.yellow, percentage);

            BlinkImage.color = new Color(255, 255, 255, imageAlpha);
            SelfText.color = textColor;

            currentTime += Time.deltaTime;
            yield return null;
        }
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        BlinkImage.color = _hideColor;
        SelfText.color = Color.yellow;

        yield return new WaitForSeconds(AnimationSpeed);

        // 終了
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 破棄
    /// </summary>
    private void DisposeAndNew()
    {
        // Clear, not Dispose, is used: Clear disposes and removes the subscriptions but keeps the
        // container usable for the next Add.
        if (_disposable.Count == 0)
        {
            return;
        }

        _disposable.Clear();
    }
}
