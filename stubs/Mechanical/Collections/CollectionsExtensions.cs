// Stands in for Mechanical.Collections.CollectionsExtensions of the outside library Mechanical.
using System;
using System.Collections.Generic;

namespace Mechanical.Collections
{
    public static class CollectionsExtensions
    {
        /// <summary>
        /// Whether an item of the collection equals <paramref name="item"/> by <paramref name="comparer"/>.
        /// </summary>
        public static bool Contains<T>(IEnumerable<T> collection, T item, IEqualityComparer<T> comparer)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            if (comparer == null)
                throw new ArgumentNullException(nameof(comparer));

            foreach (var element in collection)
            {
                if (comparer.Equals(element, item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the items in enumeration order into <paramref name="array"/>, from <paramref name="arrayIndex"/> on.
        /// </summary>
        public static void CopyTo<T>(IEnumerable<T> collection, T[] array, int arrayIndex)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            if (arrayIndex < 0 || arrayIndex > array.Length)
                throw new ArgumentOutOfRangeException(nameof(arrayIndex));

            int index = arrayIndex;
            foreach (var element in collection)
            {
                if (index >= array.Length)
                    throw new ArgumentException("The array is too small!", nameof(array));

                array[index++] = element;
            }
        }
    }
}
