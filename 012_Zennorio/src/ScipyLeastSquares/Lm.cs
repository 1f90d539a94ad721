/*
 * Levenberg-Marquardt on the normal equations J^T J and J^T f. Each outer pass first tests the
 * scaled gradient and the evaluation budget. An inner loop then raises the damping until a trial
 * step lowers 0.5·||f||², and the ratio of actual to predicted reduction rescales the damping. The
 * Jacobian and normal equations are rebuilt at each accepted point. Status codes: 1 for ftol, 2
 * for xtol, 3 for both, 4 for gtol, and 5 for the evaluation limit.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace ScipyLeastSquares
{
    /// <summary>
    /// Levenberg-Marquardt driver: damped Gauss-Newton steps on the normal
    /// equations with adaptive damping and optional variable scaling.
    /// Returns (x, fvec, nfev, njev, status).
    /// </summary>
    internal static class Lm
    {
        public static (double[] x, double[] fvec, int nfev, int njev, int status)
            Solve(Func<double[], double[]> fun,
                Func<double[], object> jac,
                double[] x0,
                double ftol, double xtol, double gtol, int maxfev,
                double[] diag /* optional scaling vector, nullable */)
        {
            // Cloning leaves the caller's x0 unchanged.
            var x = (double[])x0.Clone();
            int n = x.Length;

            var fvec = LinAlg.AtLeast1D(fun(x));
            int nfev = 1;
            var jacRaw = jac(x);
            Matrix<double> Jm = ToMatrix(jacRaw);
            int njev = 1;

            bool scaleProvided = diag != null;
            // Without a caller scale, the Jacobian's column norms are used. Zero entries become 1,
            // so damping never vanishes along any variable.
            double[] d = scaleProvided ? (double[])diag.Clone() : ColNorms(Jm);
            for (int i = 0; i < n; i++) { if (d[i] == 0.0) d[i] = 1.0; }

            // normal equations: A = J^T J, b = J^T f
            Matrix<double> A = Jm.TransposeThisAndMultiply(Jm);
            // b0 = J^T f is the gradient of the cost 0.5·||f||².
            var b0 = Jm.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(fvec)).ToArray();

            double f0 = 0.5 * LinAlg.Dot(fvec, fvec);
            double maxdiag = 0; for (int i = 0; i < n; i++) maxdiag = Math.Max(maxdiag, A[i, i]);
            // Damping starts at 1e-3 times the largest diagonal of J^T J. For example, a diagonal
            // of [4,9] gives par=0.009. An all-zero diagonal falls back to 1e-3.
            double par = 1e-3 * maxdiag;
            if (par == 0.0) par = 1e-3;
            double pf = 2.0;
            // A maxfev of zero or less means 100·n evaluations.
            int maxev = maxfev > 0 ? maxfev : 100 * n;

            int status = 0;
            do
            {
                var cn = ColNorms(Jm);
                double fNorm = LinAlg.Norm2(fvec);
                double[] gNorm = new double[n];
                // Gradient test per variable: |b_i| / (||J_i||·||f||). Where that denominator is
                // zero, the entry counts as 0.
                for (int i = 0; i < n; i++)
                    gNorm[i] = cn[i] * fNorm == 0.0 ? 0.0 : Math.Abs(b0[i]) / (cn[i] * fNorm);
                if (gNorm.Max() <= gtol) { status = 4; break; }
                if (nfev >= maxev) { status = 5; break; }

                // step 2..5 — loop until producing an improving trial point.
                double[] dsol = null, xnew = null, fnew = null;
                double actualReduction = 0, costNew = 0;
                bool success = false;
                while (!success)
                {
                    // (A + par * diag(di))·d = -b
                    var Aparg = A.Clone();
                    // Adds par·d_i² to the diagonal. Aparg is a clone, so A stays reusable across
                    // retries.
                    for (int i = 0; i < n; i++) Aparg[i, i] += par * d[i] * d[i];
                    double[] negb = LinAlg.Mul(b0, -1.0);
                    // If the square solve throws, the same system is solved by least squares
                    // through QR.
                    try { dsol = LinAlg.SolveSquare(Aparg, negb); }
                    catch (Exception) { dsol = LinAlg.LeastSquaresSolve(Aparg, negb); }

                    // 3., 4.
                    xnew = LinAlg.Add(x, dsol);
                    fnew = LinAlg.AtLeast1D(fun(xnew));
                    nfev += 1;
                    if (!LinAlg.AllFinite(fnew))
                    {
                        // pf doubles after each use, so repeated failures grow par by 2, 4, 8 and
                        // so on. For example, 0.01 becomes 0.02, then 0.08, then 0.64.
                        par *= pf; pf *= 2.0;
                        if (nfev < maxev) continue;
                        status = 5;
                        // success only ends the inner loop. Status 5 then stops the outer one.
                        actualReduction = 0; success = true;
                        break;
                    }
                    costNew = 0.5 * LinAlg.Dot(fnew, fnew);
                    actualReduction = f0 - costNew;
                    if (actualReduction > 0) success = true;
                    else
                    {
                        par *= pf; pf *= 2.0;
                        if (nfev >= maxev) { status = 5; actualReduction = 0; success = true; }
                    }
                }
                if (status == 5) break;

                // 5., 6.
                // reduction predicted by the linear model
                var Jd = LinAlg.JMatVec(Jm, dsol);
                var fp = LinAlg.Add(fvec, Jd); // fp = J·d + f
                double predictedCost = 0.5 * LinAlg.Dot(fp, fp);
                double predictedReduction = f0 - predictedCost;
                // A floor keeps the ratio below finite and positive.
                if (predictedReduction <= 0) predictedReduction = 1e-12;

                double r = actualReduction / predictedReduction;
                // The factor is max(1/3, 1−(2r−1)³). r=1 gives 1/3, r=0.5 gives 1, and r=0.25
                // gives 1.125, so poor agreement raises damping.
                par *= Math.Max(1.0 / 3, 1 - Math.Pow(2 * r - 1, 3));
                pf = 2.0;
                // Both norms use the scale d from before it is updated below.
                double dxNorm = LinAlg.Norm2(Pmul(d, dsol));
                double xNorm0 = LinAlg.Norm2(Pmul(d, x));
                // ftol needs both actual and predicted reductions to be small relative to the
                // previous cost.
                bool ftolOk = actualReduction <= ftol * f0 && predictedReduction <= ftol * f0;
                bool xtolOk = dxNorm <= xtol * (xNorm0 > 0 ? xNorm0 : 1.0);

                // 7.
                x = xnew;
                fvec = fnew;
                // The Jacobian is re-evaluated at every accepted point, and njev counts these
                // evaluations.
                Jm = ToMatrix(jac(x));
                njev += 1;
                A = Jm.TransposeThisAndMultiply(Jm);
                b0 = Jm.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(fvec)).ToArray();
                f0 = costNew;

                // The automatic scale only grows, taking the larger of the old scale and the new
                // column norms.
                if (!scaleProvided)
                {
                    var cnNew = ColNorms(Jm);
                    for (int i = 0; i < n; i++) d[i] = Math.Max(d[i], cnNew[i]);
                }

                // convergence
                if (ftolOk && xtolOk) { status = 3; break; }
                if (ftolOk) { status = 1; break; }
                if (xtolOk) { status = 2; break; }
            } while (nfev < maxev);

            // Leaving the loop by the budget condition with no status set counts as status 5.
            if (status == 0) status = 5;
            return (x, fvec, nfev, njev, status);
        }

        private static Matrix<double> ToMatrix(object j)
        {
            if (j is Matrix<double> m) return m;
            if (j is double[,] a) return Matrix<double>.Build.DenseOfArray(a);
            // A plain double[] becomes a 1×n matrix, with one residual row.
            if (j is double[] row) return LinAlg.StackRows(new[] { row }); // 1-param fun corner case
            throw new InvalidOperationException("unsupported jacobian");
        }
        private static double[] ColNorms(Matrix<double> J)
        {
            // Euclidean norm of each Jacobian column.
            int n = J.ColumnCount; var r = new double[n];
            for (int c = 0; c < n; c++)
            {
                double s = 0;
                for (int i = 0; i < J.RowCount; i++) s += J[i, c] * J[i, c];
                r[c] = Math.Sqrt(s);
            }
            return r;
        }
        private static double[] Pmul(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] * b[i];
            return r;
        }
    }
}
