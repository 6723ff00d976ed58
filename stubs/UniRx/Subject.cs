// Replaces UniRx: Subject, handed on to System.Reactive's subject.
using System;

namespace UniRx
{
    /// <summary>
    /// Unlike UniRx's Subject, this one is not IDisposable.
    /// </summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public bool HasObservers => inner.HasObservers;

        public void OnNext(T value) => inner.OnNext(value);

        public void OnError(Exception error) => inner.OnError(error);

        public void OnCompleted() => inner.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }
}
