/*
 * Plays a one-shot ripple on this object's Image: over 3 seconds it grows from one size to another
 * while its alpha falls from 1 to 0, then snaps to the target size and colour. Set must store the
 * sizes and colours before StartAnimation, which wraps the ripple in an observable so that
 * StopAnimation can cancel it through a shared CompositeDisposable.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WaveAnimationController : MonoBehaviour
{
	/// <summary>
	/// This is the animation length in seconds, not a speed: a larger value makes each ripple
	/// slower.
	/// </summary>
	private const float AnimationSpeed = 3.0f;

	private Image _image;
	private RectTransform _imageRectTransform;

	private bool _alreadySet = false;
	private Vector2 _sizeFrom;
	private Vector2 _sizeTo;
	private Color32 _colorFrom;
	private Color32 _colorTo;

	private readonly CompositeDisposable _disposable = new CompositeDisposable();

	private void Start()
	{
		_image = gameObject.GetComponent<Image>();
		_imageRectTransform = gameObject.GetComponent<RectTransform>();
	}

	public void Set(Vector2 sizeFrom, Vector2 sizeTo, Color32 colorFrom, Color32 colorTo)
	{
		_sizeFrom = sizeFrom;
		_sizeTo = sizeTo;
		_colorFrom = colorFrom;
		_colorTo = colorTo;

		_alreadySet = true;
	}

	public IEnumerator StartAnimation()
	{
		var instruction = AnimationAsync().ToYieldInstruction();
		// Registering the instruction lets StopAnimation dispose it, which cancels the coroutine's
		// token.
		instruction.AddTo(_disposable);
		yield return instruction;
	}

	public void StopAnimation()
	{
		if (_disposable.Count == 0)
		{
			return;
		}

		// Clear disposes every running animation registered so far and leaves the collection
		// usable for later ones.
		_disposable.Clear();
	}

	private IObservable<Unit> AnimationAsync()
	{
		return Observable.FromCoroutine<Unit>(Wave);
	}

	private IEnumerator Wave(IObserver<Unit> observer, CancellationToken cancel)
	{
		_image.enabled = true;
		_image.color = _colorFrom;
		_imageRectTransform.sizeDelta = _sizeFrom;

		var function = EasingFunctionFactory.Create(EaseType.Linear);
		var startTime = Time.time;
		var currentTime = Time.time;

		// Elapsed time is counted by adding deltaTime each frame. For example, after 1.5 s the
		// fraction is 1.5 / 3 = 0.5.
		while (currentTime < startTime + AnimationSpeed)
		{
			if (cancel.IsCancellationRequested)
			{
				yield break;
			}

			var percentage = (currentTime - startTime) / AnimationSpeed;
			// Alpha runs from 1 to 0 whatever the alpha in _colorFrom, while the RGB channels keep
			// the value set from _colorFrom above.
			var imageAlpha = function.Calculate(1, 0, percentage);
			var imageSizeX = function.Calculate(_sizeFrom.x, _sizeTo.x, percentage);
			var imageSizeY = function.Calculate(_sizeFrom.y, _sizeTo.y, percentage);

			_image.color = new Color(_image.color.r, _image.color.g, _image.color.b, imageAlpha);
			_imageRectTransform.sizeDelta = new Vector2(imageSizeX, imageSizeY);

			currentTime += Time.deltaTime;

			yield return null;
		}

		// A cancel during the last frame skips the final state and completion, so a stopped ripple
		// keeps its partial size and colour.
		if (cancel.IsCancellationRequested)
		{
			yield break;
		}

		_image.color = _colorTo;
		_imageRectTransform.sizeDelta = _sizeTo;

		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}
}
