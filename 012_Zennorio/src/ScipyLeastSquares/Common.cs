using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics;

namespace ScipyLeastSquares
{
    ///<summary>
    /// Common subroutines for nonlinear optimization
    ///</summary>
    internal static class Common
    {
        /// <summary>
        /// Returns the two step lengths t (smaller first) where x + t*s meets the sphere of radius
        /// Delta. Throws when s is zero or x lies outside the sphere.
        /// </summary>
        public static (double, double) IntersectTrustRegion(double[] x, double[] s, double Delta)
        {
            double a = LinAlg.Dot(s, s);
            if (a == 0)
                throw new ArgumentException("`s` is zero.");

            double b = LinAlg.Dot(x, s);
            double c = LinAlg.Dot(x, x) - Delta * Delta;
            if (c > 0)
                throw new ArgumentException("`x` is not within the trust region.");

            // c <= 0 and a > 0 make the discriminant b*b - a*c non-negative, so the square root is
            // always real here.
            double d = Math.Sqrt(b * b - a * c);

            // Citardauq form: q takes the sign of b so b and the root term never cancel; the
            // second root comes from c/q because t1*t2 = c/a. Example: a=1, b=2, c=-5 gives d=3,
            // q=-5, t1=-5, t2=1.
            double q = -(b + Math_CopySign(d, b));
            double t1 = q / a;
            double t2 = c / q;
            if (t1 < t2)
                return (t1, t2);

            return (t2, t1);
        }

        public static readonly double EPS = 2.220446049250313e-16;

