// Replaces UniRx: Disposable.Create, CompositeDisposable and the AddTo extensions (with the BooleanDisposable behind
// CancellationToken).
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    internal interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    internal sealed class BooleanDisposable : ICancelable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>Disposes its members together; once disposed it disposes whatever is added.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly object gate = new object();
        readonly List<IDisposable> disposables = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        public int Count
        {
            get { lock (gate) { return disposables.Count; } }
        }

        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            bool disposeNow;
            lock (gate)
            {
                disposeNow = IsDisposed;
                if (!disposeNow) disposables.Add(item);
            }
            if (disposeNow) item.Dispose();
        }

        public bool Remove(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            bool removed;
            lock (gate)
            {
                removed = !IsDisposed && disposables.Remove(item);
            }
            if (removed) item.Dispose();
            return removed;
        }

        /// <summary>Disposes and drops the members; the composite stays usable.</summary>
        public void Clear()
        {
            IDisposable[] current;
            lock (gate)
            {
                current = disposables.ToArray();
                disposables.Clear();
            }
            foreach (var d in current) d.Dispose();
        }

        public void Dispose()
        {
            IDisposable[] current;
            lock (gate)
            {
                if (IsDisposed) return;
                IsDisposed = true;
                current = disposables.ToArray();
                disposables.Clear();
            }
            foreach (var d in current) d.Dispose();
        }

        /// <summary>
        /// A null item returns false here, through List.Contains, whereas UniRx's
        /// CompositeDisposable throws ArgumentNullException for it.
        /// </summary>
        public bool Contains(IDisposable item)
        {
            lock (gate) { return disposables.Contains(item); }
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            lock (gate) { disposables.CopyTo(array, arrayIndex); }
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            lock (gate) { return ((IEnumerable<IDisposable>)disposables.ToArray()).GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Disposable
    {
        public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the game object is destroyed; at once if it already is.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            // UniRx also watches, at the end of each frame, a game object that has never been
            // active, because Unity sends no OnDestroy to such an object, and it disposes once
            // that object is gone. This stub adds no such watch, so disposal waits on the trigger
            // alone.
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
