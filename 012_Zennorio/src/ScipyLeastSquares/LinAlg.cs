/*
 * Numpy-style helpers over plain double[] arrays and MathNet Matrix<double>, used by the solver
 * code. Vector ops loop over the first argument's length and return a new array, except the *Into
 * methods, which write into a destination the caller supplies and return it. Matrix helpers build
 * dense matrices and wrap MathNet's SVD, thin QR, Solve, Cholesky and eigenvalue routines. The J*
 * methods let callers handle a Jacobian held either as a LinearOperator or as a dense
 * Matrix<double> in one way, by dispatching on its runtime type.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;
using System.Linq;

namespace ScipyLeastSquares
{
    /// <summary>
    /// linalg.py – thin wrappers around MathNet.Numerics so the rest of the port
    /// reads like the numpy / scipy.linalg code it replaces.
    /// </summary>
    static class LinAlg
    {
        /// <summary>
        /// Double machine epsilon: the gap between 1.0 and the next larger double, which is 2^-52.
        /// </summary>
        public const double EPS = 2.220446049250313e-16;

        // ---- vector ops ------------------------------------------------

        public static double Norm2(double[] v)
        {
            // Squares are summed directly, with no rescaling, so any entry larger in magnitude
            // than about 1.3e154 makes the sum, and the result, infinity.
            double s = 0;
            for (int i = 0; i < v.Length; i++) s += v[i] * v[i];
            return Math.Sqrt(s);
        }

        /// <summary>
        /// Largest absolute entry. An empty array gives 0, and NaN entries are passed over because
        /// a &gt; m is false for NaN.
        /// </summary>
        public static double NormInf(double[] v)
        {
            double m = 0;
            for (int i = 0; i < v.Length; i++)
            {
                double a = Math.Abs(v[i]);
                if (a > m) m = a;
            }
            return m;
        }

        /// <summary>
        /// The loop runs over a's length, so b must have at least that many entries.
        /// </summary>
        public static double Dot(double[] a, double[] b)
        {
            double s = 0;
            for (int i = 0; i < a.Length; i++) s += a[i] * b[i];
            return s;
        }

        public static double[] Copy(double[] v) => (double[])v.Clone();
        public static double[] Zeros(int n) => new double[n];
        public static double[] Ones(int n) { var r = new double[n]; Common.Fill(r, 1.0); return r; }

        public static double[] Scale(double[] v, double s)
        {
            var r = new double[v.Length];
            for (int i = 0; i < v.Length; i++) r[i] = v[i] * s;
            return r;
        }

        public static double[] Pmul(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] * b[i];
            return r;
        }
        /// <summary>
        /// Elementwise product. The overload taking a scalar scales the array instead.
        /// </summary>
        public static double[] Mul(double[] a, double[] b) => Pmul(a, b);

        /// <summary>
        /// dst may be v itself, which scales the array in place.
        /// </summary>
        public static double[] ScaleInto(double[] v, double s, double[] dst)
        {
            for (int i = 0; i < v.Length; i++) dst[i] = v[i] * s;
            return dst;
        }
        public static double[] Mul(double[] v, double s) => Scale(v, s);

        /// <summary>
        /// The factor applies only to a, giving a*sa + b. For example, a=[1,2], sa=3, b=[1,1] gives
        /// [4,7].
        /// </summary>
        public static double[] AddMul(double[] a, double sa, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] * sa + b[i];
            return r;
        }

        /// <summary>
        /// Like ScaleInto, dst may alias a or b, because each index is read before it is written.
        /// </summary>
        public static double[] AddInto(double[] a, double[] b, double[] dst)
        {
            for (int i = 0; i < a.Length; i++) dst[i] = a[i] + b[i];
            return dst;
        }

        public static double[] Add(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] + b[i];
            return r;
        }

        public static double[] Add(double[] a, double s)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] + s;
            return r;
        }

        public static double[] Sub(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] - b[i];
            return r;
        }

        /// <summary>
        /// Elementwise maximum. Min below mirrors it, and both follow Math.Max and Math.Min for
        /// NaN.
        /// </summary>
        public static double[] Max(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = Math.Max(a[i], b[i]);
            return r;
        }

        public static double[] Min(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = Math.Min(a[i], b[i]);
            return r;
        }

        /// <summary>
        /// Returns false on the first NaN or ±infinity, and true for an empty array.
        /// </summary>
        public static bool AllFinite(double[] v)
        {
            for (int i = 0; i < v.Length; i++)
                if (double.IsNaN(v[i]) || double.IsInfinity(v[i])) return false;
            return true;
        }

        /// <summary>
        /// A null array becomes a single zero entry. Any other array, even an empty one, is
        /// returned as it is.
        /// </summary>
        public static double[] AtLeast1D(double[] v) => v ?? new double[1];
        public static double[] AtLeast1D(double x) => new double[] { x };

        // ---- IEEE754 bit nextafter (numpy.nextafter) -------------------
        public static double NextAfter(double from, double to)
        {
            // Equal arguments return to. An infinite from is returned unchanged. Otherwise the
            // Common increment or decrement helper is chosen by the direction from from to to.
            if (from == to) return to;
            if (double.IsInfinity(from)) return from;           // Infinity → stays infinity
            if (to > from)
                return Common.Math_BitIncrement(from);
            return Common.Math_BitDecrement(from);
        }
        public static double Copysign(double a, double b) => Common.Math_CopySign(a, b);

        // ---- matrix helpers (RealMatrix ≡ Matrix<double>) --------------

        public static Matrix<double> Dense(int rows, int cols)
            => Matrix<double>.Build.Dense(rows, cols);

        public static Matrix<double> Diag(double[] d)
        {
            // Square n×n matrix with d on the diagonal and zeros elsewhere.
            var M = Matrix<double>.Build.Dense(d.Length, d.Length);
            for (int i = 0; i < d.Length; i++) M[i, i] = d[i];
            return M;
        }

        /// <summary>J * diag(d)</summary>
        public static Matrix<double> ScaleColumns(Matrix<double> J, double[] d)
        {
            // Builds a new matrix and leaves J untouched. Column c is multiplied by d[c], so d
            // needs at least n entries.
            int m = J.RowCount, n = J.ColumnCount;
            var R = Matrix<double>.Build.Dense(m, n);
            for (int c = 0; c < n; c++)
            {
                var col = J.Column(c).Multiply(d[c]);
                R.SetColumn(c, col);
            }
            return R;
        }

        /// <summary>diag(d) * J</summary>
        public static Matrix<double> ScaleRows(Matrix<double> J, double[] d)
        {
            // Row r is multiplied by d[r]. The result is a new matrix.
            int m = J.RowCount, n = J.ColumnCount;
            var R = Matrix<double>.Build.Dense(m, n);
            for (int r = 0; r < m; r++)
            {
                var row = J.Row(r).Multiply(d[r]);
                R.SetRow(r, row);
            }
            return R;
        }

        /// <summary>vertical stack of row arrays into an m×n matrix</summary>
        public static Matrix<double> StackRows(double[][] rows)
        {
            // The width comes from rows[0], so an empty array of rows fails here, and every row is
            // expected to have that same length.
            int m = rows.Length, n = rows[0].Length;
            var M = Matrix<double>.Build.Dense(m, n);
            for (int r = 0; r < m; r++)
                M.SetRow(r, Vector<double>.Build.DenseOfArray(rows[r]));
            return M;
        }

        /// <summary>
        /// a becomes column 0 and b column 1 of an n×2 matrix. b needs at least a.Length entries.
        /// </summary>
        public static Matrix<double> VStackTwoColumns(double[] a, double[] b)
        {
            int n = a.Length;
            var M = Matrix<double>.Build.Dense(n, 2);
            for (int i = 0; i < n; i++) { M[i, 0] = a[i]; M[i, 1] = b[i]; }
            return M;
        }

        public static double[] ColumnAsArray(Matrix<double> M, int j)
            => M.Column(j).ToArray();

        /// <summary>
        /// Singular vectors are requested. The singular values are copied out to a plain array,
        /// while U and VT are passed on as MathNet returns them.
        /// </summary>
        public static void SvdThin(Matrix<double> A, out Matrix<double> U, out double[] s, out Matrix<double> VT)
        {
            var svd = A.Svd(computeVectors: true);
            U = svd.U;
            s = svd.S.ToArray();
            VT = svd.VT;
        }

        public static void QrEconomic(Matrix<double> A, out Matrix<double> Q, out Matrix<double> R)
        {
            // For an m×n matrix with m ≥ n, the thin QR gives Q of size m×n and R of size n×n.
            var qr = A.QR(QRMethod.Thin);
            Q = qr.Q;
            R = qr.R;
        }

        /// <summary>
        /// Minimizes ||A x − b|| through a thin QR, so A may have more rows than columns.
        /// </summary>
        public static double[] LeastSquaresSolve(Matrix<double> A, double[] b)
        {
            var qr = A.QR(QRMethod.Thin);
            return qr.Solve(Vector<double>.Build.DenseOfArray(b)).ToArray();
        }

        /// <summary>
        /// Direct solve of A x = b through MathNet's Solve. Lm falls back to LeastSquaresSolve when
        /// this throws.
        /// </summary>
        public static double[] SolveSquare(Matrix<double> A, double[] b)
            => A.Solve(Vector<double>.Build.DenseOfArray(b)).ToArray();

        public static Matrix<double> CholeskyFactor(Matrix<double> A)
        {
            // Any exception from the factorization, such as one for a matrix that is not positive
            // definite, becomes null, so callers must check for null.
            try { return A.Cholesky().Factor; }
            catch (Exception) { return null; } // non positive definite
        }

        /// <summary>
        /// Unlike CholeskyFactor, nothing is caught here, so a failed factorization throws to the
        /// caller.
        /// </summary>
        public static double[] CholeskySolve(Matrix<double> A, double[] b)
        {
            // A = L·L^T  (A must be positive definite)
            var chol = A.Cholesky();
            return chol.Solve(Vector<double>.Build.DenseOfArray(b)).ToArray();
        }

        /// <summary>
        /// Roots of the polynomial whose highest power coefficient comes first
        /// (numpy.roots). Leading zeros are stripped first, matching numpy.
        /// </summary>
        public static System.Numerics.Complex[] PolyRoots(double[] coeffs)
        {
            // Leading zeros are skipped, but the last coefficient is always kept. For example,
            // [0,0,1,-3,2] gives first=2.
            int first = 0;
            while (first < coeffs.Length - 1 && coeffs[first] == 0) first++;
            int n = coeffs.Length - 1 - first; // polynomial degree
            // A constant or empty coefficient array has degree 0 or less and yields no roots.
            if (n <= 0) return Array.Empty<System.Numerics.Complex>();

            var c = new double[n + 1];
            Array.Copy(coeffs, first, c, 0, n + 1);
            double a = c[0];
            // Dividing by the leading coefficient makes the polynomial monic, as the companion
            // form needs.
            for (int i = 0; i < c.Length; i++) c[i] /= a;

            // companion matrix
            var M = Matrix<double>.Build.Dense(n, n);
            // Ones go on the subdiagonal and −c[n−i] down the last column. For c=[1,-3,2] this
            // gives [[0,-2],[1,3]], whose eigenvalues 1 and 2 are the roots of x²−3x+2.
            for (int i = 0; i < n; i++)
            {
                if (i + 1 < n) M[i + 1, i] = 1.0;
                M[i, n - 1] = -c[n - i];
            }
            // The companion matrix is not symmetric, so a general eigen-decomposition is used. The
            // roots come back in MathNet's order.
            var evd = M.Evd(Symmetricity.Unknown);
            // EigenValues are System.Numerics.Complex
            return evd.EigenValues.ToArray();
        }

        /// <summary>J·x for a Jacobian given as a LinearOperator or a dense matrix.</summary>
        public static double[] JMatVec(object J, double[] x)
        {
            // Any type other than LinearOperator or Matrix<double> throws. The three J* methods
            // below follow the same rule.
            if (J is LinearOperator op) return op.MatVec(x);
            if (J is Matrix<double> m) return (m * Vector<double>.Build.DenseOfArray(x)).ToArray();
            throw new ArgumentException("unsupported jacobian type");
        }

        public static double[] JRMatVec(object J, double[] x)
        {
            if (J is LinearOperator op) return op.RMatVec(x);
            // Computes J^T x without building the transpose.
            if (J is Matrix<double> m) return m.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(x)).ToArray();
            throw new ArgumentException("unsupported jacobian type");
        }

        public static Matrix<double> JMatMat(object J, Matrix<double> X)
        {
            if (J is LinearOperator op) return op.MatMat(X);
            if (J is Matrix<double> m) return m * X;
            throw new ArgumentException("unsupported jacobian type");
        }

        public static (int M, int N) JShape(object J)
        {
            if (J is LinearOperator op) return op.Shape;
            if (J is Matrix<double> m) return (m.RowCount, m.ColumnCount);
            throw new ArgumentException("unsupported jacobian type");
        }

        /// <summary>
        /// Plain cast. A LinearOperator passed here throws InvalidCastException.
        /// </summary>
        public static Matrix<double> ToMatrix(object J)
        {
            return (Matrix<double>)J;
        }

        public static bool IsLinearOperator(object J) => J is LinearOperator;
    }
}
