// Replaces UniRx: ReactiveProperty and its typed forms, ReadOnlyReactiveProperty and their
// interfaces. A subscriber gets the current value at once, then each change.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }

        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>
    {
        static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();
        /// <summary>
        /// This field has no [SerializeField], so Unity neither saves nor shows the value of a
        /// ReactiveProperty field on a component. UniRx marks its value [SerializeField], so an
        /// IntReactiveProperty there keeps the value set in the inspector.
        /// </summary>
        T value;

        public ReactiveProperty()
            : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (Comparer.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public bool HasValue => true;

        /// <summary>Sets the value and tells every subscriber, even when it is unchanged.</summary>
        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            changes.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }

        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }

        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }

        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    /// <summary>
    /// Follows a source from its creation on, keeping its latest value and passing on changes;
    /// a subscriber gets the latest value at once if the source has sent one.
    /// </summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();
        T value;
        bool isCompleted;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            // The subscription to the source is dropped and the class is not IDisposable, so it
            // follows the source until the source ends. UniRx's ReadOnlyReactiveProperty keeps
            // that subscription and unsubscribes on Dispose.
            source.Subscribe(OnSourceNext, changes.OnError, OnSourceCompleted);
        }

        public T Value => value;

        public bool HasValue { get; private set; }

        void OnSourceNext(T next)
        {
            if (HasValue && Comparer.Equals(value, next)) return;
            value = next;
            HasValue = true;
            changes.OnNext(next);
        }

        void OnSourceCompleted()
        {
            isCompleted = true;
            changes.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (HasValue) observer.OnNext(value);
            if (isCompleted)
            {
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }
            return changes.Subscribe(observer);
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public static class ReactivePropertyExtensions
    {
        /// <summary>Leaves out the value that a subscriber would get at once.</summary>
        public static IObservable<T> SkipLatestValueOnSubscribe<T>(this IReadOnlyReactiveProperty<T> source)
        {
            return source.HasValue ? System.Reactive.Linq.Observable.Skip(source, 1) : source;
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            return new ReadOnlyReactiveProperty<T>(source);
        }
    }
}
