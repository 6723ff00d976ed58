// Stand-in for the Unity Analytics SDK plug-in (UnityEngine.Cloud.Analytics): there is no analytics
// service here; the calls are accepted and nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string appId)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void Transaction(string productId, decimal amount, string currency, string receipt, string signature)
        {
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
        }
    }
}
