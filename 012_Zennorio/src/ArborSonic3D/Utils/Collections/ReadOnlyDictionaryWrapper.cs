/*
 * Presents a caller-supplied dictionary in the read-only ReadOnlyDictionaryBase shape by
 * forwarding lookups, counting, membership and enumeration to it. The dictionary is held by
 * reference, not copied.
 */
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal class ReadOnlyDictionaryWrapper<TKey, TValue> : ReadOnlyDictionaryBase<TKey, TValue>
    {
        private System.Collections.Generic.IDictionary<TKey, TValue> dictionary;
        private Dictionary<TKey, TValue>.KeysReadOnlyCollection keys;
        private Dictionary<TKey, TValue>.ValuesReadOnlyCollection values;

        public ReadOnlyDictionaryWrapper(System.Collections.Generic.IDictionary<TKey, TValue> dictionary)
        {
            Validation.Ensure.IsNotNull(dictionary, "dictionary");

            this.dictionary = dictionary;
            // The key and value views are built once here over the same dictionary, and Keys and
            // Values return these same instances on every call.
            keys = new Dictionary<TKey, TValue>.KeysReadOnlyCollection(dictionary);
            values = new Dictionary<TKey, TValue>.ValuesReadOnlyCollection(dictionary);
        }

        public override int Count
        {
            get
            {
                return dictionary.Count;
            }
        } // Count

        public override bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Goes through the dictionary's collection Contains, which tests a whole key/value
            // pair rather than the key alone; ContainsKey tests keys.
            return dictionary.Contains(item);
        } // Contains()

        public override IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        } // GetEnumerator()

        public override IReadOnlyCollection<TKey> Keys
        {
            get
            {
                return keys;
            }
        } // Keys

        public override IReadOnlyCollection<TValue> Values
        {
            get
            {
                return values;
            }
        } // Values

        public override bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        } // ContainsKey()

        /// <summary>
        /// When the key is absent, this returns false and value is left at its default, per the
        /// IDictionary contract.
        /// </summary>
        public override bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        } // TryGetValue()
    } // class ReadOnlyDictionaryWrapper<TKey, TValue>
} // namespace
