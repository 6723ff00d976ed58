/*
 * Drives a raid battle's two swappable gauges: a total boss HP bar, and a limit gauge with mode
 * colors, a title and three cast-turn dots. Start waits for the battle and then wires reactive
 * subscriptions. A change in HP sets the foreground HP slider at once and eases the background one
 * after it. A per-frame loop eases the limit gauge toward each new value through
 * OnSlideGaugeAsync. The Set* helpers keep _currentMode and _currentGaugeValue, which the slide
 * and flash coroutines read, so the mode is always set before values for that mode are written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public partial class UIRaidGaugeController : MonoBehaviour
　{
    //スライド完了するまでの時間
    private const float SlideTime = 0.75f;
    //処理する時間
    private const float ProcTime = 2f;
    //色替えの処理する時間
    private const float ChangeProcTime = 0.15f;

    /// <summary>
    /// OnClick shows exactly one of these two views at a time.
    /// </summary>
    public GameObject TotalHpGameObject;
    public GameObject LimitGaugeGameObject;
    public Button ChangeGaugeButton;

    /// <summary>
    /// In the HP bar the foreground takes the new total at once and the background eases after it
    /// over ProcTime.
    /// </summary>
    public Slider TotalHpSliderBg;
    public Slider TotalHpSliderFg;

    /// <summary>
    /// For Normal and Rest the background slider holds the target and the foreground the animated
    /// value; Boost swaps the two and mirrors both, see SetSliderEndValue.
    /// </summary>
    public Slider LimitGaugeSliderBg;
    public Slider LimitGaugeSliderFg;
    public Text LimitGaugeTitle;
    public Image LimitGaugeImageBg;
    public Image LimitGaugeImageFg;

    /// <summary>
    /// Holds the one running slide subscription; clearing it disposes the slide, which cancels its
    /// coroutine.
    /// </summary>
    private readonly CompositeDisposable _slideDisposable = new CompositeDisposable();
    /// <summary>
    /// Last value passed to SetSliderCurrentValue, unmirrored; the next slide starts from it.
    /// </summary>
    private float _currentGaugeValue;
    /// <summary>
    /// Mode the gauge is drawn in; it lags the gimmick's mode until a transition slide completes.
    /// </summary>
    private BattleConstBase.LimitGimmickModeType _currentMode;
    /// <summary>
    /// Handles for the running gauge and dot flashes; the Stop coroutines dispose them, set them to
    /// null and do nothing while they are null.
    /// </summary>
    private IDisposable _disposableLimit;
    private IDisposable _disposableDot;

    /// <summary>
    /// A black dot counts as unlit, which SetModeType relies on to recolor only the lit dots.
    /// </summary>
    public Image[] LimitDotImages = new Image[3];

    /// <summary>
    /// Only these three modes have colors, so a lookup for any other mode throws.
    /// </summary>
    private readonly Dictionary<BattleConstBase.LimitGimmickModeType, Color32> _modeTypeDefaultColors = new Dictionary<BattleConstBase.LimitGimmickModeType, Color32>
    {
	{ BattleConstBase.LimitGimmickModeType.Normal, new Color32(255, 255, 255, 255) },
	{ BattleConstBase.LimitGimmickModeType.Boost,  new Color32(255, 255, 0, 255) },
	{ BattleConstBase.LimitGimmickModeType.Rest,   new Color32(0, 180, 255, 255) }
    };

    /// <summary>
    /// Each flash color is its default scaled by 150/255, e.g. white becomes (150,150,150), so a
    /// flash darkens and then returns.
    /// </summary>
    private readonly Dictionary<BattleConstBase.LimitGimmickModeType, Color32> _modeTypeFlashColors = new Dictionary<BattleConstBase.LimitGimmickModeType, Color32>
    {
	{ BattleConstBase.LimitGimmickModeType.Normal, new Color32(150, 150, 150, 255) },
	{ BattleConstBase.LimitGimmickModeType.Boost,  new Color32(150, 150, 0, 255) },
	{ BattleConstBase.LimitGimmickModeType.Rest,   new Color32(0, 106, 150, 255) }
    };

    /// <summary>
    /// Set once in Start after the wait; SetSliderMinMaxValue reads through it, so it must not run
    /// earlier.
    /// </summary>
    private BattleManager BattleManager { get; set; }

    IEnumerator Start()
    {
	// Waits until the battle manager exists and its battle has made the enemies and the limit
	// gimmick, because everything below reads them through it.
	while (!SingletonMonoBehaviour<BattleManager>.Exists || SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null
	       || SingletonMonoBehaviour<BattleManager>.Instance.Battle.LimitGimmick == null)
	    yield return null;
	BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

	//ボス設定
	var characters = BattleManager.Enemies.Where(x => x != null).Select(x => x.Character).ToArray();
	// Both limit sliders span 0 to MaxGaugeValue before any value is written to them.
	SetSliderMinMaxValue();

	//Boss合計HP
	TotalHpSliderBg.maxValue = characters.Sum(x => x.MaxHitPoint.Get());
	TotalHpSliderBg.value = characters.Sum(x => x.HitPoint);
	// Subscribed before the foreground value is set, so the assignment below can already start an
	// ease while the object is active.
	TotalHpSliderFg.OnValueChangedAsObservable()
		       .Where(x => gameObject.activeSelf)
		       .Subscribe(x =>
			{
			    // The ease target is re-summed from live HP instead of taken from the slider, and
			    // a new coroutine starts for every change.
			    StartCoroutine(ExecuteAnimation(characters.Sum(y=>y.HitPoint)));
			}, ex => { });

	TotalHpSliderFg.maxValue = characters.Sum(x => x.MaxHitPoint.Get());
	TotalHpSliderFg.value = (float)characters.Sum(y=>y.HitPoint);

	foreach (var character in characters)
	{
	    // ObserveEveryValueChanged checks HitPoint each frame; any change re-sums all bosses into
	    // the foreground slider, which then triggers the ease above.
	    character.ObserveEveryValueChanged(x => x.HitPoint)
		     .Subscribe(hp => TotalHpSliderFg.value = (float)characters.Sum(y => y.HitPoint), ex => { })
		     .AddTo(this);
	}

	//リミットゲージ
	var limitGimmick = BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick as AbstractLimitGimmick;
	var modeType = limitGimmick.CurrentMode;
	SetModeType(modeType);
	// The first value is written as both target and current, so the gauge starts at rest without a
	// slide.
	SetSliderEndValue(modeType, limitGimmick.CurrentGaugeValue.Value);
	SetSliderCurrentValue(modeType, limitGimmick.CurrentGaugeValue.Value);

	// Follows the limit gimmick's cast turns left until its limit attack.
	limitGimmick.CurrentCastTurn
			 .Subscribe(x =>
			  {
			      // Colors come from _currentMode, the drawn mode, which can still be the old one
			      // during a transition slide.
			      Color color = _modeTypeDefaultColors[_currentMode];
			      for (var i = 0; i < LimitDotImages.Length; i++)
			      {
				  // Dot i stays lit only while x + i < 4. For example, x = 2 lights dots 0 and 1
				  // and blackens dot 2.
				  LimitDotImages[i].color = (x + i) >= 4 ? Color.black : color;
			      }

			      // At one turn or fewer the dots start flashing; otherwise any running dot flash
			      // is stopped, and that stop blackens every dot at the end of the frame.
			      if (x <= 1)
			      {
				  StartLimitDotAnimation();
			      }
			      else
			      {
				  StartCoroutine(StopLimitDotAnimation());
			      }
			  }, ex => { });

	//ゲージのスライド
	var transitionPending = false;
	// One pass per frame for the object's lifetime; currentValue is sampled before the yield and
	// compared after it, so a change made in between starts a slide.
	while (true)
	{
	    var currentValue = limitGimmick.CurrentGaugeValue.Value;
	    yield return null;

	    // modeType is the mode seen on the previous pass, so this is true on the first frame after
	    // a mode change.
	    var isMoveNextMode = limitGimmick.CurrentMode != modeType;
	    // A mode change first fills the gauge to max in the old mode, and the new mode is shown
	    // from zero once that slide completes. E.g. Normal at 80 of 100 going to Boost slides 80
	    // to 100 and then switches to Boost at 0.
	    var endValue = isMoveNextMode ? (int)LimitGaugeSliderFg.maxValue : limitGimmick.CurrentGaugeValue.Value;
	    if (!isMoveNextMode && endValue == currentValue)
		continue;

	    // Cancels any slide still running, so the new one starts from wherever _currentGaugeValue
	    // got to.
	    _slideDisposable.Clear();
	    // The previous slide was a mode change that was cancelled before its completion handler
	    // ran, so its switch is applied here; modeType already holds the new mode.
	    if (transitionPending)
	    {
		SetModeType(modeType);
		SetSliderCurrentValue(modeType, 0);
		SetSliderEndValue(modeType, 0);
	    }
	    // Reset by the completion handler, or applied by the check above on the next change.
	    transitionPending = isMoveNextMode;
	    Observable.FromCoroutine<Unit>((observer, cancel) => OnSlideGaugeAsync(observer, cancel, endValue))
		      .Subscribe(x => { }, ex =>
		       {
			   // Unity's bool check is false for destroyed sliders; otherwise the target shows
			   // endValue and the current value stays at the value sampled before the frame, with
			   // no easing.
			   if ((bool)LimitGaugeSliderBg && (bool)LimitGaugeSliderFg)
			   {
			       SetSliderEndValue(_currentMode, endValue);
			       SetSliderCurrentValue(_currentMode, currentValue);
			   }
		       }, () =>
		       {
			   // A plain value slide needs nothing more when it completes.
			   if (!isMoveNextMode)
			   {
			       return;
			   }
			   transitionPending = false;
			   SetModeType(limitGimmick.CurrentMode);
			   SetSliderCurrentValue(limitGimmick.CurrentMode, 0);
			   SetSliderEndValue(limitGimmick.CurrentMode, 0);
		       })
		      .AddTo(_slideDisposable);

	    // Recorded after the slide starts, so the next pass compares against the mode being
	    // animated toward.
	    modeType = limitGimmick.CurrentMode;
	}
    }

    private bool ChangeFlg { get; set; }

    private void OnClick()
    {
	// ChangeFlg starts false, so the first click hides the HP view and shows the limit gauge.
	ChangeFlg = !ChangeFlg;
	TotalHpGameObject.SetActive(!ChangeFlg);
	LimitGaugeGameObject.SetActive(ChangeFlg);
    }

    #region スライド演出

    /// <summary>
    ///     ゲージのスライド演出
    /// </summary>
    /// <param name="observer"></param>
    /// <param name="cancel"></param>
    /// <returns></returns>
    private IEnumerator OnSlideGaugeAsync(IObserver<Unit> observer, CancellationToken cancel, int endValue)
    {
	// Uses Time.time and Time.deltaTime, so the slide follows the time scale, unlike the real-time
	// HP ease and the flashes.
	var startTime = Time.time;
	var currentTime = Time.time;
	IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);
	// Starts from the last value drawn, which may be mid-way when a previous slide was cancelled.
	var startValue = _currentGaugeValue;

	// The target slider jumps to the end value at once; only the current one eases.
	SetSliderEndValue(_currentMode, endValue);

	while (currentTime < startTime + SlideTime)
	{
	    // Cancelling leaves without OnCompleted, so the completion handler in Start does not run.
	    if (cancel.IsCancellationRequested)
	    {
		yield break;
	    }

	    try
	    {
		var percentage = (currentTime - startTime)/SlideTime;
		var currentValue = easingFunction.Calculate(startValue, endValue, percentage);
		SetSliderCurrentValue(_currentMode, currentValue);
		currentTime += Time.deltaTime;
	    }
	    catch (Exception ex)
	    {
		// The subscriber's error handler then snaps the sliders to their values.
		observer.OnError(ex);
		yield break;
	    }

	    yield return null;
	}

	observer.OnNext(Unit.Default);
	observer.OnCompleted();
    }

    /// <summary>
    ///     スライダーのMinMax値をセットする
    /// </summary>
    private void SetSliderMinMaxValue()
    {
	var maxGaugeValue = BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick.MaxGaugeValue;
	LimitGaugeSliderBg.minValue = 0;
	LimitGaugeSliderBg.maxValue = maxGaugeValue;
	LimitGaugeSliderFg.minValue = 0;
	LimitGaugeSliderFg.maxValue = maxGaugeValue;
    }

    /// <summary>
    ///     モードをセットする
    /// </summary>
    /// <param name="modeType"></param>
    private void SetModeType(BattleConstBase.LimitGimmickModeType modeType)
    {
	// Stored first; the Set* helpers and the flash coroutines read it.
	_currentMode = modeType;

	//色設定
	Color color = _modeTypeDefaultColors[modeType];
	// Only RGB changes; each graphic keeps its own alpha.
	LimitGaugeTitle.color = new Color(color.r, color.g, color.b, LimitGaugeTitle.color.a);
	LimitGaugeTitle.text = GetTitle(modeType);
	LimitGaugeImageBg.color = new Color(color.r, color.g, color.b, LimitGaugeImageBg.color.a);
	LimitGaugeImageFg.color = new Color(color.r, color.g, color.b, LimitGaugeImageFg.color.a);
	// Unlit black dots stay black; only lit dots take the new color.
	LimitDotImages.Where(x => x.color != Color.black).ForEach(x =>
	{
	    x.color = new Color(color.r, color.g, color.b, x.color.a);
	});
    }
    /// <summary>
    ///     モードからタイトルを取得する
    /// </summary>
    /// <param name="modeType"></param>
    /// <returns></returns>
    private string GetTitle(BattleConstBase.LimitGimmickModeType modeType)
    {
	// Besides giving the title, Boost starts the gauge flash and Rest stops it; Normal leaves any
	// flash running.
	switch (modeType)
	{
	    case BattleConstBase.LimitGimmickModeType.Boost:
		StartLimitGaugeAnimation();
		return "BOOST";
	    case BattleConstBase.LimitGimmickModeType.Rest:
		StartCoroutine(StopLimitGaugeAnimation());
		return "REST";
	    default:
		return "LIMIT";
	}
    }

    /// <summary>
    ///     スライドの終了値を設定する
    /// </summary>
    /// <param name="modeType"></param>
    /// <param name="endValue"></param>
    private void SetSliderEndValue(BattleConstBase.LimitGimmickModeType modeType, float endValue)
    {
	// Normal and Rest put the target on the background; Boost mirrors it onto the foreground. E.g.
	// with min 0 and max 100, an end of 30 in Boost sets the foreground to 70. Any other mode
	// changes nothing.
	switch (modeType)
	{
	    case BattleConstBase.LimitGimmickModeType.Normal:
	    case BattleConstBase.LimitGimmickModeType.Rest:
		LimitGaugeSliderBg.value = endValue;
		break;
	    case BattleConstBase.LimitGimmickModeType.Boost:
		LimitGaugeSliderFg.value = LimitGaugeSliderFg.maxValue - endValue + LimitGaugeSliderFg.minValue;
		break;
	}
    }

    /// <summary>
    ///     スライドの現在値を設定する
    /// </summary>
    /// <param name="modeType"></param>
    /// <param name="currentValue"></param>
    private void SetSliderCurrentValue(BattleConstBase.LimitGimmickModeType modeType, float currentValue)
    {
	// Counterpart of SetSliderEndValue: the animated value goes on the other slider and is
	// mirrored in Boost.
	switch (modeType)
	{
	    case BattleConstBase.LimitGimmickModeType.Normal:
	    case BattleConstBase.LimitGimmickModeType.Rest:
		LimitGaugeSliderFg.value = currentValue;
		break;
	    case BattleConstBase.LimitGimmickModeType.Boost:
		LimitGaugeSliderBg.value = (LimitGaugeSliderBg.maxValue - currentValue) + LimitGaugeSliderBg.minValue;
		break;
	}
	// Stored unmirrored for every mode, so the next slide's start is in gauge units.
	_currentGaugeValue = currentValue;
    }

    /// <summary>
    /// Animation演出返し
    /// </summary>
    /// <returns>The animation.</returns>
    private IEnumerator ExecuteAnimation(float endVal)
    {
	// Eases from whatever the background shows, so an ease already running is picked up mid-way.
	var startVal = TotalHpSliderBg.value;
	// Runs on real time, unaffected by the time scale.
	var startTime = Time.realtimeSinceStartup;
	var currentTime = Time.realtimeSinceStartup;
	IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);

	while (currentTime < startTime + ProcTime)
	{
	    var percentage = (currentTime - startTime) / ProcTime;
	    var hpValue = easingFunction.Calculate(startVal, endVal, percentage);
	    TotalHpSliderBg.value = hpValue;
	    // The same as setting currentTime to the current real time.
	    currentTime += Time.realtimeSinceStartup - currentTime;
	    yield return null;
	}

	// Sets the exact end value, since the loop stops before percentage reaches 1.
	TotalHpSliderBg.value = endVal;
    }
    /// <summary>
    ///     ゲージ演出停止
    /// </summary>
    public IEnumerator StopLimitGaugeAnimation()
    {
	if (_disposableLimit == null)
	    yield break;

	_disposableLimit.Dispose();
	_disposableLimit = null;

	// The mode's default color is restored after the end of the frame.
	yield return Assets.Scripts.Core.Battle.BattleCore.Yielder.BattleYielders.WaitForEndOfFrame();
	Color color = _modeTypeDefaultColors[_currentMode];
	LimitGaugeImageFg.color = new Color(color.r, color.g, color.b, LimitGaugeImageFg.color.a);
    }

    /// <summary>
    ///     Raid限界ゲージの色を変更
    /// </summary>
    /// <param name="observer"></param>
    /// <param name="cancel"></param>
    /// <returns></returns>
    private IEnumerator ChangeLimitGaugeColor(IObserver<Unit> observer, CancellationToken cancel)
    {
	// One flash cycle of the gauge foreground on real time: default to flash color over
	// ChangeProcTime, back again over the same time, then a 0.1 s pause before completing, about
	// 0.4 s in all.
	var colorS = _modeTypeDefaultColors[_currentMode];
	var colorE = _modeTypeFlashColors[_currentMode];
	try
	{
	    // Unity's bool check skips a destroyed image.
	    if (LimitGaugeImageFg)
	    {
		LimitGaugeImageFg.color = colorS;
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}

	var startTime = Time.realtimeSinceStartup;
	var currentTime = Time.realtimeSinceStartup;
	while (currentTime < startTime + ChangeProcTime)
	{
	    // Cancelling stops mid-fade without restoring the color; StopLimitGaugeAnimation repaints
	    // it afterwards.
	    if (cancel.IsCancellationRequested)
	    {
		yield break;
	    }

	    try
	    {
		var percentage = (currentTime - startTime) / ChangeProcTime;
		LimitGaugeImageFg.color = Color.Lerp(colorS, colorE, percentage);
		currentTime += Time.realtimeSinceStartup - currentTime;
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
	    if (!cancel.IsCancellationRequested && LimitGaugeImageFg)
	    {
		LimitGaugeImageFg.color = colorE;
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}

	startTime = Time.realtimeSinceStartup;
	currentTime = Time.realtimeSinceStartup;
	while (currentTime < startTime + ChangeProcTime)
	{
	    if (cancel.IsCancellationRequested)
	    {
		yield break;
	    }

	    try
	    {
		var percentage = (currentTime - startTime) / ChangeProcTime;
		LimitGaugeImageFg.color = Color.Lerp(colorE, colorS, percentage);
		currentTime += Time.realtimeSinceStartup - currentTime;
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
	    if (!cancel.IsCancellationRequested && LimitGaugeImageFg)
	    {
		LimitGaugeImageFg.color = colorS;
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}
	yield return Assets.Scripts.Core.Battle.BattleCore.Yielder.BattleYielders.WaitForSeconds(0.1f);

	// Signals one finished cycle after the pause.
	observer.OnNext(Unit.Default);
	observer.OnCompleted();
    }

    /// <summary>
    ///     ドット演出停止
    /// </summary>
    public IEnumerator StopLimitDotAnimation()
    {
	if (_disposableDot == null)
	    yield break;

	_disposableDot.Dispose();
	_disposableDot = null;

	yield return Assets.Scripts.Core.Battle.BattleCore.Yielder.BattleYielders.WaitForEndOfFrame();
	// Every dot ends black, whatever color the turn count gave it.
	LimitDotImages.ForEach(x => { x.color = Color.black; });
    }

    /// <summary>
    ///     Raid限界ドットの色を変更
    /// </summary>
    /// <param name="observer"></param>
    /// <param name="cancel"></param>
    /// <returns></returns>
    private IEnumerator ChangeLimitDotColor(IObserver<Unit> observer, CancellationToken cancel)
    {
	// The same two-phase flash as ChangeLimitGaugeColor, applied to all three dots together,
	// including dots that are black.
	var colorS = _modeTypeDefaultColors[_currentMode];
	var colorE = _modeTypeFlashColors[_currentMode];
	try
	{
	    if (LimitDotImages.Any())
	    {
		LimitDotImages.ForEach(x => { x.color = colorS; });
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}

	var startTime = Time.realtimeSinceStartup;
	var currentTime = Time.realtimeSinceStartup;
	while (currentTime < startTime + ChangeProcTime)
	{
	    if (cancel.IsCancellationRequested)
	    {
		yield break;
	    }

	    try
	    {
		var percentage = (currentTime - startTime) / ChangeProcTime;
		LimitDotImages.ForEach(x => { x.color = Color.Lerp(colorS, colorE, percentage); });
		currentTime += Time.realtimeSinceStartup - currentTime;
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
	    if (!cancel.IsCancellationRequested && LimitDotImages.Any())
	    {
		LimitDotImages.ForEach(x => { x.color = colorE; });
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}

	startTime = Time.realtimeSinceStartup;
	currentTime = Time.realtimeSinceStartup;
	while (currentTime < startTime + ChangeProcTime)
	{
	    if (cancel.IsCancellationRequested)
	    {
		yield break;
	    }

	    try
	    {
		var percentage = (currentTime - startTime) / ChangeProcTime;
		LimitDotImages.ForEach(x => { x.color = Color.Lerp(colorE, colorS, percentage); });
		currentTime += Time.realtimeSinceStartup - currentTime;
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
	    // Only dots that still exist take the final color.
	    if (!cancel.IsCancellationRequested && LimitDotImages.Any(x => x))
	    {
		LimitDotImages.Where(x => x).ForEach(x => { x.color = colorS; });
	    }
	}
	catch (Exception ex)
	{
	    observer.OnError(ex);
	    yield break;
	}
	yield return Assets.Scripts.Core.Battle.BattleCore.Yielder.BattleYielders.WaitForSeconds(0.1f);

	observer.OnNext(Unit.Default);
	observer.OnCompleted();
    }

    #endregion
}
