/*
 * A trigger component that exposes no streams, so its destroy hook has nothing to complete.
 */
namespace Prime31Rx.Triggers {
	using UnityEngine;
	using UniRx.Triggers;

	[DisallowMultipleComponent]
	public class ObservableEtceteraTrigger : ObservableTriggerBase {		
		#region Messenger Methods

		protected override void RaiseOnCompletedOnDestroy() {
		}

		#endregion Messenger Methods
	}
}
