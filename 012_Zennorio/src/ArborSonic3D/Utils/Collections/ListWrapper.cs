/*
 * Adapts any System.Collections.Generic.IList<T> to the ListBase<T> shape by forwarding each of
 * its overrides to the stored list. Nothing is copied: the wrapper holds the caller's list, so
 * changes made through either side are seen by the other. The overrides of Add, Remove, Clear and
 * IndexOf go straight to the inner list instead of the base class's paths built on Insert and
 * RemoveAt.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal class ListWrapper<T> : ListBase<T>
    {
        private System.Collections.Generic.IList<T> list;

        public ListWrapper(System.Collections.Generic.IList<T> list)
        {
            Validation.Ensure.IsNotNull(list, "list");

            this.list = list;
        }

        public override int Count
        {
            get
            {
                return list.Count;
            }
        } // Count

        public override bool Contains(T item)
        {
            return list.Contains(item);
        } // Contains()

        public override IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        } // GetEnumerator()

        public override void CopyTo(T[] array, int iArrayIndex)
        {
            list.CopyTo(array, iArrayIndex);
        } // CopyTo()

        /// <summary>
        /// The wrapped list must also implement the non-generic ICollection, or this cast throws
        /// InvalidCastException; IsSynchronized below has the same requirement.
        /// </summary>
        public override object SyncRoot
        {
            get
            {
                return ((System.Collections.ICollection)list).SyncRoot;
            }
        }

        public override bool IsSynchronized
        {
            get
            {
                return ((System.Collections.ICollection)list).IsSynchronized;
            }
        }

        /// <summary>
        /// Appends through the inner list's own Add, so the base path through Insert(Count, item)
        /// is not taken.
        /// </summary>
        public override void Add(T item)
        {
            list.Add(item);
        } // Add()

        public override bool Remove(T item)
        {
            return list.Remove(item);
        } // Remove()

        public override void Clear()
        {
            list.Clear();
        } // Clear()

        public override int IndexOf(T item)
        {
            return list.IndexOf(item);
        } // IndexOf()

        protected override T Getter(int iIndex)
        {
            return list[iIndex];
        } // Getter()

        protected override void Setter(int iIndex, T value)
        {
            list[iIndex] = value;
        } // Setter()

        public override void Insert(int index, T item)
        {
            list.Insert(index, item);
        } // Insert()

        public override void RemoveAt(int iIndex)
        {
            list.RemoveAt(iIndex);
        } // RemoveAt()
    } // class ListWrapper<T>
} // namespace
