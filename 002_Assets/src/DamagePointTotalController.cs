/*
 * Shows a running total of damage for a combo of hits. Each hit adds its absolute value to a sum,
 * and the label counts up from the number on screen to the new sum, swells its font, then shrinks
 * it back. The first hit of a combo also fades the label in while punching it along its local y
 * axis. Each new hit cancels the chain still running by clearing one shared CompositeDisposable,
 * then starts a new chain of UniRx coroutine observables. Initialize resets the sum and hides the
 * label, so the next hit starts a fresh combo.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using EasingFunctions = Assets.Scripts.Core.EasingFunctions;

public class DamagePointTotalController : MonoBehaviour
{
    private const float FadeLifeTime = 0.5f;

    private const float ComboDamageEaseOutQuartDuration = 0.3f;

    private const float ComboDamageEaseOutElasticDuration = 0.6f;

    private const float ShowAlpha = 1f;

    private const float HideAlpha = 0f;

    public CanvasGroup CanvasGroup;

    public Text Text;

    public Image Image;

    /// <summary>
    /// Sum of the absolute hit values since the last Initialize; the label animates toward it.
    /// </summary>
    private int _actualDamage;

    private AttackResultDto _attackResultModel;

    /// <summary>
    /// The total shown for the current combo; ShowDamagePoint reuses it while it exists and is
    /// active.
    /// </summary>
    public static DamagePointTotalController RunningInstance { get; private set; }

    /// <summary>
    /// Holds the one animation chain in flight; clearing it cancels the coroutines through their
    /// tokens.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();


    /// <summary>
    /// Takes the components from this object and its children, replacing any set in the inspector,
    /// then hides the label; Initialize needs all three.
    /// </summary>
    public void Awake()
    {
        CanvasGroup = GetComponent<CanvasGroup>();
        Image = GetComponent<Image>();
        Text = GetComponentInChildren<Text>();
        Initialize();
    }

    /// <summary>
    /// True until the first hit after Initialize; only that hit adds the fade-in.
    /// </summary>
    private bool _isFirstAttack = true;

    /// <summary>
    /// 1ヒット分のダメージを合計に加えて表示する。表示中の合計があればそこへ加える
    /// </summary>
    public static void ShowDamagePoint(AttackResultDto attackResult, Vector3 position, AbstractCharacterController characterController)
    {
        // A destroyed instance tests false through Unity's object check, and a pooled one may be
        // inactive; either case asks DamagePointSpawner for a new total for the given character.
        if (!RunningInstance || !RunningInstance.gameObject.activeSelf)
        {
            RunningInstance = DamagePointSpawner.Instance.SpawnPointTotal(characterController);
        }

        RunningInstance.AddDamagePoint(attackResult);
    }

    /// <summary>
    /// 最初のヒットはフェードインしてから、以降は数字を増やしてから文字を戻す
    /// </summary>
    private void AddDamagePoint(AttackResultDto attackResult)
    {
        _attackResultModel = attackResult;
        // ダメージは負の値で来るので正にして足す
        _actualDamage += Math.Abs(attackResult.EffectPoint);
        // Cancels any count or scale animation still running, so two chains never write the text
        // and font size at once.
        _disposable.Clear();

        // Example: hits of -120 then -80 give a sum of 120 and then 200; the second count starts
        // from the text on screen, which may be a midway value, and ends at 200.
        var increment = Observable.FromCoroutine<Unit>(IncrementAsync)
            .SelectMany(_ => Observable.FromCoroutine<Unit>(ScaleDownAsync));
        if (_isFirstAttack)
        {
            _isFirstAttack = false;
            Text.enabled = true;
            Image.enabled = true;
            // Fade and punch run together, and the count starts once both have finished.
            increment = FadeInAsync().SelectMany(_ => increment);
        }

        // Errors are swallowed, so a failed step ends the chain quietly.
        increment.Subscribe(_ => { }, ex => { }).AddTo(_disposable);
    }

    #region Editor method

    public void OnResetCombo()
    {
        this.Initialize();
    }

    #endregion

    private int GetDisplayDamage()
    {
        // Empty text after Initialize fails to parse and yields 0, so the first count starts from
        // zero.
        int damage;
        int.TryParse(Text.text, out damage);
        return damage;
    }



    private IObservable<Unit[]> FadeInAsync()
    {
        return Observable.WhenAll(Observable.FromCoroutine<Unit>(
                   (observer, token) => FadeAsync(observer, token, Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutQuart, HideAlpha, ShowAlpha, FadeLifeTime))
               , Observable.FromCoroutine<Unit>(PunchPositionAsync));
    }

    private IObservable<Unit> FadeOutAsync()
    {
        return Observable.FromCoroutine<Unit>(
            (observer, token) => FadeAsync(observer, token, EasingFunctions.EaseType.EaseInQuart, ShowAlpha, HideAlpha, FadeLifeTime));
    }

    /// <summary>
    /// Moves the alpha from start to end over time seconds on the given curve. The clock is
    /// advanced by frame deltas, and the end value is set exactly after the loop because the last
    /// frame stops short of 100%.
    /// </summary>
    private IEnumerator FadeAsync(IObserver<Unit> observer, CancellationToken cancel, Assets.Scripts.Core.EasingFunctions.EaseType easeType, float start, float end, float time)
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

        // A cancelled run neither sets the end alpha nor emits, so the next step never starts.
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
    /// Moves the object along its local y by the change in the punch curve each frame, so the net
    /// offset equals the last curve value reached instead of overwriting the position.
    /// </summary>
    private IEnumerator PunchPositionAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.Punch);
        var previousValue = Vector3.zero;

        while (currentTime < startTime + FadeLifeTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / FadeLifeTime;
                var value = easingFunction.Calculate(0, 1, percentage);
                var position = new Vector3(0, value, 0);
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
    /// Counts the label linearly from the shown number to the sum over 0.3 seconds while the font
    /// eases elastically toward size 56, rounded up. The final text is set to the exact sum, and
    /// the font is left where the loop stopped for ScaleDownAsync to start from.
    /// </summary>
    private IEnumerator IncrementAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var valueEasingFunction = EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.Linear);
        var fontEasingFunction = EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutElastic);
        var fromValue = this.GetDisplayDamage();
        var toValue = _actualDamage;
        var startFont = Text.fontSize;

        while (currentTime < startTime + ComboDamageEaseOutQuartDuration)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ComboDamageEaseOutQuartDuration;
                var value = valueEasingFunction.Calculate(fromValue, toValue, percentage);
                var fontSize = Mathf.CeilToInt(fontEasingFunction.Calculate(startFont, 56f, percentage));
                this.SetText(((int)value).ToString());
                this.SetFontSize(fontSize);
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

        this.SetText(toValue.ToString());

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Shrinks the font from its current size toward 32 over 0.6 seconds on an exponential
    /// ease-out, rounded down.
    /// </summary>
    private IEnumerator ScaleDownAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var fontEasingFunction = EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutExpo);
        var startFont = Text.fontSize;

        while (currentTime < startTime + ComboDamageEaseOutElasticDuration)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / ComboDamageEaseOutElasticDuration;
                var fontSize = Mathf.FloorToInt(fontEasingFunction.Calculate(startFont, 32f, percentage));
                SetFontSize(fontSize);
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
    /// Hides the label and clears the sum and the first-hit flag, so the next hit begins a new
    /// combo that fades in again.
    /// </summary>
    private void Initialize()
    {
        Text.enabled = false;
        Image.enabled = false;
        Text.text = string.Empty;
        CanvasGroup.alpha = HideAlpha;
        _isFirstAttack = true;
        _actualDamage = 0;
    }

    private void SetText(string text)
    {
        if (!Text)
        {
            return;
        }

        Text.text = text;
    }

    private void SetFontSize(int size)
    {
        if (!Text)
        {
            return;
        }

        Text.fontSize = size;
    }

    private void OnDisable()
    {
        // Stops animations while the object is disabled; the composite stays usable for later
        // hits.
        this._disposable.Clear();
    }

    private void OnDestroy()
    {
        // Dispose, unlike Clear, also disposes anything added afterwards.
        this._disposable.Dispose();
    }
}
