/*
 * Supplies the event machinery for observable lists and routes the mutating entry points through
 * four abstract hooks: ObservableInsert, ObservableRemoveAt, ObservableSetter and ObservableMove.
 * Subclasses call a Can* method before changing storage, which raises CollectionChanging and, for
 * size changes, vetoable Count and IsEmpty PropertyChanging events; after the change they call an
 * On* method, which raises CollectionChanged and then Count and IsEmpty PropertyChanged. The
 * inherited void members are overridden onto these hooks, so bulk helpers such as
 * Add(IEnumerable<T>) and RemoveAll are vetoable too, while the bool-returning members report
 * whether the change happened.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal abstract class ObservableListBaseHelper<T> : ListBase<T>,
        IObservableList<T>, IObservableCollection<T>, IList<T>, IReadOnlyList<T>, System.Collections.Generic.IList<T>
    {
        /// <summary>
        /// These argument objects are static, so one instance per closed generic type is shared by
        /// all lists and reused on every raise. Their OldValue, NewValue and Cancel are overwritten
        /// each time, so they hold meaningful values only during the handler call.
        /// </summary>
        private static readonly Notification.PropertyChangedEventArgs s_CountChanged = new Notification.PropertyChangedEventArgs("Count");

        private static readonly Notification.PropertyChangingEventArgsEx s_CountChanging = new Notification.PropertyChangingEventArgsEx("Count");

        private static readonly Notification.PropertyChangedEventArgs s_IsEmptyChanged = new Notification.PropertyChangedEventArgs("IsEmpty");

        private static readonly Notification.PropertyChangingEventArgsEx s_IsEmptyChanging = new Notification.PropertyChangingEventArgsEx("IsEmpty");

        /// <summary>
        /// These explicit indexers go through the ListBase&lt;T&gt; indexer, so a write lands in
        /// the sealed Setter and from there in ObservableSetter.
        /// </summary>
        T IList<T>.this[int iIndex]
        {
            get
            {
                return this[iIndex];
            }
            set
            {
                this[iIndex] = value;
            }
        }

        T System.Collections.Generic.IList<T>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        T IReadOnlyList<T>.this[int iIndex]
        {
            get
            {
                return this[iIndex];
            }
        }
        /// <summary>
        /// Method for inserting list elements
        /// </summary>
        /// <param name="index">The position to insert the element</param>
        /// <param name="item">The element to insert</param>
        protected abstract bool ObservableInsert(int index, T item);

        /// <summary>
        /// Method for removing list elements
        /// </summary>
        /// <param name="index">The index of the element to remove</param>
        protected abstract bool ObservableRemoveAt(int index);

        /// <summary>
        /// Method for writing list elements
        /// </summary>
        /// <param name="index">The list index</param>
        /// <param name="item">The new value of the list element with the specified index</param>
        protected abstract bool ObservableSetter(int index, T item);

        /// <summary>
        /// Method for moving list elements
        /// </summary>
        /// <param name="iOldIndex">The old list index</param>
        /// <param name="iNewIndex">The new list index</param>
        /// <returns>False if move if not allowed</returns>
        protected abstract bool ObservableMove(int iOldIndex, int iNewIndex);

        /// <summary>
        /// Removes the first occurence of a specific object from the ListBase<T>
        /// </summary>
        /// <param name="item">The object to remove from the ListBase<T></param>
        /// <returns>True if item is successfully removed; otherwise false.</returns>
        public override bool Remove(T item)
        {
            // Returns false both when the item is absent and when a handler vetoes the removal;
            // only the first match is considered.
            int index = IndexOf(item);
            if (index == -1)
            {
                return false;
            }

            return ObservableRemoveAt(index);
        }

        // Property notification

        public event PropertyChangedEventHandler PropertyChanged;

        public event Notification.PropertyChangingEventHandler PropertyChanging;

        protected void UnsubscribePropertyEventListeners()
        {
            // Dropping the delegates detaches every subscriber at once; events raised afterwards
            // find null and do nothing.
            PropertyChanged = null;
            PropertyChanging = null;
        } // UnsubscribePropertyEventListeners()

        protected void OnPropertyChanged(Notification.PropertyChangedEventArgs e, object oldValue, object newValue)
        {
            Validation.Ensure.IsNotNull(e, "e");

            if (PropertyChanged != null)
            {
                // Old and new values are written onto the shared argument object just before the
                // raise, and only when someone is subscribed.
                e.OldValue = oldValue;
                e.NewValue = newValue;

                PropertyChanged(this, e);
            }
        } // OnPropertyChanged()

        protected bool OnPropertyChanging(Notification.PropertyChangingEventArgsEx e, object oldValue, object newValue)
        {
            Validation.Ensure.IsNotNull(e, "e");

            if (PropertyChanging != null)
            {
                // Cancel is reset first because the argument object is reused; a true left over
                // from an earlier veto would otherwise block this change.
                e.Cancel = false;
                e.OldValue = oldValue;
                e.NewValue = newValue;

                PropertyChanging(this, e);

                // Any handler may set Cancel; the result is true only if none did, and also true
                // when nobody listens.
                return !e.Cancel;
            }

            return true;
        } // OnPropertyChanging()

        protected bool CanChangeProperty<TProperty>(Notification.PropertyChangingEventArgsEx e, TProperty currValue, TProperty newValue)
        {
            // An unchanged value returns false without raising PropertyChanging, so SetProperty
            // then skips both the write and the changed event.
            return !Equals(currValue, newValue) && OnPropertyChanging(e, currValue, newValue);
        } // CanChangeProperty()

        protected void SetProperty<TProperty>(Notification.PropertyChangingEventArgsEx changing, Notification.PropertyChangedEventArgs changed, ref TProperty field, TProperty newValue)
        {
            if (CanChangeProperty(changing, field, newValue))
            {
                TProperty oldValue = field;

                field = newValue;

                OnPropertyChanged(changed, oldValue, newValue);
            }
        } // SetProperty()

        // Collection notification

        public event Notification.NotifyCollectionChangedEventHandler CollectionChanged;

        public event Notification.CollectionChangingEventHandler CollectionChanging;

        protected void UnsubscribeCollectionEventListeners()
        {
            CollectionChanged = null;
            CollectionChanging = null;
        } // UnsubscribeCollectionEventListeners()

        protected void OnCollectionChanged(Notification.NotifyCollectionChangedEventArgs e)
        {
            Validation.Ensure.IsNotNull(e, "e");

            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        } // OnCollectionChanged()

        protected bool OnCollectionChanging(Notification.CollectionChangingEventArgs e)
        {
            Validation.Ensure.IsNotNull(e, "e");

            if (CollectionChanging != null)
            {
                CollectionChanging(this, e);

                return !e.Cancel;
            }

            return true;
        } // OnCollectionChanging()

        private void OnSizeChanged(int iChange)
        {
            if (iChange != 0)
            {
                // This runs after the list has changed, so the old count is derived backwards.
                // After an insert into an empty list, Count is 1 and iChange is 1, giving oldCount
                // 0 and wasEmpty true; IsEmpty is now false, so the IsEmpty changed event follows
                // the Count one.
                int oldCount = Count - iChange;
                bool wasEmpty = (oldCount == 0);

                OnPropertyChanged(s_CountChanged, oldCount, Count);

                if (IsEmpty != wasEmpty)
                {
                    OnPropertyChanged(s_IsEmptyChanged, wasEmpty, IsEmpty);
                }
            }
        } // OnSizeChanged()

        private bool CanChangeSize(int iChange)
        {
            if (iChange != 0)
            {
                // This runs before the change. When the last item is removed, Count is 1 and
                // iChange is -1, giving newCount 0 and willBeEmpty true; IsEmpty is false, so the
                // IsEmpty changing event is raised as well. The && stops at the first veto, so a
                // cancelled Count change never raises the IsEmpty one.
                int newCount = Count + iChange;
                bool willBeEmpty = (newCount == 0);

                return CanChangeProperty(s_CountChanging, Count, newCount)
                    && (IsEmpty == willBeEmpty || CanChangeProperty(s_IsEmptyChanging, IsEmpty, willBeEmpty));
            }

            return true;
        } // CanChangeSize()

        protected void OnCleared(int iOldSize)
        {
            OnCollectionChanged(Notification.CollectionChangedEventArgs.Reset);
            OnSizeChanged(-1 * iOldSize);
        } // OnCleared()

        protected bool CanClear()
        {
            return OnCollectionChanging(Notification.CollectionChangingEventArgs.Resetting) && CanChangeSize(-1 * Count);
        } // CanClear()

        protected virtual int ObservableClear()
        {
            int removed = 0;

            // Walks from the back so the remaining lower indices stay valid as items go. Each
            // removal is vetoed and reported on its own, and refused items stay: with three items
            // and the middle one refused, the result is 2 and one item remains.
            for (int i = Count - 1; 0 <= i; i--)
            {
                if (ObservableRemoveAt(i))
                {
                    removed++;
                }
            }

            return removed;
        } // ObservableClear()

        // List operations

        public new bool Add(T item)
        {
            // Hides the virtual Add of ListBaseHelper. A caller typed as the base class reaches
            // the base Add instead, which calls Insert(Count, item) and lands in the same hook but
            // loses the result.
            return ObservableInsert(Count, item);
        } // Add()

        public sealed override void Clear()
        {
            ObservableClear();
        } // Clear()

        int IObservableCollection<T>.Clear()
        {
            return ObservableClear();
        } // IObservableCollection<T>.Clear()

        /// <summary>
        /// The hook's result is dropped, so a set vetoed through the indexer leaves the old value
        /// in place without any signal.
        /// </summary>
        protected sealed override void Setter(int iIndex, T value)
        {
            ObservableSetter(iIndex, value);
        } // Setter()

        /// <summary>
        /// Sealed so that every inherited path that inserts, such as the base AddToFront or
        /// Add(IEnumerable&lt;T&gt;), goes through the veto; the result is dropped here.
        /// </summary>
        public sealed override void Insert(int index, T item)
        {
            ObservableInsert(index, item);
        } // Insert()

        /// <summary>
        /// Dropping the hook's result means a refused removal is silent to callers of this
        /// overload; the IObservableList&lt;T&gt; version below returns it.
        /// </summary>
        public sealed override void RemoveAt(int index)
        {
            ObservableRemoveAt(index);
        } // RemoveAt()

        public override void Move(int iOldIndex, int iNewIndex)
        {
            ObservableMove(iOldIndex, iNewIndex);
        } // Move()

        protected void OnAdded(object item, int index)
        {
            OnCollectionChanged(Notification.CollectionChangedEventArgs.Added(item, index));
            OnSizeChanged(1);
        } // OnAdded()

        protected bool CanAdd(object item, int index)
        {
            // The collection veto is asked before the size vetoes, and a refusal there skips the
            // Count and IsEmpty changing events entirely.
            return OnCollectionChanging(Notification.CollectionChangingEventArgs.Adding(item, index)) && CanChangeSize(1);
        } // CanAdd()

        protected void OnRemoved(object item, int index)
        {
            OnCollectionChanged(Notification.CollectionChangedEventArgs.Removed(item, index));
            OnSizeChanged(-1);
        } // OnRemoved()

        protected bool CanRemove(object item, int index)
        {
            return OnCollectionChanging(Notification.CollectionChangingEventArgs.Removing(item, index)) && CanChangeSize(-1);
        } // CanRemove()

        protected bool CanSet(object oldItem, object newItem, int index)
        {
            // A replacement keeps the size, so only CollectionChanging is asked; OnSet, CanMove
            // and OnMoved likewise raise no Count or IsEmpty events.
            return OnCollectionChanging(Notification.CollectionChangingEventArgs.Replacing(oldItem, newItem, index));
        } // CanSet()

        protected void OnSet(object oldItem, object newItem, int index)
        {
            OnCollectionChanged(Notification.CollectionChangedEventArgs.Replaced(oldItem, newItem, index));
        } // OnSet()

        protected bool CanMove(object item, int iOldIndex, int iNewIndex)
        {
            return OnCollectionChanging(Notification.CollectionChangingEventArgs.Moving(item, iOldIndex, iNewIndex));
        } // CanMove()

        protected void OnMoved(object item, int iOldIndex, int iNewIndex)
        {
            OnCollectionChanged(Notification.CollectionChangedEventArgs.Moved(item, iOldIndex, iNewIndex));
        } // OnMoved()

        bool IObservableList<T>.Set(int index, T item)
        {
            return ObservableSetter(index, item);
        }

        bool IObservableList<T>.Insert(int index, T item)
        {
            return ObservableInsert(index, item);
        }

        bool IObservableList<T>.RemoveAt(int iIndex)
        {
            return ObservableRemoveAt(iIndex);
        }

        public new bool AddToFront(T item)
        {
            return ObservableInsert(0, item);
        } // AddToFront()

        public new bool AddToBack(T item)
        {
            return ObservableInsert(Count, item);
        } // AddToBack()

        bool IObservableList<T>.Move(int iOldIndex, int iNewIndex)
        {
            return ObservableMove(iOldIndex, iNewIndex);
        }
    } // class ObservableListBaseHelper<T>
} // namespace
