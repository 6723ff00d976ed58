/*
 * Extension methods that expose push-messaging registration and notification callbacks on a
 * GameObject as UniRx streams. Each method fetches or adds an
 * ObservableGoogleCloudMessagingTrigger through GetOrAddComponent and returns that trigger's
 * stream, so the five streams of one object come from the same component. A null GameObject yields
 * an empty stream instead of a component lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Assets.Scripts.Extensions;
using Prime31Rx.Triggers;

namespace Prime31.GCM
{
    public static class ObservableGoogleCloudMessaging
    {
        /// <summary>
        /// プッシュ通知受信時のイベントを流すストリーム
        /// </summary>
        public static IObservable<Dictionary<string, object>> OnNotificationReceivedAsObservable(this GameObject gameObject)
        {
            // Unity's overloaded null check also catches destroyed objects; Observable.Empty
            // completes immediately without emitting, so subscribers need no special case.
            if (gameObject == null)
            {
                return Observable.Empty<Dictionary<string, object>>();
            }

            // Repeated calls on the same object reuse the trigger already attached rather than
            // adding another component.
            return gameObject.GetOrAddComponent<ObservableGoogleCloudMessagingTrigger>().OnNotificationReceivedAsObservable();
        }

        /// <summary>
        /// GCM登録成功時のイベントを流すストリーム
        /// </summary>
        public static IObservable<string> OnRegistrationSucceededAsObservable(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<string>();
            }

            // Registration success delivers a string payload from the trigger, while
            // unregistration success below carries only Unit.
            return gameObject.GetOrAddComponent<ObservableGoogleCloudMessagingTrigger>().OnRegistrationSucceededAsObservable();
        }

        /// <summary>
        /// GCM登録解除成功時のイベントを流すストリーム
        /// </summary>
        public static IObservable<Unit> OnUnregistrationSucceededAsObservable(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<Unit>();
            }

            return gameObject.GetOrAddComponent<ObservableGoogleCloudMessagingTrigger>().OnUnregistrationSucceededAsObservable();
        }

        /// <summary>
        /// GCM登録解除失敗時のイベントを流すストリーム
        /// </summary>
        public static IObservable<string> OnUnregistrationFailedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<string>();
            }

            return gameObject.GetOrAddComponent<ObservableGoogleCloudMessagingTrigger>().OnUnregistrationFailedAsObservable();
        }

        /// <summary>
        /// GCM登録失敗時のイベントを流すストリーム
        /// </summary>
        public static IObservable<string> OnRegistrationFailedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Empty<string>();
            }

            return gameObject.GetOrAddComponent<ObservableGoogleCloudMessagingTrigger>().OnRegistrationFailedAsObservable();
        }
    }
}
