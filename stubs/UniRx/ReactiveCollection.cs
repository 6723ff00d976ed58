// Replaces UniRx: ReactiveCollection, a Collection that reports added and removed items and its
// count as they change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public int Index { get; }

        public T Value { get; }

        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }

        public T Value { get; }

        public CollectionRemoveEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    /// <summary>
    /// Setting an item through the indexer reports nothing here. UniRx's ReactiveCollection reports
    /// that change as a replace event through ObserveReplace.
    /// </summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> collectionAdd;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> collectionRemove;
        [NonSerialized] Subject<int> countChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            collectionAdd?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var oldItem = this[index];
            base.RemoveItem(index);
            collectionRemove?.OnNext(new CollectionRemoveEvent<T>(index, oldItem));
            countChanged?.OnNext(Count);
        }

        /// <summary>Clearing reports no removed items, only the count when it changes.</summary>
        protected override void ClearItems()
        {
            var beforeCount = Count;
            base.ClearItems();
            if (beforeCount > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd()
        {
            return collectionAdd ?? (collectionAdd = new Subject<CollectionAddEvent<T>>());
        }

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove()
        {
            return collectionRemove ?? (collectionRemove = new Subject<CollectionRemoveEvent<T>>());
        }

        /// <summary>With notifyCurrentCount, a subscriber first gets the count it finds.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            var subject = countChanged ?? (countChanged = new Subject<int>());
            if (notifyCurrentCount)
            {
                return System.Reactive.Linq.Observable.Defer(() => System.Reactive.Linq.Observable.StartWith(subject, Count));
            }
            return subject;
        }
    }
}
