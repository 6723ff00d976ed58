// Stand-in for Prime31's Etcetera plug-in for Android (local notifications, movie player, store
// review page). There is no device: the calls are accepted and do nothing.
namespace Prime31
{
    public static class EtceteraAndroid
    {
        /// <summary>Answers the request code, as the plug-in does; nothing is shown.</summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
        {
            return requestCode;
        }

        public static void cancelAllNotifications()
        {
        }

        public static void playMovie(string pathOrUrl, uint bgColor, bool showControls)
        {
        }

        public static void openReviewPageInPlayStore(bool openInBrowser)
        {
        }
    }
}
