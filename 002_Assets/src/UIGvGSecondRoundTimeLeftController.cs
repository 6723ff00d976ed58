/*
 * Refreshes the remaining-time display once a second. Each tick disposes the previous
 * SubscribeRestTime subscription and creates a new one from the same SecondRoundDto. The stream
 * ends when this component is destroyed, and the last subscription is disposed in Finally.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public partial class UIGvGSecondRoundTimeLeftController : MonoBehaviour
{
    public Text TimeLimit;
    private IEnumerator Start()
    {
        var gvgDto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.ApiController.SecondRoundDto;

        IDisposable disposable = null;

        // StartAsCoroutine keeps Start suspended until the stream ends at destruction.
        yield return Observable.Interval(TimeSpan.FromSeconds(1))
            .Timestamp()
            .Do(x =>
            {
                if (disposable != null)
                    disposable.Dispose();
                disposable = SubscribeRestTime(gvgDto);
            })
            .TakeUntilDestroy(this)
            .Finally(() =>
            {
                if (disposable != null)
                    disposable.Dispose();
            })
            .StartAsCoroutine();
    }
}