        ///<summary>Solve a trust-region problem arising in least-squares minimization.
        ///This function implements a method described by J. J. More [1]_ and used
        ///in MINPACK, but it relies on a single SVD of Jacobian instead of series
        ///of Cholesky decompositions.Before running this function, compute:
        ///``U, s, VT = svd(J, full_matrices=False)``.
        ///</summary>
        ///<param name="n">Number of variables.
        ///</param>
        ///<param name="m">Number of residuals.
        ///</param>
        ///<param name="uf">Computed as U.T.dot(f).
        ///</param>
        ///<param name="s">Singular values of J.
        ///</param>
        ///<param name="V">Transpose of VT.
        ///</param>
        ///<param name="Delta">Radius of a trust region.
        ///</param>
        ///<param name="initialAlpha">Initial guess for alpha, which might be available from a previous iteration.If None, determined automatically.
        ///</param>
        ///<param name="rtol">Stopping tolerance for the root-finding procedure.Namely, the solution ``p`` will satisfy ``abs(norm(p) - Delta) &lt; rtol * Delta``.
        ///</param>
        ///<param name="maxIter">Maximum allowed number of iterations for the root-finding procedure.
        ///</param>
        ///<returns>p : ndarray, int shape (n,) Found solution of a trust-region problem.
        ///alpha : float Positive value such that (J.T*J + alpha*I)*p = -J.T*f. Sometimes called Levenberg-Marquardt parameter.
        ///n_iter : int Number of iterations made by root-finding procedure.Zero means that Gauss-Newton step was selected as the solution.
        ///</returns>
        ///<remarks>In rare cases J.T*J might be almost singular, and ``rtol`` should be increased in this case.
        ///</remarks>
        public static (double[], double, int) SolveLsqTrustRegion(
            int n, int m, double[] uf, double[] s, Matrix<double> V, double Delta, double? initialAlpha = null, double rtol = 0.01, int maxIter = 10)
        {
            int k = s.Length;

            var suf = new double[k];
            for (int i = 0; i < k; i++)                
                suf[i] = s[i] * uf[i];

            // Full rank needs at least as many residuals as variables and a smallest singular
            // value clearly above rounding noise relative to the largest; s is assumed sorted in
            // descending order.
            bool full_rank = m >= n && EPS * m * s[0] < s[k - 1];
            if (full_rank)
            {
                var p = new double[k];
                for (int i = 0; i < k; i++)
                    p[i] = uf[i] / s[i];

                // The Gauss-Newton step is -V*(uf/s); if it already fits inside the region it is
                // returned with alpha 0 and zero iterations.
                double[] p_gn = NegMatVec(V, p);
                if (LinAlg.Norm2(p_gn) <= Delta)
                    return (p_gn, 0.0, 0);
            }

            // Upper bound on the Levenberg-Marquardt parameter: at alpha = |s*uf|/Delta the step
            // norm is at most Delta.
            double alpha_upper = LinAlg.Norm2(suf) / Delta;

            double alpha_lower;
            if (full_rank)
            {
                var (phi, phip) = PhiAndDerivative(0.0, suf, s, Delta);
                // One Newton step on phi from alpha = 0 gives a lower bound, valid only when J has
                // full rank; otherwise the lower bound stays 0.
                alpha_lower = -phi / phip;
            }
            else
                alpha_lower = 0.0;

            double alpha;
            // A zero guess is rejected in the rank-deficient case because alpha = 0 would divide
            // by zero singular values.
            if (initialAlpha == null || !full_rank && initialAlpha == 0)
                alpha = Math.Max(0.001 * alpha_upper, Math.Sqrt(alpha_lower * alpha_upper));
            else
                alpha = initialAlpha.Value;

            int i_out = 0;
            for (; i_out < maxIter; i_out++)
            {
                // Any alpha that left the bracket is reset to the geometric mean of the bounds,
                // kept at least 0.001*alpha_upper so it never becomes 0 when alpha_lower is 0.
                if (alpha < alpha_lower || alpha > alpha_upper)
                    alpha = Math.Max(0.001 * alpha_upper, Math.Sqrt(alpha_lower * alpha_upper));

                var (phi, phip) = PhiAndDerivative(alpha, suf, s, Delta);

                // phi < 0 means the step is shorter than Delta, so alpha is too large and becomes
                // the new upper bound.
                if (phi < 0)
                    alpha_upper = alpha;

                double ratio = phi / phip;
                alpha_lower = Math.Max(alpha_lower, alpha - ratio);
                // Newton update on 1/|p| - 1/Delta, which is closer to linear in alpha than phi;
                // written with the scale factor (phi + Delta)/Delta.
                alpha -= (phi + Delta) * ratio / Delta;

                if (Math.Abs(phi) < rtol * Delta)
                    break;
            }

            var p2 = new double[k];
            for (int i = 0; i < k; i++)
                p2[i] = s[i] * s[i] + alpha;

            var q2 = new double[k];
            for (int i = 0; i < k; i++)
                q2[i] = suf[i] / p2[i];

            double[] result = NegMatVec(V, q2);

            var result2 = LinAlg.Norm2(result);
            // The final step is rescaled to exactly Delta so small root-finding errors do not
            // leave it inside or outside the boundary.
            for (int i = 0; i < result.Length; i++)
                result[i] *= Delta / result2;

            // The count is i_out + 1 even when every iteration ran, so it is maxIter + 1 if the
            // tolerance was never met.
            return (result, alpha, i_out + 1);
        }

        /// <summary>
        /// Returns phi = |p(alpha)| - Delta and its derivative, where p_i = su_i/(s_i^2 + alpha).
        /// The derivative is always negative, so phi falls as alpha grows.
        /// </summary>
        private static (double, double) PhiAndDerivative(double alpha, double[] su, double[] ss, double Dv)
        {
            int k = ss.Length;

            double phi_sum = 0;
            double pprime_sum = 0;
            for (int i = 0; i < k; i++)
            {
                double alpha_si_ui = alpha + ss[i] * ss[i];

                double we = su[i] / alpha_si_ui;
                phi_sum += we * we;
                pprime_sum += su[i] * su[i] / (alpha_si_ui * alpha_si_ui * alpha_si_ui);
            }

            double result_phi;
            double phi_norm = Math.Sqrt(phi_sum);
            result_phi = phi_norm - Dv;

            double result_phiprime;
            result_phiprime = -pprime_sum / phi_norm;

            return (result_phi, result_phiprime);
        }

        /// <summary>
        /// Compute -V*v.
        /// </summary>
        private static double[] NegMatVec(Matrix<double> V, double[] v)
        {
            var result = V.Multiply(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(v)).ToArray();
            for (int i = 0; i < result.Length; i++)
                result[i] = -result[i];
            return result;
        }

