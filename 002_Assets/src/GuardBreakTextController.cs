/*
 * Shows the guard break text at a given world position and hides it again. When the break has just
 * happened, OnShow plays two chained coroutine observables: an elastic swell of the x and y scale
 * up to 1.5 over 0.3 seconds, then an exponential return to 1 over 0.6 seconds. Otherwise the text
 * appears at its base size at once. Both a new show and OnHide first clear the shared
 * CompositeDisposable, which cancels a swell still running.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using EasingFunctions = Assets.Scripts.Core.EasingFunctions;

/// <summary>
/// GuardBreak演出用のScript
/// </summary>
public class GuardBreakTextController : MonoBehaviour
{
    private const float ScaleUpAnimation = 0.3f;
    private const float ScaleDownAnimation = 0.6f;
    private const float MaxScale = 1.5f;
    private const float BaseScale = 1;

    // SpriteRenderer
    private SpriteRenderer _sprite;

    // Animator
    private Animator _animator;

    /// <summary>
    /// Holds the running scale chain, so a new OnShow or OnHide can cancel it.
    /// </summary>
    readonly CompositeDisposable _disposable = new CompositeDisposable();

    private void Awake()
    {
        _sprite = GetComponentInChildren<SpriteRenderer>();
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 拡大アニメーション
    /// </summary>
    private IEnumerator ScaleToUpAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        if (!this.transform)
        {
            yield break;
        }

        // Scales x and y toward MaxScale while keeping z; after the loop the scale is left at the
        // last eased value, which is where the shrink starts.
        var startTime = Time.time;
        var currentTime = Time.time;
        var scaleEasingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.EaseOutElastic);
        var startScale = this.transform.localScale;
        var toScale = new Vector3(MaxScale, MaxScale, startScale.z);

        while (currentTime < startTime + ScaleUpAnimation)
        {
            // Stops early if cancelled; no OnNext is sent, so the shrink step never runs.
            if (cancel.IsCancellationRequested || !this.transform)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ScaleUpAnimation;
                var scaleX = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                var scaleY = scaleEasingFunction.Calculate(startScale.y, toScale.y, percentage);
                this.transform.localScale = new Vector3(scaleX, scaleY, startScale.z);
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

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 縮小アニメーション
    /// </summary>
    private IEnumerator ScaleToDownAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        if (!this.transform)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;
        // Eases from the current scale back to BaseScale and then sets it exactly, so after a
        // completed run x and y are 1.
        var scaleEasingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.EaseOutExpo);
        var startScale = this.transform.localScale;
        var toScale = new Vector3(BaseScale, BaseScale, startScale.z);

        while (currentTime < startTime + ScaleDownAnimation)
        {
            if (cancel.IsCancellationRequested || !this.transform)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ScaleDownAnimation;
                var scaleX = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                var scaleY = scaleEasingFunction.Calculate(startScale.y, toScale.y, percentage);
                this.transform.localScale = new Vector3(scaleX, scaleY, startScale.z);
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

        if (this.transform)
        {
            this.transform.localScale = toScale;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 表示する。ブレイクした瞬間なら拡大してから元の大きさに戻す
    /// </summary>
    public void OnShow(Vector3 position, bool isJustBreak)
    {
        // Cancels any earlier swell before moving the text, so an old chain cannot keep scaling
        // it.
        _disposable.Clear();
        transform.position = position;
        gameObject.SetActive(true);

        if (!isJustBreak)
        {
            // Resets x and y to base size, which also undoes a swell cut short by the Clear above.
            transform.localScale = new Vector3(BaseScale, BaseScale, transform.localScale.z);
            return;
        }

        // Errors are swallowed; the shrink starts only after the swell emits its value.
        Observable.FromCoroutine<Unit>(ScaleToUpAsync)
            .SelectMany(_ => Observable.FromCoroutine<Unit>(ScaleToDownAsync))
            .Subscribe(_ => { }, ex => { })
            .AddTo(_disposable);
    }

    public void OnHide()
    {
        if (_disposable != null)
        {
            _disposable.Clear();
        }

        this.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (_disposable != null)
        {
            _disposable.Dispose();
        }
    }
}
