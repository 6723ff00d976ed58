/*
 * Shows on the board how long remains until the team restarts after being wiped out, refreshing
 * every second.
 */
using System;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIGvGSecondRoundInformationController
{
    /// <summary>
    /// 掲示板：自チームが全滅しているあいだ、リスタートまでの残り時間を毎秒表示する
    /// </summary>
    public void SetBoardInformation()
    {
        // Any earlier ticker is disposed, so only one updates the text.
        if (_disposable != null)
        {
            _disposable.Dispose();
        }

        var revivalDate = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.ApiController.SecondRoundDto.SelfTeamGvGDto.RevivalDate;
        if (revivalDate == null)
        {
            BoardText.text = string.Empty;
            return;
        }

        // StartWith(0) writes the text at once instead of after the first second; once the revival
        // time passes the text is cleared, so 90 seconds left shows 01：30.
        _disposable = Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(0)
            .Subscribe(_ =>
            {
                var rest = revivalDate.Value - SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
                BoardText.text = rest > TimeSpan.Zero
                    ? string.Format("全滅中：リスタートまで <color=yellow>{0:00}：{1:00}</color>", (int)rest.TotalMinutes, rest.Seconds)
                    : string.Empty;
            })
            .AddTo(this);
    }
}
