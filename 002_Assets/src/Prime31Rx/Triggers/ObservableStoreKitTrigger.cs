/*
 * Empty UniRx trigger for StoreKit: it exposes no observables and completes nothing on destroy.
 */
using UnityEngine;

namespace Prime31Rx.Triggers
{
	[DisallowMultipleComponent]
	public class ObservableStoreKitTrigger : UniRx.Triggers.ObservableTriggerBase
	{
		protected override void RaiseOnCompletedOnDestroy()
		{
		}
	}
}
