// Replaces UniRx: the Subscribe overloads taking delegates, and Observer.Create. An error that
// reaches a subscriber without an error handler is thrown, as in UniRx.
using System;

namespace UniRx
{
    /// <summary>
    /// Unlike UniRx, whose observer stops through Interlocked, this plain flag can let two threads
    /// that end the stream at once both call their handler.
    /// </summary>
    public static class ObservableExtensions
    {
        static readonly Action<Exception> Throw = ex => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();

        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(Observer.Create<T>(_ => { }, Throw, () => { }));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(Observer.Create(onNext, Throw, () => { }));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(Observer.Create(onNext, onError, () => { }));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.Subscribe(Observer.Create(onNext, Throw, onCompleted));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(Observer.Create(onNext, onError, onCompleted));
        }
    }

    public static class Observer
    {
        public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError)
        {
            return Create(onNext, onError, () => { });
        }

        public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return new AnonymousObserver<T>(onNext, onError, onCompleted);
        }

        /// <summary>Passes on the first OnError or OnCompleted only, and nothing after it.</summary>
        sealed class AnonymousObserver<T> : IObserver<T>
        {
            readonly Action<T> onNext;
            readonly Action<Exception> onError;
            readonly Action onCompleted;
            bool isStopped;

            public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
            {
                this.onNext = onNext ?? throw new ArgumentNullException(nameof(onNext));
                this.onError = onError ?? throw new ArgumentNullException(nameof(onError));
                this.onCompleted = onCompleted ?? throw new ArgumentNullException(nameof(onCompleted));
            }

            public void OnNext(T value)
            {
                if (!isStopped) onNext(value);
            }

            public void OnError(Exception error)
            {
                if (isStopped) return;
                isStopped = true;
                onError(error);
            }

            public void OnCompleted()
            {
                if (isStopped) return;
                isStopped = true;
                onCompleted();
            }
        }
    }
}
