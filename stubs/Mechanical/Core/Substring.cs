// Stands in for the substring type of the outside library Mechanical (the cells of a CSV record).
using System;
using System.Globalization;

namespace Mechanical.Core
{
    /// <summary>
    /// A part of a string, compared without copying it out first.
    /// </summary>
    public struct Substring
    {
        private readonly string origin;
        private readonly int startIndex;
        private readonly int length;

        public Substring(string origin)
            : this(origin, 0, origin?.Length ?? 0)
        {
        }

        public Substring(string origin, int startIndex, int length)
        {
            if (origin == null)
                throw new ArgumentNullException(nameof(origin));
            if (startIndex < 0 || length < 0 || startIndex + length > origin.Length)
                throw new ArgumentOutOfRangeException(nameof(length));

            this.origin = origin;
            this.startIndex = startIndex;
            this.length = length;
        }

        public int Length => this.length;

        public bool NullOrWhiteSpace
        {
            get
            {
                for (int i = 0; i < this.length; i++)
                {
                    if (!char.IsWhiteSpace(this.origin[this.startIndex + i]))
                        return false;
                }
                return true;
            }
        }

        public bool Equals(string str, CompareOptions options)
        {
            if (str == null)
                return false;

            return CultureInfo.InvariantCulture.CompareInfo.Compare(this.origin ?? string.Empty, this.startIndex, this.length, str, 0, str.Length, options) == 0;
        }

        public override string ToString()
        {
            return this.origin == null ? string.Empty : this.origin.Substring(this.startIndex, this.length);
        }
    }
}
