/*
 * Raises vetoable changing events and then changed events around edits of a caller-supplied
 * System.Collections.Generic.IList<T>. It implements the same four hooks as ObservableList, but
 * over a list it does not create. Each hook asks the Can* method, edits the wrapped list only on
 * approval, then calls the On* method and returns the approval. The list is held by reference, so
 * edits made on it directly by other code bypass this wrapper and raise none of its events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal class ObservableListWrapper<T> : ObservableListBase<T>
    {
        private System.Collections.Generic.IList<T> list;

        public ObservableListWrapper(System.Collections.Generic.IList<T> list)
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
        /// As with IsSynchronized below, the wrapped list must also implement the non-generic
        /// ICollection, or the cast throws InvalidCastException.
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

        public override int IndexOf(T item)
        {
            return list.IndexOf(item);
        } // IndexOf()

        protected override T Getter(int iIndex)
        {
            return list[iIndex];
        } // Getter()

        protected override bool ObservableInsert(int index, T item)
        {
            // index may equal Count to append; a bad index throws before any handler runs.
            Validation.Ensure.IsInRange(index, "index", 0, "0", Count, "this.Count");

            bool proceed = CanAdd(item, index);
            if (true == proceed)
            {
                list.Insert(index, item);

                OnAdded(item, index);
            }

            return proceed;
        } // ObservableInsert()

        protected override bool ObservableRemoveAt(int index)
        {
            // Read first so the departing item can be handed to handlers and events.
            T item = list[index];

            bool proceed = CanRemove(item, index);
            if (true == proceed)
            {
                list.RemoveAt(index);

                OnRemoved(item, index);
            }

            return proceed;
        } // ObservableRemoveAt()

        protected override bool ObservableSetter(int iIndex, T value)
        {
            T oldItem = list[iIndex];

            bool proceed = CanSet(oldItem, value, iIndex);
            if (true == proceed)
            {
                list[iIndex] = value;

                OnSet(oldItem, value, iIndex);
            }

            return proceed;
        } // ObservableSetter()

        protected override bool ObservableMove(int iOldIndex, int iNewIndex)
        {
            // On an empty list the bound is -1, and every index is rejected.
            int count = Count - 1;

            Validation.Ensure.IsInRange(iOldIndex, "iOldIndex", 0, "0", count, "this.Count - 1");
            Validation.Ensure.IsInRange(iNewIndex, "iNewIndex", 0, "0", count, "this.Count - 1");

            if (iOldIndex != iNewIndex)
            {
                T item = list[iOldIndex];

                object index = (object)item;

                bool proceed = CanMove(index, iOldIndex, iNewIndex);

                if (true == proceed)
                {
                    // The move is done as a removal followed by an insert. Moving 0 to 2 in [a, b,
                    // c]: the removal leaves [b, c], and inserting at 2, now the end, gives [b, c,
                    // a]. Only the Moved event fires, not Removed or Added.
                    list.RemoveAt(iOldIndex);
                    list.Insert(iNewIndex, item);

                    OnMoved(index, iOldIndex, iNewIndex);
                }

                return proceed;
            }

            return true;
        } // ObservableMove()
    } // class ObservableListWrapper<T>
} // namespace
