/*
 * Adds the mutating half of ICollection<T> on top of the read-only base. Subclasses supply Add and
 * Remove, and Clear is built from enumeration plus Remove. The collection always reports itself as
 * writable, and by default it is unsynchronized and hands out a private lock object as SyncRoot.
 */
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal abstract class CollectionBase<T> : ReadOnlyCollectionBase<T>, ICollection<T>
    {
        #region Methods

        #region ICollection2

        public abstract void Add(T item);

        public virtual void Clear()
        {
            var enu = GetEnumerator();
            while (enu.MoveNext())
            {
                if (Remove(enu.Current))
                {
                    // Removing an item invalidates the enumerator, so after each successful
                    // removal a fresh one starts again from the first remaining item. A failed
                    // Remove just moves on and leaves that item in place.
                    enu = GetEnumerator();
                }
            }
        }

        public abstract bool Remove(T item);

        #endregion

        int System.Collections.Generic.ICollection<T>.Count => Count;

        bool System.Collections.Generic.ICollection<T>.IsReadOnly => false;

        /// <summary>
        /// The lock object is created once per instance and never replaced, so every caller that
        /// locks on it uses the same monitor.
        /// </summary>
        public virtual object SyncRoot => syncRoot;

        public virtual bool IsSynchronized => false;

        #endregion

        #region Fields

        private object syncRoot = new object();

        #endregion
    }
}
