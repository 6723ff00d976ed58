// Stand-in for Prime31's Google Cloud Messaging plug-in (push notifications): registration and the
// manager's events. No push service is reached here: a registration is answered, a frame later,
// with the registration id the host sets, and a notification arrives only when the host delivers
// one (Prime31.StandIn.PushService).
#pragma warning disable 67 // the unregistration and failure events are never raised
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderIds)
        {
            Player.Post(() => GoogleCloudMessagingManager.RegistrationSucceeded(StandIn.PushService.RegistrationId));
        }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> unregistrationFailedEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action unregistrationSucceededEvent;

        internal static void NotificationReceived(Dictionary<string, object> data)
        {
            notificationReceivedEvent?.Invoke(data);
        }

        internal static void RegistrationSucceeded(string registrationId)
        {
            registrationSucceededEvent?.Invoke(registrationId);
        }
    }
}

namespace Prime31.StandIn
{
    /// <summary>Host API of the push stand-in (no part of Prime31).</summary>
    public static class PushService
    {
        /// <summary>The id a registration is answered with.</summary>
        public static string RegistrationId { get; set; } = "stand-in-registration";

        /// <summary>A push notification with this data arrives on the next frame.</summary>
        public static void Deliver(Dictionary<string, object> data)
        {
            Player.Post(() => GoogleCloudMessagingManager.NotificationReceived(data));
        }
    }
}