        /// <summary>Solve a general trust-region problem in 2 dimensions.
        /// </summary>
        public static (double[], bool) SolveTrustRegion2d(Matrix<double> B, double[] g, double Delta)
        {
            // A positive-definite B gives a unique unconstrained minimiser -B^-1 g, which is
            // accepted if it lies within the radius.
            if (LinAlg.CholeskyFactor(B) != null)
            {
                var p = LinAlg.CholeskySolve(B, g);
                for (int i = 0; i < p.Length; i++)
                    p[i] = -p[i];

                if (LinAlg.Dot(p, p) <= Delta * Delta)
                    return (p, true);
            }

            // Otherwise the minimum lies on the boundary. Substituting the tangent half-angle x =
            // Delta*2t/(1+t^2), y = Delta*(1-t^2)/(1+t^2) turns the stationarity condition into
            // this quartic in t.
            double a = B[0, 0] * Delta * Delta;
            double b = B[0, 1] * Delta * Delta;
            double c = B[1, 1] * Delta * Delta;

            double d = g[0] * Delta;
            double e = g[1] * Delta;

            var roots0 = LinAlg.PolyRoots(new[] { -b + d, 2 * (a - c + e), 6 * b, 2 * (-a + c + e), -b - d });
            // Only almost-real roots are kept. If none qualify, the real parts of all roots are
            // used so that some candidate is always returned.
            var roots = roots0.Where(r => Math.Abs(r.Imaginary) < 1e-10).Select(r => r.Real).ToArray();
            if (roots.Length == 0)
                roots = roots0.Select(r => r.Real).ToArray();

            int t = roots.Length;
            var p1 = new double[t];
            var p2 = new double[t];
            for (int i = 0; i < t; i++)
            {
                double r = roots[i];
                p1[i] = Delta*2*r/(1+r*r);
                p2[i] = Delta*(1-r*r)/(1+r*r);
            }


            // Compute the objective function values at the roots
            double value_best = Double.PositiveInfinity;
            int i_best = default;

            for (int i = 0; i < t; i++)
            {
                double x = p1[i];
                double y = p2[i];

                // Objective function terms
                double value1 = B[0, 0] * x + B[0, 1] * y;
                double value2 = B[1, 0] * x + B[1, 1] * y;
                double value3 = 0.5 * (x * value1 + y * value2);
                double value4 = g[0] * x + g[1] * y;
                double value = value3 + value4;

                // We are minimizing. We want to select the root with the smallest objective function value.
                if (value < value_best)
                {
                    value_best = value;
                    i_best = i;
                }
            }

            // The bool is false because the returned point lies on the trust-region boundary.
            return (new[] { p1[i_best], p2[i_best] }, false);
        }

        ///<summary>
        /// Update the trust-region radius depending on various metrics.
        ///</summary>
        ///<param name="Delta">Current radius.
        ///</param>
        ///<param name="actualReduction">Reduction achieved in reality.
        ///</param>
        ///<param name="predictedReduction">Reduction made by an approximate model.
        ///</param>
        ///<param name="stepNorm">Norm of the step.
        ///</param>
        ///<param name="boundHit">If True, the norm of the found step is equal to the radius and thus sensitive to variation of Delta, which is increased in that case.
        ///</param>
        ///<returns>Delta : float New radius.
        ///ratio : float Ratio actualReduction / predictedReduction used to update delta.
        ///</returns>
        public static (double, double) UpdateTrRadius(double Delta, double actualReduction, double predictedReduction, double stepNorm, bool boundHit)
        {
            double ratio;
            // A non-positive predicted reduction counts as a failed step (ratio 0), unless both
            // reductions are exactly zero, which counts as perfect agreement.
            if (predictedReduction > 0)
                ratio = actualReduction / predictedReduction;
            else if (predictedReduction == actualReduction && actualReduction == 0)
                ratio = 1;
            else
                ratio = 0;

            // A poor model shrinks the radius to a quarter of the step taken, not of the old
            // radius. The radius doubles only when agreement is good and the step reached the
            // boundary; otherwise it stays the same.
            if (ratio < 0.25)
                Delta = 0.25 * stepNorm;
            else if (ratio > 0.75 && boundHit)
                Delta *= 2;

            return (Delta, ratio);
        }


