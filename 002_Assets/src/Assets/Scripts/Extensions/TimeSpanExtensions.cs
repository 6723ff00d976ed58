/*
 * Turns a TimeSpan into Japanese remaining-time text in three styles: a detailed count of units, a
 * single largest unit, and a two-digit minutes:seconds clock. Each call is stateless.
 */
namespace Assets.Scripts.Extensions
{
    using System;

    public static class TimeSpanExtensions
    {
        public static string ToRemainingTimeString(this TimeSpan span)
        {
            // Zero or negative spans give an empty string. For example, 45 s gives "45秒", 90 s
            // "1分30秒", 2 h "2時間", and 2 d 3 h 5 m "2日と3時間5分". Seconds are dropped from one hour
            // upward.
            if(span.TotalSeconds<= 0)
			{
				return string.Empty;
			}

            if (span.TotalMinutes < 1)
            {
                return string.Format("{0}秒", span.Seconds);
            }
            
            if (span.TotalHours < 1)
            {
                return string.Format("{0}分{1}", span.Minutes, span.Seconds <= 0 ? string.Empty : string.Format("{0}秒", span.Seconds));
            }

            if (span.TotalDays < 1)
            {
                return string.Format("{0}時間{1}", span.Hours, span.Minutes <= 0 ? string.Empty : string.Format("{0}分", span.Minutes));
            }

            return string.Format("{0}日{1}{2}", span.Days, span.Hours <= 0 ? string.Empty : string.Format("と{0}時間", span.Hours), span.Minutes <= 0 ? string.Empty : string.Format("{0}分", span.Minutes));
        }

        public static string ToRemainingTimeAboutString(this TimeSpan span)
        {
            if (span.Days > 0)
            {
                return string.Format("{0}日", span.Days);
            }

            if (span.Hours > 0)
            {
                return string.Format("{0}時間", span.Hours);
            }

            if (span.Minutes > 0)
            {
                return string.Format("{0}分", span.Minutes);
            }

            // A span under a minute that still has seconds left shows "1分", so 30 s reads as one
            // minute. Only the largest unit is shown, so 1 d 23 h reads "1日".
            if (span.Seconds > 0)
            {
                return string.Format("{0}分", 1);
            }
            
            return string.Empty;
        }

        public static string ToRemainingMinSecString(this TimeSpan span)
        {
            // Only the Minutes component is used, so 1 h 5 m 7 s shows "05：07" with a full-width
            // colon. The variant below uses an ASCII colon.
            return string.Format("{0:00}：{1:00}", span.Minutes, span.Seconds);
        }

        public static string ToRemainingMinSecHalfString(this TimeSpan span)
        {
            return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        }
    }
}
