/*
 * Compares items by object identity rather than by any Equals override; Default hands out one
 * shared instance for each closed type T.
 */
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    internal class ReferenceEqualityComparer<T> : IEqualityComparer<T>
    {
        public ReferenceEqualityComparer()
        {
        }

        public bool Equals(T lhs, T rhs)
        {
            // Two nulls compare equal. For a value-type T each argument is boxed separately, so
            // this returns false even for equal values.
            return ((object)lhs) == ((object)rhs);
        } // Equals

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        } // GetHashCode

        public static ReferenceEqualityComparer<T> Default
        {
            get
            {
                return s_Instance;
            }
        } // Default

        private static readonly ReferenceEqualityComparer<T> s_Instance = new ReferenceEqualityComparer<T>();
    }
}
