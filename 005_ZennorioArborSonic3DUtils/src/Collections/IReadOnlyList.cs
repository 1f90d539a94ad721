namespace Zennorio.ArborSonic3D.Utils.Collections
{
    /// <summary>
    /// IReadOnlyList interface.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public interface IReadOnlyList<T>
        : IReadOnlyCollection<T>
    {
        /// <summary>
        /// Get first item.
        /// </summary>
        T First
        {
            // First item of the list.
            get;
        }

        /// <summary>
        /// Get last Item.
        /// </summary>
        T Last
        {
            // Last item of the list.
            get;
        }

        /// <summary>
        /// Find the first occurence of an item.
        /// </summary>
        /// <param name="item">Item to find.</param>
        /// <returns>Index of item if found, -1 otherwise.</returns>
        int IndexOf(T item);

        /// <summary>
        /// Find the first occurence of an item.
        /// </summary>
        /// <param name="item">Item to find.</param>
        /// <param name="comparer">Comparer.</param>
        /// <returns>Index of item if found, -1 otherwise.</returns>
        int IndexOf(T item, System.Collections.Generic.IEqualityComparer<T> comparer);

        /// <summary>
        /// Same search as IndexOf(item), but the scan begins at iStartIndex instead of index 0.
        /// Returns -1 if the item is not found.
        /// </summary>
        int IndexOf(T item, int iStartIndex);

        /// <summary>
        /// Starts at iStartIndex and compares items with the given comparer instead of the default
        /// equality.
        /// </summary>
        int IndexOf(T item, int iStartIndex, System.Collections.Generic.IEqualityComparer<T> comparer);

        /// <summary>
        /// Retrieve an item.
        /// </summary>
        /// <param name="iIndex">Item index.</param>
        /// <returns>Item at given index.</returns>
        T this[int iIndex]
        {
            // Item at iIndex, counted from zero.
            get;
        }
    }
}
