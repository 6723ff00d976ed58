// Replaces UniRx: the Observable members tied to Unity: coroutines turned into observables and
// back, frame-counted streams, ObserveEveryValueChanged and the destroy/disable limits. All of
// them run on MainThreadDispatcher, inside frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Coroutines to observables. The coroutine starts, on the dispatcher, when subscribed
        // to, and sees its CancellationToken cancelled once the subscription is disposed.

        /// <summary>Sends one Unit and completes when the coroutine ends (with publishEveryYield,
        /// also a Unit at each of its yields); an exception it throws becomes OnError.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine<Unit>((observer, cancel) => WrapEnumerator(coroutine(), observer, cancel, publishEveryYield));
        }

        /// <summary>The coroutine sends its own values to the observer.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return FromCoroutine<T>((observer, cancel) => coroutine(observer));
        }

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.SendStartCoroutine(coroutine(observer, new CancellationToken(cancel)));
                return cancel;
            });
        }

        static IEnumerator WrapEnumerator(IEnumerator enumerator, IObserver<Unit> observer, CancellationToken cancel, bool publishEveryYield)
        {
            bool hasNext;
            do
            {
                try
                {
                    hasNext = enumerator.MoveNext();
                }
                catch (Exception ex)
                {
                    (enumerator as IDisposable)?.Dispose();
                    observer.OnError(ex);
                    yield break;
                }
                if (hasNext)
                {
                    if (publishEveryYield) observer.OnNext(Unit.Default);
                    yield return enumerator.Current;
                }
            }
            while (hasNext && !cancel.IsCancellationRequested);

            (enumerator as IDisposable)?.Dispose();
            if (!cancel.IsCancellationRequested)
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }
        }

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine(() => coroutine, publishEveryYield);
        }

        /// <summary>For each value, runs the coroutine and sends a Unit when it ends.</summary>
        public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> selector, bool publishEveryYield = false)
        {
            return Rx.SelectMany(source, FromCoroutine(selector, publishEveryYield));
        }

        // Frame-counted streams

        /// <summary>Sends 0, 1, 2, ... once a frame, from the next frame on.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return FromCoroutine<long>((observer, cancel) => EveryUpdateCore(observer, cancel));
        }

        static IEnumerator EveryUpdateCore(IObserver<long> observer, CancellationToken cancel)
        {
            var count = 0L;
            while (!cancel.IsCancellationRequested)
            {
                yield return null;
                if (cancel.IsCancellationRequested) yield break;
                observer.OnNext(count++);
            }
        }

        /// <summary>Sends one Unit in the next frame and completes.</summary>
        public static IObservable<Unit> NextFrame()
        {
            return TimerFrameCore(1).Select(_ => Unit.Default);
        }

        static IObservable<long> TimerFrameCore(int frameCount)
        {
            return FromCoroutine<long>((observer, cancel) => TimerFrameLoop(observer, frameCount, cancel));
        }

        static IEnumerator TimerFrameLoop(IObserver<long> observer, int frameCount, CancellationToken cancel)
        {
            for (var i = 0; i < frameCount; i++)
            {
                yield return null;
                if (cancel.IsCancellationRequested) yield break;
            }
            observer.OnNext(0);
            observer.OnCompleted();
        }

        /// <summary>Passes a value on, then drops the values of the next frameCount frames.</summary>
        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Rx.Create<T>(observer =>
            {
                var open = true;
                var timer = new System.Reactive.Disposables.SerialDisposable();
                var subscription = source.Subscribe(
                    x =>
                    {
                        if (!open) return;
                        open = false;
                        observer.OnNext(x);
                        timer.Disposable = TimerFrameCore(frameCount).Subscribe(_ => open = true);
                    },
                    observer.OnError,
                    observer.OnCompleted);
                return System.Reactive.Disposables.StableCompositeDisposable.Create(subscription, timer);
            });
        }

        /// <summary>Sends the selected value at once, then each frame in which it has changed;
        /// completes once a watched UnityEngine.Object is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            if (source == null) return Empty<TProperty>();
            return FromCoroutine<TProperty>((observer, cancel) => ObserveValueLoop(source, propertySelector, observer, cancel));
        }

        static IEnumerator ObserveValueLoop<TSource, TProperty>(TSource source, Func<TSource, TProperty> propertySelector, IObserver<TProperty> observer, CancellationToken cancel)
            where TSource : class
        {
            var comparer = EqualityComparer<TProperty>.Default;
            var unityObject = source as UnityEngine.Object;
            var isUnityObject = unityObject is object;
            var isFirst = true;
            var previous = default(TProperty);
            while (!cancel.IsCancellationRequested)
            {
                if (isUnityObject && unityObject == null)
                {
                    observer.OnCompleted();
                    yield break;
                }
                TProperty current;
                try
                {
                    current = propertySelector(source);
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
                if (isFirst || !comparer.Equals(current, previous))
                {
                    isFirst = false;
                    previous = current;
                    observer.OnNext(current);
                }
                yield return null;
            }
        }

        // Limits set by a game object's life

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) => Rx.TakeUntil(source, target.OnDestroyAsObservable());

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => Rx.TakeUntil(source, target.OnDestroyAsObservable());

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) => Rx.TakeUntil(source, target.OnDisableAsObservable());

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) => Rx.TakeUntil(source, target.OnDisableAsObservable());

        // Observables to coroutines

        /// <summary>A coroutine that subscribes when first stepped and ends once the source has
        /// ended; it then hands the last value to onResult, or the error to onError (thrown when
        /// none is given).</summary>
        public static IEnumerator StartAsCoroutine<T>(this IObservable<T> source, CancellationToken cancel = default(CancellationToken))
        {
            return StartAsCoroutine(source, _ => { }, ThrowError, cancel);
        }

        public static IEnumerator StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, CancellationToken cancel = default(CancellationToken))
        {
            return StartAsCoroutine(source, onResult, ThrowError, cancel);
        }

        public static IEnumerator StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, Action<Exception> onError, CancellationToken cancel = default(CancellationToken))
        {
            using (var instruction = new ObservableYieldInstruction<T>(source, false, cancel))
            {
                while (((IEnumerator)instruction).MoveNext() && !cancel.IsCancellationRequested)
                {
                    yield return null;
                }
                if (cancel.IsCancellationRequested) yield break;
                if (instruction.HasResult)
                {
                    onResult(instruction.Result);
                }
                else if (instruction.HasError)
                {
                    onError(instruction.Error);
                }
            }
        }

        static void ThrowError(Exception ex) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();

        /// <summary>Subscribes at once; yielded from a coroutine, it waits for the source to end
        /// and, with throwOnError, throws its error there.</summary>
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
        {
            return new ObservableYieldInstruction<T>(source, true, CancellationToken.None);
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError)
        {
            return new ObservableYieldInstruction<T>(source, throwOnError, CancellationToken.None);
        }
    }

    /// <summary>A nested coroutine that lasts as long as the source runs; it keeps the last
    /// value or the error.</summary>
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly IDisposable subscription;
        readonly CancellationToken cancel;
        readonly bool reThrowOnError;
        T current;
        bool moveNext = true;

        internal ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError, CancellationToken cancel)
        {
            this.reThrowOnError = reThrowOnError;
            this.cancel = cancel;
            subscription = source.Subscribe(
                x =>
                {
                    HasResult = true;
                    current = x;
                },
                ex =>
                {
                    Error = ex;
                    moveNext = false;
                },
                () => moveNext = false);
        }

        public bool HasError => Error != null;

        public bool HasResult { get; private set; }

        public T Result => current;

        public Exception Error { get; private set; }

        T IEnumerator<T>.Current => current;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            if (!moveNext)
            {
                if (reThrowOnError && HasError)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error).Throw();
                }
                return false;
            }
            if (cancel.IsCancellationRequested)
            {
                subscription.Dispose();
                return false;
            }
            return true;
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
