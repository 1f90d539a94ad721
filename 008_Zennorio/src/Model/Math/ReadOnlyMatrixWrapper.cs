/*
 * Presents an existing IMatrix without write access. Dimensions, element reads, copying, equality
 * and serialized state are passed through to the wrapped matrix, while the indexer setter and the
 * SerializedState setter throw InvalidOperationException. The wrapper keeps a reference, not a
 * snapshot, so changes made directly to the target show through it. AsReadOnly returns the wrapper
 * itself.
 */
namespace Zennorio.Model.Math
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Zennorio.ArborSonic3D.Utils.IO.Settings;

    internal class ReadOnlyMatrixWrapper : IMatrix, ISettingSerializable
    {
        private IMatrix target;

        public ReadOnlyMatrixWrapper(IMatrix target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public int RowCount
        {
            get { return this.target.RowCount; }
        }

        public int ColumnCount
        {
            get { return this.target.ColumnCount; }
        }

        public double this[int row_index, int column_index]
        {
            get
            {
                return target[row_index, column_index];
            }

            set
            {
                throw new InvalidOperationException("Matrix is read only.");
            }
        }

        public IMatrix AsReadOnly()
        {
            return this;
        }

        public IMatrix Copy()
        {
            // Returns the target's copy as it is, without wrapping it, so the result is whatever
            // the target's Copy produces.
            return target.Copy();
        }

        public virtual bool Equals(IMatrix other)
        {
            // Delegates to the target, so equality follows the target's rules rather than
            // comparing wrappers with each other.
            return target.Equals(other);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null check part of inbox template.")]
        public override bool Equals(object other)
        {
            var other_matrix = other as IMatrix;
            if (other_matrix == null)
            {
                return false;
            }

            return Equals(other_matrix);
        }

        public override int GetHashCode()
        {
            // Starts from the XOR of the two sizes, then XORs in every element, so each call reads
            // all rows times columns values. Swapping two elements leaves the hash unchanged.
            var hash_code = ColumnCount.GetHashCode() ^ RowCount.GetHashCode();

            foreach (var column_index in Enumerable.Range(0, ColumnCount))
            {
                foreach (var row_index in Enumerable.Range(0, RowCount))
                {
                    hash_code ^= this[row_index, column_index].GetHashCode();
                }
            }

            return hash_code;
        }

        [SuppressMessage("Microsoft.Style", "IDE0046:Convert to conditional expression", Justification = "Formatted code instead.")]
        public static bool operator ==(ReadOnlyMatrixWrapper left, ReadOnlyMatrixWrapper right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // A null left with a non-null right is unequal; a null right is left to Equals.
            if (ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ReadOnlyMatrixWrapper left, ReadOnlyMatrixWrapper right)
        {
            return !(left == right);
        }

        public ISettingNode SerializedState
        {
            get
            {
                return target.SerializedState;
            }

            set
            {
                // Writes are refused here just as in the indexer, so serialized state can be read
                // through the wrapper but never replaced.
                throw new InvalidOperationException("Matrix is read only.");
            }
        }
    }
}