        /// <summary>
        /// Build a quadratic function approximation for the trust region reflective step
        /// </summary>
        public static (double, double) BuildQuadratic1d(object J, double[] g, double[] s, double[] diag = null)
        {
            // Compute J.dot(s)
            var Js = LinAlg.JMatVec(J, s);

            var a = LinAlg.Dot(Js, Js);

            if (diag != null)
            {
                var sdiagsa = LinAlg.Dot(Pmul(s, diag), s);
                a += sdiagsa;
            }

            a *= 0.5;

            var b = LinAlg.Dot(g, s);

            return (a, b);
        }

        /// <summary>
        /// Build a quadratic function approximation for the trust region reflective step with a previous step.
        /// </summary>
        public static (double, double, double) BuildQuadratic1dWithS0(object J, double[] g, double[] s, double[] diag, double[] s0)
        {
            // Compute J.dot(s) and J.dot(s0)
            var Js = LinAlg.JMatVec(J, s);
            var Js0 = LinAlg.JMatVec(J, s0);

            var a = LinAlg.Dot(Js, Js);

            if (diag != null)
            {
                a += LinAlg.Dot(Pmul(s, diag), s);
            }

            a *= 0.5;

            var gs = LinAlg.Dot(g, s);

            gs += LinAlg.Dot(Js0, Js);

            var c = 0.5 * LinAlg.Dot(Js0, Js0) + LinAlg.Dot(g, s0);

            if (diag != null)
            {
                gs += LinAlg.Dot(Pmul(s0, diag), s);

                c += 0.5 * LinAlg.Dot(Pmul(s0, diag), s0);
            }

            return (a, gs, c);
        }


        ///<summary>Minimize a 1-D quadratic function subject to bounds.
        ///</summary>
        public static (double, double) MinimizeQuadratic1d(double a, double b, double lb, double ub, double c = 0)
        {
            // The minimum of a quadratic on [lb, ub] lies at an end point or at the vertex
            // -b/(2a), which counts only when strictly inside.
            var tvals = new List<double>() { lb, ub };
            if (a != 0)
            {
                double t = -b / (2 * a);
                if (lb < t && t < ub)
                    tvals.Add(t);
            }

            double t_min = tvals[0];
            // Starting from MaxValue, the first finite candidate always replaces the start value.
            double y_min = Double.MaxValue;
            foreach (double t in tvals)
            {
                double y = t * (a * t + b) + c;
                if (y < y_min)
                {
                    y_min = y;
                    t_min = t;
                }
            }

            return (t_min, y_min);
        }

        ///<summary>Compute the value of a quadratic function arising in least squares.
        ///</summary>
        public static double EvaluateQuadratic(object J, double[] g, double[] s, double[] diag = null)
        {
            var Js = LinAlg.JMatVec(J, s);
            var q = LinAlg.Dot(Js, Js);

            if (diag != null)
                q += LinAlg.Dot(Pmul(s, diag), s);

            var l = LinAlg.Dot(s, g);
            return 0.5 * q + l;
        }

