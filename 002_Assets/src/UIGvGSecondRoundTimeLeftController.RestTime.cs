/*
 * Writes the time left until the second round ends as minutes and seconds, computed once on
 * subscribe; a null end date clears the text.
 */
using System;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.GvG;
using UniRx;

public partial class UIGvGSecondRoundTimeLeftController
{
    /// <summary>
    /// 本戦終了までの残り時間を表示する。終了日時がなければ何も出さない
    /// </summary>
    private IDisposable SubscribeRestTime(UserGvGSecondRoundDto gvgDto)
    {
        return Observable.Return(gvgDto.SecondRoundEndDate)
            .Subscribe(endDate =>
            {
                if (endDate == null)
                {
                    TimeLimit.text = string.Empty;
                    return;
                }

                var rest = endDate.Value - SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
                // Past end dates are clamped to zero, giving 00：00; minutes are total minutes, so
                // 75 minutes 5 seconds shows 75：05.
                if (rest < TimeSpan.Zero)
                {
                    rest = TimeSpan.Zero;
                }
                TimeLimit.text = string.Format("残り {0:00}：{1:00}", (int)rest.TotalMinutes, rest.Seconds);
            });
    }
}
