/*
 * Linear operators known only by their forward product A·x and transposed product A^T·x, so
 * solvers can work without a stored matrix. FuncLinearOperator wraps two delegates, and
 * MatrixLinearOperator wraps a dense MathNet matrix. AsLinearOperator turns either a matrix or a
 * 2-D array into an operator. Adjoint swaps the roles of the two products, so A.T.MatVec(x)
 * computes A^T x.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace ScipyLeastSquares
{
    /// <summary>
    /// Linear operator defined by its matrix-vector and adjoint products.
    /// </summary>
    internal abstract class LinearOperator
    {
        /// <summary>Rows of the operator.</summary>
        public int M { get; }

        /// <summary>Columns of the operator.</summary>
        public int N { get; }

        /// <summary>
        /// The (rows, cols) pair that LinAlg.JShape reports for operator Jacobians.
        /// </summary>
        public (int M, int N) Shape => (M, N);
        public int ndim => 2;
        public Type dtype => typeof(double);

        protected LinearOperator(int m, int n) { M = m; N = n; }

        public abstract double[] MatVec(double[] x);
        public abstract double[] RMatVec(double[] x);

        /// <summary>
        /// Makes one MatVec call per column of X. Each call must return M entries, and the result
        /// is M × X.ColumnCount.
        /// </summary>
        public virtual Matrix<double> MatMat(Matrix<double> X)
        {
            // Column-by-column by default; dramatically slower for large
            // matrices, so provide MatMat explicitly where one can be derived.
            var Y = Matrix<double>.Build.Dense(M, X.ColumnCount);
            for (int j = 0; j < X.ColumnCount; j++)
            {
                var col = MatVec(X.Column(j).ToArray());
                Y.SetColumn(j, Vector<double>.Build.DenseOfArray(col));
            }
            return Y;
        }

        public double[] Dot(double[] x) => MatVec(x);
        public Matrix<double> Dot(Matrix<double> X) => MatMat(X);

        /// <summary>^T — the adjoint operator.</summary>
        public virtual LinearOperator Adjoint()
        {
            // The adjoint keeps a reference to this operator rather than a copy, so each of its
            // products calls back into this instance.
            var outer = this;
            return new FuncLinearOperator(
                N, M,
                x => outer.RMatVec(x),
                x => outer.MatVec(x));
        }

        /// <summary>
        /// Every access builds a new adjoint object.
        /// </summary>
        public LinearOperator T => Adjoint();

        /// <summary>astype(float64) — already double here, identity.</summary>
        public virtual LinearOperator AsType() => this;

        public override string ToString() => $"<{GetType().Name} ({M}x{N})>";
    }

    internal class FuncLinearOperator : LinearOperator
    {
        private readonly Func<double[], double[]> _matvec;
        private readonly Func<double[], double[]> _rmatvec;

        /// <summary>
        /// The sizes are taken as given. Nothing checks that the delegates return vectors of
        /// matching length.
        /// </summary>
        public FuncLinearOperator(int m, int n, Func<double[], double[]> matvec,
                                  Func<double[], double[]> rmatvec)
            : base(m, n) { _matvec = matvec; _rmatvec = rmatvec; }

        public override double[] MatVec(double[] x) => _matvec(x);
        public override double[] RMatVec(double[] x) => _rmatvec(x);
    }

    /// <summary>
    /// Dense-matrix-backed operator.
    /// </summary>
    internal class MatrixLinearOperator : LinearOperator
    {
        public Matrix<double> Matrix { get; }
        public MatrixLinearOperator(Matrix<double> matrix)
            : base(matrix.RowCount, matrix.ColumnCount) { Matrix = matrix; }

        /// <summary>
        /// Forward product through a MathNet multiply. RMatVec forms A^T x without transposing.
        /// </summary>
        public override double[] MatVec(double[] x)
            => (Matrix * MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(x)).ToArray();
        public override double[] RMatVec(double[] x)
            => Matrix.TransposeThisAndMultiply(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(x)).ToArray();
        /// <summary>
        /// A single dense multiply replaces the column-by-column default.
        /// </summary>
        public override Matrix<double> MatMat(Matrix<double> X) => Matrix * X;
        /// <summary>
        /// Transpose makes a new matrix, so the adjoint stays dense instead of delegating.
        /// </summary>
        public override LinearOperator Adjoint() => new MatrixLinearOperator(Matrix.Transpose());
    }

    internal static class LinearOperatorMix
    {
        /// <summary>
        /// An operator is returned as it is, and a Matrix&lt;double&gt; is stored by reference. A
        /// double[,] goes through DenseOfArray first. Any other type throws.
        /// </summary>
        public static LinearOperator AsLinearOperator(object a)
        {
            if (a is LinearOperator l) return l;
            if (a is Matrix<double> m) return new MatrixLinearOperator(m);
            if (a is double[,] d) return new MatrixLinearOperator(Matrix<double>.Build.DenseOfArray(d));
            throw new ArgumentException("expected a Matrix<double>, LinearOperator or 2D array");
        }
    }
}
