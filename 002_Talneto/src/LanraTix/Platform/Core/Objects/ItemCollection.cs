/*
 * Keeps a list of items behind one lock and raises an event after each add, remove or clear. Each
 * change happens under the lock, and the event fires after the lock is released. Handlers can
 * therefore read the collection without blocking on it, but another thread may change the list
 * between the change and its event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    internal class ItemCollection : IItemCollection
    {
        /// <summary>
        /// Every read and write of m_items takes m_lock.
        /// </summary>
        private readonly List<IItem> m_items = new List<IItem>();
        private readonly object m_lock = new object();

        public event EventHandler<ItemCollectionChangedEventArgs> ItemsAdded;
        public event EventHandler<ItemCollectionChangedEventArgs> ItemsRemoved;
        public event EventHandler<ItemCollectionChangedEventArgs> ItemsCleared;

        #region private methods

        /// <summary>
        /// Clear reports an empty item set, so handlers must treat this event as a reset and not as
        /// a list of removed items.
        /// </summary>
        private void OnItemsReset()
        {
            ItemsCleared?.Invoke(this, new ItemCollectionChangedEventArgs(Enumerable.Empty<IItem>()));
        }

        private void OnItemsAdded(IEnumerable<IItem> items)
        {
            ItemsAdded?.Invoke(this, new ItemCollectionChangedEventArgs(items));
        }

        private void OnItemsRemoved(IEnumerable<IItem> items)
        {
            ItemsRemoved?.Invoke(this, new ItemCollectionChangedEventArgs(items));
        }

        #endregion

        #region public methods and properties

        public IEnumerable<IItem> Items
        {
            get
            {
                // This returns a copy of the inner list taken under the lock, so enumerating it
                // later does not touch the live list.
                IEnumerable<IItem> tmp;
                lock (this.m_lock)
                {
                    tmp = m_items.ToList();
                }
                return tmp;
            }
        }

        /// <summary>
        /// The count is read under the lock but may be stale once returned.
        /// </summary>
        public int Count {
            get
            {
                var count = 0;
                lock (this.m_lock)
                {
                    count = this.m_items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Null is rejected before locking; duplicates are not checked, so the same item can be
        /// added twice, with an event each time.
        /// </summary>
        public void Add(IItem item)
        {
            if (item == null)
            {
                throw new NotSupportedException("Not allowed to add null object to ItemCollection.");
            }

            lock (this.m_lock)
            {
                this.m_items.Add(item);
            }

            OnItemsAdded(new List<IItem>() {item});
        }

        /// <summary>
        /// The removed event fires even when the item was not in the list, and with duplicates only
        /// the first occurrence is taken out.
        /// </summary>
        public void Remove(IItem item)
        {
            if (item == null)
            {
                throw new NotSupportedException("Not allowed to remove null object to ItemCollection.");
            }

            lock (this.m_lock)
            {
                this.m_items.Remove(item);
            }

            OnItemsRemoved(new List<IItem>() { item });
        }

        public void Clear()
        {
            lock (this.m_lock)
            {
                this.m_items.Clear();
            }

            OnItemsReset();
        }

        #endregion
    }
}
