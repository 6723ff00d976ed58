using System;
using UnityEngine;

namespace UniRx.Triggers
{
	[DisallowMultipleComponent]
    public class ObservableLevelWasLoadedTrigger : MonoBehaviour
    {
        bool calledLevelWasLoaded;
        Subject<Unit> onLevelWasLoaded;

        /// <summary>
        /// The flag is set even with no observers, so later requests still see the load; the
        /// subject fires once and completes.
        /// </summary>
        void OnLevelWasLoaded()
        {
            calledLevelWasLoaded = true;

            if (onLevelWasLoaded != null && onLevelWasLoaded.HasObservers)
            {
                onLevelWasLoaded.OnNext(Unit.Default);
                onLevelWasLoaded.OnCompleted();
            }
        }

        /// <summary>
        /// This function is called when the scene loaded if the MonoBehaviour is enabled.
        /// If already called OnLevelWasLoaded before calling OnLevelWasLoadedAsObservable,
        /// returns an immediately observable sequence.
        /// </summary>
        public IObservable<Unit> OnLevelWasLoadedAsObservable()
        {
            // Unity reports a destroyed component as null; return one value at once instead of a
            // subject that would never fire.
            if (this == null)
            {
                return Observable.Return(Unit.Default);
            }
            if (calledLevelWasLoaded)
            {
                return Observable.Return(Unit.Default);
            }
            return onLevelWasLoaded ?? (onLevelWasLoaded = new Subject<Unit>());
        }
    }
}
