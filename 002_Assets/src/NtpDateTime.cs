/*
 * Keeps a clock tied to server time. Sync fetches the time from an API, and Now extrapolates from
 * that value using real time since startup, falling back to local time until a fetch succeeds.
 */
using System;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

public class NtpDateTime : SingletonMonoBehaviour<NtpDateTime>
{

    public ReactiveProperty<DateTime> SynchronizedTime;
    private DateTime? _ntpDate;
    private float _receivedTimeSinceStartup;
    private bool _isRunning;
    public DateTime Now
    {
        get
        {
            if (_ntpDate == null) return DateTime.Now;
            // For example, server time T received at 100 s of real time reads as T plus 30 s at
            // 130 s.
            return _ntpDate.Value.AddSeconds(Time.realtimeSinceStartup - _receivedTimeSinceStartup);
        }
    }

    public void Sync()
    {
        if (_isRunning) return;
        _isRunning = true;

        // Each attempt times out after 5 seconds and is retried up to 100 times, 2 seconds apart,
        // with each failure logged. _isRunning blocks overlapping syncs and is cleared on success
        // or on a final error.
        ObservableAPI.GetNotGamingApiAsync("api/time")
            .Timeout(TimeSpan.FromSeconds(5))
            .OnErrorRetry((Exception ex) => { Debug.LogWarning(ex.Message); }, retryCount: 100, delay: TimeSpan.FromSeconds(2))
            .Subscribe(x =>
            {
                if (x == null) throw new ApplicationException("Time api response is null.");
                var synchronized = JsonConvert.DeserializeObject<DateTime?>(x);
                if (synchronized == null) throw new ApplicationException("Time api response deserialized value is null.");

                _receivedTimeSinceStartup = Time.realtimeSinceStartup;
                _ntpDate = synchronized;
                _isRunning = false;
                SynchronizedTime.Value = Now;
            }, ex =>
            {
                Debug.LogWarning("SyncDate failed. " + ex.Message);
                _isRunning = false;
            });
    }
}
