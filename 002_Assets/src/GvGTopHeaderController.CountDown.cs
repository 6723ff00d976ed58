/*
 * Drives the GvG top header. Set chooses the ribbon from the settings type of the top DTO and
 * restarts a repeating wave coroutine. SetCountDownTimer shows a panel and writes the time left
 * until a target date, measured against NTP time, into the given texts. It writes once at the
 * start and then every second, and when no time is left it stops and calls the completion action.
 */
using System;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class GvGTopHeaderController
{
    /// <summary>
    /// トップの状況に合わせてリボンを表示し、文字のwave演出を繰り返す
    /// </summary>
    public void Set()
    {
        SetTopHeader(new UIGvGTopController.GvGTopUISettings(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto).Type);

        // Disposing first keeps repeated Set calls from running several waves at once.
        if (_disposableWave != null)
        {
            _disposableWave.Dispose();
        }
        _disposableWave = Observable.FromCoroutine<Unit>(observer => OnWaveAsync(observer))
            .RepeatSafe()
            .Subscribe()
            .AddTo(this);
    }

    /// <summary>
    /// targetDate までの残り時間を timeTexts に毎秒表示する（後ろから秒・分・時）。
    /// 0 になったら表示を止めて completeAction を呼ぶ
    /// </summary>
    private void SetCountDownTimer(DateTimeOffset targetDate, GameObject countDownPanel, Text[] timeTexts, Action completeAction)
    {
        countDownPanel.SetActive(true);
        _timerTargetDate = targetDate;
        _timerTotalSeconds = (_timerTargetDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
        SetTimeTexts(timeTexts);

        IDisposable timer = null;
        timer = Observable.Interval(TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                _timerTotalSeconds = (_timerTargetDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
                SetTimeTexts(timeTexts);
                if (_timerTotalSeconds > 0d)
                {
                    return;
                }
                timer.Dispose();
                if (completeAction != null)
                {
                    completeAction();
                }
            })
            .DisposeByOnDisable(this);
    }

    private void SetTimeTexts(Text[] timeTexts)
    {
        // Negative remainders show as zero and fractions are dropped, so 90.7 s left gives 00, 01,
        // 30.
        var rest = TimeSpan.FromSeconds(Math.Max(0d, Math.Floor(_timerTotalSeconds)));
        // Hours are not capped at 24, so 26 hours and 5 s left gives 26, 00, 05.
        var values = new[] { ((int)rest.TotalHours).ToString("00"), rest.Minutes.ToString("00"), rest.Seconds.ToString("00") };
        for (var i = 0; i < timeTexts.Length && i < values.Length; i++)
        {
            // Texts are filled from the end, so with two texts only minutes and seconds are shown.
            timeTexts[timeTexts.Length - 1 - i].text = values[values.Length - 1 - i];
        }
    }
}
