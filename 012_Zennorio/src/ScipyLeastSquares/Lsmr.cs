/*
 * LSMR solver for min ||A x − b||² + damp²·||x||², touching A only through MatVec and RMatVec.
 * Each iteration takes a Golub-Kahan bidiagonalization step to extend u, v, alpha and beta. Givens
 * rotations from SymOrtho then fold in the damping and update the factorizations, and x advances
 * through the h and hbar direction vectors. The same rotations feed running estimates of ||r||,
 * ||A^T r||, ||A|| and cond(A), and those estimates drive the stop tests. Lsmr.Solve returns the
 * solution, stop code and estimates in an LsmrResult.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace ScipyLeastSquares
{
    /// <summary>
    /// Iterative least-squares solver (LSMR) for a linear operator.
    ///
    /// Returns LsmrResult with fields:
    ///   x        : solution vector
    ///   istop    : stop reason (0…7)
    ///   itn      : iterations performed
    ///
    /// </summary>
    internal static class Lsmr
    {
        #region Stable Givens rotation

        /// <summary>
        /// Returns c, s and r with c·a + s·b = r ≥ 0. It divides by the larger magnitude to avoid
        /// overflow. For example, a=3, b=4 gives r=0.75, s=0.8, c=0.6 and rr=5.
        /// </summary>
        public static (double c, double s, double r) SymOrtho(double a, double b)
        {
            if (b == 0.0) return (Sign(a), 0.0, Math.Abs(a));
            if (a == 0.0) return (0.0, Sign(b), Math.Abs(b));
            if (Math.Abs(b) > Math.Abs(a))
            {
                double r = a / b;
                double s = Sign(b) / Math.Sqrt(1 + r * r);
                double c = s * r;
                double rr = b / s;
                return (c, s, rr);
            }
            else
            {
                double r = b / a;
                double c = Sign(a) / Math.Sqrt(1 + r * r);
                double s = c * r;
                double rr = a / c;
                return (c, s, rr);
            }
        }

        /// <summary>
        /// Zero maps to 0, so SymOrtho(0,0) takes the first branch and returns c=0, s=0, r=0.
        /// </summary>
        private static double Sign(double x) => x < 0 ? -1 : (x > 0 ? 1 : 0);

        #endregion

        #region LSMR with the provided Jacobian operator

        public static LsmrResult Solve(LinearOperator A, double[] b,
                                     double damp = 0.0, double atol = 1e-6, double btol = 1e-6,
                                     double conlim = 1e8, System.Nullable<int> maxiter = null, bool show = false, double[] x0 = null)
        {
            int m = A.M, n = A.N;
            int minDim = Math.Min(m, n);
            // Without maxiter, the limit is min(m,n) iterations.
            int maxIter = maxiter ?? minDim;

            // u <- b - A x ; beta <- |u|
            var u = (double[])b.Clone();
            double normb = LinAlg.Norm2(b);
            double[] x;
            double beta;
            // With x0 given, the starting residual is b − A·x0 instead of b.
            if (x0 == null)
            {
                x = new double[n];
                beta = normb;
            }
            else
            {
                x = (double[])x0.Clone();
                u = LinAlg.Sub(u, A.MatVec(x));
                beta = LinAlg.Norm2(u);
            }
            // if beta != 0 : u <- u/beta ; v ← normalize(A^T u)
            double[] v;
            double alpha;
            // When beta is 0, u cannot be normalized, so v starts at zero and alpha at 0.
            if (beta > 0)
            {
                u = LinAlg.Scale(u, 1.0 / beta);
                v = A.RMatVec(u);
                alpha = LinAlg.Norm2(v);
            }
            else
            {
                v = new double[n];
                alpha = 0.0;
            }
            if (alpha > 0)
            {
                v = LinAlg.Scale(v, 1.0 / alpha );
            }

            // local state
            int itn = 0;
            // zetabar starts as alpha·beta, which is ||A^T r0||.
            double zetabar = alpha * beta;
            double alphabar = alpha;
            double rho = 1.0;
            double rhobar = 1.0;
            double cbar = 1.0;
            double sbar = 0.0;

            double[] h = (double[])v.Clone();
            double[] hbar = new double[n];

            // --- state for the estimate of ||r|| --- //
            double betadd = beta;
            double betad = 0.0;
            double rhodold = 1.0;
            double tautildeold = 0.0;
            double thetatilde = 0.0;
            double zeta = 0.0;
            double d = 0.0;

            // --- state for the estimates of ||A|| and cond(A) --- //
            double normA2 = alpha * alpha;
            double maxrbar = 0.0;
            // A huge starting value lets the first real Min replace it.
            double minrbar = 1e+100;
            double normA = Math.Sqrt(normA2);
            double condA = 1.0;
            double normx = 0.0;

            int istop = 0;
            // A conlim of zero or less sets ctol to 0, which turns off the condition test.
            double ctol = conlim > 0 ? 1.0 / conlim : 0.0;
            double normr = beta;
            double normar = alpha * beta;

            // exit stage for trivial cases
            if (normar == 0.0)
                return Result(x, istop, itn, normr, normar, normA, condA, normx);
            if (normb == 0.0)
            {
                // A zero b gives x = 0, even when an x0 was supplied.
                Common.Fill(x, 0.0);
                return Result(x, istop, itn, normr, normar, normA, condA, normx);
            }

            // main iteration loop
            while (itn < maxIter)
            {
                itn++;

                // - - - - - - - - - - Golub-Kahan bidiagonalization step - - - - - - - - - - 1.
                for (int i2 = 0; i2 < u.Length; i2++) u[i2] = -alpha * u[i2];
                u = LinAlg.Add(u, A.MatVec(v));
                beta = LinAlg.Norm2(u);

                // When beta is 0, v and alpha keep their previous values.
                if (beta > 0)
                {
                    u = LinAlg.Scale(u, 1.0 / beta);
                    for (int i2 = 0; i2 < v.Length; i2++) v[i2] = -beta * v[i2];
                    v = LinAlg.Add(v, A.RMatVec(u));
                    alpha = LinAlg.Norm2(v);
                    if (alpha > 0) v = LinAlg.Scale(v, 1.0 / alpha);
                }

                // - - - - - - - - - - rotation eliminating the damping - - - - - - - - - - 2.
                var rot1 = SymOrtho(alphabar, damp);
                double chat = rot1.c;
                double shat = rot1.s;
                double alphahat = rot1.r;

                // rotation turning B_k into R_k
                double rhoold = rho;
                var rot2 = SymOrtho(alphahat, beta);
                double c = rot2.c;
                double s = rot2.s;
                rho = rot2.r;
                double thetanew = s * alpha;
                alphabar = c * alpha;

                // rotation turning R_k^T into R̄_k
                double rhobarold = rhobar;
                double zetaold = zeta;
                double thetabar = sbar * rho;
                double rhotemp = cbar * rho;
                var rot3 = SymOrtho(cbar * rho, thetanew);
                cbar = rot3.c;
                sbar = rot3.s;
                rhobar = rot3.r;
                zeta = cbar * zetabar;
                zetabar = -sbar * zetabar;

                // - - - - - - - - - - update h, h̄ and x - - - - - - - - - - 3.
                double hbarScale = -(thetabar * rho / (rhoold * rhobarold));
                for (int i3 = 0; i3 < n; i3++) hbar[i3] = hbar[i3] * hbarScale + h[i3];

                for (int i3 = 0; i3 < n; i3++) x[i3] += zeta / (rho * rhobar) * hbar[i3];

                double hScale = -(thetanew / rho);
                for (int i3 = 0; i3 < n; i3++) h[i3] = h[i3] * hScale + v[i3];

                // - - - - - - - - - - estimate ||r|| - - - - - - - - - - 4.
                double betaacute = chat * betadd;
                double betacheck = -shat * betadd;
                double betahat = c * betaacute;
                betadd = -s * betaacute;

                double thetatildeold = thetatilde;
                var rot4 = SymOrtho(rhodold, thetabar);
                double ctildeold = rot4.c;
                double stildeold = rot4.s;
                double rhotildeold = rot4.r;
                thetatilde = stildeold * rhobar;
                rhodold = ctildeold * rhobar;
                betad = -stildeold * betad + ctildeold * betahat;

                // tautildeold is updated in place before taud reads it.
                tautildeold = (zetaold - thetatildeold * tautildeold) / rhotildeold;
                double taud = (zeta - thetatilde * tautildeold) / rhodold;
                d += betacheck * betacheck;
                normr = Math.Sqrt(d + (betad - taud) * (betad - taud) + betadd * betadd);

                // - - - - - - - - - - estimate ||A|| and cond(A) - - - - - - - - - - 5.
                normA2 += beta * beta;
                normA = Math.Sqrt(normA2);
                normA2 += alpha * alpha;

                maxrbar = Math.Max(maxrbar, rhobarold);
                // The first rhobarold is 1.0 from initialization, so it is kept out of the
                // minimum.
                if (itn > 1)
                    minrbar = Math.Min(minrbar, rhobarold);
                // rhotemp enters both the maximum and the minimum, so condA reflects this step's
                // value as well.
                condA = Math.Max(maxrbar, rhotemp) / Math.Min(minrbar, rhotemp);

                // --- convergence termination --- //
                normar = Math.Abs(zetabar);
                normx = LinAlg.Norm2(x);

                // test1 is the relative residual, test2 the relative normal-equation residual, and
                // test3 the inverse condition estimate.
                double test1 = normr / normb;
                double test2 = normA * normr != 0.0 ? normar / (normA * normr) : double.PositiveInfinity;
                double test3 = 1.0 / condA;
                double t1 = test1 / (1.0 + normA * normx / normb);
                double rtol = btol + atol * normA * normx / normb;

                // Later assignments override earlier ones, so the smallest satisfied code wins. If
                // test1 ≤ rtol at the iteration limit, istop is 1, not 7.
                if (itn >= maxIter) istop = 7;
                if (1.0 + test3 <= 1.0) istop = 6;
                if (1.0 + test2 <= 1.0) istop = 5;
                if (1.0 + t1 <= 1.0) istop = 4;
                if (test3 <= ctol) istop = 3;
                if (test2 <= atol) istop = 2;
                if (test1 <= rtol) istop = 1;

                if (istop > 0) break;
            }

            return Result(x, istop, itn, normr, normar, normA, condA, normx);
        }

        private static LsmrResult Result(double[] x, int istop, int itn,
                                       double normr, double normar,
                                       double normA, double condA, double normx)
            => new LsmrResult(x, istop, itn, normr, normar, normA, condA, normx);
    }

    /// <summary>
    /// Holds the solution, stop code, iteration count and final norm estimates from Lsmr.Solve.
    /// </summary>
    internal sealed class LsmrResult
    {
        public double[] x;
        public int istop;
        public int itn;
        public double normr, normar, normA, condA, normx;

        public LsmrResult(double[] x, int istop, int itn,
                          double normr, double normar, double normA, double condA, double normx)
        {
            this.x = x; this.istop = istop; this.itn = itn;
            this.normr = normr; this.normar = normar; this.normA = normA;
            this.condA = condA; this.normx = normx;
        }

        public double this[int i] { get { return i == 0 ? x[0] : 0.0; } }
    }
    #endregion
}
