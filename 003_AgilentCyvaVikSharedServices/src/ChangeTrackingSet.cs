using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Simple implementation of a collection that supports tracking
    /// which items have been added, and which have been removed
    /// since the collection was initialized or the tracking cleared.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ChangeTrackingSet<T> : ICollection<T>
    {
        HashSet<T> _items;
        HashSet<T> _addedItems;
        HashSet<T> _removedItems;
        bool _readOnly;
        /// <summary>
        /// Create a new, mutable collection.
        /// </summary>
        public ChangeTrackingSet()
            : this(null, false, null) 
        { 
        }

        /// <summary>
        /// Create a new, mutable collection and initialize it with items.
        /// </summary>
        /// <param name="initialItems">The initial items</param>
        public ChangeTrackingSet(IEnumerable<T> initialItems)
            : this(initialItems, false, null)
        {
        }

        /// <summary>
        /// Create a new collection and initialize it with items, optionally making it readonly.
        /// </summary>
        /// <param name="initialItems">The initial items.</param>
        /// <param name="readOnly">Make the collection immutable after it has been initialized.
        /// A readonly collection won't track changes.</param>
        public ChangeTrackingSet(IEnumerable<T> initialItems, bool readOnly)
            : this(initialItems, readOnly, null) 
        { 
        }

        /// <summary>
        /// Create a new collection and initialize it with items, optionally making it readonly and using a custom comparer.
        /// </summary>
        /// <param name="initialItems">The initial items.</param>
        /// <param name="readOnly">Make the collection immutable after it has been initialized.
        /// A readonly collection won't track changes.</param>
        public ChangeTrackingSet(IEnumerable<T> initialItems, bool readOnly, IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }
            if (initialItems == null)
            {
                _items = new HashSet<T>(comparer);
            }
            else
            {
                _items = new HashSet<T>(initialItems, comparer);
            }
            if (!readOnly)
            {
                _addedItems = new HashSet<T>(comparer);
                _removedItems = new HashSet<T>(comparer);
            }
            _readOnly = readOnly;
        }

        /// <summary>
        /// Get the comparer to use when determining equality.
        /// </summary>
        public IEqualityComparer<T> Comparer
        {
            get
            {
                return _items.Comparer;
            }
        }

        #region ICollection<T> Members

        /// <summary>
        /// Get the number of items in this collection.
        /// </summary>
        public virtual int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Reset the change tracking sets.
        /// </summary>
        public virtual void ResetTracking()
        {
            CheckReadOnly();
            _addedItems.Clear();
            _removedItems.Clear();
        }

        /// <summary>
        /// Check if this set contains the specified item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Contains( T item )
        {
            return _items.Contains( item );
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item"></param>
        public virtual bool Add( T item )
        {
            CheckReadOnly();
            var added = _items.Add( item );
            if ( added && !_removedItems.Remove( item ) )
            {
                _addedItems.Add( item );
            }
            return added;
        }

        /// <summary>
        /// Add multiple items to the set.
        /// </summary>
        /// <param name="itemsToAdd"></param>
        /// <returns></returns>
        public virtual bool AddRange( IEnumerable<T> itemsToAdd )
        {
            var dataChanged = false;
            foreach ( var item in itemsToAdd.ToArray() )
            {
                dataChanged = Add( item ) || dataChanged;
            }
            return dataChanged;
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Remove( T item )
        {
            CheckReadOnly();
            var removed = _items.Remove( item );
            if ( removed && !_addedItems.Remove( item ) )
            {
                _removedItems.Add( item );
            }
            return removed;
        }

        /// <summary>
        /// Remove multiple items from the list.
        /// </summary>
        /// <param name="itemsToRemove"></param>
        /// <returns></returns>
        public virtual bool RemoveRange( IEnumerable<T> itemsToRemove )
        {
            var removedItems = false;
            foreach ( var item in itemsToRemove.ToArray() )
            {
                removedItems = Remove( item ) || removedItems;
            }
            return removedItems;
        }

        /// <summary>
        /// Remove all items from the set.
        /// </summary>
        public virtual void Clear()
        {
            foreach ( var item in _items.ToArray() )
            {
                Remove( item );
            }
        }

        /// <summary>
        /// Get items that have been removed since creation or the last call to ResetTracking.
        /// </summary>
        public virtual IEnumerable<T> RemovedItems
        {
            get { return _removedItems; }
        }

        /// <summary>
        /// Get items that have been added since creation or the last call to ResetTracking.
        /// </summary>
        public virtual IEnumerable<T> AddedItems
        {
            get { return _addedItems; }
        }

        void CheckReadOnly()
        {
            if ( _readOnly )
            {
                throw new System.InvalidOperationException( "This collection is readonly" );
            }
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Get a strongly typed enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<T> Members


        void ICollection<T>.Add( T item )
        {
            Add( item );
        }

        /// <summary>
        /// Copy all items to an array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo( T[] array, int arrayIndex )
        {
            _items.CopyTo( array, arrayIndex );
        }


        bool ICollection<T>.IsReadOnly
        {
            get { return _readOnly; }
        }

        #endregion

        /// <summary>
        /// Get a string representation of this collection.
        /// </summary>
        public override string ToString()
        {
            var items = string.Join( ", ", _items.Select( i => i.ToString() ).ToArray() );
            return $"{GetType().Name }:[{items}]";
        }
    }
}
