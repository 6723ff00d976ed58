// Stand-in for Prime31's Etcetera plug-in for Android (local notifications, movie player, store
// review page). There is no device: the calls are accepted and do nothing, but the notifications
// scheduled and not cancelled are kept for the host to see (Prime31.StandIn.LocalNotifications).
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        /// <summary>Answers the request code, as the plug-in does; nothing is shown.</summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
        {
            StandIn.LocalNotifications.Scheduled.Add(new StandIn.ScheduledNotification(secondsFromNow, title, requestCode));
            return requestCode;
        }

        public static void cancelAllNotifications()
        {
            StandIn.LocalNotifications.Scheduled.Clear();
        }

        public static void playMovie(string pathOrUrl, uint bgColor, bool showControls)
        {
        }

        public static void openReviewPageInPlayStore(bool openInBrowser)
        {
        }
    }
}

namespace Prime31.StandIn
{
    public class ScheduledNotification
    {
        public ScheduledNotification(long secondsFromNow, string title, int requestCode)
        {
            SecondsFromNow = secondsFromNow;
            Title = title;
            RequestCode = requestCode;
        }

        public long SecondsFromNow { get; }
        public string Title { get; }
        public int RequestCode { get; }
    }

    /// <summary>Host API of the local notification stand-in (no part of Prime31): what is scheduled.</summary>
    public static class LocalNotifications
    {
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
    }
}
