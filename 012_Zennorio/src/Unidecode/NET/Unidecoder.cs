/*
 * Holds a static table that maps integer keys to arrays of strings.
 */
using System.Collections.Generic;

namespace Unidecode.NET
{
    internal static partial class Unidecoder
    {
        /// <summary>
        /// Being static readonly, it can only be assigned in a static constructor or initializer.
        /// </summary>
        private static readonly Dictionary<int, string[]> characters;
    }
}
