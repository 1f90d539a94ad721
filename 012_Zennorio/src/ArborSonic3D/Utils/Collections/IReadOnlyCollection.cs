using System;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    /// <summary>
    /// Read-only collection; a separate type from the framework interface of the same name.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public interface IReadOnlyCollection<T> : IEnumerable<T>
    {
        int Count
        {
            get;
        }

        bool IsEmpty
        {
            get;
        }

        T[] ToArray
        {
            get;
        }

        bool Contains(T item);

        bool Contains(T item, IEqualityComparer<T> comparer);

        bool Contains(T item, IEqualityComparer<T> comparer, out T storedItem);

        bool Contains(Predicate<T> criteria, out T storedItem);

        IEnumerable<T> FindAll(T item, IEqualityComparer<T> comparer);

        void CopyTo(T[] array, int iArrayIndex);

        void CopyTo(Array array, int iArrayIndex);
    }
}
