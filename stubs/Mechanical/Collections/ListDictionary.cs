// Stands in for Mechanical.Collections.ListDictionary of the outside library Mechanical.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mechanical.Collections
{
    /// <summary>
    /// A dictionary that keeps its entries in the order they were added (Keys, Values and the
    /// enumeration follow it). Lookups are linear, which suits the few entries it is used for.
    /// </summary>
    public class ListDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly List<KeyValuePair<TKey, TValue>> items = new List<KeyValuePair<TKey, TValue>>();
        private readonly IEqualityComparer<TKey> comparer;

        public ListDictionary()
            : this(null)
        {
        }

        public ListDictionary(IEqualityComparer<TKey> comparer)
        {
            this.comparer = comparer ?? EqualityComparer<TKey>.Default;
        }

        private int IndexOf(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.comparer.Equals(this.items[i].Key, key))
                    return i;
            }
            return -1;
        }

        public TValue this[TKey key]
        {
            get
            {
                int index = this.IndexOf(key);
                if (index < 0)
                    throw new KeyNotFoundException();
                return this.items[index].Value;
            }
            set
            {
                int index = this.IndexOf(key);
                if (index < 0)
                    this.items.Add(new KeyValuePair<TKey, TValue>(key, value));
                else
                    this.items[index] = new KeyValuePair<TKey, TValue>(this.items[index].Key, value);
            }
        }

        public ICollection<TKey> Keys => this.items.Select(pair => pair.Key).ToList();

        public ICollection<TValue> Values => this.items.Select(pair => pair.Value).ToList();

        public int Count => this.items.Count;

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            if (this.IndexOf(key) >= 0)
                throw new ArgumentException("An item with the same key has already been added!", nameof(key));

            this.items.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            int index = this.IndexOf(item.Key);
            return index >= 0 && EqualityComparer<TValue>.Default.Equals(this.items[index].Value, item.Value);
        }

        public bool ContainsKey(TKey key)
        {
            return this.IndexOf(key) >= 0;
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            this.items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            int index = this.IndexOf(key);
            if (index < 0)
                return false;

            this.items.RemoveAt(index);
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (!this.Contains(item))
                return false;

            return this.Remove(item.Key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int index = this.IndexOf(key);
            if (index < 0)
            {
                value = default(TValue);
                return false;
            }

            value = this.items[index].Value;
            return true;
        }

        /// <summary>
        /// A copy with the same entries, order and key comparer.
        /// </summary>
        public ListDictionary<TKey, TValue> Clone()
        {
            var clone = new ListDictionary<TKey, TValue>(this.comparer);
            clone.items.AddRange(this.items);
            return clone;
        }
    }
}
