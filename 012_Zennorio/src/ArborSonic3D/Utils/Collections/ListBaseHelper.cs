using System.Collections;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    // Basic blueprint for a C# list
    public abstract class ListBaseHelper<T> : ReadOnlyListBase<T>,
       IList<T>, System.Collections.Generic.IList<T>
    {
        /// <summary>
        /// Method for reading list elements
        /// </summary>
        /// <param name="iIndex">The list index</param>
        /// <returns>The list element at the specified index</returns>
        protected abstract T Getter(int iIndex);

        /// <summary>
        /// Method for writing list elements
        /// </summary>
        /// <param name="iIndex">The list index</param>
        /// <param name="value">The new value of the list element with the specified index</param>
        protected abstract void Setter(int iIndex, T value);

        #region IList<T> Members

        /// <summary>
        /// Indexer get
        /// </summary>
        public override T this[int iIndex]
        {
            get
            {
                return Getter(iIndex);
            }
        } // this

        /// <summary>
        /// Adds an object to the end of the ListBase<T>
        /// </summary>
        /// <param name="item">The object to add to the ListBase<T></param>
        public virtual void Add(T item)
        {
            // Appending is an insert at index Count, so an override of Insert decides how Add
            // behaves unless Add is also overridden.
            Insert(Count, item);

        } // Add()

        /// <summary>
        /// Inserts an element into the ListBase<T> at the specified index
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the ListBase<T>.</param>
        public abstract void Insert(int index, T item);

        /// <summary>
        /// Removes the first occurence of a specific object from the ListBase<T>
        /// </summary>
        /// <param name="item">The object to remove from the ListBase<T></param>
        /// <returns>True if item is successfully removed; otherwise false.</returns>
        public virtual bool Remove(T item)
        {
            // IndexOf decides what counts as a match, so only the first equal element is removed
            // and later duplicates stay.
            int i = IndexOf(item);
            if (i == -1)
            {
                return false;
            }

            RemoveAt(i);

            return true;
        } // Remove()

        /// <summary>
        /// Removes all items from the ListBase<>
        /// </summary>
        public virtual void Clear()
        {
            // Removing from the back means each RemoveAt leaves the lower indices unchanged, and
            // no element has to shift down on each step.
            for(int i=Count-1; i>=0; i--)
            {
                RemoveAt(i);
            }
        } // Clear()

        /// <summary>
        /// Removes the ListBase<T> item at the specified index
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public abstract void RemoveAt(int index);

        /// <summary>
        /// Explicit ICollection&lt;T&gt; members forward to the public members, so both views of
        /// the list always report the same values.
        /// </summary>
        int System.Collections.Generic.ICollection<T>.Count
        {
            get
            {
                return Count;
            }
        } // Count

        bool System.Collections.Generic.ICollection<T>.IsReadOnly
        {
            get
            {
                // Always false here, even when a derived list refuses changes through vetoes.
                return false;
            }
        } // IsReadOnly

        T IList<T>.this[int iIndex]
        {
            get
            {
                return Getter(iIndex);
            }
            set
            {
                Setter(iIndex, value);
            }
        } // IList<T>.this

        #endregion

        // Synchronization

        private object syncRoot = new object();

        public virtual object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        // Item at back

        public void Add(IEnumerable<T> items)
        {
            Validation.Ensure.IsNotNull(items, "items");

            foreach(T item in items)
            {
                Add(item);
            }
        } // Add()

        /// <summary>
        /// Returns how many of the given items were found and removed, one occurrence per item; an
        /// item listed twice removes up to two matches.
        /// </summary>
        public int Remove(IEnumerable<T> items)
        {
            Validation.Ensure.IsNotNull(items, "items");

            int count = 0;

            foreach (T item in items)
            {
                bool removed = Remove(item);
                if (removed)
                {
                    count++;
                }
            }

            return count;
        } // Remove()

        /// <summary>
        /// Loops until Remove reports false, so every equal element is removed; an empty list
        /// returns 0.
        /// </summary>
        public int RemoveAll(T item)
        {
            int count = 0;

            // If Remove returned true without removing anything, this loop would never end.
            while (Remove(item))
            {
                count++;
            }

            return count;
        } // RemoveAll()

        /// <summary>
        /// Each item in the sequence removes all of its matches; the result is the total number of
        /// elements removed.
        /// </summary>
        public int RemoveAll(IEnumerable<T> items)
        {
            Validation.Ensure.IsNotNull(items, "items");

            int count = 0;

            foreach (T item in items)
            {
                count += RemoveAll(item);
            }

            return count;
        } // RemoveAll()

        public virtual void AddToFront(T item)
        {
            Insert(0, item);
        } // AddToFront()

        public virtual void AddToBack(T item)
        {
            Insert(Count, item);
        } // AddToBack()

        public virtual void Move(int iOldIndex, int iNewIndex)
        {
            // Both indices must lie in 0..Count-1; on an empty list this upper bound is -1, so
            // every call fails the check.
            int count = Count - 1;

            Validation.Ensure.IsInRange(iOldIndex, "iOldIndex", 0, "0", count, "this.Count - 1");
            Validation.Ensure.IsInRange(iNewIndex, "iNewIndex", 0, "0", count, "this.Count - 1");

            // Moving an element onto its own index is a no-op, and no remove or insert is done.
            if (iOldIndex != iNewIndex)
            {
                T item = this[iOldIndex];

                // After the removal, iNewIndex refers to the shortened list, so for [a,b,c]
                // Move(0,2) gives [b,c,a].
                RemoveAt(iOldIndex);

                Insert(iNewIndex, item);
            }
        } // Move()

        T System.Collections.Generic.IList<T>.this[int index]
        {
            get
            {
                return Getter(index);
            }
            set
            {
                Setter(index, value);
            }
        } // System.Collections.Generic.IList<T>.this[int index]
    } // class ListBaseHelper<T>
} // namespace
