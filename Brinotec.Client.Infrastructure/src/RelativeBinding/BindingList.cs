/*
 * Keeps an ordered, growable collection of RelativeSourceBinding objects that is also a
 * RelativeSourceBase, so it can stand wherever that base type is expected. Every generic and
 * non-generic member forwards to one private List, so both views see the same items in the same
 * order. Non-generic members cast the incoming object to RelativeSourceBinding, so an object of
 * any other type fails with an InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brinotec.Client.Infrastructure.RelativeBinding
{
    /// <summary>
    /// Both list interfaces are implemented so code holding only a non-generic IList can still use
    /// the collection; the explicit members keep the object-typed versions off the public surface.
    /// </summary>
    public class BindingList : RelativeSourceBase , IList<RelativeSourceBinding>, IList
    {
        /// <summary>
        /// The sole backing store is created once in the constructor and, being readonly, never
        /// replaced, so SyncRoot and both enumerators refer to the same instance.
        /// </summary>
        private readonly List<RelativeSourceBinding> internalList;

        public BindingList()
        {
            internalList = new List<RelativeSourceBinding>();
        }

        #region IList<RelativeSourceBinding> Members

        public int IndexOf(RelativeSourceBinding item)
        {
            return internalList.IndexOf(item);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count inclusive; inserting at Count appends.
        /// </summary>
        public void Insert(int index, RelativeSourceBinding item)
        {
            internalList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            internalList.RemoveAt(index);
        }

        /// <summary>
        /// The setter replaces the item at an existing index and cannot grow the list.
        /// </summary>
        public RelativeSourceBinding this[int index]
        {
            get
            {
                return internalList[index];
            }
            set
            {
                internalList[index] = value;
            }
        }

        #endregion

        #region ICollection<RelativeSourceBinding> Members

        public void Add(RelativeSourceBinding item)
        {
            internalList.Add(item);
        }

        public void Clear()
        {
            internalList.Clear();
        }

        public bool Contains(RelativeSourceBinding item)
        {
            return internalList.Contains(item);
        }

        public void CopyTo(RelativeSourceBinding[] array, int arrayIndex)
        {
            internalList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return internalList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Only the first matching item is removed, using the list's default equality; false means
        /// nothing matched.
        /// </summary>
        public bool Remove(RelativeSourceBinding item)
        {
            return internalList.Remove(item);
        }

        #endregion

        #region IEnumerable<RelativeSourceBinding> Members

        public IEnumerator<RelativeSourceBinding> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }


        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Appends, then reports Count - 1, which is the index the item landed at: with three items
        /// present, the new one sits at index 3 and 3 is returned.
        /// </summary>
        int IList.Add(object value)
        {
            internalList.Add((RelativeSourceBinding)value);
            return Count - 1;
        }

        void IList.Clear()
        {
            internalList.Clear();
        }

        bool IList.Contains(object value)
        {
            return internalList.Contains((RelativeSourceBinding)value);
        }

        int IList.IndexOf(object value)
        {
            return internalList.IndexOf((RelativeSourceBinding)value);
        }

        void IList.Insert(int index, object value)
        {
            internalList.Insert(index, (RelativeSourceBinding)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The bool from List.Remove is dropped because IList.Remove returns void, so removing an
        /// absent item does nothing.
        /// </summary>
        void IList.Remove(object value)
        {
            internalList.Remove((RelativeSourceBinding)value);
        }

        void IList.RemoveAt(int index)
        {
            internalList.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return internalList[index];
            }
            set
            {
                internalList[index] = (RelativeSourceBinding)value;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Goes through the list's non-generic ICollection so arrays of any compatible element
        /// type, such as object[], can receive the items.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)internalList).CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return internalList.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the inner list itself, so a lock on SyncRoot covers the object every member
        /// works on; no member here takes that lock, matching IsSynchronized returning false.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return internalList; }
        }

        #endregion
    }
}
