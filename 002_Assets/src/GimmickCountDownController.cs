/*
 * Drives a pooled world-space countdown marker. It appears by scaling up from zero, flips from an
 * icon to a number balloon, shows a falling count, and then leaves by one of three exit
 * animations. Each animation is a coroutine that steps a timer by Time.deltaTime once per frame
 * and feeds its 0-to-1 progress to an easing function. OnEnable must run first, since it finds the
 * text, balloon, icon and canvas group that the rest use. Every exit clears the text, deactivates
 * the object and hands it back to StageGimmickSpawner for reuse.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GimmickCountDownController : MonoBehaviour
{
    private const float ShowRotation = 0.0f;
    private const float HideRotation = 90.0f;
    private const float ShowAlpha = 1.0f;
    private const float HideAlpha = 0.0f;
    private GameObject _icon;
    private GameObject _ballon;
    private Text _text;
    private CanvasGroup _selfCanvasGroup;

    private readonly Vector3 _baseScale = new Vector3(0.009f, 0.009f, 1.0f);
    private readonly Vector3 _failScale = new Vector3(0.018f, 0.018f, 1.0f);

    //MonoBehaviour------------------------------

    private void OnEnable()
    {
        // Takes the first Text among the children, inactive ones included, and treats its parent
        // as the balloon. The icon is the first child whose name differs from the balloon's, so
        // the two must not share a name.
        _text = GetComponentsInChildren<Text>(true).First();
        _text.font = SingletonMonoBehaviour<BattleResourceManager>.Instance.BurstRegularFont;
        _ballon = _text.transform.parent.gameObject;
        _icon = gameObject.GetChildren(true).First(x => x.name != _ballon.name);
        _selfCanvasGroup = GetComponent<CanvasGroup>();
        // Starts at zero scale with the icon showing, so OnShowAsync can grow it and
        // OnReverseAsync can later swap in the balloon. This also undoes the scale a previous exit
        // left behind when the object is reused.
        transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        _icon.SetActive(true);
        _ballon.SetActive(false);
    }

    //メソッド------------------------------

    public void UpdateCountText(float count)
    {
        //テキストが空か次の数値に更新する場合に更新する。
        if (string.IsNullOrEmpty(_text.text) || float.Parse(_text.text) > count)
        {
            // Only moves the shown count downward. With "3" shown, 2.7 gives "2" because the cast
            // truncates, a later 2.2 is ignored because 2 is not above it, and 1.9 gives "1". An
            // empty text, as every exit leaves it, accepts any value.
            _text.text = ((int)count).ToString();

        }
    }

    public void SetShowAlpha()
    {
        _selfCanvasGroup.alpha = ShowAlpha;
    }

    public void SetHideAlpha()
    {
        _selfCanvasGroup.alpha = HideAlpha;
    }

    public IEnumerator OnShowAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        // Without a CanvasGroup the coroutine ends at once and does not signal the observer.
        if (!_selfCanvasGroup)
        {
            yield break;
        }
        _selfCanvasGroup.alpha = ShowAlpha;

        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutQuadBack);

        // Progress comes from summed deltaTime rather than from re-reading Time.time. At 0.1 s
        // into the 0.35 s, progress is about 0.29.
        while (currentTime < startTime + 0.35f)
        {
            try
            {
                // Cancellation stops the animation where it is, with no snap to the base scale and
                // no call to the observer.
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }

                var percentage = (currentTime - startTime) / 0.35f;
                var scale = easingFunction.Calculate(0.0f, _baseScale.x, percentage);
                transform.localScale = new Vector3(scale, scale, transform.localScale.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // On an error the marker snaps to its resting size before the error goes to the
                // observer.
                if (transform)
                {
                    transform.localScale = _baseScale;
                }
                observer.OnError(ex);
                yield break;
            }
            // C# forbids yield return inside a try block that has a catch clause, so the per-frame
            // wait sits after it.
            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        // The loop stops short of progress 1, so the exact base scale is set here before the
        // observer gets one value and then completion.
        if (transform)
        {
            transform.localScale = _baseScale;
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    public IEnumerator OnHide()
    {
        // Over 0.35 s, fades alpha from 1 to 0 and shrinks the scale to zero, each with its own
        // easing.
        var startTime = Time.time;
        var currentTime = Time.time;
        var alphaFunction = EasingFunctionFactory.Create(EaseType.EaseOutSine);
        var scaleFunction = EasingFunctionFactory.Create(EaseType.EaseOutCirc);

        while (currentTime < startTime + 0.35f)
        {
            var percentage = (currentTime - startTime) / 0.35f;

            var alpha = alphaFunction.Calculate(ShowAlpha, HideAlpha, percentage);
            _selfCanvasGroup.alpha = alpha;

            var scale = scaleFunction.Calculate(_baseScale.x, Vector3.zero.y, percentage);
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);

            currentTime += Time.deltaTime;

            yield return null;
        }

        _selfCanvasGroup.alpha = HideAlpha;
        transform.localScale = Vector3.zero;
        // Clearing the text lets UpdateCountText accept any starting value when the pool reuses
        // this object.
        _text.text = string.Empty;
        gameObject.SetActive(false);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedCountDown(this);
    }

    public IEnumerator OnSuccess()
    {
        var startTime = Time.time;
        var currentTime = Time.time;

        var alphaFunction = EasingFunctionFactory.Create(EaseType.EaseOutSine);
        var scaleFunction = EasingFunctionFactory.Create(EaseType.EaseOutCirc);

        while (currentTime < startTime + 0.5f)
        {
            var percentage = (currentTime - startTime) / 0.5f;
            var alpha = alphaFunction.Calculate(ShowAlpha, HideAlpha, percentage);
            // Success grows the marker from 0.009 to 0.018 while it fades out over 0.5 s.
            var scale = scaleFunction.Calculate(_baseScale.x, _failScale.x, percentage);

            _selfCanvasGroup.alpha = alpha;
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);

            currentTime += Time.deltaTime;
            yield return null;
        }

        _selfCanvasGroup.alpha = HideAlpha;
        transform.localScale = _failScale;
        _text.text = string.Empty;
        gameObject.SetActive(false);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedCountDown(this);
    }

    public IEnumerator OnFail(int effectId, AbstractCharacterController targetCharacterController)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        // Failure only fades alpha over 0.25 s and leaves the scale as it is.
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutCirc);
        var isCreated = false;

        while (currentTime < startTime + 0.25f)
        {
            var percentage = (currentTime - startTime) / 0.25f;
            var alpha = easingFunction.Calculate(ShowAlpha, HideAlpha, percentage);
            _selfCanvasGroup.alpha = alpha;

            if (!isCreated)
            {
                // The effect is spawned at most once, on the first frame whose progress is at
                // least 0.4, which is about 0.1 s into the fade.
                if (percentage >= 0.4f)
                {
                    SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(effectId, targetCharacterController);
                    isCreated = true;
                }
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        _selfCanvasGroup.alpha = HideAlpha;
        _text.text = string.Empty;
        gameObject.SetActive(false);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.AddUsedCountDown(this);
    }

    /// <summary>
    /// Flips the marker like a card. It turns about Y from 0 to 90 degrees in 0.15 s, swaps the
    /// icon for the balloon while edge-on, then turns back to 0 in another 0.15 s.
    /// </summary>
    public IEnumerator OnReverseAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutCirc);

        while (currentTime < startTime + 0.15f)
        {
            try
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }

                var percentage = (currentTime - startTime) / 0.15f;
                var rotationY = easingFunction.Calculate(ShowRotation, HideRotation, percentage);
                transform.rotation = Quaternion.Euler(transform.rotation.x, rotationY, transform.rotation.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        try
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            // At 90 degrees the face is edge-on, so swapping the icon for the balloon here is not
            // seen as a jump.
            transform.rotation = Quaternion.Euler(transform.rotation.x, HideRotation, transform.rotation.z);
            _icon.SetActive(false);
            _ballon.SetActive(true);
        }
        catch (Exception ex)
        {
            observer.OnError(ex);
            yield break;
        }

        startTime = Time.time;
        currentTime = Time.time;
        easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutCirc);

        while (currentTime < startTime + 0.15f)
        {
            try
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }

                var percentage = (currentTime - startTime) / 0.15f;
                var rotationY = easingFunction.Calculate(HideRotation, ShowRotation, percentage);
                transform.rotation = Quaternion.Euler(transform.rotation.x, rotationY, transform.rotation.z);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        // A cancel during either half leaves the rotation partway and the observer uncalled.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        if (transform)
        {
            transform.rotation = Quaternion.Euler(transform.rotation.x, ShowRotation, transform.rotation.z);
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
