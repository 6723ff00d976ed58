// Replaces UniRx: Observable, its factories and operators. The pure operators hand on to
// System.Reactive; every timed one runs on Scheduler.MainThread, that is on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Timestamped<T>
    {
        public Timestamped(T value, DateTimeOffset timestamp)
        {
            Value = value;
            Timestamp = timestamp;
        }

        public T Value { get; }

        public DateTimeOffset Timestamp { get; }

        public override string ToString() => $"{Value}@{Timestamp}";
    }

    public static partial class Observable
    {
        // Factories

        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);

        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ImmediateScheduler.Instance);

        // Timed factories: on the frame loop, in game time

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.Main);

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, Scheduler.Main);

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Scheduler.Main);

        // Combining

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            return Rx.Merge(new[] { first }.Concat(seconds));
        }

        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            return Rx.Concat(new[] { first }.Concat(seconds));
        }

        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) => Rx.CombineLatest(sources);

        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources) => Rx.CombineLatest(sources);

        /// <summary>Once every source has completed, sends the last value of each (default for
        /// one that sent none) and completes; an error ends it at once.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Return(new T[0]);
            return Rx.Create<T[]>(observer =>
            {
                var values = new T[sources.Length];
                var remaining = sources.Length;
                var stopped = false;
                var gate = new object();
                var subscriptions = new System.Reactive.Disposables.CompositeDisposable();
                for (var i = 0; i < sources.Length; i++)
                {
                    var index = i;
                    subscriptions.Add(sources[i].Subscribe(
                        value => { lock (gate) { values[index] = value; } },
                        error =>
                        {
                            lock (gate)
                            {
                                if (stopped) return;
                                stopped = true;
                            }
                            observer.OnError(error);
                        },
                        () =>
                        {
                            lock (gate)
                            {
                                if (stopped || --remaining > 0) return;
                                stopped = true;
                            }
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return subscriptions;
            });
        }

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) => WhenAll(sources.ToArray());


        // Projection and filtering

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) => Rx.SelectMany(source, selector);

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, IObservable<TResult> other) => Rx.SelectMany(source, other);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);

        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, ImmediateScheduler.Instance, value);

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip) => Rx.Buffer(source, count, skip);

        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);

        public static IObservable<Timestamped<T>> Timestamp<T>(this IObservable<T> source)
        {
            return Rx.Select(source, x => new Timestamped<T>(x, Scheduler.MainThread.Now));
        }

        // Taking and skipping

        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);

        // Side effects

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        // Sharing and repeating

        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));

        /// <summary>Subscribes again each time the source completes, but stops when it completes
        /// twice in a row without a value in between.</summary>
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source)
        {
            return Rx.Create<T>(observer =>
            {
                var subscription = new System.Reactive.Disposables.SerialDisposable();
                var isDisposed = false;
                var hadValue = true;
                var isRunning = false;
                var again = false;

                void SubscribeOnce()
                {
                    // Completions arriving during Subscribe loop here instead of nesting.
                    if (isRunning) { again = true; return; }
                    isRunning = true;
                    do
                    {
                        again = false;
                        if (isDisposed) break;
                        if (!hadValue)
                        {
                            observer.OnCompleted();
                            break;
                        }
                        hadValue = false;
                        var single = new System.Reactive.Disposables.SingleAssignmentDisposable();
                        subscription.Disposable = single;
                        single.Disposable = source.Subscribe(
                            x => { hadValue = true; observer.OnNext(x); },
                            observer.OnError,
                            SubscribeOnce);
                    }
                    while (again);
                    isRunning = false;
                }

                SubscribeOnce();
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    isDisposed = true;
                    subscription.Dispose();
                });
            });
        }

        // Errors

        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, TimeSpan delay)
            where TException : Exception
        {
            return OnErrorRetry(source, onError, int.MaxValue, delay);
        }

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount)
            where TException : Exception
        {
            return OnErrorRetry(source, onError, retryCount, TimeSpan.Zero);
        }

        /// <summary>On each error of type TException, onError sees it; the source is subscribed
        /// again after the delay until retryCount subscriptions have failed, then the error goes
        /// on.</summary>
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay)
            where TException : Exception
        {
            return Rx.Defer(() =>
            {
                var dueTime = delay < TimeSpan.Zero ? TimeSpan.Zero : delay;
                var count = 0;
                IObservable<T> self = null;
                self = Rx.Catch(source, (TException ex) =>
                {
                    onError(ex);
                    if (++count >= retryCount) return Rx.Throw<T>(ex, ImmediateScheduler.Instance);
                    return dueTime == TimeSpan.Zero
                        ? Rx.SubscribeOn(self, CurrentThreadScheduler.Instance)
                        : Rx.DelaySubscription(self, dueTime, Scheduler.Main);
                });
                return self;
            });
        }

        // Timed operators: on the frame loop, in game time

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, Scheduler.Main);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, Scheduler.Main);

        /// <summary>Passes a value on, then drops the values that come within dueTime of it.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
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
                        timer.Disposable = Scheduler.MainThread.Schedule(dueTime, () => open = true);
                    },
                    observer.OnError,
                    observer.OnCompleted);
                return System.Reactive.Disposables.StableCompositeDisposable.Create(subscription, timer);
            });
        }

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) => Rx.Throttle(source, dueTime, scheduler.ToRx());

        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler) => Rx.ObserveOn(source, scheduler.ToRx());

        /// <summary>Values come through in a later dispatcher pass on the frame loop.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, Scheduler.Main);
    }
}
