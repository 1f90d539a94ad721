/*
 * Provides key lookup on top of an enumerable collection of pairs; the default ContainsKey and
 * TryGetValue walk every pair with the default key comparer, and subclasses can replace them with
 * faster lookups.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.Collections.Generic;

    using Info;
    #endregion

    public abstract class ReadOnlyDictionaryBase<TKey, TValue> : ReadOnlyCollectionBase<KeyValuePair<TKey, TValue>>, IReadOnlyDictionary<TKey, TValue> {
        public TValue this[TKey key] {
            get {
                // A missing key throws KeyNotFoundException naming the key, rather than returning
                // a default value.
                if (!TryGetValue(key, out TValue value)) {
                    throw new KeyNotFoundException($"Could not find the key specified! (key: \"{key}\")").DecorateException();
                }
                return value;
            }
        }

        public abstract IReadOnlyCollection<TKey> Keys { get; }
        public abstract IReadOnlyCollection<TValue> Values { get; }

        public virtual bool ContainsKey(TKey key) {
            EqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                if (comparer.Equals(pair.Key, key)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the first matching pair; on a miss it sets value to default(TValue)
        /// and returns false.
        /// </summary>
        public virtual bool TryGetValue(TKey key, out TValue value) {
            EqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                if (comparer.Equals(pair.Key, key)) {
                    value = pair.Value;
                    return true;
                }
            }
            value = default(TValue);
            return false;
        }

        protected ReadOnlyDictionaryBase() { }
    }
}
