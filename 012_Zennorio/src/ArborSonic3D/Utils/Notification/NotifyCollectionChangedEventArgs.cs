/*
 * Wraps the framework's collection-change event arguments so the program's own CollectionChanged
 * event can carry them. Each constructor converts the action to the framework enum and passes its
 * arguments on unchanged, and each property reads its value back from the wrapped object. The
 * framework class therefore decides which arguments fit which action, and it throws
 * ArgumentException on a mismatch.
 */
using System;
using System.Collections;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Arguments of the CollectionChanged event, with the same constructors as the framework class of
    /// the same name, which holds the items and indexes.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds all the state; this class only converts the action on the way in and on the way
        /// out.
        /// </summary>
        private readonly System.Collections.Specialized.NotifyCollectionChangedEventArgs args;

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action));

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), changedItem);

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), changedItems);

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), changedItem, index);

        /// <summary>
        /// This is the Replace form: one new item and one old item, with no index.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), newItem, oldItem);

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), newItem, oldItem, index);

        /// <summary>
        /// This is the Move form: one item and both of its positions.
        /// </summary>
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index, int oldIndex)
            => args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(ToFramework(action), changedItem, index, oldIndex);

        /// <summary>
        /// The cast back relies on both enums having the same values, as ToFramework does.
        /// </summary>
        public NotifyCollectionChangedAction Action => (NotifyCollectionChangedAction)args.Action;

        public IList NewItems => args.NewItems;

        public IList OldItems => args.OldItems;

        /// <summary>
        /// The framework reports -1 here when the constructor was not given an index.
        /// </summary>
        public int NewStartingIndex => args.NewStartingIndex;

        public int OldStartingIndex => args.OldStartingIndex;

        // Both enums list Add, Remove, Replace, Move and Reset with the same values.
        private static System.Collections.Specialized.NotifyCollectionChangedAction ToFramework(NotifyCollectionChangedAction action)
            => (System.Collections.Specialized.NotifyCollectionChangedAction)action;
    }
}
