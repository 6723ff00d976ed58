/*
 * Turns Google in-app billing callbacks and a few Unity events into UniRx observables exposed as
 * extension methods. Each method finds or creates a trigger component on the target object and
 * returns that trigger's stream. A null target gets a placeholder stream instead of an exception.
 * The second namespace has its own private lookup helper for the level-load and pointer triggers.
 */
namespace Prime31.GoogleIABRx
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.Extensions;
    using Prime31Rx.Triggers;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// Billing streams all come from one ObservableGoogleIABTrigger on the given object, so every
    /// subscription on that object shares the same component.
    /// </summary>
    public static class ObservableGoogleIAB
    {
        #region Trigger Events

        public static IObservable<Unit> OnBillingSupportedAsObservable(this GameObject gameObject)
        {
            // Empty completes at once with no values, so a subscriber on a missing object just
            // sees the stream end.
            if (gameObject == null) { return Observable.Empty<Unit>(); }

            // The trigger component is obtained only when a stream is requested, so billing events
            // flow to subscribers from this point on.
            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnBillingSupportedAsObservable();
        }

        public static IObservable<string> OnBillingNotSupportedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<string>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnBillingNotSupportedAsObservable();
        }

        /// <summary>
        /// The success payload pairs the list of purchases with the list of SKU details from the
        /// same inventory query.
        /// </summary>
        public static IObservable<Tuple<List<GooglePurchase>, List<GoogleSkuInfo>>> OnQueryInventorySucceededAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<Tuple<List<GooglePurchase>, List<GoogleSkuInfo>>>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnQueryInventorySucceededAsObservable();
        }

        public static IObservable<string> OnQueryInventoryFailedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<string>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnQueryInventoryFailedAsObservable();
        }

        public static IObservable<Tuple<string, string>> OnPurchaseCompleteAwaitingVerification(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<Tuple<string, string>>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnPurchaseCompleteAwaitingVerification();
        }

        public static IObservable<GooglePurchase> OnPurchaseSucceededAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<GooglePurchase>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnPurchaseSucceededAsObservable();
        }

        public static IObservable<Tuple<string, int>> OnPurchaseFailedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<Tuple<string, int>>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnPurchaseFailedAsObservable();
        }

        public static IObservable<GooglePurchase> OnConsumePurchaseSucceededAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<GooglePurchase>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnConsumePurchaseSucceededAsObservable();
        }

        public static IObservable<string> OnConsumePurchaseFailedAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) { return Observable.Empty<string>(); }

            return gameObject.GetOrAddComponent<ObservableGoogleIABTrigger>().OnConsumePurchaseFailedAsObservable();
        }

        #endregion Trigger Events
    }
}

namespace UniRx.Triggers
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Exposes level-load and pointer-event streams, using the private helper below so that one
    /// trigger component is reused per GameObject.
    /// </summary>
    public static class ObservableTriggerExtensions
    {
        #region Logic Extensions

        public static IObservable<Unit> OnLevelWasLoadedAsObservable(this Component component)
        {
            // Unlike the other extensions, a null component yields Return rather than Empty:
            // subscribers get one immediate Unit value and then completion, as if a level had
            // loaded. Unity's overloaded == also treats a destroyed component as null here.
            if (component == null || component.gameObject == null) { return Observable.Return(Unit.Default); }

            return GetOrAddComponent<ObservableLevelWasLoadedTrigger>(component.gameObject).OnLevelWasLoadedAsObservable();
        }

        #endregion Logic Extensions

        #region Events Extensions

        /// <summary>
        /// Pointer click, up and down all come from the same ObservableEventTrigger, so subscribing
        /// to several of them adds only one component.
        /// </summary>
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this GameObject gameObject)
        {
            if (gameObject == null || gameObject.gameObject == null) { return Observable.Empty<PointerEventData>(); }

            return GetOrAddComponent<ObservableEventTrigger>(gameObject).OnPointerClickAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this GameObject gameObject)
        {
            if (gameObject == null || gameObject.gameObject == null) { return Observable.Empty<PointerEventData>(); }

            return GetOrAddComponent<ObservableEventTrigger>(gameObject).OnPointerUpAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this GameObject gameObject)
        {
            if (gameObject == null || gameObject.gameObject == null) { return Observable.Empty<PointerEventData>(); }

            return GetOrAddComponent<ObservableEventTrigger>(gameObject).OnPointerDownAsObservable();
        }


        /// <summary>
        /// Looks up an existing component of type T first and adds one only if none is found, so
        /// repeated calls return the same instance and its streams.
        /// </summary>
        private static T GetOrAddComponent<T>(this GameObject target) where T : Component
        {
            var component = target.GetComponent<T>();

            // Unity's == reports a destroyed component as null, so a replacement is added in that
            // case.
            if (component == null)
            { component = target.AddComponent<T>(); }

            return component;
        }

        #endregion Events Extensions
    }
}
