// Stand-in for the Mobage ad SDK's event reporter (Mobage.Ad): it would report app starts,
// resumes, billing products and billing events to the ad network. No ad network is reached here:
// each report is dropped and answered as sent, on the frame loop a frame later.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Mobage.Ad
{
    public class AdError
    {
    }

    public abstract class BillingProduct
    {
    }

    /// <summary>A product of Google Play billing.</summary>
    public class IABBillingProduct : BillingProduct
    {
        private readonly string description;

        public IABBillingProduct(string productId, decimal price, string currencyCode, string priceFormatted)
        {
            description = productId + " " + priceFormatted;
        }

        public override string ToString()
        {
            return description;
        }
    }

    public abstract class BillingEvent
    {
        public string UserId { get; set; }

        public void PutPayload(string key, string value)
        {
        }
    }

    /// <summary>A purchase made through Google Play billing.</summary>
    public class IABBillingEvent : BillingEvent
    {
        public IABBillingEvent(string orderId, string productId)
        {
        }
    }

    public class AdEventReporter
    {
        public void RegisterBillingProduct(BillingProduct product, Action onSuccess, Action<AdError> onError)
        {
            Player.Post(() => onSuccess?.Invoke());
        }

        public void SendBillingEvent(BillingEvent billingEvent, Action onSuccess, Action<AdError> onError)
        {
            Player.Post(() => onSuccess?.Invoke());
        }

        /// <summary>Keeps an event for a later resend; with nothing unsent here, nothing is kept.</summary>
        public static void EnqueueUnsentEvent(BillingEvent billingEvent)
        {
        }
    }

    /// <summary>The reporter's component: start and resume events with the payload set last.</summary>
    public class AdEventReporterHelper : MonoBehaviour
    {
        public void SetPayload(Dictionary<string, string> values)
        {
        }

        public void SendStartEvent()
        {
        }

        public void SendResumeEvent()
        {
        }

        public void TryToResendQueuedEvents()
        {
        }
    }
}

namespace Mobage.Core.Base.Common
{
    /// <summary>The SDK's log: debug and error lines go to Unity's log.</summary>
    public static class MLog
    {
        public static void d(string message)
        {
            Debug.Log(message);
        }

        public static void e(string message)
        {
            Debug.LogError(message);
        }
    }
}
