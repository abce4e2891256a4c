/*
 * Holds the lazy exports that MEF puts in through Add and Clear, and serves them to readers
 * through an optional adaptor function. The adapted view is built on the first read and cached in
 * a list. Every Add, Remove or Clear drops that cache and raises a Reset. Contains, CopyTo, Count
 * and enumeration all read the same adapted list, so they agree with one another even when the
 * adaptor filters items out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// A collection of lazy MEF exports for [ImportMany]: MEF adds and clears the entries, readers
    /// see them passed through the adaptor (e.g. filtered or ordered by metadata). Every change is
    /// announced as a Reset.
    /// </summary>
    public class AdaptingCollection<T, M> : ICollection<Lazy<T, M>>, INotifyCollectionChanged
    {
        /// <summary>
        /// Every item ever added and not yet removed, in insertion order; only the adaptor sees
        /// this list.
        /// </summary>
        private readonly List<Lazy<T, M>> allItems = new List<Lazy<T, M>>();
        private readonly Func<IEnumerable<Lazy<T, M>>, IEnumerable<Lazy<T, M>>> adaptor;
        /// <summary>
        /// Null until first read, and set back to null by every change, so it is rebuilt lazily at
        /// most once per change.
        /// </summary>
        private List<Lazy<T, M>> adaptedItems;

        public AdaptingCollection()
            : this(null)
        {
        }

        /// <summary>
        /// With a null adaptor, readers see allItems unchanged.
        /// </summary>
        public AdaptingCollection(Func<IEnumerable<Lazy<T, M>>, IEnumerable<Lazy<T, M>>> adaptor)
        {
            this.adaptor = adaptor;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private List<Lazy<T, M>> AdaptedItems
        {
            // ToList runs the adaptor once and keeps its output, so later reads don't run it again
            // and don't see allItems change under them.
            get { return adaptedItems ?? (adaptedItems = (adaptor != null ? adaptor(allItems) : allItems).ToList()); }
        }

        public void Add(Lazy<T, M> item)
        {
            allItems.Add(item);
            OnChanged();
        }

        public void Clear()
        {
            allItems.Clear();
            OnChanged();
        }

        public bool Remove(Lazy<T, M> item)
        {
            var removed = allItems.Remove(item);
            // Runs even when the item was not found, so a Reset is raised either way.
            OnChanged();
            return removed;
        }

        public bool Contains(Lazy<T, M> item)
        {
            // Checks the adapted view, so an item the adaptor filtered out reports false although
            // it was added.
            return AdaptedItems.Contains(item);
        }

        public void CopyTo(Lazy<T, M>[] array, int arrayIndex)
        {
            AdaptedItems.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return AdaptedItems.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<Lazy<T, M>> GetEnumerator()
        {
            return AdaptedItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged()
        {
            // Clearing the cache before raising the event means handlers that read the collection
            // get the new view.
            adaptedItems = null;
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
