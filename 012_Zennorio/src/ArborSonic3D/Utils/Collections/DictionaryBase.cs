/*
 * Adds the write side to the read-only dictionary base: pair-based add, remove and clear are
 * routed to the key-based Add and Remove that subclasses supply, and the indexer's setter is
 * handed to Setter.
 */
namespace Zennorio.ArborSonic3D.Utils.Collections {
    #region using
    using System.Collections.Generic;
    #endregion

    public abstract class DictionaryBase<TKey, TValue> : ReadOnlyDictionaryBase<TKey, TValue>,
                                                        IDictionary<TKey, TValue> {
        #region ICollection<T>
        public virtual object SyncRoot => syncRoot;

        private object syncRoot = new object();

        public virtual bool IsSynchronized => false;
        public virtual void Add(KeyValuePair<TKey, TValue> item) {
            Add(item.Key, item.Value);
        }
        /// <summary>
        /// Removes by key alone; the value in the pair is not checked.
        /// </summary>
        public virtual bool Remove(KeyValuePair<TKey, TValue> item) {
            return Remove(item.Key);
        }
        /// <summary>
        /// Each successful removal changes the collection, so a fresh key enumerator is taken
        /// before going on; a key whose Remove returns false is skipped, and the loop ends once an
        /// enumerator runs out.
        /// </summary>
        public virtual void Clear() {
            IEnumerator<TKey> e = Keys.GetEnumerator();
            while (e.MoveNext()) {
                if (Remove(e.Current)) {
                    e = Keys.GetEnumerator();
                }
            }
        }
        #endregion
        #region ICollection<KeyValuePair<TKey, TValue>>
        int System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Count => Count;
        bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;
        #endregion
        #region IDictionary<TKey, TValue>
        public new TValue this[TKey key] {
            get {
                return base[key];
            }
            set {
                Setter(key, value);
            }
        }

        protected abstract void Setter(TKey key, TValue value);

        /// <summary>
        /// Builds a read-only copy at call time, so later changes to the dictionary do not show in
        /// the returned collection.
        /// </summary>
        System.Collections.Generic.ICollection<TKey> System.Collections.Generic.IDictionary<TKey, TValue>.Keys => new List<TKey>(Keys).AsReadOnly();
        System.Collections.Generic.ICollection<TValue> System.Collections.Generic.IDictionary<TKey, TValue>.Values => new List<TValue>(Values).AsReadOnly();

        public abstract void Add(TKey key, TValue value);

        public abstract bool Remove(TKey key);
        #endregion
    }
}
