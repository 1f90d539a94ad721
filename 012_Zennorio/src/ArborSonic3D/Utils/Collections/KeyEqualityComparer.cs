/*
 * Compares key/value pairs by key only, ignoring values, using either a supplied key comparer or
 * the default one; the shared Default instance uses the default.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.Collections.Generic;

    using Validation;
    #endregion

    internal class KeyEqualityComparer<TKey, TValue> : IEqualityComparer<KeyValuePair<TKey, TValue>> {
        public KeyEqualityComparer() {
            comparer = s_KeyComparer;
        }

        public KeyEqualityComparer(IEqualityComparer<TKey> comparer) {
            Ensure.IsNotNull(comparer, nameof(comparer));

            this.comparer = comparer;
        }

        public static KeyEqualityComparer<TKey, TValue> Default => s_Instance;

        public bool Equals(KeyValuePair<TKey, TValue> lhs, KeyValuePair<TKey, TValue> rhs) {
            return comparer.Equals(lhs.Key, rhs.Key);
        }

        public int GetHashCode(KeyValuePair<TKey, TValue> pair) {
            // A null key hashes to 0, so the inner comparer is never asked to hash it.
            return pair.Key == null ? 0 : comparer.GetHashCode(pair.Key);
        }

        private static readonly KeyEqualityComparer<TKey, TValue> s_Instance;
        private static readonly IEqualityComparer<TKey> s_KeyComparer;
        private IEqualityComparer<TKey> comparer;

        static KeyEqualityComparer() {
            // The key comparer must be set first, because the parameterless constructor used on
            // the next line copies it into the new instance.
            s_KeyComparer = EqualityComparer<TKey>.Default;
            s_Instance = new KeyEqualityComparer<TKey, TValue>();
        }
    }
}
