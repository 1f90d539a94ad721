/*
 * Wraps a private List<T> and puts an index check in front of each positional read, write, insert
 * and removal, so a bad index is reported by the Ensure checks instead of by List<T>. Count,
 * enumeration, CopyTo and Clear forward directly.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System.Collections.Generic;

namespace Zennorio.ArborSonic3D.Utils.Collections
{
    // Basic blueprint for a C# list
    public class ZennorioList<T> : ListBase<T>
    {
        // The C# built in list
        private readonly List<T> list;

        // Default constructor
        public ZennorioList()
        {
            list = new List<T>();
        } // ZennorioList

        public ZennorioList(int iInitialCapacity)
        {
            Ensure.IsPositive(iInitialCapacity, "iInitialCapacity");

            list = new List<T>(iInitialCapacity);
        }

        public override int Count
        {
            get
            {
                return list.Count;
            }
        } // Count

        public override IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        } // GetEnumerator()

        public override void CopyTo(T[] array, int iArrayIndex)
        {
            list.CopyTo(array, iArrayIndex);
        } // CopyTo()
        public override void Clear()
        {
            // Empties the inner list in one call instead of the base class's per-item RemoveAt
            // loop.
            list.Clear();
        } // Clear()

        protected override T Getter(int iIndex)
        {
            // Valid read and write indices run from 0 to Count - 1; on an empty list none is
            // valid.
            Ensure.IsNonNegative(iIndex, "iIndex");
            Ensure.IsLessThan(iIndex, "iIndex", Count, "this.Count");

            return list[iIndex];
        } // Getter()

        protected override void Setter(int iIndex, T value)
        {
            Ensure.IsNonNegative(iIndex, "iIndex");
            Ensure.IsLessThan(iIndex, "iIndex", Count, "this.Count");

            list[iIndex] = value;
        } // Setter()

        public override void Insert(int index, T item)
        {
            Ensure.IsNonNegative(index, "iIndex");
            // Insert accepts index == Count, which appends; with three items, 0 to 3 are allowed.
            Ensure.IsLessThanOrEqualTo(index, "iIndex", Count, "this.Count");

            list.Insert(index, item);
        } // Insert()

        public override void RemoveAt(int iIndex)
        {
            Ensure.IsNonNegative(iIndex, "iIndex");
            Ensure.IsLessThan(iIndex, "iIndex", Count, "this.Count");

            list.RemoveAt(iIndex);
        } // RemoveAt()

        /// <summary>
        /// Capacity
        /// </summary>
        public virtual int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Capacity cannot drop below Count, so shrinking never discards items; setting it
                // to Count trims spare space.
                Ensure.IsGreaterThanOrEqualTo(value, "value", Count, "this.Count");

                list.Capacity = value;
            }
        }
    } // class ZennorioList
} // namespace
