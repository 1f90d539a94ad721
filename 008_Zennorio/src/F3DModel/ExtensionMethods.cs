/*
 * Adds a Zip overload that pairs items of two sequences into tuples, stopping at the shorter one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.F3DModel
{
    internal static class ExtensionMethods
    {
        internal static IEnumerable<(T1, T2)> Zip<T1, T2>(this IEnumerable<T1> e1, IEnumerable<T2> e2)
        {
            return e1.Zip(e2, (t1, t2) => (t1, t2));
        }
    }
}
