// Stands in for Mechanical.Core.CoreExtensions of the outside library Mechanical.
using System.Collections;

namespace Mechanical.Core
{
    public static class CoreExtensions
    {
        public static bool NullReference(this object obj)
        {
            return obj is null;
        }

        public static bool NotNullReference(this object obj)
        {
            return !(obj is null);
        }

        public static bool NullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool NullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Adds the entry, or replaces the value if the key is already there, instead of throwing.
        /// </summary>
        public static void SafeAdd(this IDictionary dictionary, object key, object value)
        {
            dictionary[key] = value;
        }
    }
}
