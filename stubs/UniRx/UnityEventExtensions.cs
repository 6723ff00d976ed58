// Replaces UniRx: UnityEvent.AsObservable and the uGUI observables (Button clicks, Toggle and
// Slider values). Named apart from the project's own UniRx.UnityUIComponentExtensions.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        /// <summary>
        /// Internal here, so only this assembly can call it; UniRx declares AsObservable for a
        /// UnityEvent as public.
        /// </summary>
        internal static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(observer =>
            {
                UnityAction<T> handler = observer.OnNext;
                unityEvent.AddListener(handler);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
        }
    }

    public static class UnityUIEventExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }

        /// <summary>Sends the current isOn at once, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return Rx.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                return toggle.onValueChanged.AsObservable().Subscribe(observer);
            });
        }

        /// <summary>Sends the current value at once, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
        {
            return Rx.Create<float>(observer =>
            {
                observer.OnNext(slider.value);
                return slider.onValueChanged.AsObservable().Subscribe(observer);
            });
        }
    }
}
