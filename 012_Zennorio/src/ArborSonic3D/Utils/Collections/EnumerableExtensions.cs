/*
 * Plain static helpers that mirror a few LINQ operations without being extension methods, each
 * rejecting a null source through Ensure.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Validation;
    #endregion

    internal static class EnumerableExtensions {
        /// <summary>
        /// Being an iterator, neither the null check nor any cast runs until enumeration starts; an
        /// element of the wrong type throws when it is reached.
        /// </summary>
        public static IEnumerable<T> Cast<T>(IEnumerable enumerable) {
            Ensure.IsNotNull(enumerable, nameof(enumerable));

            foreach (Object o in enumerable) {
                yield return (T)o;
            }
        }

        /// <summary>
        /// Eager, keeping the first occurrence of each item in source order; each check scans the
        /// list so far, so [3, 1, 3, 2] gives [3, 1, 2].
        /// </summary>
        public static IEnumerable<T> Distinct<T>(IEnumerable<T> enumerable) {
            Ensure.IsNotNull(enumerable, nameof(enumerable));

            List<T> list = new List<T>();
            foreach (T item in enumerable) {
                if (!list.Contains(item)) {
                    list.Add(item);
                }
            }

            return list;
        }

        public static T[] ToArray<T>(IEnumerable<T> enumerable) {
            Ensure.IsNotNull(enumerable, nameof(enumerable));

            List<T> list = new List<T>();
            foreach (T item in enumerable) {
                list.Add(item);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Two null references, or the same sequence object, count as equal; elements match when
        /// they are the same reference or both are non-null and Equals agrees.
        /// </summary>
        public static bool SequenceEquals<T>(IEnumerable<T> left, IEnumerable<T> right) where T : IEquatable<T> {
            //ensure the trivial case
            if (left == right) {
                return true;
            }

            // can not have null sequences!
            if (left == null || right == null) {
                return false;
            }

            IEnumerator<T> enumLeft = left.GetEnumerator();
            IEnumerator<T> enumRight = right.GetEnumerator();

            bool bHasLeftNext = enumLeft.MoveNext();
            bool bHasRightNext = enumRight.MoveNext();

            while (bHasLeftNext && bHasRightNext) {
                //compare
                if (!ReferenceEquals(enumLeft.Current, enumRight.Current)) {
                    if (enumLeft.Current == null || enumRight.Current == null || !enumLeft.Current.Equals(enumRight.Current)) {
                        return false;
                    }
                }

                //advance EACH enum, that way if they are different lengths if will catch it
                bHasLeftNext = enumLeft.MoveNext();
                bHasRightNext = enumRight.MoveNext();
            }

            // Equal only if both ran out together: [1, 2] against [1, 2, 3] leaves the right side
            // with an element, so the result is false.
            return bHasLeftNext == false && bHasRightNext == false;
        }
    }
}
