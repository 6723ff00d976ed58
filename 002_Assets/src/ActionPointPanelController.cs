/*
 * A hold-to-view info panel: pressing shows the time left until action points are fully restored
 * and fades a canvas group in, and releasing fades it out. Every press or release first calls
 * DisposeAndNew, so a new fade cancels the one still running through the coroutine's
 * CancellationToken. Show and Hide step the alpha linearly over AnimationSpeed seconds, and a
 * scene load forces the panel hidden.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ActionPointPanelController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Duration of each fade in seconds, not a rate.
	/// </summary>
	private const float AnimationSpeed = 0.5f;
	public CanvasGroup CanvasGroup;
	public Text UpperText;
	public Text BottomText;

    private int _healIntervalMinuts;
    /// <summary>
    /// Set on press and cleared on release, so a release with no matching press starts no hide.
    /// </summary>
    private bool _isShowing;

    /// <summary>
    /// Holds the subscription of the running fade; disposing it cancels that coroutine.
    /// </summary>
    private CompositeDisposable _disposable = new CompositeDisposable();

	private void OnLevelWasLoaded()
	{
		// Stops any fade left from the previous scene before forcing the panel hidden.
		DisposeAndNew();
		CanvasGroup.alpha = 0;
		CanvasGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// While pressed, the panel fades in with the time left until AP is full.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		DisposeAndNew();
		_isShowing = true;
		var timeSpan = SingletonMonoBehaviour<GlobalObject>.Instance.CalcHealActionPointTimeSpan();
		UpperText.text = "AP全回復まで";
		// A zero or negative span means AP is already full, so a fixed message replaces the
		// countdown.
		BottomText.text = timeSpan <= TimeSpan.Zero ? "全回復済み" : timeSpan.ToRemainingTimeString();
		ShowAsync().Subscribe().AddTo(_disposable);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!_isShowing) {
			return;
		}

		DisposeAndNew();
		_isShowing = false;
		HideAsync().Subscribe().AddTo(_disposable);
	}

	private IObservable<Unit> ShowAsync()
	{
		return Observable.FromCoroutine<Unit>(Show);
	}

	private IEnumerator Show(IObserver<Unit> observer, CancellationToken cancel)
	{
		CanvasGroup.gameObject.SetActive(true);

		var function = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
			if (cancel.IsCancellationRequested) {
				yield break;
			}

			// Example: 0.25 s into the fade gives 0.25 / 0.5 = 0.5, so alpha is 0.5.
			var persentage = (currentTime - startTime) / AnimationSpeed;
			var alpha = function.Calculate(0, 1, persentage);
			CanvasGroup.alpha = alpha;

			currentTime += Time.deltaTime;
			yield return null;
		}
		// The loop ends before the fraction reaches 1, so the final alpha is set explicitly.
		CanvasGroup.alpha = 1;
	}

	private IObservable<Unit> HideAsync()
	{
		return Observable.FromCoroutine<Unit>(Hide);
	}

	private IEnumerator Hide(IObserver<Unit> observer, CancellationToken cancel)
	{
		var function = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;
		while (currentTime < startTime + AnimationSpeed) {
			if (cancel.IsCancellationRequested) {
				yield break;
			}

			var percentage = (currentTime - startTime) / AnimationSpeed;
			var alpha = function.Calculate(1, 0, percentage);
			CanvasGroup.alpha = alpha;

			currentTime += Time.deltaTime;
			yield return null;
		}
		CanvasGroup.alpha = 0;
		// Only a fade that runs to the end deactivates the object; a cancelled one leaves it
		// active.
		CanvasGroup.gameObject.SetActive(false);
	}

	private void DisposeAndNew()
	{
		// A disposed CompositeDisposable cannot take new subscriptions, so it is replaced rather
		// than reused.
		if (_disposable.Count == 0) {
			return;
		}

		_disposable.Dispose();
		_disposable = new CompositeDisposable();
	}
}
