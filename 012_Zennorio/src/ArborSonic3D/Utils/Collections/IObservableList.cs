using System.ComponentModel;

using Zennorio.ArborSonic3D.Utils.Notification;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    /// <summary>
    /// A read-only list view that reports changes of its items and of its Count and IsEmpty.
    /// </summary>
    public interface IObservableReadOnlyList<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    /// <summary>
    /// A collection whose changes listeners may veto; Clear returns how many items were removed.
    /// </summary>
    public interface IObservableCollection<T> : IReadOnlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        int Clear();
    }

    /// <summary>
    /// The list changes return false where a listener vetoed them.
    /// </summary>
    public interface IObservableList<T> : IObservableCollection<T>, IObservableReadOnlyList<T>
    {
        bool Set(int index, T item);

        bool Insert(int index, T item);

        bool RemoveAt(int iIndex);

        bool Move(int iOldIndex, int iNewIndex);
    }
}
