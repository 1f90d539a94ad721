/*
 * A base collection where derived types supply only enumeration, Add and Remove. Count, Contains
 * and Clear are built from those by walking the enumerator, and CopyTo defers to a shared
 * extension helper. Instances always report themselves as writable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mechanical.Collections
{
    internal static partial class Collection
    {
        public abstract class Base<T> : ICollection<T>
        {
            public abstract IEnumerator<T> GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public abstract void Add(T item);
            public abstract bool Remove(T item);

            public virtual int Count
            {
                get
                {
                    // Counts by enumerating every element, so each read costs a full pass; a
                    // derived type that knows its size should override this.
                    int result = 0;
                    var e = GetEnumerator();
                    while(e.MoveNext())
                    {
                        result++;
                    }
                    return result;
                }
            }

            public virtual bool Contains(T item) => CollectionsExtensions.Contains(this, item, EqualityComparer<T>.Default);

            public virtual void Clear()
            {
                // Each pass re-reads Count and removes the current first element through Remove,
                // so Clear relies on every Remove call shrinking the collection.
                while (Count != 0)
                {
                    Remove(this.First());
                }
            }
            public void CopyTo(T[] array, int arrayIndex) => CollectionsExtensions.CopyTo<T>(this, array, arrayIndex);
            bool ICollection<T>.IsReadOnly => false;
        }
    }
}
