/*
 * Approximates the Jacobian of a vector function by finite differences. ApproxDerivative
 * broadcasts the bounds and evaluates f0 if it was not given. It then picks per-variable steps
 * (from ComputeAbsoluteStep or the caller's absStep) and shrinks or flips them against the bounds
 * in AdjustSchemeToBounds. The perturbed points go through a map function from MakeMapWrapper, and
 * the matrix is built either in DenseDifference or, when a structure and column groups are
 * supplied, in SparseDifference, whose groups GroupColumns can produce. With asLinearOperator it
 * returns an operator that calls the function only when a product is requested, and the returned
 * count excludes the f0 call.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ScipyLeastSquares
{
    internal static class NumDiff
    {
        // Numerical eps per method: sqrt(eps) for '2-point', eps**(1/3) for '3-point'.
        public static double EpsForMethod(double x0Dtype, double f0Dtype, string method)
        {
            double eps = Math.Pow(2.0, -52); // machine eps for double
            // "cs" shares the 2-point step size. For doubles sqrt(2^-52) is 2^-26, about 1.49e-8,
            // while the cube root used for "3-point" is about 6.06e-6, a larger step that suits
            // the smaller truncation error of central differences.
            if (method == "2-point" || method == "cs")
            {
                return Math.Sqrt(eps);
            }
            if (method == "3-point")
            {
                return Math.Pow(eps, 1.0 / 3.0);
            }
            throw new InvalidOperationException("Unknown step method.");
        }


        /// <summary>
        /// Builds one step per variable from the method's eps, scaled by max(1, |x0[i]|) and signed
        /// like x0[i], with zero counted as positive. For "3-point" and x0[i] = -200 this gives
        /// -6.06e-6 * 200, about -1.21e-3; for x0[i] = 0.5 it gives +6.06e-6, because the scale
        /// never drops below 1.
        /// </summary>
        public static double[] ComputeAbsoluteStep(double? relStep, double[] x0, double[] f0, string method)
        {
            int n = x0.Length;
            var sign = new double[n];
            for (int i = 0; i < n; i++)
            {
                sign[i] = x0[i] >= 0 ? 1 : -1;
            }

            double eps = EpsForMethod(0, 0, method);

            var absStep = new double[n];
            for (int i = 0; i < n; i++)
            {
                absStep[i] = eps * sign[i] * Math.Max(1.0, Math.Abs(x0[i]));
            }

            // Without a relative step the scaled default is final; f0 takes no part in either
            // path.
            if (!relStep.HasValue)
            {
                return absStep;
            }
            else
            {
                var hRel = new double[n];
                for (int i = 0; i < n; i++)
                {
                    // A relative step is proportional to |x0[i]| with no lower floor, so x0[i] = 0
                    // yields a zero step here, which the next loop replaces.
                    hRel[i] = relStep.Value * sign[i] * Math.Abs(x0[i]);
                }
                for (int i = 0; i < n; i++)
                {
                    // Detects steps lost to rounding: the step is kept only if adding it to x0[i]
                    // actually moves the value. For example, x0[i] = 1e20 with step 1e-3 gives x0
                    // + h - x0 == 0, and the default absolute step is used instead.
                    if (x0[i] + hRel[i] - x0[i] == 0)
                    {
                        hRel[i] = absStep[i];
                    }
                }
                return hRel;
            }
        }
        /// <summary>
        /// Returns the steps to use and a per-variable flag for one-sided 3-point formulas. For
        /// "1-sided" every flag is true and never changes, so the flags only matter for "2-sided".
        /// The distances below assume x0 lies inside [lb, ub], which ApproxDerivative checks before
        /// calling.
        /// </summary>
        public static (double[], bool[]) AdjustSchemeToBounds(double[] x0, double[] h, int numSteps, string scheme, double[] lb, double[] ub)
        {
            int n = x0.Length;
            bool[] useOneSided;
            if (scheme == "1-sided")
            {
                useOneSided = new bool[n];
                Common.Fill(useOneSided, true);
            }
            else if (scheme == "2-sided")
            {
                // Works on a copy so the caller's step array keeps its signs; centered steps only
                // need a magnitude.
                h = LinAlg.Copy(h);
                for (int i = 0; i < n; i++)
                {
                    h[i] = Math.Abs(h[i]);
                }
                useOneSided = new bool[n];
            }
            else
            {
                throw new ArgumentException("scheme must be '1-sided' or '2-sided'.");
            }

            bool anyBounds = false;
            for (int i = 0; i < n; i++)
            {
                // One finite bound on any variable is enough to run the adjustment for all of
                // them.
                if (!(lb[i] == double.NegativeInfinity) || !(ub[i] == double.PositiveInfinity))
                {
                    anyBounds = true;
                    break;
                }
            }

            if (!anyBounds)
            {
                return (h, useOneSided);
            }

            // Clones h so the 2-sided branch can still read the unclipped step h[i] after
            // hTotal[i] has changed.
            var hTotal = (double[])h.Clone();

            var lower = new double[n];
            var upper = new double[n];

            for (int i = 0; i < n; i++)
            {
                // Distances from x0 to each bound, infinite for an unbounded side, non-negative
                // when x0 is feasible.
                lower[i] = x0[i] - lb[i];
                upper[i] = ub[i] - x0[i];
            }

            if (scheme == "1-sided")
            {
                for (int i = 0; i < n; i++)
                {
                    double x = x0[i] + hTotal[i];
                    bool violated = x < lb[i] || x > ub[i];
                    // Flips the step when it leaves the box but fits on the roomier side. With x0
                    // = 0.99, lb = 0, ub = 1 and h = 0.05, x0 + h = 1.04 is outside while 0.05 <=
                    // 0.99, so h becomes -0.05.
                    bool fitsins = Math.Abs(hTotal[i]) <= Math.Max(lower[i], upper[i]);
                    if (violated && fitsins)
                    {
                        hTotal[i] = hTotal[i] * (-1);
                    }

                    // When the step is wider than both gaps, it is replaced by the larger gap
                    // divided by numSteps. With x0 = 0.5, lb = 0, ub = 1 and h = 2, both gaps are
                    // 0.5, so h becomes 0.5.
                    bool forward = upper[i] >= lower[i] && !fitsins;
                    if (forward)
                    {
                        hTotal[i] = upper[i] / numSteps;
                    }

                    bool backward = upper[i] < lower[i] && !fitsins;
                    if (backward)
                    {
                        hTotal[i] = -lower[i] / numSteps;
                    }
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    double h_total = hTotal[i];
                    // A centered difference needs h on both sides. Here h is already non-negative
                    // from the abs step above.
                    bool centeredPossible = lower[i] >= h_total && upper[i] >= h_total;

                    bool forward = upper[i] >= lower[i] && !centeredPossible;
                    if (forward)
                    {
                        // The one-sided second-order rule reaches x0 + 2h, so the step is capped
                        // at half the gap per step. With x0 = 0.3, lb = 0, ub = 1 and h = 0.5, h
                        // becomes min(0.5, 0.35) = 0.35 and x0 + 2h lands exactly on ub.
                        hTotal[i] = Math.Min(h[i], 0.5 * upper[i] / numSteps);
                        useOneSided[i] = true;
                    }

                    bool backward = upper[i] < lower[i] && !centeredPossible;
                    if (backward)
                    {
                        hTotal[i] = -Math.Min(h[i], 0.5 * lower[i] / numSteps);
                        useOneSided[i] = true;
                    }

                    // Reverts to a centered difference when the one-sided step is no larger than
                    // the smaller gap. With x0 = 0.45, h = 0.46 in [0, 1], the forward cap gives
                    // 0.275 <= minDist 0.45, so h becomes 0.45, centered, sampling at 0 and 0.9.
                    double minDist = Math.Min(upper[i], lower[i]) / numSteps;
                    if (!centeredPossible && Math.Abs(hTotal[i]) <= minDist)
                    {
                        hTotal[i] = minDist;
                        useOneSided[i] = false;
                    }
                }
            }

            return (hTotal, useOneSided);
        }

        /// <summary>
        /// A one-element bound array is broadcast to length n. Arrays of any other length are
        /// returned unchanged, so they must already have length n.
        /// </summary>
        public static (double[] lb, double[] ub) PrepareBounds((double[] lb, double[] ub) bounds, int n)
        {
            var (lb, ub) = bounds;
            if (lb.Length == 1)
            {
                var lbFull = new double[n];
                Common.Fill(lbFull, lb[0]);
                lb = lbFull;
            }
            if (ub.Length == 1)
            {
                var ubFull = new double[n];
                Common.Fill(ubFull, ub[0]);
                ub = ubFull;
            }
            return (lb, ub);
        }

        // group columns of a matrix into groups accroding to the structure of A
        public static int[] GroupColumns(Matrix<double> A, int order = 0)
        {
            int m = A.RowCount;
            int n = A.ColumnCount;
            var structureArr = new int[m, n];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Only the sparsity pattern matters; any nonzero value counts as a structural
                    // entry.
                    structureArr[i, j] = A[i, j] != 0 ? 1 : 0;
                }
            }

            // Seeding with order makes the column shuffle repeatable for a given order value. The
            // loop is a Fisher–Yates shuffle, so different orders can give different, equally
            // valid groupings.
            var rnd = new Random(order);
            var columnOrder = Enumerable.Range(0, n).ToArray();
            for (int i = n - 1; i > 0; i--)
            {
                int j = rnd.Next(i + 1);
                (columnOrder[i], columnOrder[j]) = (columnOrder[j], columnOrder[i]);
            }

            var groups = new int[n];
            // Greedy colouring in shuffled order: each column takes the lowest group index j that
            // no earlier-placed column in group j conflicts with, meaning they share no nonzero
            // row. Group numbers therefore run contiguously from 0, which SparseDifference relies
            // on when it takes max + 1 as the group count.
            for (int colIdx = 0; colIdx < n; colIdx++)
            {
                int i = columnOrder[colIdx];
                int j = 0;
                // Terminates because any j above all existing group indices has no members and so
                // is accepted.
                while (true)
                {
                    bool ok = true;
                    for (int otherColIdx = 0; otherColIdx < colIdx; otherColIdx++)
                    {
                        // groups is indexed by position in the shuffled order, so the column
                        // checked is columnOrder[otherColIdx], not otherColIdx.
                        if (groups[otherColIdx] == j)
                        {
                            bool overlap = false;
                            for (int row = 0; row < m; row++)
                            {
                                if (structureArr[row, i] == 1 && structureArr[row, columnOrder[otherColIdx]] == 1)
                                {
                                    overlap = true;
                                    break;
                                }
                            }
                            if (overlap)
                            {
                                ok = false;
                                break;
                            }
                        }
                    }
                    if (ok)
                    {
                        groups[colIdx] = j;
                        break;
                    }
                    j++;
                }
            }

            // Maps positions back to original column indices. For A = [[1,0,1],[0,1,0]] and an
            // unchanged order, column 0 gets 0, column 1 joins 0 (no shared row), and column 2
            // clashes with column 0 in row 0, giving [0, 0, 1].
            var result = new int[n];
            for (int i = 0; i < n; i++)
            {
                result[columnOrder[i]] = groups[i];
            }
            return result;
        }

        // convenience: accept double[,] array
        public static int[] GroupColumnsFromArray(double[,] structure, int order = 0)
        {
            var matrix = Matrix<double>.Build.DenseOfArray(structure);
            return GroupColumns(matrix, order);
        }



        // MapWrapper / worker creation (C# version)
        public delegate IEnumerable<double[]> MapFn(Func<double[], double[]> fun, IEnumerable<double[]> args);

        /// <summary>
        /// Returns a supplied MapFn unchanged. An int above 1 selects parallel evaluation with that
        /// many workers. Null, any other object, or an int of 1 or less gives sequential
        /// evaluation.
        /// </summary>
        public static MapFn MakeMapWrapper(object workers)
        {
            if (workers is MapFn f) return f;

            int nw = (workers is int wi) ? wi : 1;
            if (nw <= 1)
            {
                // The sequential map is a lazy Select, so the function runs only when the caller
                // enumerates it; callers call ToList for this.
                return (fun, args) => args.Select(fun);
            }
            else
            {
                return (fun, args) =>
                {
                    // Materialising args allows indexed access. Writing each result into its own
                    // slot keeps output order equal to input order under parallel execution.
                    var list = args.ToList();
                    var results = new double[list.Count][];
                    Parallel.For(0, list.Count, new ParallelOptions { MaxDegreeOfParallelism = nw }, i =>
                    {
                        results[i] = fun(list[i]);
                    });
                    return results;
                };
            }
        }
        // The main approx_derivative implementation (for 'f(x)' returning double[])
        // Returns either Matrix<double> or LinearOperator depending on asLinearOperator.
        public static (object jacObject, int fun_calls) ApproxDerivative(
                    Func<double[], double[]> fun,
                    double[] x0,
                    string method = "3-point",
                    double? relStep = null,
                    double[] absStep = null,
                    double[] f0 = null,
                    (double[], double[])? bounds = null,
                    (Matrix<double> A, int[] groups)? sparsity = null,
                    bool asLinearOperator = false,
                    object workers = null
                )
        {
            x0 = LinAlg.AtLeast1D(x0);
            // The default bounds are one-element infinite arrays, broadcast to full length by
            // PrepareBounds.
            var (lb, ub) = bounds ?? (new double[1] { double.NegativeInfinity }, new double[1] { double.PositiveInfinity });
            (lb, ub) = PrepareBounds((lb, ub), x0.Length);

            if (asLinearOperator)
            {
                for (int i = 0; i < x0.Length; i++)
                {
                    // Any finite bound on any variable rejects linear-operator mode, since the
                    // operator steps in arbitrary directions.
                    if (!double.IsInfinity(lb[i]) || !double.IsInfinity(ub[i]))
                        throw new ArgumentException("Bounds not supported when as_linear_operator is True.");
                }
            }

            var funWrapped = new FunWrapper(fun, x0, Array.Empty<object>(), null);

            double[] f0Arr;
            if (f0 == null)
            {
                f0Arr = funWrapped.Call(x0);
            }
            else
            {
                f0Arr = LinAlg.AtLeast1D(f0);
            }

            for (int i = 0; i < x0.Length; i++)
            {
                if (x0[i] < lb[i] || x0[i] > ub[i])
                    throw new ArgumentException("x0 violates bound constraints.");
            }

            int n = x0.Length;

            if (asLinearOperator)
            {
                if (!relStep.HasValue)
                {
                    EpsForMethod(0, 0, method);
                }
                if (method == "cs")
                {
                    throw new NotSupportedException("complex-step 'cs' jacobian is not supported in this C# port.");
                }
                double[] hArr = relStep == null ? ComputeAbsoluteStep(null, x0, f0Arr, method) : ComputeAbsoluteStep(null, x0, f0Arr, method);
                // No calls are counted here because the operator evaluates the function only when
                // its product is applied.
                var op = LinearOperatorDifference(funWrapped, x0, f0Arr, hArr, method);
                return (op, 0);
            }

            double[] h;
            if (absStep == null)
            {
                h = ComputeAbsoluteStep(relStep, x0, f0Arr, method);
            }
            else
            {
                var signLocal = new double[n];
                for (int i = 0; i < n; i++) signLocal[i] = x0[i] >= 0 ? 1 : -1;
                // The caller's absStep is cloned so replacing lost steps does not change it.
                h = (double[])absStep.Clone();
                for (int i = 0; i < n; i++)
                {
                    if (x0[i] + h[i] - x0[i] == 0)
                    {
                        // Same rounding fallback as in ComputeAbsoluteStep: a step that does not
                        // move x0[i] becomes the default eps-scaled step.
                        h[i] = EpsForMethod(0, 0, method) * signLocal[i] * Math.Max(1.0, Math.Abs(x0[i]));
                    }
                }
            }

            bool[] useOneSided;
            // "2-point" uses the 1-sided adjustment and "3-point" the 2-sided one, both with
            // numSteps 1. Other methods keep every one-sided flag false.
            if (method == "2-point")
            {
                (h, useOneSided) = AdjustSchemeToBounds(x0, h, 1, "1-sided", lb, ub);
            }
            else if (method == "3-point")
            {
                (h, useOneSided) = AdjustSchemeToBounds(x0, h, 1, "2-sided", lb, ub);
            }
            else
            {
                useOneSided = new bool[n]; // for cs
            }

            var map = MakeMapWrapper(workers);

            // The sparse path needs A and groups to agree: columns sharing a group must not share
            // a nonzero row, as GroupColumns guarantees.
            if (!sparsity.HasValue)
            {
                var (J, calls) = DenseDifference(funWrapped, x0, f0Arr, h, useOneSided, method, map);
                return (J, calls);
            }
            else
            {
                var (A, groups) = sparsity.Value;
                var (J, calls) = SparseDifference(funWrapped, x0, f0Arr, h, useOneSided, A, groups, method, map);
                return (J, calls);
            }
        }

        // Create LinearOperator described by matvec for 2-point / 3-point
        static LinearOperator LinearOperatorDifference(FunWrapper fun, double[] x0, double[] f0, double[] h, string method)
        {
            int m = f0.Length;
            int n = x0.Length;

            switch (method)
            {
                case "2-point":
                    {
                        // The 2-point operator moves x0 by a distance of ||h|| along p and divides
                        // by the scaled step, approximating J·p. With ||h|| = 5e-8 and p = (2, 0),
                        // e is 2.5e-8 and the function is evaluated at x0 + (5e-8, 0).
                        double multiplier = LinAlg.Norm2(h);
                        Func<double[], double[]> matvec = (double[] p) =>
                        {
                            // a zero direction gives a zero product
                            if (IsZero(p)) return new double[m];
                            // The IsZero check above keeps norm_p nonzero here.
                            double norm_p = LinAlg.Norm2(p);
                            double e = multiplier / norm_p;
                            var xnew = LinAlg.Add(x0, LinAlg.Mul(p, e));
                            var val = fun.Call(xnew);
                            var res = LinAlg.Sub(val, f0);
                            return LinAlg.Mul(res, 1.0 / e);
                        };
                        return new FuncLinearOperator(m, n, matvec, null);
                    }
                case "3-point":
                    {
                        // For 3-point, the two points x0 ± (e/2)p each lie ||h|| from x0, and
                        // their difference is divided by the full e.
                        double multiplier = 2 * LinAlg.Norm2(h);
                        Func<double[], double[]> matvec = (double[] p) =>
                        {
                            if (IsZero(p)) return new double[m];
                            double norm_p = LinAlg.Norm2(p);
                            double e = multiplier / norm_p;
                            var xnew1 = LinAlg.Sub(x0, LinAlg.Mul(p, e / 2.0));
                            var xnew2 = LinAlg.Add(x0, LinAlg.Mul(p, e / 2.0));
                            var f1 = fun.Call(xnew1);
                            var f2 = fun.Call(xnew2);
                            var diff = LinAlg.Sub(f2, f1);
                            return LinAlg.Mul(diff, 1.0 / e);
                        };
                        return new FuncLinearOperator(m, n, matvec, null);
                    }
                case "cs":
                    throw new NotSupportedException("complex-step 'cs' jacobian is not supported in this C# port.");
                default:
                    throw new InvalidOperationException("Never be here.");
            }
        }

        /// <summary>
        /// Uses exact comparison. It only guards the division by the norm of p; tiny nonzero
        /// directions still go through.
        /// </summary>
        private static bool IsZero(double[] p)
        {
            for (int i = 0; i < p.Length; i++) if (p[i] != 0.0) return false;
            return true;
        }

        /// <summary>
        /// Call uses only Fun. X0, Args and KwArgs are stored but do not affect evaluation.
        /// </summary>
        public class FunWrapper
        {
            public Func<double[], double[]> Fun;
            public double[] X0;
            public object[] Args;
            public Dictionary<string, object> KwArgs;

            public FunWrapper(Func<double[], double[]> fun, double[] x0, object[] args, Dictionary<string, object> kwargs)
            {
                this.Fun = fun;
                this.X0 = x0;
                this.Args = args;
                this.KwArgs = kwargs;
            }

            public double[] Call(double[] x)
            {
                return this.Fun(x);
            }

        }


        // Dense finite-difference: returns dense Jacobian (Matrix<double>)
        static (Matrix<double>, int) DenseDifference(FunWrapper fun, double[] x0, double[] f0, double[] h,
            bool[] useOneSided, string method, MapFn map)
        {
            int m = f0.Length;
            int n = x0.Length;
            int funCallCount = 0;

            // Filled one row per variable and transposed at the end, so the result has f0.Length
            // rows and x0.Length columns.
            var J_transposed = Matrix<double>.Build.Dense(n, m);
            double[][] results = null;

            if (method == "2-point")
            {
                var xs = new List<double[]>(n);
                for (int i = 0; i < n; i++)
                {
                    var xi = (double[])x0.Clone();
                    xi[i] = x0[i] + h[i];
                    xs.Add(xi);
                }
                // 2-point uses exactly n evaluations, each moving one coordinate.
                var fs = map(fun.Call, xs).ToList();
                funCallCount += n;

                results = new double[n][];
                for (int i = 0; i < n; i++)
                {
                    // Divides by the step actually taken after rounding, (x0 + h) - x0, rather
                    // than by h itself.
                    double dx = (x0[i] + h[i]) - x0[i];
                    var diff = LinAlg.Sub(fs[i], f0);
                    results[i] = LinAlg.Mul(diff, 1.0 / dx);
                }
            }
            else if (method == "3-point")
            {
                // two evaluation points per variable, stored pairwise
                var xs = new List<double[]>(2 * n);
                var useOneSidedLocal = new bool[n];
                Array.Copy(useOneSided, useOneSidedLocal, n);

                for (int i = 0; i < n; i++)
                {
                    var xiPlus = (double[])x0.Clone();
                    var xiMinus = (double[])x0.Clone();
                    if (useOneSided[i])
                    {
                        xiPlus[i] = x0[i] + h[i];
                        // The one-sided second-order rule needs x0 + h and x0 + 2h: f' is about
                        // (-3f0 + 4f(x+h) - f(x+2h)) / 2h. dx below equals the rounded 2h, the
                        // displacement from x0 to x0 + 2h. Read it together with the sparse branch.
                        xiMinus[i] = x0[i] + 2 * h[i];
                    }
                    else
                    {
                        // In the centered case xiPlus holds x0 - h and xiMinus holds x0 + h, so
                        // the subtraction at the later difference (f_minus - f_plus) yields f(x0 +
                        // h) - f(x0 - h).
                        xiPlus[i] = x0[i] - h[i];
                        xiMinus[i] = x0[i] + h[i];
                    }
                    xs.Add(xiPlus);
                    xs.Add(xiMinus);
                }
                var fs = map(fun.Call, xs).ToList();
                // 3-point always costs 2n evaluations, whether one-sided or centered.
                funCallCount += 2 * n;

                results = new double[n][];
                int fi = 0;
                for (int i = 0; i < n; i++)
                {
                    // Reads results in the same pairwise order in which the points were appended.
                    var f_plus = fs[fi++];
                    var f_minus = fs[fi++];
                    if (useOneSided[i])
                    {
                        double dx = (x0[i] + 2 * h[i]) - x0[i];
                        // f_diff = -3 * f0 + 4 * f_plus - f_minus  (element-wise)
                        var f_diff = new double[m];
                        for (int r = 0; r < m; r++)
                        {
                            f_diff[r] = -3.0 * f0[r] + 4.0 * f_plus[r] - f_minus[r];
                        }
                        results[i] = LinAlg.Mul(f_diff, 1.0 / dx);
                    }
                    else
                    {
                        // dx = (x0 + h_i) - (x0 - h_i)
                        double dx = (x0[i] + h[i]) - (x0[i] - h[i]);
                        var diff = LinAlg.Sub(f_minus, f_plus);
                        results[i] = LinAlg.Mul(diff, 1.0 / dx);
                    }
                }
            }
            else
            {
                throw new NotSupportedException("complex-step 'cs' jacobian is not supported in this C# port.");
            }

            // build J_transposed: each results[i] corresponds to column across rows (f(...) - f0)/dx
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    // Row i of the transposed matrix holds the derivatives of all outputs with
                    // respect to variable i.
                    J_transposed[i, j] = results[i][j];
                }
            }

            var J_as_matrix = J_transposed.Transpose();
            return (J_as_matrix, funCallCount);
        }


        // Sparse difference returning sparse matrix and function calls count
        static (Matrix<double>, int) SparseDifference(FunWrapper fun, double[] x0, double[] f0, double[] h,
            bool[] useOneSided, Matrix<double> structure, int[] groups, string method, MapFn map)
        {
            var grs = groups;

            var n = x0.Length;
            var m = f0.Length;
            // Group numbers must be contiguous from 0. An empty groups array makes Max throw
            // InvalidOperationException.
            var nGroups = grs.Max() + 1;
            var funCallCount = 0;
            // Entries outside the structure stay at their initial zero. The result is a dense
            // matrix whose zeros follow the supplied pattern.
            var J = (Matrix<double>.Build.Dense(f0.Length, x0.Length));
            if (method == "2-point")
            {
                var xsList = new List<double[]>();
                // Perturbs every column of a group at once. Since grouped columns share no nonzero
                // row, each row's change can be attributed to the single group column that is
                // structurally nonzero there.
                foreach (var e in GroupMasks())
                {
                    var x1 = (double[])x0.Clone();
                    for (int i = 0; i < n; i++)
                    {
                        if (e[i])
                        {
                            x1[i] = x0[i] + h[i] * ToDouble(e[i]);
                        }
                    }
                    xsList.Add(x1);
                }

                var evsTarget = xsList;
                // One evaluation per group, in group order. GroupMasks yields the same masks in
                // the same order on each pass, so evs[j] pairs with the j-th mask below.
                var evs = map(fun.Call, xsList).ToList();

                int j = 0;
                foreach (var e in GroupMasks())
                {
                    var ev = evsTarget[j];
                    var dx = new double[n];
                    for (int ii = 0; ii < n; ii++)
                        if (e[ii]) dx[ii] = ev[ii] - x0[ii];
                    var df = LinAlg.Sub(evs[j], f0);
                    funCallCount++;

                    var indices = new List<int>();
                    for (int k = 0; k < n; k++) if (e[k]) indices.Add(k);
                    var rowCol = new List<(int row, int col)>();
                    foreach (var colIdx in indices)
                    {
                        for (int rowIdx = 0; rowIdx < m; rowIdx++)
                        {
                            if (structure[rowIdx, colIdx] != 0)
                                rowCol.Add((rowIdx, colIdx));
                        }
                    }
                    var rows = rowCol.Select(t => t.row).ToArray();
                    var cols = rowCol.Select(t => t.col).ToArray();
                    for (int kk = 0; kk < rowCol.Count; kk++)
                    {
                        // Each structural entry is that row's function change divided by its
                        // column's own step.
                        J[rows[kk], cols[kk]] = df[rows[kk]] / dx[cols[kk]];
                    }
                    j++;
                }
            }
            else if (method == "3-point")
            {
                var xsList = new List<double[]>();
                foreach (var e in GroupMasks())
                {
                    var s = new double[n];
                    for (int i = 0; i < n; i++) s[i] = h[i] * ToDouble(e[i]);
                    var x1_i = (double[])x0.Clone();
                    var x2_i = (double[])x0.Clone();
                    for (int i = 0; i < n; i++)
                    {
                        // One-sided columns sample x0 + h and x0 + 2h; centered columns sample x0
                        // - h and x0 + h. Columns outside the group keep x0 in both points.
                        if (useOneSided[i] && e[i])
                        {
                            x1_i[i] = x1_i[i] + s[i];
                            x2_i[i] = x2_i[i] + 2.0 * s[i];
                        }
                        else if (!useOneSided[i] && e[i])
                        {
                            x1_i[i] = x1_i[i] - s[i];
                            x2_i[i] = x2_i[i] + s[i];
                        }
                    }
                    xsList.Add(x1_i);
                    xsList.Add(x2_i);
                }

                var xsTargets = new List<double[]>();
                foreach (var e in GroupMasks())
                {
                    xsTargets.Add(null);
                    xsTargets.Add(null);
                }

                var evs = map(fun.Call, xsList).ToList();

                for (int groupIdx = 0; groupIdx * 2 < evs.Count; groupIdx++)
                {
                    var e = GroupMasks().ElementAt(groupIdx);
                    var ev1 = evs[groupIdx * 2];
                    var ev2 = evs[groupIdx * 2 + 1];

                    // Holds the divisor per column, the rounded distance between the two samples
                    // or from x0 to x0 + 2h, which is about 2h in both cases.
                    var x1_i = new double[n];
                    for (int i = 0; i < n; i++)
                    {
                        if (useOneSided[i] && e[i])
                            x1_i[i] = (x0[i] + 2.0 * h[i]) - x0[i];
                        else if (!useOneSided[i] && e[i])
                            x1_i[i] = (x0[i] + h[i]) - (x0[i] - h[i]);
                    }

                    // Two evaluations are counted per group.
                    funCallCount += 2;

                    var indices = new List<int>();
                    for (int k = 0; k < n; k++) if (e[k]) indices.Add(k);
                    var rowCol = new List<(int row, int col)>();
                    foreach (var colIdx in indices)
                    {
                        for (int rowIdx = 0; rowIdx < m; rowIdx++)
                        {
                            if (structure[rowIdx, colIdx] != 0)
                                rowCol.Add((rowIdx, colIdx));
                        }
                    }

                    // For each entry in rowCol, compute the finite difference:
                    double[] tmp = new double[m];
                    for (int tIdx = 0; tIdx < rowCol.Count; tIdx++)
                    { 
                        var (rowIdx, colIdx) = rowCol[tIdx];
                        if (useOneSided[colIdx])
                        {
                            // Second-order one-sided rule using f0, f(x0 + h) and f(x0 + 2h).
                            tmp[rowIdx] = -3.0 * f0[rowIdx] + 4.0 * ev1[rowIdx] - ev2[rowIdx];
                        }
                        else
                        {
                            // Centered difference f(x0 + h) - f(x0 - h).
                            tmp[rowIdx] = ev2[rowIdx] - ev1[rowIdx];
                        }

                        J[rowIdx, colIdx] = tmp[rowIdx] / x1_i[colIdx];
                    }

                }
            }
            else
            {
                var xsList = new List<double[]>();
                foreach (var e in GroupMasks())
                {
                    var x1 = (double[])x0.Clone();
                    for (int i = 0; i < n; i++)
                    {
                        if (e[i])
                        {
                            x1[i] = x0[i] + h[i] * ToDouble(e[i]);
                        }
                    }
                    xsList.Add(x1);
                }

                // For any other method, the group points are still evaluated through map before
                // the exception is thrown.
                var evs = map(fun.Call, xsList).ToList();

                if (nGroups > 0)
                    throw new NotSupportedException("complex-step 'cs' jacobian is not supported in this C# port.");
            }

            return (J, funCallCount);

            // A local iterator over nGroups, n and grs that builds fresh masks on each
            // enumeration. Every loop above re-enumerates it and depends on the order 0..nGroups-1
            // being stable.
            System.Collections.Generic.IEnumerable<bool[]> GroupMasks()
            {
                for (int g = 0; g < nGroups; g++)
                {
                    var groupMask = new bool[n];
                    for (int i = 0; i < n; i++)
                        if (grs[i] == g) groupMask[i] = true;
                    yield return groupMask;
                }
            }
        }

        /// <summary>
        /// Converts a mask entry into a 0/1 multiplier for the step.
        /// </summary>
        static double ToDouble(bool b) => b ? 1.0 : 0.0;
    }
}