        ///<summary>Check if a point lies within bounds.
        ///</summary>
        public static bool InBounds(double[] x, double[] lb, double[] ub)
        {
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] < lb[i] || x[i] > ub[i])
                    return false;
            }
            return true;
        }

        ///<summary>Compute a min_step size required to reach a bound.
        ///</summary>
        public static (double, int[]) StepSizeToBound(double[] x, double[] s, double[] lb, double[] ub)
        {
            int n = x.Length;
            var steps = new double[n];
            steps.Fill(double.PositiveInfinity);

            for (int i = 0; i < n; i++)
            {
                if (s[i] != 0)
                {
                    // The larger of the two ratios is the bound lying in the direction of travel.
                    // Components with s = 0 stay at infinity, so with s all zero the result is
                    // infinity and every entry of hits is 0.
                    double lower = (lb[i] - x[i]) / s[i];
                    double upper = (ub[i] - x[i]) / s[i];
                    steps[i] = Math.Max(lower, upper);
                }
            }

            double min_step = steps.Min();

            var hits = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Every component that reaches the bound at the same minimal step is reported,
                // with the sign of its motion (-1 lower, +1 upper).
                if (steps[i] == min_step)
                    hits[i] = Math.Sign(s[i]);
            }

            return (min_step, hits);
        }

        ///<summary>Determine which constraints are active in a given point.
        ///</summary>
        public static int[] FindActiveConstraints(double[] x, double[] lb, double[] ub, double rtol = 1e-10)
        {
            int n = x.Length;
            var active = new int[n];

            if (rtol == 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (x[i] <= lb[i])
                        active[i] = -1;
                    if (x[i] >= ub[i])
                        active[i] = 1;
                }
                return active;
            }

            for (int i = 0; i < n; i++)
            {
                double lower_dist = x[i] - lb[i];
                double upper_dist = ub[i] - x[i];

                // The tolerance is relative for large bounds and absolute (rtol) when |bound| < 1;
                // the bound must also be the nearer of the two. Example: lb=1000, rtol=1e-10 gives
                // 1e-7.
                double lower_threshold = rtol * Math.Max(1, Math.Abs(lb[i]));
                double upper_threshold = rtol * Math.Max(1, Math.Abs(ub[i]));

                // Infinite bounds are never active.
                bool lower_active = double_IsFinite(lb[i]) && lower_dist <= Math.Min(upper_dist, lower_threshold);
                bool upper_active = double_IsFinite(ub[i]) && upper_dist <= Math.Min(lower_dist, upper_threshold);

                if (lower_active)
                    active[i] = -1;
                if (upper_active)
                    active[i] = 1;
            }

            return active;
        }

        ///<summary>Shift a point to the interior of a feasible region.
        ///</summary>
        public static double[] MakeStrictlyFeasible(double[] x, double[] lb, double[] ub, double rstep = 1e-10)
        {
            int n = x.Length;
            var x_new = (double[])x.Clone();

            var active = FindActiveConstraints(x, lb, ub, rstep);

            for (int i = 0; i < n; i++)
            {
                if (active[i] == -1)
                {
                    // With rstep 0 the point moves one representable double toward the other
                    // bound.
                    if (rstep == 0)
                        x_new[i] = LinAlg.NextAfter(lb[i], ub[i]);
                    else
                        x_new[i] = lb[i] + rstep * Math.Max(1, Math.Abs(lb[i]));
                }
                else if (active[i] == 1)
                {
                    if (rstep == 0)
                        x_new[i] = LinAlg.NextAfter(ub[i], lb[i]);
                    else
                        x_new[i] = ub[i] - rstep * Math.Max(1, Math.Abs(ub[i]));
                }
            }

            for (int i = 0; i < n; i++)
            {
                // If the shift jumped past the opposite bound, as with very narrow intervals, the
                // midpoint is used instead.
                if (x_new[i] < lb[i] || x_new[i] > ub[i])
                    x_new[i] = 0.5 * (lb[i] + ub[i]);
            }

            return x_new;
        }

        ///<summary>Compute Coleman-Li scaling vector and its derivatives.
        ///</summary>
        public static (double[], double[]) CLScalingVector(double[] x, double[] g, double[] lb, double[] ub)
        {
            int n = x.Length;
            var v = LinAlg.Ones(n);
            var dv = new double[n];

            for (int i = 0; i < n; i++)
            {
                // The distance to the bound the negative gradient points toward gives the scale;
                // without a finite bound in that direction the scale stays 1 with derivative 0.
                if (g[i] < 0 && double_IsFinite(ub[i]))
                {
                    v[i] = ub[i] - x[i];
                    dv[i] = -1;
                }
                else if (g[i] > 0 && double_IsFinite(lb[i]))
                {
                    v[i] = x[i] - lb[i];
                    dv[i] = 1;
                }
            }

            return (v, dv);
        }

        public static void PrintHeaderNonlinear()
        {
            Console.WriteLine("{0,15}{1,15}{2,15}{3,15}{4,15}{5,15}", "Iteration", "Total nfev", "Cost", "Cost reduction", "Step norm", "Optimality");
        }

        public static void PrintIterationNonlinear(int iteration, int nfev, double cost, double? costReduction, double? stepNorm, double optimality)
        {
            string subout;
            if (costReduction.HasValue)
                subout = $"{costReduction.Value,15:0.00e+00}";
            else
                subout = new string(' ', 15);

            string stepout;
            if (stepNorm.HasValue)
                stepout = $"{stepNorm.Value,15:0.00e+00}";
            else
                stepout = new string(' ', 15);

            Console.WriteLine($"{iteration,15}{nfev,15}{cost,15:0.0000e+00}{subout}{stepout}{optimality,15:0.00e+00}");
        }


        public static double[] ComputeGrad(object J, double[] f)
        {
            var result = LinAlg.JRMatVec(J, f);
            return result;
        }

        ///<summary>Compute variables scale based on the Jacobian matrix.
        ///</summary>
        public static (double[], double[]) ComputeJacScale(object Jobj, double[] scaleInvOld = null)
        {
            // Only dense matrices are supported; any other type fails at this cast.
            var J = (Matrix<double>)Jobj;
            int n = J.ColumnCount;
            double[] scaleInv = new double[n];
            for (int i = 0; i < n; i++)
            {
                double v = 0;
                for (int j = 0; j < J.RowCount; j++)
                {
                    v += J[j, i] * J[j, i];
                }
                // Column 2-norms. Zero columns become 1 on the first call to avoid division by
                // zero. Later calls take the larger of the old and new norms, so scales only
                // shrink.
                scaleInv[i] = Math.Sqrt(v);
            }

            if (scaleInvOld == null)
            {
                for (int i = 0; i < n; i++)
                {
                    if (scaleInv[i] == 0)
                        scaleInv[i] = 1;
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                    scaleInv[i] = Math.Max(scaleInv[i], scaleInvOld[i]);
            }

            var scale = new double[n];
            for (int i = 0; i < n; i++)
                scale[i] = 1 / scaleInv[i];

            return (scale, scaleInv);
        }

        public static LinearOperator LeftMultipliedOperator(object J, double[] d)
        {
            var lo = LinearOperatorMix.AsLinearOperator(J);
            return new FuncLinearOperator(lo.M, lo.N,
                v => Pmul(lo.MatVec(v), d),
                v => lo.RMatVec(Pmul(v, d)));
        }

        public static LinearOperator RightMultipliedOperator(object J, double[] d)
        {
            var lo = LinearOperatorMix.AsLinearOperator(J);
            return new FuncLinearOperator(lo.M, lo.N,
                v =>
                {
                    // use this extra copy to not change the caller's vector
                    var v2 = (double[])v.Clone();
                    return lo.MatVec(Pmul(v2, d));
                },
                v => Pmul(lo.RMatVec(v), d));
        }


        ///<summary>Wrap J as a LinearOperator implementing matrix-vector products
        ///for the matrix formed by stacking J on top of diag(diag).
        ///</summary>
        public static LinearOperator RegularizedLsqOperator(object J, double[] diag)
        {
            var lo = LinearOperatorMix.AsLinearOperator(J);
            int m = lo.M, n = lo.N;

            // The stacked operator has m + n rows: the first m rows come from J*v and the last n
            // rows from diag*v. Its transpose splits v in the same way.
            return new FuncLinearOperator(m + n, n,
            v => {
                var res1 = lo.MatVec(v);

                var res2 = new double[m + n];
                Array.Copy(res1, 0, res2, 0, m);
                for (int i = 0; i < n; i++)
                    res2[m + i] = diag[i] * v[i];

                return res2;
            },
            v => {
                var temp1 = new double[m];
                var temp2 = new double[n];
                Array.Copy(v, 0, temp1, 0, m);
                Array.Copy(v, m, temp2, 0, n);

                var r1 = lo.RMatVec(temp1);
                var r2 = new double[n];
                for (int i = 0; i < n; i++)
                    r2[i] = diag[i] * temp2[i];

                return LinAlg.Add(r1, r2);
            });
        }

        ///<summary>
        /// Compute diag(d) * J.
        ///</summary>
        public static object LeftMultiply(object J, double[] d, bool copy = true)
        {
            if (J is LinearOperator lo)
                return LeftMultipliedOperator(lo, d);

            return LinAlg.ScaleRows((Matrix<double>)J, d);
        }


        ///<summary>
        /// Compute J * diag(d)
        /// </summary>
        public static object RightMultiply(object J, double[] d, bool copy = true)
        {
            if (J is LinearOperator lo)
                return RightMultipliedOperator(lo, d);

            return LinAlg.ScaleColumns((Matrix<double>)J, d);
        }

        ///<summary>Check termination condition for nonlinear least squares.
        ///</summary>
        public static int? CheckTermination(double dF, double F, double dxNorm, double xNorm, double ratio, double ftol, double xtol)
        {
            // The ftol test counts only when the step was accepted with a reasonable model fit
            // (ratio > 0.25). Code 4 means both tests hold, 2 means ftol only, 3 means xtol only,
            // and null means keep going.
            bool ftol_satisfied = dF < ftol * F && ratio > 0.25;
            bool xtol_satisfied = dxNorm < xtol * (xtol + xNorm);

            if (ftol_satisfied && xtol_satisfied)
                return 4;

            if (ftol_satisfied)
                return 2;

            if (xtol_satisfied)
                return 3;

            return null;
        }

        /// <summary>
        /// Augment the Jacobian matrix and vector of residual values for the
        /// problem of minimizing rho(f^T f) instead of f^T f.
        /// Also compute the correction terms for exact Hessian vs. Gauss-newton Hessian computations
        /// </summary>
        public static (object, double[]) ScaleForRobustLossFunction(object J, double[] f, double[][] rho)
        {
            // rho[1] and rho[2] are the first and second derivatives of the loss at each residual;
            // rho[0] is not used.
            var J_scale = rho[1];
            var Hessian_correction_diag = rho[2];

            int m = f.Count();
            var J_scalefact = new double[m];
            for (int i = 0; i < m; i++)
            {
                J_scalefact[i] = J_scale[i] + 2 * Hessian_correction_diag[i] * f[i] * f[i];
                // The factor is clamped at EPS so its square root is never zero or NaN when the
                // Hessian correction turns negative.
                if (J_scalefact[i] < EPS)
                    J_scalefact[i] = EPS;
                J_scalefact[i] = Math.Sqrt(J_scalefact[i]);
            }

            // f is changed in place and also returned.
            for (int i = 0; i < m; i++)
                f[i] = f[i] * J_scale[i] / J_scalefact[i];

            return (LeftMultiply(J, J_scalefact, copy: false), f);
        }


        #region Private functions

        private static double[] Pmul(double[] a, double[] b)
        {
            var p = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
                p[i] = a[i] * b[i];
            return p;
        }

        internal static double Math_CopySign(double magnitude, double signSource)
        {
            var i2 = BitConverter.DoubleToInt64Bits(magnitude);
            var i1 = BitConverter.DoubleToInt64Bits(signSource);

            // Copies the sign bit of signSource onto |magnitude|. Unlike a simple comparison, this
            // also keeps the sign of -0.0 and NaN.
            double value = BitConverter.Int64BitsToDouble((i2 & long.MaxValue) | (i1 & long.MinValue));
            return value;
        }

        internal static bool double_IsFinite(double d)
        {
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }

        #endregion

        #region Language Extensions

        public static (TKey, TValue) AsTuple<TKey, TValue>(this KeyValuePair<TKey, TValue> pair)
        {
            return (pair.Key, pair.Value);
        }

        public static void Fill<T>(this T[] array, T item)
        {
            for (int i = 0; i < array.Length; i++)
                array[i] = item;
        }

        #endregion

        #region Math helpers

        internal static double Math_BitDecrement(double x)
        {
            // Based on BitDecrement(double x)
            if (Double.IsNaN(x) || (Double.IsNegativeInfinity(x)))
                return x;

            // Stepping down from either zero gives the smallest negative subnormal.
            if (x == 0.0)
                return -double.Epsilon;

            var bits = BitConverter.DoubleToInt64Bits(x);
            // The IEEE bit pattern is ordered by magnitude, so subtracting 1 from the bits of a
            // positive value, or adding 1 for a negative value, gives the next lower double.
            bits += ((x > 0.0) ? -1 : +1);
            return BitConverter.Int64BitsToDouble(bits);
        }

        internal static double Math_BitIncrement(double x)
        {
            // Based on BitIncrement(double x)
            if (Double.IsNaN(x) || (Double.IsPositiveInfinity(x)))
                return x;

            if (x == 0.0)
                return double.Epsilon;

            var bits = BitConverter.DoubleToInt64Bits(x);
            bits += ((x > 0.0) ? +1 : -1);
            return BitConverter.Int64BitsToDouble(bits);
        }

        #endregion
    }
}
