/*
 * Solves nonlinear least-squares problems. LeastSquares checks and normalizes the caller's
 * options, wraps the residual function and its Jacobian in a VectorFunction, evaluates both once
 * at the starting point, and then hands off to Trf.Solve or Dogbox.Solve, or to CallMinpack
 * (around Lm.Solve) for method 'lm'. Robust losses come from ConstructLossFunction, which squares
 * and scales the residuals by f_scale and passes them to one of the rho evaluators in
 * ImplementedLosses or to a user callable. The checks (PrepareBounds, CheckTolerance, CheckXScale,
 * CheckJacSparsity) must run before the solver call, because the solvers only see their normalized
 * outputs. Each solver's status is finally turned into a message through TerminationMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace ScipyLeastSquares
{
    internal static class LeastSquaresSolver
    {
        /// <summary>
        /// The double machine epsilon. CheckTolerance compares every tolerance against it, and the
        /// 'E2' format in its messages prints it as 2.22E-016.
        /// </summary>
        public static readonly double EPS = 2.220446049250313e-16;

        /// <summary>
        /// Keyed by the common status codes that results carry. LeastSquares looks up result.status
        /// here, so a solver returning a code outside -2..4 makes the indexer throw
        /// KeyNotFoundException. Only codes above 0 count as success.
        /// </summary>
        public static readonly Dictionary<int, string> TerminationMessages = new Dictionary<int, string>
        {
            { -2, "Stopped because `callback` function raised `StopIteration` or returned `True`" },
            { -1, "Improper input parameters status returned from `leastsq`" },
            { 0, "The maximum number of function evaluations is exceeded." },
            { 1, "`gtol` termination condition is satisfied." },
            { 2, "`ftol` termination condition is satisfied." },
            { 3, "`xtol` termination condition is satisfied." },
            { 4, "Both `ftol` and `xtol` termination conditions are satisfied." }
        };

        /// <summary>
        /// Maps the info code returned by Lm.Solve to a key of TerminationMessages. For example, 4
        /// becomes 1 (the gtol message), 5 becomes 0 (evaluation limit), and 0 becomes -1 (improper
        /// input). Any other code throws in CallMinpack.
        /// </summary>
        public static readonly Dictionary<int, int> FromMinpackToCommon = new Dictionary<int, int>
        {
            { 0, -1 }, { 1, 2 }, { 2, 3 }, { 3, 4 }, { 4, 1 }, { 5, 0 }
        };

        /// <summary>
        /// Valid loss names and their evaluators. "linear" maps to null because
        /// ConstructLossFunction returns before looking it up. The key set is also used to validate
        /// string losses and to build the error message that lists them.
        /// </summary>
        public static readonly Dictionary<string, Action<double[], double[][], bool>> ImplementedLosses = new Dictionary<string, Action<double[], double[][], bool>>
        {
            { "linear", null },
            { "huber", Huber },
            { "soft_l1", SoftL1 },
            { "cauchy", Cauchy },
            { "arctan", Arctan }
        };

        /// <summary>
        /// Bundles every argument of LeastSquares(Options). In that overload, null jac, method,
        /// tolerances and loss are replaced by their defaults, while f_scale, verbose and the
        /// remaining fields are used as they are.
        /// </summary>
        public class Options
    {
        public Func<double[], double[]> fun;
        public double[] x0;
        public object jac = "2-point";
        public object bounds;
        public string method = "trf";
        public double? ftol = 1e-8;
        public double? xtol = 1e-8;
        public double? gtol = 1e-8;
        public object x_scale;
        public object loss = "linear";
        public double f_scale = 1.0;
        public double? diff_step;
        public string tr_solver;
        public Dictionary<string, object> tr_options;
        public object jac_sparsity;
        public int? max_nfev;
        public int verbose = 0;
        public object[] args;
        public Dictionary<string, object> kwargs;
        public Delegate callback;
        public object workers;
    }

    /// <summary>
    /// Each loss evaluator fills rho[0][i] with the loss value at z[i], and rho[1][i] and rho[2][i]
    /// with its first and second derivatives with respect to z. When costOnly is true, only rho[0]
    /// is written. Callers must supply rho with three rows of at least z.Length entries.
    /// </summary>
    public static void Huber(double[] z, double[][] rho, bool costOnly)
        {
            int n = z.Length;
            for (int i = 0; i < n; i++)
            {
                // Quadratic branch up to z = 1 and square-root growth above it. The two branches
                // meet at z = 1, where both give 1. For z = 4 the values are 3, 0.5 and -0.0625.
                if (z[i] <= 1.0)
                {
                    rho[0][i] = z[i];
                    if (!costOnly)
                    {
                        rho[1][i] = 1.0;
                        rho[2][i] = 0.0;
                    }
                }
                else
                {
                    rho[0][i] = 2.0 * Math.Sqrt(z[i]) - 1.0;
                    if (!costOnly)
                    {
                        rho[1][i] = Math.Pow(z[i], -0.5);
                        rho[2][i] = -0.5 * Math.Pow(z[i], -1.5);
                    }
                }
            }
        }

        public static void SoftL1(double[] z, double[][] rho, bool costOnly)
        {
            int n = z.Length;
            for (int i = 0; i < n; i++)
            {
                // With t = 1 + z, z = 3 gives t = 4, so the value is 2, the first derivative is
                // 0.5 and the second is -0.0625. A z below -1 would make t negative and yield NaN.
                double t = 1.0 + z[i];
                rho[0][i] = 2.0 * (Math.Sqrt(t) - 1.0);
                if (!costOnly)
                {
                    rho[1][i] = Math.Pow(t, -0.5);
                    rho[2][i] = -0.5 * Math.Pow(t, -1.5);
                }
            }
        }

        public static void Cauchy(double[] z, double[][] rho, bool costOnly)
        {
            int n = z.Length;
            for (int i = 0; i < n; i++)
            {
                // For z = 1 this gives ln 2, a first derivative of 0.5 and a second derivative of
                // -0.25.
                rho[0][i] = Math.Log(1.0 + z[i]);
                if (!costOnly)
                {
                    double t = 1.0 + z[i];
                    rho[1][i] = 1.0 / t;
                    rho[2][i] = -1.0 / (t * t);
                }
            }
        }

        public static void Arctan(double[] z, double[][] rho, bool costOnly)
        {
            int n = z.Length;
            for (int i = 0; i < n; i++)
            {
                // Unlike the others, the derivatives here use z squared: at z = 1, t = 2, giving
                // atan(1), 0.5 and -0.5.
                rho[0][i] = Math.Atan(z[i]);
                if (!costOnly)
                {
                    double t = 1.0 + z[i] * z[i];
                    rho[1][i] = 1.0 / t;
                    rho[2][i] = -2.0 * z[i] / (t * t);
                }
            }
        }

        /// <summary>Returns null for the linear loss; otherwise a scaled loss evaluator.</summary>
        public static Func<double[], double[][]> ConstructLossFunction(int m, object loss, double fScale)
        {
            // The linear loss yields null, and callers fall back to 0.5·f·f for the cost.
            if (loss is string && (string)loss == "linear")
            {
                return null;
            }

            // An unknown name throws KeyNotFoundException here. LeastSquares checks names against
            // ImplementedLosses before calling.
            if (loss is string sl)
            {
                var lf = ImplementedLosses[sl];
                // The three rho rows are allocated once and captured, so every call of the
                // returned function overwrites and returns the same arrays. A caller that keeps a
                // previous result must copy it before the next evaluation.
                var rho = new double[3][];
                for (int i = 0; i < 3; i++) rho[i] = new double[m];
                return (double[] f) =>
                {
                    double[] z = new double[m];
                    // Scaling by c = fScale gives z = (f/c)². After the evaluator runs, the value
                    // is multiplied by c² and the second derivative divided by c², while the first
                    // derivative stays unchanged, because d/d(f²) of c²·ρ(f²/c²) is ρ′. Example
                    // with c = 2 and f = 4 under huber: z = 4, so the value is 3·4 = 12 and the
                    // second derivative is -0.0625/4 = -0.015625.
                    for (int i = 0; i < m; i++) z[i] = (f[i] / fScale) * (f[i] / fScale);
                    lf(z, rho, false);
                    double s = fScale * fScale;
                    for (int i = 0; i < m; i++) rho[0][i] *= s;
                    for (int i = 0; i < m; i++) rho[2][i] /= s;
                    return rho;
                };
            }

            // custom callable
            var callable = (Func<double[], double[][]>)loss;
            return (double[] f) =>
            {
                double[] z = new double[m];
                for (int i = 0; i < m; i++) z[i] = (f[i] / fScale) * (f[i] / fScale);
                var r = callable(z);
                double s = fScale * fScale;
                for (int i = 0; i < m; i++) r[0][i] *= s;
                for (int i = 0; i < m; i++) r[2][i] /= s;
                return r;
            };
        }

        /// <summary>
        /// Cost is half the sum of the rho values. The lf passed in has scaling already applied by
        /// ConstructLossFunction, so f here is the raw residual vector.
        /// </summary>
        public static double LossCostOnly(Func<double[], double[][]> lf, double[] f)
        {
            var rho = lf(f);
            return 0.5 * rho[0].Sum();
        }

        /// <summary>
        /// A one-element lb or ub is broadcast to n entries through Common.Fill. Arrays of any
        /// other length are returned as they are and left to the shape check in LeastSquares.
        /// </summary>
        public static (double[], double[]) PrepareBounds((double[] lb, double[] ub) bounds, int n)
        {
            double[] lb = bounds.lb;
            double[] ub = bounds.ub;
            if (lb.Length == 1)
            {
                double[] expanded = new double[n];
                Common.Fill(expanded, lb[0]);
                lb = expanded;
            }
            if (ub.Length == 1)
            {
                double[] expanded = new double[n];
                Common.Fill(expanded, ub[0]);
                ub = expanded;
            }
            return (lb, ub);
        }

        public static (double, double, double) CheckTolerance(double? ftol, double? xtol, double? gtol, string method)
        {
            // A null tolerance becomes 0.0 without a warning; only explicit values below EPS
            // trigger the stderr warning.
            double check(double? tol, string name)
            {
                if (tol == null) return 0.0;
                double t = tol.Value;
                if (t < EPS) Console.Error.WriteLine($"Setting `{name}` below the machine epsilon ({EPS:E2}) effectively disables the corresponding termination condition.");
                return t;
            }
            double ftolV = check(ftol, "ftol");
            double xtolV = check(xtol, "xtol");
            double gtolV = check(gtol, "gtol");
            // 'lm' requires all three tolerances to be at least EPS, so a null tolerance (0.0) is
            // rejected there. Other methods only need one of them. For example, ftol = null with
            // xtol = gtol = 1e-8 passes for 'trf' but throws for 'lm'.
            if (method == "lm")
            {
                if (ftolV < EPS || xtolV < EPS || gtolV < EPS)
                {
                    throw new ArgumentException($"All tolerances must be higher than machine epsilon ({EPS:E2}) for method 'lm'.");
                }
            }
            if (ftolV < EPS && xtolV < EPS && gtolV < EPS)
            {
                throw new ArgumentException($"At least one of the tolerances must be higher than machine epsilon ({EPS:E2}).");
            }
            return (ftolV, xtolV, gtolV);
        }

        public static object CheckXScale(object xScale, double[] x0, string method)
        {
            // A null scale means 'jac' for 'lm' and a uniform 1.0 for every other method. The
            // result is always either the string "jac" or a double[] of length x0.Length.
            if (xScale == null)
            {
                if (method == "lm") return "jac";
                xScale = 1.0;
            }
            if (xScale is string && (string)xScale == "jac")
            {
                return xScale;
            }
            if (xScale is double d)
            {
                var result = new double[x0.Length];
                Common.Fill(result, d);
                return result;
            }
            if (xScale is double[] arr)
            {
                bool ok = true;
                for (int i = 0; i < arr.Length; i++)
                {
                    // Zero, negative, NaN and infinite entries are all rejected before the length
                    // is examined.
                    if (!Common.double_IsFinite(arr[i]) || arr[i] <= 0.0) { ok = false; break; }
                }
                if (!ok) throw new ArgumentException("`x_scale` must be 'jac' or array_like with positive numbers.");
                if (arr.Length == 1)
                {
                    var result = new double[x0.Length];
                    Common.Fill(result, arr[0]);
                    return result;
                }
                if (arr.Length != x0.Length)
                {
                    throw new ArgumentException("Inconsistent shapes between `x_scale` and `x0`.");
                }
                return arr;
            }
            throw new ArgumentException("`x_scale` must be 'jac' or array_like with positive numbers.");
        }

        /// <summary>Check validity of jac_sparsity and compute its column groups.</summary>
        public static (Matrix<double>, int[])? CheckJacSparsity(object jacSparsity, int m, int n)
        {
            // Returns null when no sparsity is given; otherwise it returns the structure matrix
            // with the column groups computed by NumDiff.GroupColumns. Only Matrix<double> and
            // double[,] are accepted.
            if (jacSparsity == null) return null;
            Matrix<double> s;
            if (jacSparsity is Matrix<double> md) s = md;
            else if (jacSparsity is double[,] arr) s = Matrix<double>.Build.DenseOfArray(arr);
            else throw new ArgumentException("unsupported jac_sparsity");
            if (s.RowCount != m || s.ColumnCount != n)
            {
                throw new ArgumentException("`jac_sparsity` has wrong shape.");
            }
            return (s, NumDiff.GroupColumns(s, 0));
        }

        /// <summary>Runs method 'lm' and builds its result.</summary>
        public static OptimizeResult CallMinpack(Func<double[], double[]> fun,
            Func<double[], object> jac, double[] x0,
            double ftol, double xtol, double gtol, int? maxNfev, object xScale, object jacMethod)
        {
            int n = x0.Length;
            double[] scaleParam = null;
            // The scale passed to Lm.Solve is the reciprocal of x_scale: [2, 0.5] becomes [0.5,
            // 2]. 'jac' leaves it null, and any other value also leaves it null.
            if (xScale is double[] sd)
            {
                scaleParam = new double[n];
                for (int i = 0; i < n; i++) scaleParam[i] = 1.0 / sd[i];
            }
            else if (xScale is string && (string)xScale == "jac")
            {
                scaleParam = null;
            }

            // The default evaluation limit is 100 per variable, so n = 3 gives 300.
            int nfev = maxNfev ?? (100 * n);
            var (x, jacX, nFev, nJev, infoCode) = Lm.Solve(fun, jac, x0, ftol, xtol, gtol,
                nfev, scaleParam);

            // The Jacobian is evaluated again at the returned x. The second element returned by
            // Lm.Solve is treated as the residual vector: it is used for the cost 0.5·f·f, for the
            // gradient J^T·f and as result.fun.
            object jOut = jac(x);
            double cost = 0.5 * LinAlg.Dot(jacX, jacX);
            var gMinpack = LinAlg.JRMatVec(jOut, jacX);
            double optimality = LinAlg.NormInf(gMinpack);
            // A Jacobian evaluation count is reported only when jac was a delegate; for
            // finite-difference strings, njev is null.
            int? foundNjev = (jacMethod is Delegate) ? nJev : (int?)null;
            int gstatus = FromMinpackToCommon[infoCode];
            return new OptimizeResult
            {
                x = x,
                cost = cost,
                fun = jacX,
                jac = jOut,
                grad = gMinpack,
                optimality = optimality,
                active_mask = new int[n],
                nfev = nFev,
                njev = foundNjev,
                status = gstatus
            };
        }

        public static OptimizeResult LeastSquares(
            Func<double[], double[]> fun,
            double[] x0,
            object jac = null,
            object bounds = null,
            string method = "trf",
            double? ftol = 1e-8,
            double? xtol = 1e-8,
            double? gtol = 1e-8,
            object xScale = null,
            object loss = null,
            double fScale = 1.0,
            double? diffStep = null,
            string trSolver = null,
            Dictionary<string, object> trOptions = null,
            object jacSparsity = null,
            int? maxNfev = null,
            int verbose = 0,
            object[] args = null,
            Dictionary<string, object> kwargs = null,
            Delegate callback = null,
            object workers = null)
        {
            // Null jac and loss are replaced by their defaults before being forwarded. The Options
            // overload repeats these defaults and also applies defaults for method and the
            // tolerances.
            if (jac == null) jac = "2-point";
            if (loss == null) loss = "linear";
            return LeastSquares(new LeastSquaresSolver.Options
            {
                fun = fun,
                x0 = x0,
                jac = jac,
                bounds = bounds,
                method = method,
                ftol = ftol,
                xtol = xtol,
                gtol = gtol,
                x_scale = xScale,
                loss = loss,
                f_scale = fScale,
                diff_step = diffStep,
                tr_solver = trSolver,
                tr_options = trOptions,
                jac_sparsity = jacSparsity,
                max_nfev = maxNfev,
                verbose = verbose,
                args = args,
                kwargs = kwargs,
                callback = callback,
                workers = workers
            });
        }

        public static OptimizeResult LeastSquares(LeastSquaresSolver.Options opt)
        {
            Func<double[], double[]> fun = opt.fun;
            // x0 is cloned so that later reassignment or adjustment by MakeStrictlyFeasible never
            // touches the caller's array. A null opt.x0 throws here.
            double[] x0 = (double[])opt.x0.Clone();
            object jac = opt.jac ?? "2-point";
            string method = opt.method ?? "trf";
            double? ftol = opt.ftol ?? 1e-8;
            double? xtol = opt.xtol ?? 1e-8;
            double? gtol = opt.gtol ?? 1e-8;
            object xScale = opt.x_scale;
            object loss = opt.loss ?? "linear";
            double fScale = opt.f_scale;
            double? diffStep = opt.diff_step;
            string trSolver = opt.tr_solver;
            Dictionary<string, object> trOptions = opt.tr_options;
            object jacSparsity = opt.jac_sparsity;
            int? maxNfev = opt.max_nfev;
            int verbose = opt.verbose;
            Delegate callback = opt.callback;
            object workers = opt.workers;
            object[] args = opt.args;
            Dictionary<string, object> kwargs = opt.kwargs;

            // Option checks run before any call to fun, so invalid settings fail without
            // evaluating the residuals.
            if (method != "trf" && method != "dogbox" && method != "lm")
            {
                throw new ArgumentException("`method` must be 'trf', 'dogbox' or 'lm'.");
            }
            if ((jac is string) && !FdMethods.IsFd((string)jac))
            {
                throw new ArgumentException("`jac` must be '2-point', '3-point', 'cs' or callable.");
            }
            // The string 'cs' passes the IsFd check above but is then rejected, so only '2-point'
            // and '3-point' reach the finite-difference path.
            if (jac is string && (string)jac == "cs")
            {
                throw new NotSupportedException("complex-step 'cs' jacobian is not supported in this C# port.");
            }
            if (trSolver != null && trSolver != "exact" && trSolver != "lsmr")
            {
                throw new ArgumentException("`tr_solver` must be None, 'exact' or 'lsmr'.");
            }
            if (loss is string && !ImplementedLosses.ContainsKey((string)loss))
            {
                throw new ArgumentException("`loss` must be one of " + string.Join(", ", ImplementedLosses.Keys) + " or a callable.");
            }
            if (method == "lm" && !(loss is string sl && sl == "linear"))
            {
                throw new ArgumentException("method='lm' supports only 'linear' loss function.");
            }
            if (verbose != 0 && verbose != 1 && verbose != 2)
            {
                throw new ArgumentException("`verbose` must be in [0, 1, 2].");
            }
            if (maxNfev != null && maxNfev <= 0)
            {
                throw new ArgumentException("`max_nfev` must be None or positive integer.");
            }

            x0 = LinAlg.AtLeast1D(x0);

            double[] lb, ub;
            // Bounds objects are cloned, (lb, ub) tuples are broadcast through PrepareBounds, and
            // null gives unbounded infinities. Any other bounds object throws.
            if (opt.bounds is Bounds bo)
            {
                lb = (double[])bo.lb.Clone();
                ub = (double[])bo.ub.Clone();
            }
            else if (opt.bounds is ValueTuple<double[], double[]> tup)
            {
                var expanded = PrepareBounds(tup, x0.Length);
                lb = expanded.Item1;
                ub = expanded.Item2;
            }
            else if (opt.bounds == null)
            {
                lb = new double[x0.Length];
                Common.Fill(lb, double.NegativeInfinity);
                ub = new double[x0.Length];
                Common.Fill(ub, double.PositiveInfinity);
            }
            else
            {
                throw new ArgumentException("`bounds` must be a Bounds, a (lb, ub) tuple, or null.");
            }

            // For 'lm', any finite lower or upper bound is rejected.
            if (method == "lm")
            {
                for (int i = 0; i < x0.Length; i++)
                {
                    if (lb[i] != double.NegativeInfinity || ub[i] != double.PositiveInfinity)
                        throw new ArgumentException("Method 'lm' doesn't support bounds.");
                }
            }
            if (lb.Length != x0.Length || ub.Length != x0.Length)
            {
                throw new ArgumentException("Inconsistent shapes between bounds and `x0`.");
            }
            for (int i = 0; i < x0.Length; i++)
            {
                // Equal bounds are rejected too, so a variable cannot be fixed by setting lb equal
                // to ub.
                if (lb[i] >= ub[i])
                {
                    throw new ArgumentException("Each lower bound must be strictly less than each upper bound.");
                }
            }
            if (!Common.InBounds(x0, lb, ub))
            {
                throw new ArgumentException("Initial guess is outside of provided bounds");
            }

            // These run after the bounds checks and return normalized values: xScale becomes "jac"
            // or a length-n array, and null tolerances become 0.0.
            xScale = CheckXScale(xScale, x0, method);
            var tol = CheckTolerance(ftol, xtol, gtol, method);
            double ftolV = tol.Item1, xtolV = tol.Item2, gtolV = tol.Item3;

            // Only 'trf' passes x0 through MakeStrictlyFeasible, with 1e-10. Because this happens
            // before VectorFunction is built, f0 and J0 below are computed at the adjusted point.
            if (method == "trf")
            {
                x0 = Common.MakeStrictlyFeasible(x0, lb, ub, 1e-10);
            }

            if (trOptions == null) trOptions = new Dictionary<string, object>();

            // Closures remove `args` from calls.
            Func<double[], double[]> funClosure = (double[] x) => fun(ApplyArgs(x, args, kwargs));
            // Only a Func<double[], object> is wrapped; a callable jac of any other delegate type
            // leaves jacClosure null.
            Func<double[], object> jacClosure = null;
            if (jac is Func<double[], object> jfun)
            {
                jacClosure = (double[] x) => jfun(ApplyArgs(x, args, kwargs));
            }

            FdOptions fdOptions = null;
            // Finite-difference settings are built only for string jac values. The differencing
            // step is limited by the same lb and ub, and a given sparsity pattern is
            // column-grouped for it.
            if (jac is string)
            {
                fdOptions = new FdOptions
                {
                    method = (string)jac,
                    relStep = diffStep,
                    bounds = (lb, ub),
                    workers = workers
                };
                if (jacSparsity != null)
                {
                    var s = ExtractStructure(jacSparsity);
                    fdOptions.sparsity = (s, NumDiff.GroupColumns(s, 0));
                }
            }
            object jacFun = (jac is string) ? jac : (object)jacClosure;

            var funWrapped = new VectorFunction(funClosure, x0, jacFun, fdOptions);
            // The single evaluation at x0 supplies f0 and J0, which Trf and Dogbox receive
            // directly. m is taken from this evaluation, so the residual length is fixed by the
            // first call.
            double[] f0 = funWrapped.Fun(x0);
            object J0 = funWrapped.Jac(x0);

            if (!LinAlg.AllFinite(f0))
            {
                throw new ArgumentException("Residuals are not finite in the initial point.");
            }

            int n = x0.Length;
            int m = f0.Length;
            if (method == "lm" && m < n)
            {
                throw new ArgumentException("Method 'lm' doesn't work when the number of residuals is less than the number of variables.");
            }
            if (jacSparsity != null && method != "lm")
            {
                CheckJacSparsity(jacSparsity, m, n);
            }

            Func<double[], double[][]> lossFunction = ConstructLossFunction(m, loss, fScale);
            double initialCost;
            // A custom loss is called once here to check its output shape (three rows, with row 0
            // of length m), and its cost is taken directly. Built-in losses go through
            // LossCostOnly, and linear loss uses 0.5·f0·f0. initialCost is used only in the
            // verbose summary.
            if (loss is Func<double[], double[][]>)
            {
                var rhoCheck = lossFunction(f0);
                if (rhoCheck.Length != 3 || rhoCheck[0].Length != m)
                {
                    throw new ArgumentException("The return value of `loss` callable has wrong shape.");
                }
                initialCost = 0.5 * rhoCheck[0].Sum();
            }
            else if (lossFunction != null)
            {
                initialCost = LossCostOnly(lossFunction, f0);
            }
            else
            {
                initialCost = 0.5 * LinAlg.Dot(f0, f0);
            }

            if (jac is string)
            {
                if (method == "lm")
                {
                    if (jacSparsity != null)
                    {
                        throw new ArgumentException("method='lm' does not support `jac_sparsity`.");
                    }
                }
                else if (jacSparsity != null && trSolver == "exact")
                {
                    throw new ArgumentException("tr_solver='exact' is incompatible with `jac_sparsity`.");
                }
            }
            // The Jacobian must be m by n. For example, with 5 residuals and 2 variables, a 5×3
            // result throws with expected (5, 2) and actual (5, 3).
            var jshape = LinAlg.JShape(J0);
            int gotM = jshape.Item1, gotN = jshape.Item2;
            if (gotM != m || gotN != n)
            {
                throw new ArgumentException(string.Format(
                    "The return value of `jac` has wrong shape: expected ({0}, {1}), actual ({2}, {3}).", m, n, gotM, gotN));
            }

            // Only dense matrices and LinearOperator are allowed, and a LinearOperator excludes
            // 'lm', the 'exact' solver and x_scale='jac'.
            if (!(J0 is Matrix<double>) && !(J0 is LinearOperator))
            {
                throw new ArgumentException("unsupported jacobian type");
            }
            if (!(J0 is Matrix<double>))
            {
                if (method == "lm")
                {
                    throw new ArgumentException("method='lm' works only with dense Jacobian matrices.");
                }
                if (trSolver == "exact")
                {
                    throw new ArgumentException("tr_solver='exact' works only with dense Jacobian matrices.");
                }
            }
            bool jacScaleRequested = (xScale is string) && (string)xScale == "jac";
            if (J0 is LinearOperator && jacScaleRequested)
            {
                throw new ArgumentException("x_scale='jac' can't be used when `jac` returns LinearOperator.");
            }
            // When no solver is given, 'exact' is chosen for a dense Jacobian without sparsity and
            // 'lsmr' otherwise.
            if (trSolver == null)
            {
                if (J0 is Matrix<double> && jacSparsity == null)
                {
                    trSolver = "exact";
                }
                else
                {
                    trSolver = "lsmr";
                }
            }

            var wrappedCallback = Callbacks.WrapCallback(callback);

            OptimizeResult result;
            if (method == "lm")
            {
                // For 'lm', the callback is reported on stderr and not passed on.
                if (callback != null)
                {
                    Console.Error.WriteLine("Callback function specified, but not supported with `lm` method.");
                }
                result = CallMinpack(funWrapped.Fun, funWrapped.Jac,
                    x0, ftolV, xtolV, gtolV, maxNfev, xScale, jac);
            }
            else if (method == "trf")
            {
                // Trf receives a copy of trOptions, so any changes it makes never reach the
                // caller's dictionary.
                result = Trf.Solve(funWrapped.Fun, funWrapped.Jac,
                    x0, f0, J0, lb, ub,
                    ftolV, xtolV, gtolV, maxNfev, xScale,
                    lossFunction, trSolver, CopyDict(trOptions), verbose, wrappedCallback);
            }
            else
            {
                // For dogbox, 'regularize' is removed from a copy, so the caller's dictionary
                // keeps it. In every other case the dictionary is passed on without copying.
                if (trSolver == "lsmr" && trOptions.ContainsKey("regularize"))
                {
                    Console.Error.WriteLine("The keyword 'regularize' in `tr_options` is not relevant for 'dogbox' method.");
                    trOptions = CopyDict(trOptions);
                    trOptions.Remove("regularize");
                }
                result = Dogbox.Solve(funWrapped.Fun, funWrapped.Jac,
                    x0, f0, J0, lb, ub,
                    ftolV, xtolV, gtolV, maxNfev, xScale,
                    lossFunction, trSolver, trOptions, verbose, wrappedCallback);
            }

            // Statuses 0, -1 and -2 (evaluation limit, improper input, callback stop) give success
            // = false.
            result.message = TerminationMessages[result.status];
            result.success = result.status > 0;
            // At verbose 1 or 2, the termination message and a summary line with the initial and
            // final costs are printed to stdout.
            if (verbose >= 1)
            {
                Console.WriteLine(result.message);
                Console.WriteLine($"Function evaluations {result.nfev}, initial cost {initialCost:E4}, " +
                                  $"final cost {result.cost:E4}, first-order optimality {result.optimality:E2}.");
            }
            return result;
        }

        // ------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------

        /// <summary>Applies the `args`/`kwargs` extras to the residual; args/kwargs are unused here.</summary>
        private static double[] ApplyArgs(double[] x, object[] args, Dictionary<string, object> kwargs)
        {
            return x;
        }

        /// <summary>Shallow copy of a dictionary.</summary>
        private static Dictionary<string, object> CopyDict(Dictionary<string, object> d)
        {
            // Keys are copied into a new dictionary, but values are shared with the original, so
            // mutable values are not duplicated.
            var result = new Dictionary<string, object>();
            foreach (var kv in d) result[kv.Key] = kv.Value;
            return result;
        }

        /// <summary>Extracts a 0/1 coloring matrix from a sparsity object.</summary>
        private static Matrix<double> ExtractStructure(object jacSparsity)
        {
            // Accepts the same two forms as CheckJacSparsity and throws on any other type.
            if (jacSparsity is Matrix<double> md) return md;
            if (jacSparsity is double[,] arr) return Matrix<double>.Build.DenseOfArray(arr);
            throw new ArgumentException("unsupported jac_sparsity");
        }
    }
}
