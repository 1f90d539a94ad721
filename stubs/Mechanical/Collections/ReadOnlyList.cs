// Stands in for Mechanical.Collections.ReadOnlyList of the outside library Mechanical: read-only lists.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mechanical.Collections.ReadOnlyList
{
    // The program names these types both through the namespace (using Mechanical.Collections.ReadOnlyList;
    // Base<T>, Wrapper<T>, Mechanical.Collections.ReadOnlyList.Wrapper<T>) and as ReadOnlyList.Base<T>
    // under that using alone. The class below serves the second form; every list is both.
    public static class ReadOnlyList
    {
        /// <summary>
        /// A list that can be read but not changed through this type.
        /// </summary>
        public abstract class Base<T> : IReadOnlyList<T>
        {
            public abstract T this[int index] { get; }

            public abstract int Count { get; }

            public abstract IEnumerator<T> GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }

    public abstract class Base<T> : ReadOnlyList.Base<T>
    {
    }

    /// <summary>
    /// A read-only view of a list: changes to the list show through it.
    /// </summary>
    public class Wrapper<T> : Base<T>
    {
        private readonly IList<T> items;

        public Wrapper(IList<T> list)
        {
            this.items = list ?? throw new ArgumentNullException(nameof(list));
        }

        public override T this[int index] => this.items[index];

        public override int Count => this.items.Count;

        public override IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
