using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    /// <summary>
    /// Read-only keyed table whose Keys and Values are read-only collections.
    /// </summary>
    public interface IReadOnlyDictionary<TKey, TValue> : IReadOnlyCollection<KeyValuePair<TKey, TValue>>
    {
        TValue this[TKey key]
        {
            get;
        }

        IReadOnlyCollection<TKey> Keys
        {
            get;
        }

        IReadOnlyCollection<TValue> Values
        {
            get;
        }

        bool ContainsKey(TKey key);

        bool TryGetValue(TKey key, out TValue value);
    }
}
