// Stand-in for Prime31's Google Cloud Messaging plug-in (push notifications): the manager's
// events. No push service is reached here, so they are never raised.
#pragma warning disable 67 // no push service raises them
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleCloudMessagingManager
    {
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> unregistrationFailedEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action unregistrationSucceededEvent;
    }
}
