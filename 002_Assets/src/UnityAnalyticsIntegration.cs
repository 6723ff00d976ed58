/*
 * Wraps Unity Analytics with static calls for purchase transactions and custom events. A
 * component's Start coroutine starts the SDK and sets the user id once per process. It waits frame
 * by frame until client settings, the global object and its user info exist.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour
{
    private static volatile bool _isInitialized;

    /// <summary>
    /// Every custom event starts from count = 1 before the caller's entries are merged in.
    /// </summary>
    private static readonly Dictionary<string, object> DefaultEventData = new Dictionary<string, object>
    {
        {"count", 1},
    };

    /// <summary>
    /// Unityクラウドにイベントを送信
    /// </summary>
    public static void Transaction(string productId, decimal price, string currency, string receipt, string signature)
    {
        UnityAnalytics.Transaction(productId, price, currency, receipt, signature);              
    }

    public static void CustomEvent(string customEventName, IDictionary<string,object> eventData = null)
    {
        // 引数eventDataを指定した場合はデフォルトデータにマージする
        var data = new Dictionary<string, object>(DefaultEventData);
        data.Merge(eventData, false);
        // A fresh copy of the defaults is sent each time, so keys from earlier calls do not carry
        // over.
        UnityAnalytics.CustomEvent(customEventName, data);
    }

    private IEnumerator Start()
    {
        // The flag is static, so only the first instance to start runs the setup.
        if (_isInitialized) yield break;

        // Set before the waits, so a later instance exits even while the first is still waiting.
        _isInitialized = true;

        while (ClientSettings.Instance == null)
        {
            yield return null;
        }

        while (GlobalObject.Instance == null)
        {
            yield return null;
        }

        // Checked after GlobalObject.Instance because UserInfo is read through it.
        while (GlobalObject.Instance.UserInfo == null)
        {
            yield return null;
        }
        
        UnityAnalytics.StartSDK(ClientSettings.Instance.UnityCloudAppId);
        UnityAnalytics.SetUserId(GlobalObject.Instance.UserInfo.Uid.ToString());
    }
}
