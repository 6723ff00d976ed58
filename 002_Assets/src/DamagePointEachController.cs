/*
 * Animates one pooled hit-damage number. DrawDamagePoint stores the hit, hides and refills the
 * text and badge sprite, then runs a fade-in together with a small vertical punch. After that
 * comes a fade-out, and finally the object deactivates itself and returns to DamagePointSpawner's
 * pool. The components are cached in Awake, so DrawDamagePoint relies on Awake having run. Each
 * animation is a coroutine wrapped as a UniRx observable that emits once and completes at its end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using EasingFunctions = Assets.Scripts.Core.EasingFunctions;

public class DamagePointEachController : MonoBehaviour
{
    #region Field

    private const float ShowAlpha = 1f;
    private const float HideAlpha = 0f;
    private const float FadeInTime = 0.25f;
    private const float FadeOutTime = 0.15f;
    private const float PunchTime = 0.25f;
    /// <summary>
    /// SetSprite reads index 0 for 有利, 2 for 不利, 3 for critical and 4 for miss; it does not read
    /// index 1. The critical and miss cases need at least five entries.
    /// </summary>
    [Tooltip("0:Weak/1:Guard/2:Resist/3:Critical/4:Miss")]
    public Sprite[] DamageSprites;
    private int _damage;
    private bool _isCritical;
    private bool _isMiss;
    private BattleConstBase.ElementAffinityType _elementAffinityType;

    #endregion


    #region Property

    private Text Text { get; set; }
    private Image Image { get; set; }
    protected CanvasGroup CanvasGroup { get; set; }

    #endregion


    #region Unity Life Cycle

    private void Awake()
    {
        CanvasGroup = GetComponent<CanvasGroup>();
        Image = GetComponent<Image>();
        Text = GetComponentInChildren<Text>();
    }

    #endregion


    #region public Method

    /// <summary>
    /// 1ヒット分のダメージを表示し、消えたらプールに戻る
    /// </summary>
    public void DrawDamagePoint(int damage, bool isCritical, bool isMiss, BattleConstBase.ElementAffinityType elementAffinityType)
    {
        _damage = damage;
        _isCritical = isCritical;
        _isMiss = isMiss;
        _elementAffinityType = elementAffinityType;

        InitGameObject();
        // ダメージは負の値で来るので正にして表示する
        Text.text = Math.Abs(_damage).ToString();
        SetSprite();

        // The fade-out starts only after both the fade-in and the punch have emitted. An error in
        // any of them goes to the empty error handler, so the object stays active and outside the
        // pool. AddTo ties the subscription to this component's lifetime.
        FadeInAsync()
            .SelectMany(_ => FadeOutAsync())
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
                DamagePointSpawner.Instance.AddUsedPointEach(this);
            }, ex => { })
            .AddTo(this);
    }

    #endregion


    #region private Method

    private IObservable<Unit[]> FadeInAsync()
    {
        return Observable.WhenAll(
            Observable.FromCoroutine<Unit>((observer, token) => FadeAsync(observer, token, EasingFunctions.EaseType.EaseOutQuart, HideAlpha, ShowAlpha, FadeInTime)),
            Observable.FromCoroutine<Unit>(PunchPositionAsync)
        );
    }

    private IObservable<Unit> FadeOutAsync()
    {
        return Observable.FromCoroutine<Unit>((observer, token) => FadeAsync(observer, token, EasingFunctions.EaseType.EaseInQuart, ShowAlpha, HideAlpha, FadeOutTime));
    }

    /// <summary>
    /// Eases CanvasGroup.alpha from start to end over time seconds, with progress taken from summed
    /// Time.deltaTime. For example, with time 0.25 and 0.1 s elapsed, the easing gets 0.4. The loop
    /// stops before reaching 1, so end is written afterwards. Without a CanvasGroup the coroutine
    /// exits without emitting, and the chain never finishes.
    /// </summary>
    private IEnumerator FadeAsync(IObserver<Unit> observer, CancellationToken cancel, EasingFunctions.EaseType easeType, float start, float end,
        float time)
    {
        if (!CanvasGroup)
        {
            yield break;
        }

        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctions.EasingFunctionFactory.Create(easeType);
        CanvasGroup.alpha = start;
        while (currentTime < startTime + time)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / time;
                var alpha = easingFunction.Calculate(start, end, percentage);
                CanvasGroup.alpha = alpha;
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        if (CanvasGroup)
        {
            CanvasGroup.alpha = end;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Each frame translates along local Y by the change in the Punch easing value since the last
    /// frame. The offset from the start therefore equals the latest eased value instead of adding
    /// up.
    /// </summary>
    private IEnumerator PunchPositionAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctions.EasingFunctionFactory.Create(EasingFunctions.EaseType.Punch);
        var previousValue = Vector3.zero;
        while (currentTime < startTime + PunchTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / PunchTime;
                var value = easingFunction.Calculate(0f, 1f, percentage);
                var position = new Vector3(0f, value, 0f);
                transform.Translate(position - previousValue, Space.Self);
                previousValue = position;
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Critical takes priority over miss, and both take priority over element affinity. Only miss
    /// hides the number, and any other affinity shows the number with no badge.
    /// </summary>
    private void SetSprite()
    {
        if (_isCritical)
        {
            Image.enabled = true;
            Image.sprite = DamageSprites[3];
            Text.enabled = true;
        }
        else if (_isMiss)
        {
            Image.enabled = true;
            Image.sprite = DamageSprites[4];
            Text.enabled = false;
        }
        else
        {
            switch (_elementAffinityType)
            {
                case BattleConstBase.ElementAffinityType.有利:
                    Image.enabled = true;
                    Image.sprite = DamageSprites[0];
                    break;
                case BattleConstBase.ElementAffinityType.不利:
                    Image.enabled = true;
                    Image.sprite = DamageSprites[2];
                    break;
                default:
                    Image.enabled = false;
                    break;
            }

            Text.enabled = true;
        }
    }

    private void InitGameObject()
    {
        // Everything is hidden and alpha is zeroed so nothing from the previous use shows before
        // SetSprite and the fade-in take over.
        Text.enabled = false;
        Image.enabled = false;
        Text.text = string.Empty;
        CanvasGroup.alpha = HideAlpha;
    }

    #endregion
}
