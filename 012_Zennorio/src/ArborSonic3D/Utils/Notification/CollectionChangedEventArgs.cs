/*
 * Builds framework collection-changed notification data through named factory methods, one per
 * kind of change, each forwarding its inputs to a NotifyCollectionChangedEventArgs constructor in
 * the order that constructor expects. The reset case is served from a single shared instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    internal static class CollectionChangedEventArgs
    {
        #region Static Methods
        /// <summary>
        /// Without an index the framework reports the starting index as -1, so receivers learn what
        /// was added but not where.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Added(object item)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                item);
        }

        public static NotifyCollectionChangedEventArgs Added(object item, int index)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                item,
                index);
        }

        public static NotifyCollectionChangedEventArgs Removed(object item)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Remove,
                item);
        }

        public static NotifyCollectionChangedEventArgs Removed(object item, int index)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Remove,
                item,
                index);
        }

        /// <summary>
        /// The framework constructor takes the new item first, so the two items are swapped on the
        /// way through; the indexed overload below does the same.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Replaced(object oldItem, object newItem)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Replace,
                newItem,
                oldItem);
        }

        public static NotifyCollectionChangedEventArgs Replaced(object oldItem, object newItem, int index)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Replace,
                newItem,
                oldItem,
                index);
        }

        /// <summary>
        /// The framework constructor takes the new index before the old one: Moved(x, 2, 5)
        /// forwards 5 then 2, giving NewStartingIndex 5 and OldStartingIndex 2.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Moved(object item, int iOldIndex, int iNewIndex)
        {
            return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Move,
                item,
                iNewIndex,
                iOldIndex);
        }


        /// <summary>
        /// Every read returns one instance created when the class is initialised, not a new object
        /// per reset.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Reset
        {
            get
            {
                return s_ResetArgs;
            }
        }

        private static NotifyCollectionChangedEventArgs s_ResetArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        #endregion
    }
}
