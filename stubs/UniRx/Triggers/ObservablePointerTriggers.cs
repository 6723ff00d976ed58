// Replaces UniRx: the UniRx.Triggers components for pointer events: ObservablePointerClickTrigger,
// ObservableEventTrigger (click, down, up) and ObservableLongPointerDownTrigger.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        Subject<PointerEventData> onPointerClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ?? (onPointerClick = new Subject<PointerEventData>());

        protected override void RaiseOnCompletedOnDestroy() => onPointerClick?.OnCompleted();
    }

    /// <summary>
    /// Only click, down and up can be observed here. UniRx's ObservableEventTrigger also reports
    /// drag, drop, enter, exit, scroll, select and the other EventSystem events.
    /// </summary>
    [DisallowMultipleComponent]
    public class ObservableEventTrigger : ObservableTriggerBase, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        Subject<PointerEventData> onPointerClick;
        Subject<PointerEventData> onPointerDown;
        Subject<PointerEventData> onPointerUp;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.OnNext(eventData);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.OnNext(eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ?? (onPointerClick = new Subject<PointerEventData>());

        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());

        public IObservable<PointerEventData> OnPointerUpAsObservable() => onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());

        protected override void RaiseOnCompletedOnDestroy()
        {
            onPointerClick?.OnCompleted();
            onPointerDown?.OnCompleted();
            onPointerUp?.OnCompleted();
        }
    }

    /// <summary>Sends a Unit once the pointer has been held down for IntervalSecond (real time).</summary>
    [DisallowMultipleComponent]
    public class ObservableLongPointerDownTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler
    {
        public float IntervalSecond = 1f;

        Subject<Unit> onLongPointerDown;
        float? raiseTime;

        void Update()
        {
            if (raiseTime != null && raiseTime <= Time.realtimeSinceStartup)
            {
                raiseTime = null;
                onLongPointerDown?.OnNext(Unit.Default);
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            raiseTime = Time.realtimeSinceStartup + IntervalSecond;
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            raiseTime = null;
        }

        public IObservable<Unit> OnLongPointerDownAsObservable() => onLongPointerDown ?? (onLongPointerDown = new Subject<Unit>());

        protected override void RaiseOnCompletedOnDestroy() => onLongPointerDown?.OnCompleted();
    }
}
