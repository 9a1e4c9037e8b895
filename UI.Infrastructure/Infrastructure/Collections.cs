/*
 * Observable collections for view models: ObservableCollectionExt changes many items with one
 * notification and sorts in place; ItemsWatchCollection knows whether items were added or removed
 * since its watching was reset; PropertyWatchCollection reports the items of which a watched
 * property now differs from the value it had when the item was added (AffectedObjects);
 * ItemCollectionContainer pairs an item with a collection (e.g. a user with the roles given to it).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                collection.Add(item);
        }
    }

    public class ObservableCollectionExt<T> : ObservableCollection<T>
    {
        public ObservableCollectionExt()
        {
        }

        public void AddRangeAndNotifyOnce(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Items.Add(item);
            NotifyReset();
        }

        public void RemoveRangeAndNotifyOnce(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Items.Remove(item);
            NotifyReset();
        }

        public void Sort(IComparer<T> comparer)
        {
            var sorted = Items.OrderBy(item => item, comparer).ToList();
            Items.Clear();
            foreach (var item in sorted)
                Items.Add(item);
            NotifyReset();
        }

        void NotifyReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public class ItemsWatchCollection<T> : ObservableCollection<T>
    {
        public ItemsWatchCollection()
        {
        }

        public ItemsWatchCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>True when items were added, removed or replaced since the last ResetWatching.</summary>
        public bool IsChanged { get; private set; }

        public void ResetWatching()
        {
            IsChanged = false;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Move)
                IsChanged = true;
            base.OnCollectionChanged(e);
        }
    }

    public class PropertyWatchCollection<T> : ObservableCollection<T>
    {
        readonly string[] _propertyNames;
        readonly Dictionary<T, object[]> _originalValues = new Dictionary<T, object[]>();

        public PropertyWatchCollection(IEnumerable<T> items, params string[] propertyNames)
            : base(items)
        {
            _propertyNames = propertyNames;
            foreach (var item in Items)
                Watch(item);
        }

        /// <summary>The items of which a watched property differs from its first value.</summary>
        public IEnumerable<T> AffectedObjects
        {
            get { return Items.Where(item => !_originalValues[item].SequenceEqual(Values(item))).ToList(); }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Watch(item);
        }

        void Watch(T item)
        {
            if (!_originalValues.ContainsKey(item))
                _originalValues[item] = Values(item);
        }

        object[] Values(T item)
        {
            return _propertyNames.Select(name => item.GetType().GetProperty(name).GetValue(item, null)).ToArray();
        }
    }

    public class ItemCollectionContainer<TItem, TCollectionItem>
    {
        public ItemCollectionContainer(TItem item, ObservableCollection<TCollectionItem> collection)
        {
            Item = item;
            Collection = collection;
        }

        public TItem Item { get; private set; }

        public ObservableCollection<TCollectionItem> Collection { get; private set; }
    }
}
