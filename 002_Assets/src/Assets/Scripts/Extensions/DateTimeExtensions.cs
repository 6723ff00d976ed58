/*
 * Turns a last-login time into a short relative label, measured against local DateTime.Now.
 */
using System;

namespace Assets.Scripts.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// 最終ログインからの経過を表す文字（1分未満は「ログイン中」、以降は分・時間・日）
        /// </summary>
        public static string ToLastLoginTimeString(this DateTime lastLogin)
        {
            var span = DateTime.Now - lastLogin;
            // A lastLogin in the future makes the span negative, so it also shows ログイン中.
            if (span.TotalMinutes < 1)
            {
                return "ログイン中";
            }

            if (span.TotalHours < 1)
            {
                // Whole minutes; for example, 59.9 minutes shows 59分前.
                return string.Format("{0}分前", span.Minutes);
            }

            if (span.TotalDays < 1)
            {
                // This is the hours component; for example, 23 hours 50 minutes shows 23時間前.
                return string.Format("{0}時間前", span.Hours);
            }

            return string.Format("{0}日前", span.Days);
        }
    }
}
