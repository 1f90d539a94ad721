// Stands in for Mechanical.DataStores.DataStore of the outside library Mechanical: data store names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Mechanical.DataStores
{
    /// <summary>
    /// Names of data store nodes (also used as XML element names): one ASCII letter or underscore,
    /// then ASCII letters, digits or underscores. Any other string is escaped into such a name.
    /// </summary>
    public static class DataStore
    {
        private const char EscapeChar = '_';

        public static readonly NameAndPathComparer Comparer = new NameAndPathComparer();

        private static bool IsLetter(char ch)
        {
            return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
        }

        private static bool IsDigit(char ch)
        {
            return ch >= '0' && ch <= '9';
        }

        public static bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (!IsLetter(name[0]) && name[0] != '_')
                return false;

            for (int i = 1; i < name.Length; i++)
            {
                if (!IsLetter(name[i]) && !IsDigit(name[i]) && name[i] != '_')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Makes a valid name of any non-empty string: an underscore becomes two, every other
        /// character that is not allowed (a digit only in the first place) becomes an underscore
        /// and four hexadecimal digits of its UTF-16 code.
        /// </summary>
        public static string EscapeName(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var sb = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (ch == EscapeChar)
                    sb.Append(EscapeChar).Append(EscapeChar);
                else if (IsLetter(ch) || (IsDigit(ch) && i != 0))
                    sb.Append(ch);
                else
                    sb.Append(EscapeChar).Append(((int)ch).ToString("X4", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The string that <see cref="EscapeName"/> made the name from.
        /// </summary>
        public static string UnescapeName(string escapedName)
        {
            if (escapedName == null)
                throw new ArgumentNullException(nameof(escapedName));

            var sb = new StringBuilder(escapedName.Length);
            for (int i = 0; i < escapedName.Length; i++)
            {
                char ch = escapedName[i];
                if (ch != EscapeChar)
                {
                    sb.Append(ch);
                }
                else if (i + 1 < escapedName.Length && escapedName[i + 1] == EscapeChar)
                {
                    sb.Append(EscapeChar);
                    i++;
                }
                else if (i + 4 < escapedName.Length
                    && int.TryParse(escapedName.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                {
                    sb.Append((char)code);
                    i += 4;
                }
                else
                {
                    throw new FormatException("Invalid escaped name: " + escapedName);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares names and paths ordinally (case-sensitive), as the data store stores them.
        /// </summary>
        public sealed class NameAndPathComparer : IEqualityComparer<string>, IComparer<string>
        {
            internal NameAndPathComparer()
            {
            }

            public bool Equals(string x, string y)
            {
                return string.Equals(x, y, StringComparison.Ordinal);
            }

            public int GetHashCode(string obj)
            {
                return obj == null ? 0 : StringComparer.Ordinal.GetHashCode(obj);
            }

            public int Compare(string x, string y)
            {
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
