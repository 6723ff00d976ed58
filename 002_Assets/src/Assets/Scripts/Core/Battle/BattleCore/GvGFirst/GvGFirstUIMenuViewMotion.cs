/*
 * Fills the first-round GvG menu timer labels from a TimeSpan as two-digit minutes and seconds,
 * and shows "00" for any zero or negative component.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstUIMenuViewMotion : UIMenuViewMotion
    {
        public GvGFirstUIMenuViewMotion(UIMenuViewController uiMenuViewController):base(uiMenuViewController)
        {

        }

        private void TimerTimeUpdate(TimeSpan time)
        {
            // Minutes is the 0–59 component, not TotalMinutes, so a span of 1h 02m 03s shows "02"
            // and "03".
            UIMenuViewController.UITimerMinLabel.text = time.Minutes <= 0
                ? "00"
                : string.Format("{0:00}", time.Minutes);

            UIMenuViewController.UITimerSecLabel.text = time.Seconds <= 0
                ? "00"
                : string.Format("{0:00}", time.Seconds);
        }

        private static void OnError(Exception ex)
        {
            // 現時点では何もしない。
        }
    }
}
