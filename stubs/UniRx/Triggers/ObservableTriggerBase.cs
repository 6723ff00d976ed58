// Replaces UniRx: UniRx.Triggers.ObservableTriggerBase, the base of the trigger components; each
// completes its streams when its game object is destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
            RaiseOnCompletedOnDestroy();
        }

        /// <summary>Sends one Unit when the component is destroyed (at once if it already is).</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        protected abstract void RaiseOnCompletedOnDestroy();
    }
}
