/*
 * Registers the device with Google Cloud Messaging on Start, stores the returned registration ID
 * as DeviceToken, and marks global-navigation menu buttons when a notification arrives.
 * DeviceToken caches the value in a static field and in PlayerPrefs, and it loads from PlayerPrefs
 * on the first read. Each incoming payload carries a numeric "category" that selects which
 * sub-menu button gets the "new" balloon.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prime31;
using Prime31.GCM;
using UniRx;
using UnityEngine;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Configuration;

[DisallowMultipleComponent]
public class PushNotificationRegisterMonoBehaviour : MonoBehaviour
{
    private const string GcmSenderId = "YOUR_GCM_SENDER_ID";

    private static string _deviceToken;

    public static string DeviceToken
    {
        get
        {
            // Only a non-null cached value short-circuits the read; until PlayerPrefs holds the
            // key, every read returns null.
            if (_deviceToken != null)
                return _deviceToken;

            if (PlayerPrefs.HasKey("QFFufAzw-ueoa0=*"))
                _deviceToken = PlayerPrefs.GetString("QFFufAzw-ueoa0=*");

            return _deviceToken;
        }
        set
        {
            _deviceToken = value;
            PlayerPrefs.SetString("QFFufAzw-ueoa0=*", value);
        }
    }

    /// <summary>
    /// プッシュ通知に登録し、得たトークンを保存する。受信した通知はメニューのラベルに反映する
    /// </summary>
    private void Start()
    {
        // Both handlers are subscribed before register is called, and AddTo disposes the
        // subscriptions when this component is destroyed.
        gameObject.OnRegistrationSucceededAsObservable()
            .Subscribe(registrationId => DeviceToken = registrationId)
            .AddTo(this);
        gameObject.OnNotificationReceivedAsObservable()
            .Subscribe(HandleReceivedObjects)
            .AddTo(this);

        GoogleCloudMessaging.register(GcmSenderId);
    }

	public void HandleReceivedObjects(Dictionary<string, object> receivedObjects)
    {
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance == null)
            // ラベル表示が限定的なのでグローバルナビが上がっていなかったら抜ける
            return;

        object cs;
        int category;
        // The category may arrive as any object, so it is parsed from its string form: both "2"
        // and 2 give 2. A missing, null or non-numeric category changes nothing.
        if (receivedObjects.TryGetValue("category", out cs) && cs != null && int.TryParse(cs.ToString(), out category))
        {
            switch ((PushNotificationCategory)category)
            {
                case PushNotificationCategory.Talk:
                    SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.TalkButton.GetComponent<ButtonBalloonController>().Set("新着あり");
                    break;
                case PushNotificationCategory.FriendApply:
                    SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.FriendListButton.GetComponent<ButtonBalloonController>().Set("新着あり");
                    break;
				case PushNotificationCategory.TeamTimeline:
					SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance.TeamTimelineButton.GetComponent<ButtonBalloonController>().Set("新着あり");
					break;
                // The GvG and Test categories, and any value not listed here, leave the menu
                // unchanged.
                case PushNotificationCategory.GvG:
                    break;
                case PushNotificationCategory.Test:
                    break;
            }
        }
    }
}
