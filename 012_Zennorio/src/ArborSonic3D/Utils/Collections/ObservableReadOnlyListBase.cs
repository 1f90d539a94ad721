/*
 * Joins the read-only list base with change-notification interfaces but leaves both events
 * abstract, so each subclass must hold its own handlers and raise them itself.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.ComponentModel;

    using Notification;
    #endregion

    internal abstract class ObservableReadOnlyListBase<T> : ReadOnlyListBase<T>,
                                                            IObservableReadOnlyList<T>,
                                                            INotifyPropertyChanged,
                                                            INotifyCollectionChanged {
        public abstract event PropertyChangedEventHandler PropertyChanged;
        public abstract event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
