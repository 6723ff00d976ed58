/*
 * Hides the burst cut-in at start. When its end event fires, it notifies subscribers of
 * OnCutInEndAnimationEventAsObservable and hides itself again. Subscriptions added to Disposable
 * are disposed together with the object.
 */
using System;
using UnityEngine;
using UniRx;
using Assets.Scripts.Components.Common;

/// <summary>
/// バーストアタック・カットインコントローラー
/// </summary>
public class BurstChainCutInController : MonoBehaviour
{
	private Subject<Unit> _onCutInEndAnimationEvent;
	public readonly CompositeDisposable Disposable = new CompositeDisposable();

	private void Start()
	{
		gameObject.SetActive(false);
	}

	// バーストアタックのカットインのアニメーション終了を通知する
	public IObservable<Unit> OnCutInEndAnimationEventAsObservable()
	{
		return _onCutInEndAnimationEvent ?? (_onCutInEndAnimationEvent = new Subject<Unit>());
	}

	void OnCutInEndAnimationEvent()
	{
		// Subscribers are notified before deactivation, so their handlers run while the object is
		// still active.
		if (_onCutInEndAnimationEvent != null) _onCutInEndAnimationEvent.OnNext(Unit.Default);
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		// Subscriptions collected in Disposable are ended first, and then the subject is
		// completed.
		Disposable.Dispose();
		if (_onCutInEndAnimationEvent != null) _onCutInEndAnimationEvent.OnCompleted();
	}
}
