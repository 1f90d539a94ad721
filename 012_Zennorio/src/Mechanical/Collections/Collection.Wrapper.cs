/*
 * Forwards every collection member to an inner ICollection<T>, which is a new List<T> by default.
 * Overrides are sealed, so subclasses can only react through OnAdding and OnRemoving, and these
 * hooks run before the inner collection changes.
 */
using System;
using System.Collections.Generic;
using Mechanical.Conditions;

namespace Mechanical.Collections
{
    internal static partial class Collection
    {
        public class Wrapper<T> : Base<T>
        {
            /// <summary>
            /// The passed collection is stored by reference rather than copied, so changes made
            /// through either reference are seen by both.
            /// </summary>
            protected readonly ICollection<T> Items;

            public Wrapper(ICollection<T> collection)
            {
                Ensure.That(collection).NotNull();
                this.Items = collection;
            }
            public Wrapper() : this(new List<T>()) { }
            public Wrapper(int capacity) : this(new List<T>(capacity)) { }

            public sealed override IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

            public sealed override int Count => Items.Count;
            public sealed override bool Contains(T item) => Items.Contains(item);
            public sealed override void Add(T item)
            {
                // The hook runs first, so an exception thrown from it leaves Items unchanged.
                OnAdding(item);
                Items.Add(item);
            }
            public sealed override bool Remove(T item)
            {
                // OnRemoving is called even when the item is absent and Remove then returns false.
                OnRemoving(item);
                return Items.Remove(item);
            }
            public sealed override void Clear()
            {
                // Every item gets OnRemoving before anything is cleared, so a throwing hook leaves
                // all items in place.
                foreach (var item in Items)
                {
                    OnRemoving(item);
                }
                Items.Clear();
            }

            protected virtual void OnAdding(T item) { }
            protected virtual void OnRemoving(T item) { }
        }
    }
}
