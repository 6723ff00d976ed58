/*
 * Checks that device location can be started and reports the outcome through an observable. The
 * Validate coroutine fails fast when location is disabled or a check is already running. Otherwise
 * it starts the location service behind a loading indicator and polls once a second for up to 30
 * seconds while the service initializes. Failures arrive as LocationServiceHandledErrorException
 * carrying a ResultType and success as a single Success value. ValidateLocation turns those
 * outcomes into notices and callbacks, offering a dummy location on timeout.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class LocationServiceManager : MonoBehaviour
{
    private const float TimeoutSeconds = 30F;
    /// <summary>
    /// This flag is static and is never reset here. It is set once the initialization wait ends,
    /// even when the result is Timeout or Unknown, and on one specific device when location reads
    /// as disabled.
    /// </summary>
    public static bool Validated;
    private bool _isRunning;
    private float _startRunning;
    private IObserver<ResultType> _waitingObserver;

    public enum ResultType
    {
        Success,
        NotEnabledByUser,
        AlreadyRunning,
        Timeout,
        Unknown
    }

    public IObservable<ResultType> ValidateAsObservable()
    {
        // Each subscription runs its own Validate coroutine; the _isRunning flag makes an
        // overlapping one fail with AlreadyRunning.
        return Observable.FromCoroutine<ResultType>(Validate);
    }

    private IEnumerator Validate(IObserver<ResultType> observer, CancellationToken cancel)
    {
        if (!Input.location.isEnabledByUser)
        {
            // On API level 23 with one specific device model, the check is marked validated even
            // though location reads as disabled; the NotEnabledByUser error is still raised.
            if (GlobalObject.AndroidApiLevel == 23 && GlobalObject.DeviceModel == "LGE Nexus 5X")
            {
                Validated = true;
            }

            observer.OnError(new LocationServiceHandledErrorException(ResultType.NotEnabledByUser));
            yield break;
        }

        if (_isRunning)
        {
            observer.OnError(new LocationServiceHandledErrorException(ResultType.AlreadyRunning));
            yield break;
        }

        // Cancellation ends the coroutine silently, without notifying the observer; after this
        // point it also runs Reset.
        if (cancel.IsCancellationRequested) yield break;

        _isRunning = true;
        _startRunning = Time.time;
        _waitingObserver = observer;

        try
        {
            // If starting the indicator or the service throws, Reset undoes the partial start and
            // the exception is passed on unchanged.
            GlobalNavigatorController.Instance.StartLoading(true);
            Input.location.Start(510F, 510F);
        }
        catch (Exception ex)
        {
            Reset();
            observer.OnError(ex);
            yield break;
        }


        if (cancel.IsCancellationRequested)
        {
            Reset();
            yield break;
        }

        var waitSeconds = TimeoutSeconds;
        // Polls while the service is still initializing. waitSeconds starts at 30 and drops by one
        // per one-second wait, so a service still initializing after 30 waits leaves it at 0.
        while (Input.location.status == LocationServiceStatus.Initializing && waitSeconds > 0 && !cancel.IsCancellationRequested)
        {
            yield return new WaitForSeconds(1);
            waitSeconds--;
        }

        if (cancel.IsCancellationRequested)
        {
            Reset();
            yield break;
        }

        Validated = true;

        // Timeout is checked before Failed, so a counter at zero is reported as Timeout whatever
        // the final status.
        if (waitSeconds <= 0F)
        {
            Reset();
            observer.OnError(new LocationServiceHandledErrorException(ResultType.Timeout));
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            Reset();
            observer.OnError(new LocationServiceHandledErrorException(ResultType.Unknown));
            yield break;
        }

        try
        {
            // On success the service is stopped again and the indicator ended, so a passed check
            // leaves location off.
            Input.location.Stop();
            GlobalNavigatorController.Instance.EndLoading();
        }
        catch (Exception ex)
        {
            Reset();
            observer.OnError(ex);
            yield break;
        }

        observer.OnNext(ResultType.Success);
        observer.OnCompleted();
        // Reset runs after completion to clear the running state; it ends the indicator only if it
        // still reports loading.
        Reset();
    }

    public void ValidateLocation(UnityAction succeedAction, UnityAction failedAction)
    {
        // This is cleared before each check; only an accepted dummy-location prompt turns it back
        // on.
        GlobalObject.Instance.UseDummyLocation = false;

        ValidateAsObservable().Subscribe(_ => { succeedAction(); },
            exception =>
            {
                // Timeout and the device-specific disabled case ask whether to continue with a
                // dummy location. Yes sets UseDummyLocation and counts as success, no calls
                // failedAction, and the early return skips the failedAction call after the switch.
                var resultType = exception.GetLocationServiceResultType();
                switch (resultType)
                {
                    case LocationServiceManager.ResultType.Timeout:
                        NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報が取得できませんでした。\n仮の位置情報を設定して先へ進みますか？", "はい",
                            () =>
                            {
                                GlobalObject.Instance.UseDummyLocation = true;
                                succeedAction();
                            },
                            "いいえ",
                            () =>
                            {
                                if (failedAction != null) failedAction();
                            });
                        return;
                    case LocationServiceManager.ResultType.NotEnabledByUser:
                        if (GlobalObject.AndroidApiLevel == 23 && GlobalObject.DeviceModel == "LGE Nexus 5X")
                        {
                            NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報が取得できませんでした。\n仮の位置情報を設定して先へ進みますか？",
                                "はい",
                                () =>
                                {
                                    GlobalObject.Instance.UseDummyLocation = true;
                                    succeedAction();
                                },
                                "いいえ",
                                () =>
                                {
                                    if (failedAction != null) failedAction();
                                });
                            return;
                        }
                        else
                        {
                            // At API level 18 or lower the notice is shown and the return skips
                            // failedAction. Above 18 a longer notice about location mode is shown,
                            // and failedAction runs after the switch.
                            if (GlobalObject.AndroidApiLevel <= 18)
                            {
                                NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報をONにして電波状況の良い場所でお試しください。", "閉じる", null,
                                    string.Empty);
                                return;
                            }
                            else
                            {
                                NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報をONに、位置情報モードを「高精度」または「バッテリー節約」にして電波状況の良い場所でお試しください。",
                                    "閉じる", null, string.Empty);
                            }
                        }
                        break;
                    case LocationServiceManager.ResultType.AlreadyRunning:
                    // AlreadyRunning and any other result show the generic notice and then call
                    // failedAction.
                    default:
                        NoticeManager.Instance.CreateNotice("位置情報取得失敗", "位置情報をONにして電波状況の良い場所でお試しください。", "閉じる", null, string.Empty);
                        break;
                }
                if (failedAction != null) failedAction();
            });
    }

    /// <summary>
    /// Ends the loading indicator only if it is showing, clears the running state so a new check
    /// can start, and stops the location service.
    /// </summary>
    private void Reset()
    {
        if (GlobalNavigatorController.Instance.IsLoading) GlobalNavigatorController.Instance.EndLoading();

        _isRunning = false;
        _waitingObserver = null;

        Input.location.Stop();
    }
}

/// <summary>
/// Carries a ResultType so subscribers can tell handled outcomes apart; its message is empty.
/// </summary>
public class LocationServiceHandledErrorException : System.Exception
{
    public LocationServiceHandledErrorException(LocationServiceManager.ResultType resultType) : base(string.Empty)
    {
        Result = resultType;
    }

    public LocationServiceManager.ResultType Result { get; set; }
}
