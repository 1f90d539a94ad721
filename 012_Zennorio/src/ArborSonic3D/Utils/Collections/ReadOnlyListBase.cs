/*
 * Adds index-based access to the read-only collection base; every IndexOf overload ends in the
 * three-argument virtual one, whose default is a linear search.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.Collections;
    using System.Collections.Generic;

    using Validation;
    #endregion

    public abstract class ReadOnlyListBase<T> : ReadOnlyCollectionBase<T>, IReadOnlyList<T> {
        public abstract T this[int iIndex] { get; }

        public virtual int IndexOf(T item) {
            return IndexOf(item, 0, EqualityComparer<T>.Default);
        }

        public virtual int IndexOf(T item, int iStartIndex, IEqualityComparer<T> comparer) {
            return DefaultIndexOf(this, item, iStartIndex, comparer);
        }

        internal static int DefaultIndexOf(IReadOnlyList<T> list, T item, int startIndex, IEqualityComparer<T> comparer) {
            Ensure.IsNotNull(list, nameof(list));
            Ensure.IsNotNull(comparer, nameof(comparer));

            Ensure.IsNonNegative(startIndex, nameof(startIndex));

            // A start index at or past Count skips the loop and gives -1; in [a, b, a], searching
            // for a from index 1 returns 2.
            for (int i = startIndex; i < list.Count; ++i) {
                T curItem = list[i];
                if (comparer.Equals(curItem, item)) {
                    return i;
                }
            }

            return -1; //not in the list!
        }


        /// <summary>
        /// On an empty list both this and Last pass an out-of-range index (0 and -1) to the
        /// subclass indexer.
        /// </summary>
        public T First => this[0];

        public T Last => this[Count - 1];


        public int IndexOf(T item, IEqualityComparer<T> comparer) {
            return IndexOf(item, 0, comparer);
        }

        public int IndexOf(T item, int iStartIndex) {
            return IndexOf(item, iStartIndex, EqualityComparer<T>.Default);
        }
    }
}
