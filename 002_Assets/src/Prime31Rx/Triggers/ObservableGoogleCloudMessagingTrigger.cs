/*
 * Bridges the static Google Cloud Messaging manager events to UniRx observables on a component.
 * Each stream's subject is created only when it is first requested, and the static events are
 * subscribed while the component is enabled. Incoming events go only to subjects that already
 * exist. On destroy, every created subject is completed.
 */
namespace Prime31Rx.Triggers
{
    using System;
    using System.Collections.Generic;
    using Prime31;
    using Assets.Scripts.Extensions.UniRx;
    using global::UniRx;
    using global::UniRx.Triggers;
    using UnityEngine;

    /// <summary>
    /// DisallowMultipleComponent keeps this to one per GameObject, so all subscribers on an object
    /// share these subjects.
    /// </summary>
    [DisallowMultipleComponent]
    public class ObservableGoogleCloudMessagingTrigger : ObservableTriggerBase
    {
        /// <summary>
        /// Each subject stays null until its observable is first requested, and the handlers below
        /// use that null check to drop events nobody is listening for.
        /// </summary>
        private Subject<Dictionary<string, object>> onNotificationReceived;

        private Subject<string> onRegistrationSucceeded;

        private Subject<string> onUnregistrationFailed;

        private Subject<string> onRegistrationFailed;

        private Subject<Unit> onUnregistrationSucceeded;

        /// <summary>
        /// The ??= pattern creates the subject on the first call and returns the same instance
        /// afterwards, so every caller observes one shared stream.
        /// </summary>
        public IObservable<Dictionary<string, object>> OnNotificationReceivedAsObservable()
        { return this.onNotificationReceived ?? (this.onNotificationReceived = new Subject<Dictionary<string, object>>()); }

        public IObservable<string> OnRegistrationSucceededAsObservable()
        { return this.onRegistrationSucceeded ?? (this.onRegistrationSucceeded = new Subject<string>()); }

        public IObservable<string> OnUnregistrationFailedAsObservable()
        { return this.onUnregistrationFailed ?? (this.onUnregistrationFailed = new Subject<string>()); }

        public IObservable<string> OnRegistrationFailedAsObservable()
        { return this.onRegistrationFailed ?? (this.onRegistrationFailed = new Subject<string>()); }

        public IObservable<Unit> OnUnregistrationSucceededAsObservable()
        { return this.onUnregistrationSucceeded ?? (this.onUnregistrationSucceeded = new Subject<Unit>()); }

        #region Messenger Methods

        /// <summary>
        /// The handlers are attached only while the component is enabled, so messages raised while
        /// it is disabled are not forwarded.
        /// </summary>
        private void OnEnable()
        {
            GoogleCloudMessagingManager.notificationReceivedEvent += this.OnNotificationReceived;
            GoogleCloudMessagingManager.registrationSucceededEvent += this.OnRegistrationSucceeded;
            GoogleCloudMessagingManager.unregistrationFailedEvent += this.OnUnregistrationFailed;
            GoogleCloudMessagingManager.registrationFailedEvent += this.OnRegistrationFailed;
            GoogleCloudMessagingManager.unregistrationSucceededEvent += this.OnUnregistrationSucceeded;
        }

        /// <summary>
        /// This must remove exactly the handlers added in OnEnable. Otherwise the static events
        /// keep a reference to this component after it is disabled or destroyed.
        /// </summary>
        private void OnDisable()
        {
            GoogleCloudMessagingManager.notificationReceivedEvent -= this.OnNotificationReceived;
            GoogleCloudMessagingManager.registrationSucceededEvent -= this.OnRegistrationSucceeded;
            GoogleCloudMessagingManager.unregistrationFailedEvent -= this.OnUnregistrationFailed;
            GoogleCloudMessagingManager.registrationFailedEvent -= this.OnRegistrationFailed;
            GoogleCloudMessagingManager.unregistrationSucceededEvent -= this.OnUnregistrationSucceeded;
        }

        /// <summary>
        /// Subjects do not buffer, so a notification that arrives before anyone subscribes is lost.
        /// </summary>
        private void OnNotificationReceived(Dictionary<string, object> json)
        {
            if (this.onNotificationReceived != null)
            { this.onNotificationReceived.OnNext(json); }
        }

        private void OnRegistrationSucceeded(string registrationId)
        {
            if (this.onRegistrationSucceeded != null)
            { this.onRegistrationSucceeded.OnNext(registrationId); }
        }

        private void OnUnregistrationFailed(string error)
        {
            if (this.onUnregistrationFailed != null)
            { this.onUnregistrationFailed.OnNext(error); }
        }

        private void OnRegistrationFailed(string error)
        {
            if (this.onRegistrationFailed != null)
            { this.onRegistrationFailed.OnNext(error); }
        }

        /// <summary>
        /// The unregistration-succeeded event has no payload, so the stream carries Unit.Default as
        /// its value.
        /// </summary>
        private void OnUnregistrationSucceeded()
        {
            if (this.onUnregistrationSucceeded != null)
            { this.onUnregistrationSucceeded.OnNext(Unit.Default); }
        }

        /// <summary>
        /// Called by the trigger base class when the component is destroyed; subjects that were
        /// never requested are skipped, and subscribers of the others receive OnCompleted.
        /// </summary>
        protected override void RaiseOnCompletedOnDestroy()
        {
            if (this.onNotificationReceived != null)
            { this.onNotificationReceived.OnCompleted(); }

            if (this.onRegistrationSucceeded != null)
            { this.onRegistrationSucceeded.OnCompleted(); }

            if (this.onUnregistrationFailed != null)
            { this.onUnregistrationFailed.OnCompleted(); }

            if (this.onRegistrationFailed != null)
            { this.onRegistrationFailed.OnCompleted(); }

            if (this.onUnregistrationSucceeded != null)
            { this.onUnregistrationSucceeded.OnCompleted(); }
        }

        #endregion Messenger Methods
    }
}
