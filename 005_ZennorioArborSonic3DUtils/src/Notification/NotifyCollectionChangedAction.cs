namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Describes the action that caused a System.Collections.Specialized.NotifyCollectionChangedEventHandler.CollectionChanged
    /// event.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// An item was added to the collection.
        /// </summary>
        Add = 0,
        /// <summary>
        /// An item is removed from the collection.
        /// </summary>
        Remove = 1,
        /// <summary>
        /// An item was replaced in the collection.
        /// </summary>
        Replace = 2,
        /// <summary>
        /// An item is moved within the collection.
        /// </summary>
        Move = 3,
        /// <summary>
        /// The content of the collection was cleared.
        /// </summary>
        Reset = 4
    }
}
