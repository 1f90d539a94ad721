using System.Collections.Specialized;

namespace Zennorio.ArborSonic3D.Utils.Notification
{
    /// <summary>
    /// Notifies clients that a collection has changed.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Raised after the collection has changed.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
