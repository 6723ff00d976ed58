// Replaces UniRx: the UniRx.Triggers components for Update, FixedUpdate, OnEnable/OnDisable and
// OnApplicationPause.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;

        void Update()
        {
            update?.OnNext(Unit.Default);
        }

        public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservableFixedUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> fixedUpdate;

        void FixedUpdate()
        {
            fixedUpdate?.OnNext(Unit.Default);
        }

        public IObservable<Unit> FixedUpdateAsObservable() => fixedUpdate ?? (fixedUpdate = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy() => fixedUpdate?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onEnable;
        Subject<Unit> onDisable;

        void OnEnable()
        {
            onEnable?.OnNext(Unit.Default);
        }

        void OnDisable()
        {
            onDisable?.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnEnableAsObservable() => onEnable ?? (onEnable = new Subject<Unit>());

        public IObservable<Unit> OnDisableAsObservable() => onDisable ?? (onDisable = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy()
        {
            onEnable?.OnCompleted();
            onDisable?.OnCompleted();
        }
    }

    [DisallowMultipleComponent]
    public class ObservableApplicationPauseTrigger : ObservableTriggerBase
    {
        Subject<bool> onApplicationPause;

        void OnApplicationPause(bool pauseStatus)
        {
            onApplicationPause?.OnNext(pauseStatus);
        }

        public IObservable<bool> OnApplicationPauseAsObservable() => onApplicationPause ?? (onApplicationPause = new Subject<bool>());

        protected override void RaiseOnCompletedOnDestroy() => onApplicationPause?.OnCompleted();
    }
}
