/*
 * Keeps a dense matrix as an array of row arrays. Element access, identity, transpose and the
 * product are done here with plain loops, and ToMathNetMatrix and FromMathNetMatrix move values to
 * and from MathNet.Numerics. Copy duplicates every row, while AsReadOnly hands this same instance
 * to ReadOnlyMatrixWrapper. Equals compares the sizes and elements of any IMatrix, and
 * SerializedState writes the rows as a settings array of arrays or replaces them from one.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Model.Math
{
    /// <summary>
    /// Writable dense matrix of doubles, stored row by row. The decompositions and the solving
    /// (see GeneralMatrixExtensions) are done by MathNet.Numerics.
    /// </summary>
    public class GeneralMatrix : IMatrix
    {
        /// <summary>
        /// ColumnCount looks only at row 0, so every row is expected to be as long as the first;
        /// the constructor builds them that way.
        /// </summary>
        private double[][] rows;

        /// <summary>
        /// A negative count fails at array creation. With row_count 0 no row exists, so new
        /// GeneralMatrix(0, 3) reports ColumnCount 0.
        /// </summary>
        public GeneralMatrix(int row_count, int column_count)
        {
            this.rows = new double[row_count][];
            for (int i = 0; i < row_count; i++)
            {
                this.rows[i] = new double[column_count];
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int RowCount
        {
            get { return this.rows.Length; }
        }

        public int ColumnCount
        {
            get { return this.rows.Length == 0 ? 0 : this.rows[0].Length; }
        }

        public int RowDimension
        {
            get { return RowCount; }
        }

        public int ColumnDimension
        {
            get { return ColumnCount; }
        }

        /// <summary>
        /// The rows themselves, not a copy: writing into them changes the matrix.
        /// </summary>
        public double[][] Array
        {
            get { return this.rows; }
        }

        public double this[int row_index, int column_index]
        {
            get { return this.rows[row_index][column_index]; }
            set { this.rows[row_index][column_index] = value; }
        }

        public static GeneralMatrix Identity(int row_count, int column_count)
        {
            var identity = new GeneralMatrix(row_count, column_count);
            // Non-square sizes get ones only down the main diagonal: Identity(2, 3) has ones at
            // (0,0) and (1,1) and an all-zero third column.
            for (int i = 0; i < System.Math.Min(row_count, column_count); i++)
            {
                identity[i, i] = 1.0;
            }
            return identity;
        }

        public GeneralMatrix Transpose()
        {
            // The sizes swap, so a 2x3 matrix yields a 3x2 one, with element (i, j) moved to (j,
            // i).
            var transposed = new GeneralMatrix(ColumnCount, RowCount);
            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    transposed[j, i] = this[i, j];
                }
            }
            return transposed;
        }

        public GeneralMatrix Multiply(GeneralMatrix right)
        {
            // The left column count must match the right row count: 2x3 times 3x4 gives 2x4, and
            // each element is a sum of three products.
            if (ColumnCount != right.RowCount)
            {
                throw new ArgumentException("Matrix inner dimensions must agree.");
            }

            var product = new GeneralMatrix(RowCount, right.ColumnCount);
            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < right.ColumnCount; j++)
                {
                    double sum = 0.0;
                    // Each product element costs ColumnCount multiplications, so the whole product
                    // takes RowCount * ColumnCount * right.ColumnCount steps.
                    for (int k = 0; k < ColumnCount; k++)
                    {
                        sum += this[i, k] * right[k, j];
                    }
                    product[i, j] = sum;
                }
            }
            return product;
        }

        public static GeneralMatrix operator *(GeneralMatrix left, GeneralMatrix right)
        {
            return left.Multiply(right);
        }

        public IMatrix AsReadOnly()
        {
            return new ReadOnlyMatrixWrapper(this);
        }

        public IMatrix Copy()
        {
            var copy = new GeneralMatrix(RowCount, ColumnCount);
            for (int i = 0; i < RowCount; i++)
            {
                // Each row is copied into a fresh array, so later writes to either matrix, or
                // through Array, do not reach the other.
                System.Array.Copy(this.rows[i], copy.rows[i], ColumnCount);
            }
            return copy;
        }

        internal Matrix<double> ToMathNetMatrix()
        {
            return DenseMatrix.OfRowArrays(this.rows);
        }

        internal static GeneralMatrix FromMathNetMatrix(Matrix<double> matrix)
        {
            var result = new GeneralMatrix(matrix.RowCount, matrix.ColumnCount);
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i, j] = matrix[i, j];
                }
            }
            return result;
        }

        /// <summary>
        /// Equal when the sizes and every element are equal, whatever class the other matrix is.
        /// </summary>
        public bool Equals(IMatrix other)
        {
            if (other == null || other.RowCount != RowCount || other.ColumnCount != ColumnCount)
            {
                return false;
            }

            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    // double.Equals treats NaN as equal to NaN, unlike ==, so a matrix holding NaN
                    // still equals its copy.
                    if (!this[i, j].Equals(other[i, j]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override bool Equals(object other)
        {
            // Anything that is not an IMatrix becomes null here and compares unequal.
            return Equals(other as IMatrix);
        }

        /// <summary>
        /// Same rule as ReadOnlyMatrixWrapper, so a matrix and its read-only view hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR makes the hash ignore the order of elements and of the two sizes: a 2x3 and a
            // 3x2 matrix both start from 3 ^ 2 = 1, and two equal elements cancel each other.
            var hash_code = ColumnCount.GetHashCode() ^ RowCount.GetHashCode();
            foreach (var row in this.rows)
            {
                foreach (var value in row)
                {
                    hash_code ^= value.GetHashCode();
                }
            }
            return hash_code;
        }

        /// <summary>
        /// An array of rows, each an array of values.
        /// </summary>
        public ISettingNode SerializedState
        {
            get
            {
                // Rows go out in order, each as one inner array, so the setter rebuilds the same
                // shape.
                var state = new SettingArrayOfArrays();
                foreach (var row in this.rows)
                {
                    var values = state.AddArrayOfValues();
                    foreach (var value in row)
                    {
                        values.Add().Write(value);
                    }
                }
                return state;
            }

            set
            {
                // The cast throws InvalidCastException for any other node type. The rows are
                // replaced as a whole, and each row's length comes from its inner array in the
                // state.
                var state = (SettingArrayOfArrays)value;
                this.rows = new double[state.Count][];
                for (int i = 0; i < state.Count; i++)
                {
                    var values = state.GetArrayOfValues(i);
                    this.rows[i] = new double[values.Count];
                    for (int j = 0; j < values.Count; j++)
                    {
                        this.rows[i][j] = values[j].ReadDouble();
                    }
                }
            }
        }
    }
}
