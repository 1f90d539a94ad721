/*
 * Keeps a list whose inserts, removals, replacements and moves raise vetoable changing events and
 * then changed events. It fills in the Observable* hooks of ObservableListBaseHelper: each hook
 * first asks the matching Can* method, changes the inner list only if no handler cancelled, then
 * calls the matching On* method, and returns whether the change went ahead. Reads such as Count,
 * Contains, CopyTo and enumeration go straight to the inner list and raise nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal class ObservableList<T> : ObservableListBase<T>
    {
        private IList<T> list;

        /// <summary>
        /// By default the list owns a new private ZennorioList, so every change has to pass through
        /// the veto and notification paths.
        /// </summary>
        public ObservableList() : this(new ZennorioList<T>())
        {
        }

        /// <summary>
        /// Being private, this constructor is reached only through the parameterless one above.
        /// </summary>
        private ObservableList(IList<T> list)
        {
            Validation.Ensure.IsNotNull(list, "list");

            this.list = list;
        }

        public override bool IsEmpty
        {
            get
            {
                return list.IsEmpty;
            }
        } // IsEmpty

        public override int Count
        {
            get
            {
                return ((IReadOnlyCollection<T>)list).Count;
            }
        } // Count

        public override bool Contains(T item)
        {
            return ((IReadOnlyCollection<T>)list).Contains(item);
        } // Contains()

        public override bool Contains(T item, IEqualityComparer<T> comparer)
        {
            return ((IReadOnlyCollection<T>)list).Contains(item, comparer);
        }

        public override bool Contains(T item, IEqualityComparer<T> comparer, out T storedItem)
        {
            return ((IReadOnlyCollection<T>)list).Contains(item, comparer, out storedItem);
        } // Contains

        public override IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        } // GetEnumerator()

        public override void CopyTo(T[] array, int iArrayIndex)
        {
            ((IReadOnlyCollection<T>)list).CopyTo(array, iArrayIndex);
        } // CopyTo()

        public override void CopyTo(Array array, int iArrayIndex)
        {
            ((IReadOnlyCollection<T>)list).CopyTo(array, iArrayIndex);
        } // CopyTo()

        protected override T Getter(int iIndex)
        {
            return list[iIndex];
        }

        protected override bool ObservableInsert(int index, T item)
        {
            // The upper bound is Count, not Count - 1, so index == Count appends; the check runs
            // before any handler is asked, so a bad index throws rather than returning false.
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
            // The item is read before the veto so that CanRemove handlers and the Removed event
            // can be given the value that is leaving.
            T item = list[index];

            bool proceed = CanRemove(item, index);
            if (true == proceed)
            {
                list.RemoveAt(index);

                OnRemoved(item, index);
            }

            return proceed;
        } // ObservableRemoveAt()

        protected override bool ObservableSetter(int index, T item)
        {
            T oldItem = list[index];

            bool proceed = CanSet(oldItem, item, index);
            if (true == proceed)
            {
                list[index] = item;

                OnSet(oldItem, item, index);
            }

            return proceed;
        } // ObservableSetter()

        protected override bool ObservableMove(int iOldIndex, int iNewIndex)
        {
            // For an empty list this upper bound is -1, so any index fails validation.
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
                    // The inner list moves the item in one call, and only the move notifications
                    // fire, with no Count or IsEmpty events, since the size is unchanged.
                    list.Move(iOldIndex, iNewIndex);

                    OnMoved(index, iOldIndex, iNewIndex);
                }

                return proceed;
            }

            // Equal indices count as a successful move and raise no events.
            return true;
        } // ObservableMove()
    } // class ObservableList<T>
} // namespace
