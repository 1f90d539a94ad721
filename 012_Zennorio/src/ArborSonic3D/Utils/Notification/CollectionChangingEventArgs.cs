/*
 * Describes a collection change that is about to happen, and because it derives from
 * CancelEventArgs a handler can set Cancel to veto it. Instances come only from the static
 * factories, since the constructor is private; each factory fills the side a change does not have
 * with null and -1, and the reset case reuses one shared instance. The properties expose the
 * stored values read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    internal class CollectionChangingEventArgs : CancelEventArgs
    {
        #region Private Fields
        /// <summary>
        /// Set only by the constructor; the factories use -1 for an index that was not given and
        /// null for the item on a side the change does not have.
        /// </summary>
        private NotifyCollectionChangedAction action;
        private object oldItem;
        private object newItem;
        private int iOldIndex;
        private int iNewIndex;
        #endregion

        #region Constructors
        /// <summary>
        /// Takes the old side before the new side, the reverse of the framework's changed-event
        /// constructors.
        /// </summary>
        private CollectionChangingEventArgs(NotifyCollectionChangedAction action, object oldItem, int iOldIndex, object newItem, int iNewIndex)
        {
            this.action = action;
            this.newItem = newItem;
            this.iNewIndex = iNewIndex;
            this.oldItem = oldItem;
            this.iOldIndex = iOldIndex;
        }
        #endregion

        #region Static Methods
        public static CollectionChangingEventArgs Adding(object item)
        {
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Add, null, -1, item, -1);
        }

        public static CollectionChangingEventArgs Adding(object item, int index)
        {
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Add, null, -1, item, index);
        }

        public static CollectionChangingEventArgs Removing(object item)
        {
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Remove, item, -1, null, -1);
        }

        public static CollectionChangingEventArgs Removing(object item, int index)
        {
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Remove, item, index, null, -1);
        }

        public static CollectionChangingEventArgs Replacing(object oldItem, object newItem)
        {
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Replace, oldItem, -1, newItem, -1);
        }

        public static CollectionChangingEventArgs Replacing(object oldItem, object newItem, int index)
        {
            // A replacement keeps its position, so the one index is stored as both OldIndex and
            // NewIndex.
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Replace, oldItem, index, newItem, index);
        }

        public static CollectionChangingEventArgs Moving(object item, int iOldIndex, int iNewIndex)
        {
            // The item is stored on both sides, so OldItem and NewItem both return it; Moving(x,
            // 1, 4) yields OldIndex 1 and NewIndex 4.
            return new CollectionChangingEventArgs(NotifyCollectionChangedAction.Move, item, iOldIndex, item, iNewIndex);
        }

        public static CollectionChangingEventArgs Resetting
        {
            get
            {
                return s_ResettingArgs;
            }
        }

        /// <summary>
        /// Created once when the type is initialised; every Resetting read returns this same
        /// object.
        /// </summary>
        private static CollectionChangingEventArgs s_ResettingArgs = new CollectionChangingEventArgs(NotifyCollectionChangedAction.Reset, null, -1, null, -1);
        #endregion

        #region Properties

        public NotifyCollectionChangedAction Action
        {
            get
            {
                return action;
            }
        }

        public object OldItem
        {
            get
            {
                return oldItem;
            }
        }

        public int OldIndex
        {
            get
            {
                return iOldIndex;
            }
        }

        public object NewItem
        {
            get
            {
                return newItem;
            }
        }

        public int NewIndex
        {
            get
            {
                return iNewIndex;
            }
        }

        #endregion
    }
}
