namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Notifies clients that a collection is changing.
    /// </summary>
    public interface INotifyCollectionChanging
    {
        /// <summary>
        /// Occurs when the collection is changing.
        /// </summary>
        event CollectionChangingEventHandler CollectionChanging;
    }
}
