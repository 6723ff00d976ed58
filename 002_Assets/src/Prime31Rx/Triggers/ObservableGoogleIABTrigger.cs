/*
 * A UniRx trigger component that turns Prime31 GoogleIABManager's static billing events into
 * observables on this component. Each event has a Subject that is created lazily by its accessor.
 * OnEnable attaches one handler per event and OnDisable detaches them, so events only flow while
 * the component is enabled. A handler forwards its event only if the matching Subject exists, and
 * it packs events with several arguments into a Tuple. When the component is destroyed, every
 * Subject that was created is completed.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Prime31Rx.Triggers
{
	/// <summary>
	/// Only one instance can sit on a GameObject, so code that fetches the trigger from that object
	/// gets the same set of subjects.
	/// </summary>
	[DisallowMultipleComponent]
	public class ObservableGoogleIABTrigger : ObservableTriggerBase
	{
		
		private Subject<Unit> onBillingSupported;
		/// <summary>
		/// The field stays null until the first call, when ?? creates the Subject. Later calls
		/// return that same Subject, so all subscribers share one stream. The other accessors
		/// follow this pattern.
		/// </summary>
		public IObservable<Unit> OnBillingSupportedAsObservable()
		{
			return onBillingSupported ?? (onBillingSupported = new Subject<Unit>());
		}

		private Subject<string> onBillingNotSupported;
		public IObservable<string> OnBillingNotSupportedAsObservable()
		{
			return onBillingNotSupported ?? (onBillingNotSupported = new Subject<string>());
		}

		/// <summary>
		/// Carries the result of one inventory query: Item1 is the purchases list and Item2 is the
		/// SKU info list.
		/// </summary>
		private Subject<Tuple<List<GooglePurchase>, List<GoogleSkuInfo>>> onQueryInventorySucceeded;
		public IObservable<Tuple<List<GooglePurchase>, List<GoogleSkuInfo>>> OnQueryInventorySucceededAsObservable()
		{
			return onQueryInventorySucceeded ?? (onQueryInventorySucceeded = new Subject<Tuple<List<GooglePurchase>, List<GoogleSkuInfo>>>());
		}

		private Subject<string> onQueryInventoryFailed;
		public IObservable<string> OnQueryInventoryFailedAsObservable()
		{
			return onQueryInventoryFailed ?? (onQueryInventoryFailed = new Subject<string>());
		}

		/// <summary>
		/// Item1 is the purchase string and Item2 is the signature, in the order the event passes
		/// them.
		/// </summary>
		private Subject<Tuple<string,string>> onPurchaseCompleteAwaitingVerification;
		public IObservable<Tuple<string, string>> OnPurchaseCompleteAwaitingVerification()
		{
			return onPurchaseCompleteAwaitingVerification ?? (onPurchaseCompleteAwaitingVerification = new Subject<Tuple<string, string>>());
		}

		private Subject<GooglePurchase> onPurchaseSucceeded;
		public IObservable<GooglePurchase> OnPurchaseSucceededAsObservable()
		{
			return onPurchaseSucceeded ?? (onPurchaseSucceeded = new Subject<GooglePurchase>());
		}

		/// <summary>
		/// Item1 is the result text and Item2 is the integer response code.
		/// </summary>
		private Subject<Tuple<string, int>> onPurchaseFailed;
		public IObservable<Tuple<string, int>> OnPurchaseFailedAsObservable()
		{
			return onPurchaseFailed ?? (onPurchaseFailed = new Subject<Tuple<string, int>>());
		}

		private Subject<GooglePurchase> onConsumePurchaseSucceeded;
		public IObservable<GooglePurchase> OnConsumePurchaseSucceededAsObservable()
		{
			return onConsumePurchaseSucceeded ?? (onConsumePurchaseSucceeded = new Subject<GooglePurchase>());
		}

		private Subject<string> onConsumePurchaseFailed;
		public IObservable<string> OnConsumePurchaseFailedAsObservable()
		{
			return onConsumePurchaseFailed ?? (onConsumePurchaseFailed = new Subject<string>());
		}

		/// <summary>
		/// These are static events, so until OnDisable removes the handlers, the manager keeps a
		/// reference to this instance and keeps calling it.
		/// </summary>
		void OnEnable()
		{
			GoogleIABManager.billingSupportedEvent += OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
		}

		/// <summary>
		/// Removes exactly the nine handlers that OnEnable adds, so the two lists have to stay in
		/// step whenever an event is added or removed.
		/// </summary>
		void OnDisable()
		{
			GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
		}

		/// <summary>
		/// An event raised before anyone has asked for its observable is dropped, because the
		/// Subject does not exist yet. A Subject also does not replay past values to subscribers
		/// who join later.
		/// </summary>
		void OnBillingSupported()
		{
			if (onBillingSupported != null)
			{
				onBillingSupported.OnNext(Unit.Default);
			}
		}

		void OnBillingNotSupported(string error)
		{
			if (onBillingNotSupported != null)
			{
				onBillingNotSupported.OnNext(error);
			}
		}

		void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
		{
			if (onQueryInventorySucceeded != null)
			{
				onQueryInventorySucceeded.OnNext(Tuple.Create(purchases,skuInfos));
			}
		}

		void OnQueryInventoryFailed(string error)
		{
			if (onQueryInventoryFailed != null)
			{
				onQueryInventoryFailed.OnNext(error);
			}
		}

		void OnPurchaseCompleteAwaitingVerification(string purchase, string signature)
		{
			if (onPurchaseCompleteAwaitingVerification != null)
			{
				onPurchaseCompleteAwaitingVerification.OnNext(Tuple.Create(purchase, signature));
			}
		}

		void OnPurchaseSucceeded(GooglePurchase purchase)
		{
			if (onPurchaseSucceeded != null)
			{
				onPurchaseSucceeded.OnNext(purchase);
			}
		}

		/// <summary>
		/// The result text and response code are paired so that one OnNext delivers both.
		/// </summary>
		void OnPurchaseFailed(string result, int response)
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed.OnNext(Tuple.Create(result, response));
			}
		}

		void OnConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			if (onConsumePurchaseSucceeded != null)
			{
				onConsumePurchaseSucceeded.OnNext(purchase);
			}
		}

		void OnConsumePurchaseFailed(string error)
		{
			if (onConsumePurchaseFailed != null)
			{
				onConsumePurchaseFailed.OnNext(error);
			}
		}

		/// <summary>
		/// ObservableTriggerBase calls this on destroy. It completes each Subject that was created,
		/// which ends its subscribers' sequences. Subjects that were never requested are still null
		/// and are skipped.
		/// </summary>
		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onBillingSupported != null)
			{
				onBillingSupported.OnCompleted();
			}
			if (onBillingNotSupported != null)
			{
				onBillingNotSupported.OnCompleted();
			}
			if (onQueryInventorySucceeded != null)
			{
				onQueryInventorySucceeded.OnCompleted();
			}
			if (onQueryInventoryFailed != null)
			{
				onQueryInventoryFailed.OnCompleted();
			}
			if (onPurchaseCompleteAwaitingVerification != null)
			{
				onPurchaseCompleteAwaitingVerification.OnCompleted();
			}
			if (onPurchaseSucceeded != null)
			{
				onPurchaseSucceeded.OnCompleted();
			}
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed.OnCompleted();
			}
			if (onConsumePurchaseSucceeded != null)
			{
				onConsumePurchaseSucceeded.OnCompleted();
			}
			if (onConsumePurchaseFailed != null)
			{
				onConsumePurchaseFailed.OnCompleted();
			}
		}
	}
}
