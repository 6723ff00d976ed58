/*
 * Drives a pulse on Image's scale. OnUpDownScaleAsync is shaped for Observable.FromCoroutine: it
 * shrinks the image from full size to zero and grows it back, but only while a UIGvGTopManager
 * instance exists, and it always reports one value and then completes. OnUpdateScaleAsync does one
 * leg of this, stepping the easing chosen by EaseType over AnimationTime seconds.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GvGFlowerAnimationController : MonoBehaviour
{
    public float RotateSpeed = 0.3f;

    public Image Image;

    public EaseType EaseType = EaseType.Linear;

    public float AnimationTime;

    private IEnumerator OnUpDownScaleAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        if (SingletonMonoBehaviour<UIGvGTopManager>.Instance)
        {
            yield return StartCoroutine(OnUpdateScaleAsync(cancel, 1f, 0f));
            yield return StartCoroutine(OnUpdateScaleAsync(cancel, 0f, 1f));
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    private IEnumerator OnUpdateScaleAsync(CancellationToken cancel, float startRate, float endRate)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType);

        while (currentTime < (startTime + AnimationTime))
        {
            if (cancel.IsCancellationRequested)
                yield break;

            try
            {
                var percentage = (currentTime - startTime) / AnimationTime;
                var scale = easingFunction.Calculate(startRate, endRate, percentage);
                Image.transform.localScale = new Vector3(scale, scale, scale);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                yield break;
            }
            yield return null;
        }
        // Snaps to the exact end scale because the last frame inside the loop stops at a
        // percentage below 1. A cancelled or failing run exits earlier and skips this step.
        Image.transform.localScale = new Vector3(endRate, endRate, endRate);
    }
}
