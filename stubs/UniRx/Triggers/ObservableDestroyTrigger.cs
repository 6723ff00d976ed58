// Replaces UniRx: UniRx.Triggers.ObservableDestroyTrigger, which tells of its game object's
// destruction and disposes what AddTo gave it.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;
        CompositeDisposable disposablesOnDestroy;

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            disposablesOnDestroy?.Dispose();
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        /// <summary>Sends one Unit when the game object is destroyed (at once if it already is).</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy)
            {
                disposable.Dispose();
                return;
            }
            if (disposablesOnDestroy == null) disposablesOnDestroy = new CompositeDisposable();
            disposablesOnDestroy.Add(disposable);
        }
    }
}
