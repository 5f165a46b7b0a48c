/*
 * Extends ObservableCollection with bulk edits that change the inner list directly and raise one
 * Reset notification instead of one event per item. It also adds a way to replace an item in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace App.Platform.Utils
{
    public class ReorderedObservableCollection<T> : ObservableCollection<T>
    {
        public ReorderedObservableCollection()
        {
        }

        public ReorderedObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void ReplaceItem(T item)
        {
            // IndexOf uses T's equality, so an item equal to one already held takes that slot;
            // with no match nothing happens.
            var index = Items.IndexOf(item);
            if (index > -1)
            {
                SetItem(index, item);
            }
        }

        public void Replace(IEnumerable<T> items)
        {
            CheckReentrancy();
            Items.Clear();
            foreach (var item in items) Items.Add(item);
            // Writing to Items skips the per-item events, so this single Reset tells listeners to
            // reload; no Count or indexer PropertyChanged is raised.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items) Items.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            // Items not present are skipped, and Reset is raised even when nothing was removed.
            foreach (var item in items) Items.Remove(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
