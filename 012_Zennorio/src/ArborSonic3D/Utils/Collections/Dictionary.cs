/*
 * Wraps a standard hash-based System.Collections.Generic.Dictionary in the project's own
 * dictionary hierarchy, so key lookups, adds and removals go straight to that inner table instead
 * of the base classes' linear scans. Keys and Values are live views that read through this
 * object's own interface members, so they show the current contents rather than a snapshot. The
 * pair-based Contains overloads still walk every entry.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.Collections.Generic;
    using System.Linq;
    #endregion

    public class Dictionary<TKey, TValue> : DictionaryBase<TKey, TValue> {
        public Dictionary() {
            // The views get this instance, seen as IDictionary, and copy nothing; their Count,
            // ContainsKey and enumeration forward to this class's overrides on every call.
            keys = new KeysReadOnlyCollection(this);
            values = new ValuesReadOnlyCollection(this);

            // Clear is virtual, but the inner table already exists from its field initializer
            // before this body runs, so this only empties a fresh table.
            Clear();
        }

        #region IReadOnlyDictionary<TKey, TValue>
        public override int Count => dict.Count;

        private System.Collections.Generic.IReadOnlyCollection<KeyValuePair<TKey, TValue>> AsReadOnlyCollection => dict;

        /// <summary>
        /// Linear scan that matches on both key and value, so a pair whose key exists with another
        /// value is reported as absent.
        /// </summary>
        public override bool Contains(KeyValuePair<TKey, TValue> item) {
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                if (pair.Equals(item)) {
                    return true;
                }
            }
            return false;
        }

        public override bool Contains(KeyValuePair<TKey, TValue> item, IEqualityComparer<KeyValuePair<TKey, TValue>> comparer) {
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                if (comparer.Equals(pair, item)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On a match this hands back the stored pair, which can differ from the probe when the
        /// comparer checks only part of the pair, such as the key; on a miss it yields a default
        /// pair.
        /// </summary>
        public override bool Contains(KeyValuePair<TKey, TValue> item, IEqualityComparer<KeyValuePair<TKey, TValue>> comparer, out KeyValuePair<TKey, TValue> storedItem) {
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                if (comparer.Equals(pair, item)) {
                    storedItem = pair;
                    return true;
                }
            }
            storedItem = default(KeyValuePair<TKey, TValue>);
            return false;
        }

        public override IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return dict.GetEnumerator();
        }

        /// <summary>
        /// Builds a fresh array of the pairs in the inner table's order and copies it in, so the
        /// target needs room from the given index on.
        /// </summary>
        public override void CopyTo(KeyValuePair<TKey, TValue>[] array, int iArrayIndex) {
            dict.ToArray().CopyTo(array, iArrayIndex);
        }

        public override void CopyTo(System.Array array, int iArrayIndex) {
            dict.ToArray().CopyTo(array, iArrayIndex);
        }
        #endregion
        #region IDictionary<TKey, TValue>
        private readonly System.Collections.Generic.Dictionary<TKey, TValue> dict = new System.Collections.Generic.Dictionary<TKey, TValue>();

        private System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>> AsCollection => dict;

        /// <summary>
        /// Going through the inner table's ICollection interface means a pair whose key is already
        /// present throws instead of overwriting.
        /// </summary>
        public override void Add(KeyValuePair<TKey, TValue> item) {
            AsCollection.Add(item);
        }

        /// <summary>
        /// Through ICollection the inner table removes the entry only when both key and value
        /// match; removing by key alone is the other overload.
        /// </summary>
        public override bool Remove(KeyValuePair<TKey, TValue> item) {
            return AsCollection.Remove(item);
        }

        public override void Clear() {
            dict.Clear();
        }

        private readonly KeysReadOnlyCollection keys;
        public override IReadOnlyCollection<TKey> Keys => keys;

        internal class KeysReadOnlyCollection : ReadOnlyCollectionBase<TKey> {
            public KeysReadOnlyCollection(System.Collections.Generic.IDictionary<TKey, TValue> dictionary) {
                this.dictionary = dictionary;
            }

            public override int Count => dictionary.Count;

            public override bool Contains(TKey item) {
                return dictionary.ContainsKey(item);
            }

            public override IEnumerator<TKey> GetEnumerator() {
                foreach (KeyValuePair<TKey, TValue> kvp in dictionary) {
                    yield return kvp.Key;
                }
            }

            private System.Collections.Generic.IDictionary<TKey, TValue> dictionary;
        }

        private readonly ValuesReadOnlyCollection values;
        public override IReadOnlyCollection<TValue> Values => values;

        internal class ValuesReadOnlyCollection : ReadOnlyCollectionBase<TValue> {
            public ValuesReadOnlyCollection(System.Collections.Generic.IDictionary<TKey, TValue> dictionary) {
                this.dictionary = dictionary;
            }

            public override int Count => dictionary.Count;

            public override IEnumerator<TValue> GetEnumerator() {
                foreach (KeyValuePair<TKey, TValue> kvp in dictionary) {
                    yield return kvp.Value;
                }
            }

            private System.Collections.Generic.IDictionary<TKey, TValue> dictionary;
        }

        public override bool ContainsKey(TKey key) {
            return dict.ContainsKey(key);
        }

        public override bool TryGetValue(TKey key, out TValue value) {
            return dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Backs the indexer's setter: inserts a missing key or overwrites an existing value,
        /// unlike Add.
        /// </summary>
        protected override void Setter(TKey key, TValue value) {
            dict[key] = value;
        }

        /// <summary>
        /// Calls the pair overload above, which goes to the inner table, so this does not loop back
        /// into the base class's Add(pair) that itself calls Add(key, value).
        /// </summary>
        public override void Add(TKey key, TValue value) {
            Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public override bool Remove(TKey key) {
            return dict.Remove(key);
        }
        #endregion
    }
}
