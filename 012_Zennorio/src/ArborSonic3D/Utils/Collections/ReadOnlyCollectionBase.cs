/*
 * Provides the read-only collection behaviour that subclasses build on: they supply only Count and
 * GetEnumerator. Every lookup, copy and formatting operation here is a linear walk over that
 * enumerator. Lookups take an equality comparer or a predicate and report the first match through
 * an out parameter. The copy methods check the target range against Count before writing, and
 * ToArray sizes its result from Count and then delegates to CopyTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    public abstract class ReadOnlyCollectionBase<T> : IReadOnlyCollection<T>
    {
        #region Properties

        #region IReadOnlyCollection<T>

        public abstract int Count { get; }

        /// <summary>
        /// Relies on the subclass Count, so it costs whatever Count costs.
        /// </summary>
        public virtual bool IsEmpty => Count == 0;

        #endregion

        #endregion

        #region Methods

        #region IReadOnlyCollection<T>

        public abstract IEnumerator<T> GetEnumerator();

        public virtual bool Contains(T item)
        {
            // The default comparer falls back to T's own Equals, and the matched element is thrown
            // away.
            return Contains(item, EqualityComparer<T>.Default, out _);
        }

        public virtual bool Contains(T item, IEqualityComparer<T> comparer)
        {
            return Contains(item, comparer, out _);
        }

        /// <summary>
        /// Returns the first stored element the comparer accepts, so with duplicates the earliest
        /// in enumeration order wins. storedItem hands back the stored instance, which can differ
        /// from the probe when the comparer looks at only part of it.
        /// </summary>
        public virtual bool Contains(T item, IEqualityComparer<T> comparer, out T storedItem)
        {
            Ensure.IsNotNull(comparer, nameof(comparer));

            foreach (var storedValue in this)
            {
                if (comparer.Equals(storedValue, item))
                {
                    storedItem = storedValue;
                    return true;
                }
            }

            storedItem = default;
            return false;
        }

        public virtual void CopyTo(T[] array, int iArrayIndex)
        {
            Ensure.IsNotNull(array, nameof(array));
            // The index may equal array.Length, so copying an empty collection into an empty
            // array passes the range check.
            Ensure.IsInRange(iArrayIndex, nameof(iArrayIndex), 0, 0.ToString(), array.Length, "array.Length");

            // Count is read once and used both for the range check and as the copy limit, so a
            // single value governs how much is written.
            var iCnt = Count;
            // Example: an array of length 5 with index 2 and Count 3 gives 5 and passes. Count 4
            // gives 6 and is rejected before anything is written.
            Ensure.IsLessThanOrEqualTo(iArrayIndex + iCnt, "iArrayIndex + iCnt", array.Length, "array.Length");

            if (iCnt == 0)
            {
                return;
            }

            var iCurrentArrayIndex = iArrayIndex;
            var iIndex             = 0;

            foreach (var item in this)
            {
                // Stops after Count items even if the enumerator yields more, so writes never go
                // past the range checked above.
                if (iIndex >= iCnt)
                {
                    break;
                }

                array[iCurrentArrayIndex] = item;
                ++iCurrentArrayIndex;
                ++iIndex;
            }
        }

        /// <summary>
        /// Works like the typed overload but for non-generic arrays. SetValue checks the element
        /// type at run time, so an array of an incompatible element type fails on the first write.
        /// </summary>
        public virtual void CopyTo(Array array, int iArrayIndex)
        {
            Ensure.IsNotNull(array, nameof(array));
            Ensure.IsInRange(iArrayIndex, nameof(iArrayIndex), 0, 0.ToString(), array.Length, "array.Length");

            var iCnt = Count;
            Ensure.IsLessThanOrEqualTo(iArrayIndex + iCnt, "iArrayIndex + iCnt", array.Length, "array.Length");

            if (iCnt == 0)
            {
                return;
            }

            var iCurrentArrayIndex = iArrayIndex;
            var iIndex             = 0;

            foreach (var item in this)
            {
                if (iIndex >= iCnt)
                {
                    break;
                }

                array.SetValue(item, iCurrentArrayIndex);
                ++iCurrentArrayIndex;
                ++iIndex;
            }
        }

        /// <summary>
        /// An empty collection produces new T[0], which CopyTo's range check accepts at index 0.
        /// </summary>
        public T[] ToArray
        {
            get
            {
                var array = new T[Count];
                CopyTo(array, 0);
                return array;
            }
        }

        #endregion

        #region ReadOnlyCollectionBase<T>

        /// <summary>
        /// Predicate form of the lookup. It returns the first element the criteria accepts, or
        /// false with default(T) when none does, which includes an empty collection.
        /// </summary>
        public bool Contains(Predicate<T> criteria, out T storedItem)
        {
            Ensure.IsNotNull(criteria, nameof(criteria));

            foreach (var item in this)
            {
                if (criteria(item))
                {
                    storedItem = item;
                    return true;
                }
            }

            storedItem = default;
            return false;
        }

        /// <summary>
        /// Lazily yields every element equal to item, in enumeration order. Because this is an
        /// iterator, the comparer null check runs only when enumeration starts, not when FindAll is
        /// called.
        /// </summary>
        public IEnumerable<T> FindAll(T item, IEqualityComparer<T> comparer)
        {
            Ensure.IsNotNull(comparer, nameof(comparer));

            foreach (var storedItem in this)
            {
                if (comparer.Equals(storedItem, item))
                {
                    yield return storedItem;
                }
            }
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// Non-generic enumeration forwards to the abstract generic enumerator, so both see the
        /// same sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region object

        /// <summary>
        /// Formats the elements as a comma-separated list in braces with no spaces. For example,
        /// items 1, 2 and 3 give "{1,2,3}", and an empty collection gives "{}".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append('{');
            {
                var enu = GetEnumerator();
                if (enu.MoveNext())
                {
                    builder.Append(enu.Current.ToString());
                    while (enu.MoveNext())
                    {
                        builder.Append(',');
                        builder.Append(enu.Current.ToString());
                    }
                }
            }
            builder.Append('}');

            return builder.ToString();
        }

        #endregion

        #endregion
    }
}
