/*
 * Minimizes a sum of squared residuals, or of their robust loss values, with each variable kept
 * inside its bounds, using a dogleg method in a rectangular trust region. Solve runs the outer
 * loop: it marks variables that sit on a bound with the gradient pushing outward as active, and
 * stops on a small projected gradient or when the evaluation cap is reached. Otherwise it builds a
 * Gauss-Newton step for the free variables, either by SVD of the dense Jacobian or by Lsmr on the
 * operator from LsmrOperator. An inner loop then calls DoglegStep and adjusts the radius Delta
 * until the cost drops, the cap is reached or a termination test fires. An accepted step snaps hit
 * variables onto their bounds and re-evaluates the Jacobian, gradient and scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace ScipyLeastSquares
{
    /// <summary>
    /// port of dogbox.py: dogleg steps in a rectangular trust region, with variables that sit
    /// on a bound and are pushed against it kept out of the step (the active set).
    /// </summary>
    internal static class Dogbox
    {
        // --- lsmr_operator: J * diag(d) with the active columns zeroed ---
        private static LinearOperator LsmrOperator(LinearOperator Jop, double[] d, bool[] activeSet)
        {
            // Both directions apply the same operator, J times diag(d) with the active components
            // dropped, so the forward product and the adjoint that Lsmr uses agree.
            return new FuncLinearOperator(Jop.M, Jop.N,
                v =>
                {
                    // Scales v by d one component at a time, then clears the active components
                    // before J is applied.
                    var vFree = LinAlg.Mul(v, d);
                    for (int i = 0; i < vFree.Length; i++) if (activeSet[i]) vFree[i] = 0;
                    return Jop.MatVec(vFree);
                },
                v =>
                {
                    var r = LinAlg.Mul(d, Jop.RMatVec(v));
                    for (int i = 0; i < r.Length; i++) if (activeSet[i]) r[i] = 0;
                    return r;
                });
        }

        // --- dogleg_step: the dogleg path inside the intersection of trust region and bounds ---
        private static (double[], int[], bool) DoglegStep(double[] x, double[] newtonStep, double[] g, double a, double b,
            double[] trBounds, double[] lb, double[] ub)
        {
            // Turns the bounds into offsets from x and intersects them with the box [-trBounds,
            // trBounds]. Example: x=0.5, lb=0, ub=1, trBound=0.2 gives -0.2..0.2, with trL and trU
            // true and origL and origU false. When both limits are equal, both flags are set.
            int n = x.Length;
            double[] lbTotal = new double[n], ubTotal = new double[n];
            bool[] origL = new bool[n], origU = new bool[n], trL = new bool[n], trU = new bool[n];
            for (int i = 0; i < n; i++)
            {
                double lbCentered = lb[i] - x[i], ubCentered = ub[i] - x[i];
                lbTotal[i] = Math.Max(lbCentered, -trBounds[i]);
                ubTotal[i] = Math.Min(ubCentered, trBounds[i]);
                origL[i] = lbTotal[i] == lbCentered;
                origU[i] = ubTotal[i] == ubCentered;
                trL[i] = lbTotal[i] == -trBounds[i];
                trU[i] = ubTotal[i] == trBounds[i];
            }

            int[] boundHits = new int[n];
            // A Newton step inside the combined box is taken whole, with no bound hits and no
            // trust-region hit.
            if (Common.InBounds(newtonStep, lbTotal, ubTotal))
                return (newtonStep, boundHits, false);

            // Finds the largest multiple of -g, starting from zero, that stays inside the combined
            // box. The Cauchy point is the minimizer of the model on that interval.
            double toBounds = Common.StepSizeToBound(new double[n], LinAlg.Mul(g, -1), lbTotal, ubTotal).Item1;
            // MinimizeQuadratic1d gives (argmin, min); the Cauchy step runs along -g.
            double cauchyT = Common.MinimizeQuadratic1d(a, b, 0, toBounds).Item1;
            double[] cauchyStep = LinAlg.Mul(g, -cauchyT);
            // Walks from the Cauchy point toward the Newton point until the first face of the
            // combined box; hits is -1 for a lower face and +1 for an upper face.
            double[] stepDiff = LinAlg.Sub(newtonStep, cauchyStep);
            var (stepSize, hits) = Common.StepSizeToBound(cauchyStep, stepDiff, lbTotal, ubTotal);
            bool trHit = false;
            for (int i = 0; i < n; i++)
            {
                // Only hits on the variables' own bounds go into boundHits, because only those
                // place a variable on a bound. Hits on trust-region faces set trHit, which is
                // passed to the radius update.
                if (hits[i] < 0 && origL[i]) boundHits[i] = -1;
                if (hits[i] > 0 && origU[i]) boundHits[i] = 1;
                if ((hits[i] < 0 && trL[i]) || (hits[i] > 0 && trU[i])) trHit = true;
            }
            return (LinAlg.AddMul(cauchyStep, stepSize, stepDiff), boundHits, trHit);
        }

        // --- dogbox ---
        public static OptimizeResult Solve(
            Func<double[], double[]> fun, Func<double[], object> jac, double[] x0, double[] f0, object J0,
            double[] lb, double[] ub, double ftol, double xtol, double gtol, int? maxNfevOpt,
            object xScale, Func<double[], double[][]> lossFunction, string trSolver,
            Dictionary<string, object> trOptions, int verbose, Func<OptimizeResult, bool?> callback = null)
        {
            int n = x0.Length;
            // f_true keeps the raw residuals for the returned fun and the callback, since a robust
            // loss replaces f with a scaled version.
            double[] f = (double[])f0.Clone();
            double[] f_true = (double[])f.Clone();
            int nfev = 1;
            object J = J0;
            int njev = 1;

            double cost;
            // With a loss, the cost is half the sum of rho[0]. J and f are swapped for the scaled
            // pair returned by ScaleForRobustLossFunction, and that pair feeds the gradient and
            // every step.
            if (lossFunction != null)
            {
                var rho = lossFunction(f);
                cost = 0.5 * rho[0].Sum();
                var jinf = Common.ScaleForRobustLossFunction(J, f, rho);
                J = jinf.Item1; f = jinf.Item2;
            }
            else cost = 0.5 * LinAlg.Dot(f, f);

            double[] g = Common.ComputeGrad(J, f);

            // xScale is either the string "jac" or is cast to double[].
            bool jacScale = xScale is string sxs && sxs == "jac";
            double[] scale, scaleInv;
            if (jacScale)
            {
                (scale, scaleInv) = Common.ComputeJacScale(J, null);
            }
            else
            {
                scale = (double[])xScale;
                scaleInv = scale.Select(v => 1.0 / v).ToArray();
            }

            // The initial radius is the infinity norm of x0 divided by scale. Example: x0=(2,-6),
            // scale=(1,2) gives (2,-3), so Delta=3. An all-zero x0 gives 0, which is replaced by
            // 1.
            double Delta = LinAlg.NormInf(LinAlg.Mul(x0, scaleInv));
            if (Delta == 0) Delta = 1.0;

            // -1 marks a lower bound, +1 an upper bound and 0 the interior; when lb equals ub the
            // lower side is tested first.
            int[] onBound = new int[n];
            for (int i = 0; i < n; i++)
            {
                if (x0[i] == lb[i]) onBound[i] = -1;
                else if (x0[i] == ub[i]) onBound[i] = 1;
            }

            double[] x = (double[])x0.Clone();
            double[] step = new double[n];
            // The evaluation cap defaults to 100 per variable; nfev already counts the evaluation
            // of f0.
            int nfevCap = maxNfevOpt ?? n * 100;
            // The LSMR tolerances come from trOptions, default 1e-6, and are used only when
            // trSolver is not "exact".
            double lsmrAtol = trOptions.ContainsKey("atol") ? Convert.ToDouble(trOptions["atol"]) : 1e-6;
            double lsmrBtol = trOptions.ContainsKey("btol") ? Convert.ToDouble(trOptions["btol"]) : 1e-6;
            int? status = null;
            int iter = 0;
            double? stepNorm = null, actualRed = null;
            double gNorm;
            double[] gFull;

            if (verbose == 2) Common.PrintHeaderNonlinear();

            while (true)
            {
                // A variable is active when it lies on a bound and the gradient pushes it outward.
                bool[] activeSet = new bool[n];
                // Example: onBound=-1 with g=3 gives -3<0, so the variable is active because the
                // descent direction -g leaves through its lower bound. With g=-3 it stays free.
                for (int i = 0; i < n; i++) activeSet[i] = onBound[i] * g[i] < 0;
                int[] freeSet = Enumerable.Range(0, n).Where(i => !activeSet[i]).ToArray();
                double[] gFree = freeSet.Select(i => g[i]).ToArray();
                // gFull keeps the unprojected gradient for the result. g is then zeroed in place,
                // so gNorm and the LSMR-path model use the projected gradient.
                gFull = (double[])g.Clone();
                for (int i = 0; i < n; i++) if (activeSet[i]) g[i] = 0;
                gNorm = LinAlg.NormInf(g);
                if (gNorm < gtol) status = 1;

                if (verbose == 2)
                    Common.PrintIterationNonlinear(iter, nfev, cost, actualRed, stepNorm, gNorm);

                // The loop exits only here, after the row for this iteration has been printed, or
                // through the callback halt.
                if (status != null || nfev == nfevCap) break;

                double[] xFree = freeSet.Select(i => x[i]).ToArray();
                double[] lbFree = freeSet.Select(i => lb[i]).ToArray();
                double[] ubFree = freeSet.Select(i => ub[i]).ToArray();
                double[] scaleFree = freeSet.Select(i => scale[i]).ToArray();

                // (Gauss-)Newton step and the quadratic model along -g for the Cauchy step.
                double[] newtonStep;
                double a, b;
                Matrix<double> JFree = null;
                LinearOperator Jop = null;
                // The exact path copies the free columns into a dense matrix and solves JFree s =
                // -f in the least-squares sense by SVD.
                if (trSolver == "exact")
                {
                    var Jd = (Matrix<double>)J;
                    JFree = Matrix<double>.Build.Dense(Jd.RowCount, freeSet.Length, (r, c) => Jd[r, freeSet[c]]);
                    newtonStep = JFree.Svd(true).Solve(Vector<double>.Build.DenseOfArray(LinAlg.Mul(f, -1))).ToArray();
                    (a, b) = Common.BuildQuadratic1d(JFree, gFree, LinAlg.Mul(gFree, -1));
                }
                else
                {
                    Jop = LinearOperatorMix.AsLinearOperator(J);
                    // The operator is J·diag(scale), so its solution y maps back to a step through
                    // s = scale·y. Negating it gives the Newton step toward J s = -f, restricted
                    // to the free indices.
                    double[] lsmrStep = Lsmr.Solve(LsmrOperator(Jop, scale, activeSet), f, 0, lsmrAtol, lsmrBtol).x;
                    newtonStep = freeSet.Select(i => -lsmrStep[i] * scale[i]).ToArray();
                    (a, b) = Common.BuildQuadratic1d(Jop, g, LinAlg.Mul(g, -1));
                }

                // Starting at -1 forces at least one trial step while evaluations remain.
                double actualReduction = -1;
                double costNew = cost;
                double[] xNew = null, fNew = null;
                int[] onBoundFree = null;
                while (actualReduction <= 0 && nfev < nfevCap)
                {
                    // The trust region is a box whose half-width for each free variable is scale
                    // times Delta.
                    double[] trBounds = LinAlg.Mul(scaleFree, Delta);
                    var (stepFree, hitsFree, trHit) = DoglegStep(xFree, newtonStep, gFree, a, b, trBounds, lbFree, ubFree);
                    onBoundFree = hitsFree;
                    step = new double[n];
                    // Active variables keep a zero step in the full-length vector.
                    for (int k = 0; k < freeSet.Length; k++) step[freeSet[k]] = stepFree[k];

                    // The predicted reduction is the negated change of the quadratic model: free
                    // parts on the exact path, full vectors on the LSMR path.
                    double predictedReduction = trSolver == "exact"
                        ? -Common.EvaluateQuadratic(JFree, gFree, stepFree)
                        : -Common.EvaluateQuadratic(Jop, g, step);

                    // Clipping keeps the new point fully within the bounds.
                    xNew = LinAlg.Min(LinAlg.Max(LinAlg.Add(x, step), lb), ub);
                    fNew = fun(xNew);
                    nfev++;

                    double stepHNorm = LinAlg.NormInf(LinAlg.Mul(step, scaleInv));
                    // Non-finite residuals shrink Delta to a quarter of the scaled step length and
                    // retry. The evaluation is still counted and the cost is unchanged.
                    if (!LinAlg.AllFinite(fNew))
                    {
                        Delta = 0.25 * stepHNorm;
                        continue;
                    }

                    if (lossFunction != null) costNew = 0.5 * lossFunction(fNew)[0].Sum();
                    else costNew = 0.5 * LinAlg.Dot(fNew, fNew);
                    actualReduction = cost - costNew;

                    var tr = Common.UpdateTrRadius(Delta, actualReduction, predictedReduction, stepHNorm, trHit);
                    Delta = tr.Item1;
                    stepNorm = LinAlg.Norm2(step);
                    // A non-null status ends the inner loop. A step that reduced the cost is still
                    // accepted below, and the outer loop then stops at its status check.
                    var term = Common.CheckTermination(actualReduction, cost, stepNorm.Value, LinAlg.Norm2(x), tr.Item2, ftol, xtol);
                    if (term != null) { status = term; break; }
                }

                // Without a reduction, which happens only when the cap ends the inner loop, x is
                // kept and the step and reduction are reported as 0.
                if (actualReduction > 0)
                {
                    // Only free variables get new bound flags; active variables stay on their
                    // bounds.
                    for (int k = 0; k < freeSet.Length; k++) onBound[freeSet[k]] = onBoundFree[k];
                    x = xNew;
                    // Variables that hit a bound are set exactly onto it.
                    for (int i = 0; i < n; i++)
                    {
                        // Snapping makes x[i] exactly equal to the bound, so the equality-based
                        // onBound and active-set logic stays consistent.
                        if (onBound[i] == -1) x[i] = lb[i];
                        else if (onBound[i] == 1) x[i] = ub[i];
                    }
                    f = fNew;
                    f_true = (double[])f.Clone();
                    cost = costNew;
                    // The Jacobian is re-evaluated only after an accepted step, so njev counts
                    // accepted iterations plus one.
                    J = jac(x);
                    njev++;
                    if (lossFunction != null)
                    {
                        var ji = Common.ScaleForRobustLossFunction(J, f, lossFunction(f));
                        J = ji.Item1; f = ji.Item2;
                    }
                    g = Common.ComputeGrad(J, f);
                    if (jacScale)
                    {
                        (scale, scaleInv) = Common.ComputeJacScale(J, scaleInv);
                    }
                }
                else { stepNorm = 0; actualReduction = 0; }
                iter++;
                // The callback sees x, the raw residuals, the iteration count, nfev and the cost;
                // a true return sets status -2 and stops.
                if (callback != null) { var r = new OptimizeResult { x = x, fun = f_true, nit = iter, nfev = nfev }; r["cost"] = cost; if (Callbacks.CallCallbackMaybeHalt(callback, r)) { status = -2; break; } }
                actualRed = actualReduction;
            }
            // A null status here means only the evaluation cap ended the loop.
            if (status == null) status = 0;
            return new OptimizeResult { x = x, cost = cost, fun = f_true, jac = J, grad = gFull,
                optimality = gNorm, active_mask = onBound, nfev = nfev, njev = njev, status = status.Value };
        }
    }
}
