/*
 * Raid menu view that can write a TimeSpan into the minute and second labels. It uses only the
 * Minutes and Seconds components, so hours are dropped: 1h02m05s shows "02" and "05". A zero or
 * negative component shows "00".
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidUIMenuViewMotion : UIMenuViewMotion
    {
        // コンストラクタ
        public RaidUIMenuViewMotion(UIMenuViewController uiMenuViewController)
            : base(uiMenuViewController)
        {
        }

        /// <summary>
        /// タイマー表示メソッド
        /// </summary>
        /// <param name="time"></param>
        private void DisplayTimer(TimeSpan time)
        {
            // 分
            UIMenuViewController.UITimerMinLabel.text = time.Minutes <= 0 ? "00" : $"{time.Minutes:00}";

            // 秒
            UIMenuViewController.UITimerSecLabel.text = time.Seconds <= 0 ? "00" : $"{time.Seconds:00}";
        }
    }
}
