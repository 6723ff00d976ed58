/*
 * Plays the chase-success effect and then returns it to the spawner's pool. OnShow chains three
 * stages: a fade-in that runs an alpha fade and a scale-up side by side, an idle wait, and a
 * fade-out that runs an alpha fade and an upward move side by side. Each stage starts only after
 * both halves of the previous one have finished. When the chain ends, whether normally or with an
 * error, the battle's chase-chance flag is cleared, the object is deactivated and it is handed
 * back with AddUsedSuccess. Every coroutine steps once per frame by deltaTime and snaps to its end
 * value before reporting.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;

/// <summary>
/// 特別チェイスアクション成功のパーティクル
/// </summary>
public class ChaseSuccessController : MonoBehaviour
{
    /// <summary>
    /// FadeInTime and FadeOutTime also set the durations of the move and scale coroutines, so the
    /// upward move lasts 0.25 s and the scale-up lasts 0.3 s.
    /// </summary>
    const float FadeInTime = 0.25f;
    const float FadeOutTime = 0.3f;
    const float IdleTime = 0.8f;

    const float ShowAlpha = 1f;
    const float HideAlpha = 0f;

    public SpriteRenderer SelfSpriteRenderer;

    /// <summary>
    /// Upward rise applied during the fade-out stage.
    /// </summary>
    readonly Vector3 _fadeOutPositionOffset = new Vector3(0, 0.6f);

    IObservable<Unit[]> FadeInAsync()
    {
        // WhenAll waits for both coroutines, so this stage lasts the longer of the 0.25 s alpha
        // fade and the 0.3 s scale-up.
        return Observable.WhenAll(Observable.FromCoroutine<Unit>(observer => FadeAsync(observer, EaseType.EaseInQuart, HideAlpha, ShowAlpha, FadeInTime)),
                Observable.FromCoroutine<Unit>(ScaleToUpAsync));
    }

    IObservable<Unit[]> FadeOutAsync()
    {
        // Here the alpha fade takes 0.3 s and the move 0.25 s, so the stage ends after 0.3 s.
        return Observable.WhenAll(Observable.FromCoroutine<Unit>(observer => FadeAsync(observer, EaseType.EaseInQuart, ShowAlpha, HideAlpha, FadeOutTime)),
                Observable.FromCoroutine<Unit>(OnMoveUpAsync));
    }

    IEnumerator OnMoveUpAsync(IObserver<Unit> observer)
    {
        // If the object is destroyed, Unity's check on transform fails and the coroutine ends
        // without calling the observer.
        if (!transform)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;
        var startPosition = transform.position;
        // For example, a start at y = 1.0 ends at y = 1.6, with x unchanged.
        var endPosition = startPosition + _fadeOutPositionOffset;

        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        while (currentTime < startTime + FadeInTime)
        {
            try
            {
                var percentage = (currentTime - startTime) / FadeInTime;

                var positionY = easingFunction.Calculate(startPosition.y, endPosition.y, percentage);
                // The loop writes only x and y, so z is 0 during the move until the final
                // assignment restores the starting z.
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

        if (transform)
        {
            transform.position = endPosition;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    IEnumerator ScaleToUpAsync(IObserver<Unit> observer)
    {
        if (!transform)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;

        var scaleEasingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);

        // Grows from zero up to whatever local scale the object has when the coroutine starts.
        var startScale = Vector3.zero;
        var toScale = transform.localScale;

        while (currentTime < startTime + FadeOutTime)
        {
            try
            {
                var percentage = (currentTime - startTime) / FadeOutTime;

                var scaleX = scaleEasingFunction.Calculate(startScale.x, toScale.x, percentage);
                var scaleY = scaleEasingFunction.Calculate(startScale.y, toScale.y, percentage);
                // z is held at startScale.z, which is 0.
                transform.localScale = new Vector3(scaleX, scaleY, startScale.z);

                currentTime += Time.deltaTime;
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

    IEnumerator FadeAsync(IObserver<Unit> observer, EaseType easeType, float start, float end, float time)
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(easeType);
        // The start alpha is applied before the first frame, so the sprite begins at the fade's
        // starting value.
        SetAlpha(start);

        while (currentTime < startTime + time)
        {
            try
            {
                // For example, 0.125 s into the 0.25 s fade-in gives a percentage of 0.5, eased
                // between alpha 0 and 1.
                var percentage = (currentTime - startTime) / time;
                var alpha = easingFunction.Calculate(start, end, percentage);

                SetAlpha(alpha);

                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        // Snaps to the exact end alpha, because the loop stops short of a percentage of 1.
        SetAlpha(end);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    void SetAlpha(float alpha)
    {
        // Skips the write when the renderer is unassigned or destroyed.
        if (!SelfSpriteRenderer)
        {
            return;
        }

        // Keeps the current RGB and replaces only the alpha.
        SelfSpriteRenderer.color = new Color(SelfSpriteRenderer.color.r, SelfSpriteRenderer.color.g, SelfSpriteRenderer.color.b, alpha);
    }

    /// <summary>
    /// 演出中のエラー時にチェイスチャンスを終えて再利用キューに戻す
    /// </summary>
    /// <param name="ex"></param>
    void OnPlayError(Exception ex)
    {
        // Checks that the battle manager and spawner exist before touching them, whereas
        // OnPlayCompleted assumes both do.
        if (SingletonMonoBehaviour<BattleManager>.Exists && SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction != null)
        {
            SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.IsChanceChaseAction = false;
        }

        gameObject.SetActive(false);

        if (SingletonMonoBehaviour<ChaseActionSpawner>.Exists)
        {
            SingletonMonoBehaviour<ChaseActionSpawner>.Instance.AddUsedSuccess(this);
        }
    }

    /// <summary>
    /// 演出終了時にチェイスチャンスを終えて再利用キューに戻す
    /// </summary>
    void OnPlayCompleted()
    {
        SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.IsChanceChaseAction = false;
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ChaseActionSpawner>.Instance.AddUsedSuccess(this);
    }

    /// <summary>
    /// 成功演出: フェードイン、待機、フェードアウトの後に再利用キューに戻す
    /// </summary>
    public void OnShow()
    {
        // SelectMany starts each stage when the previous one emits: fade-in, then a 0.8 s timer,
        // then fade-out. AddTo disposes the chain when this object is destroyed.
        FadeInAsync()
            .SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(IdleTime)))
            .SelectMany(_ => FadeOutAsync())
            .Subscribe(_ => OnPlayCompleted(), OnPlayError)
            .AddTo(this);
    }
}
