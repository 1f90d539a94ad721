/*
 * Minimizes half the sum of squared, optionally loss-transformed, residuals with a trust-region
 * reflective method, with or without box bounds on the variables. Solve picks the bounded or the
 * unbounded loop. Each loop keeps x, the raw residuals, the possibly loss-scaled residuals and
 * Jacobian, the gradient, the variable scaling and the radius Delta across iterations. Every outer
 * iteration builds a scaled linear model, either by a thin SVD ("exact") or by an Lsmr solve
 * reduced to a two-dimensional subspace. An inner loop then proposes steps, shrinking or growing
 * Delta, until the cost drops or the evaluation budget runs out. In the bounded loop SelectStep
 * turns each proposed step into one that stays inside the bounds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ScipyLeastSquares
{
    internal static class Trf
    {
        // port of trf.py trf (dispatch)
        public static OptimizeResult Solve(
            Func<double[], double[]> fun, Func<double[], object> jac, double[] x0, double[] f0, object J0,
            double[] lb, double[] ub, double ftol, double xtol, double gtol, int? maxNfevOpt,
            object xScale, Func<double[], double[][]> lossFunction, string trSolver,
            Dictionary<string, object> trOptions, int verbose, Func<OptimizeResult, bool?> callback = null)
        {
            // Only when every lower bound is -inf and every upper bound is +inf is the unbounded
            // loop used; empty bound arrays also count as unbounded, and a single finite bound
            // sends the problem to TrfBounds. ub is indexed with lb's length, so the two arrays
            // must match in size.
            bool allInf = true;
            for (int i = 0; i < lb.Length; i++)
                if (lb[i] != double.NegativeInfinity || ub[i] != double.PositiveInfinity) { allInf = false; break; }
            if (allInf)
                return TrfNoBounds(fun, jac, x0, f0, J0, ftol, xtol, gtol, maxNfevOpt, xScale, lossFunction,
                    trSolver, trOptions, verbose, callback);
            return TrfBounds(fun, jac, x0, f0, J0, lb, ub, ftol, xtol, gtol, maxNfevOpt, xScale,
                lossFunction, trSolver, trOptions, verbose, callback);
        }

        // --- select_step (trf.py) ---
        public static (double[], double[], double) SelectStep(
            double[] x, object Jh, double[] diagH, double[] gh, double[] p, double[] ph, double[] d,
            double Delta, double[] lb, double[] ub, double theta)
        {
            // Returns (step in original variables, step in scaled variables, predicted cost
            // reduction). If the full step stays within bounds it is returned unchanged. Otherwise
            // three candidates are compared by model value: the step truncated at the first bound
            // and shortened by theta, the best point along the direction reflected off that bound,
            // and the best Cauchy step along -gh. p and ph are scaled in place, so the caller's
            // arrays change.
            if (Common.InBounds(LinAlg.Add(x, p), lb, ub))
            {
                double pred = Common.EvaluateQuadratic(Jh, gh, ph, diagH);
                return (p, ph, -pred);
            }
            // alpha is the fraction of p that reaches the nearest bound, and hits marks the
            // components that reach a bound; flipping those components of the scaled step gives
            // the reflected direction.
            var (alpha, hits) = Common.StepSizeToBound(x, p, lb, ub);
            double[] p_h = (double[])ph.Clone();
            for (int i = 0; i < p_h.Length; i++) if (hits[i] != 0) p_h[i] *= -1;
            double[] p_d = LinAlg.Mul(d, p_h);

            for (int i = 0; i < p.Length; i++) p[i] *= alpha;
            for (int i = 0; i < ph.Length; i++) ph[i] *= alpha;
            // x_on is the point on the bound where the reflection starts, and ph, now scaled by
            // alpha, is the part already travelled. The reflected direction may only run until it
            // leaves the trust region (Da_h) or reaches another bound (Da_d).
            double[] x_on = LinAlg.Add(x, p);
            double Da_h = Common.IntersectTrustRegion(ph, p_h, Delta).Item2;
            double Da_d = Common.StepSizeToBound(x_on, p_d, lb, ub).Item1;

            // The reflected step length is searched in [alpha_h, alpha_h_1]. The upper end stays
            // theta short of a second bound when that bound is the limit. Example: theta 0.995,
            // alpha 0.5, Da_h 2 and Da_d 3 give [0.00125, 2]; if Da_d were 2, the upper end would
            // be 1.99. A nonpositive Da yields the empty interval [0, -1].
            double Da = Math.Min(Da_h, Da_d);
            double alpha_h, alpha_h_1;
            if (Da > 0)
            {
                alpha_h = (1 - theta) * alpha / Da;
                alpha_h_1 = Da_d == Da ? theta * Da_d : Da_h;
            }
            else { alpha_h = 0; alpha_h_1 = -1; }

            double t;
            // When the interval is empty, the reflected candidate is disabled by giving it an
            // infinite model value.
            if (alpha_h_1 >= alpha_h)
            {
                var (c0, c1, c2) = Common.BuildQuadratic1dWithS0(Jh, gh, p_h, diagH, ph);
                var (sign, minValue) = Common.MinimizeQuadratic1d(c0, c1, alpha_h, alpha_h_1, c2);
                // The reflected step is the already-travelled scaled part plus the reflected
                // direction scaled by the first value returned for the interval; p_d is its
                // original-variable form.
                for (int i = 0; i < p_h.Length; i++) p_h[i] = p_h[i] * sign + ph[i];
                p_d = LinAlg.Mul(d, p_h);
                t = minValue;
            }
            else t = double.PositiveInfinity;

            // Shrinking the truncated step by theta keeps it strictly inside the bounds instead of
            // exactly on one.
            for (int i = 0; i < p.Length; i++) p[i] *= theta;
            for (int i = 0; i < ph.Length; i++) ph[i] *= theta;

            double pred_h = Common.EvaluateQuadratic(Jh, gh, ph, diagH);

            // cauchy direction
            double[] a_h = LinAlg.Mul(gh, -1);
            double[] a_d = LinAlg.Mul(d, a_h);
            // The Cauchy step along -gh may go as far as the trust-region edge, or to theta times
            // the distance to the nearest bound when that is closer.
            double Da_cy = Delta / LinAlg.Norm2(a_h);
            double hits_cy = Common.StepSizeToBound(x, a_d, lb, ub).Item1;
            double ac = hits_cy < Da_cy ? theta * hits_cy : Da_cy;
            var (c0cy, c1cy) = Common.BuildQuadratic1d(Jh, gh, a_h, diagH);
            var (signCy, t_cy) = Common.MinimizeQuadratic1d(c0cy, c1cy, 0, ac, 0);
            for (int i = 0; i < a_h.Length; i++) a_h[i] *= signCy;
            for (int i = 0; i < a_d.Length; i++) a_d[i] *= signCy;

            // Model values are negative for reductions, so the smallest one wins. Ties do not
            // count as wins, and the Cauchy step is returned whenever neither earlier candidate is
            // strictly smallest.
            if (pred_h < t && pred_h < t_cy)
                return (p, ph, -pred_h);
            if (t < pred_h && t < t_cy)
                return (p_d, p_h, -t);
            return (a_d, a_h, -t_cy);
        }

        // --- trf_bounds ---
        public static OptimizeResult TrfBounds(
            Func<double[], double[]> fun, Func<double[], object> jac, double[] x0, double[] f0, object J0,
            double[] lb, double[] ub, double ftol, double xtol, double gtol, int? maxNfevOpt,
            object xScale, Func<double[], double[][]> lossFunction, string trSolver,
            Dictionary<string, object> trOptions, int verbose, Func<OptimizeResult, bool?> callback = null)
        {
            // nfev and njev start at 1 to count the f0 and J0 supplied by the caller.
            int n = x0.Length;
            double[] x = (double[])x0.Clone();
            double[] f = (double[])f0.Clone();
            // f_true keeps the raw residuals for the result and the callback, while f may be
            // replaced by loss-scaled residuals below.
            double[] f_true = (double[])f.Clone();
            int nfev = 1;
            object J = J0;
            int njev = 1;
            var (m, _) = LinAlg.JShape(J);
            int mres = m;

            double[][] rhoBox;
            double cost;
            // With a loss function, the cost is half the sum of its first output row, and J and f
            // are rescaled so the later linear algebra treats the robust problem as ordinary least
            // squares.
            if (lossFunction != null)
            {
                rhoBox = lossFunction(f);
                cost = 0.5 * rhoBox[0].Sum();
                var jinf = Common.ScaleForRobustLossFunction(J, f, rhoBox);
                J = jinf.Item1; f = jinf.Item2;
            }
            else { rhoBox = null; cost = 0.5 * LinAlg.Dot(f, f); }

            double[] g = Common.ComputeGrad(J, f);

            // xScale is either the string jac, meaning the scales are recomputed from the
            // Jacobian, or an array of per-variable values whose reciprocals form scale.
            bool jacScale = xScale is string s && s == "jac";
            double[] scaleInv, scale;
            if (jacScale)
            {
                var js = Common.ComputeJacScale(J, null);
                scaleInv = js.Item1; scale = js.Item2;
            }
            else
            {
                double[] sv = (double[])xScale;
                scaleInv = sv;
                scale = new double[sv.Length];
                for (int i = 0; i < sv.Length; i++) scale[i] = 1.0 / sv[i];
            }
            // The scaling vector v comes from the bounds and the gradient; its components where dv
            // is nonzero are multiplied by scale. The initial radius is the norm of x0 times scale
            // over sqrt(v), and a zero radius (for example, x0 all zeros) falls back to 1.
            var cl = Common.CLScalingVector(x, g, lb, ub);
            double[] v = cl.Item1, dv = cl.Item2;
            for (int i = 0; i < n; i++) if (dv[i] != 0) v[i] *= scale[i];
            double Delta = LinAlg.Norm2(DivSqrt(x0, scale, v));
            if (Delta == 0) Delta = 1;

            double optimality = LinAlg.NormInf(Pmul(g, v));

            // aug is the right-hand side of the augmented least-squares system: the residuals on
            // top, and n zeros below that are never overwritten.
            double[] aug = new double[mres + n];
            Matrix<double> Jaug = null;
            // The exact solver reuses one (m+n) by n matrix. Its upper block and lower diagonal
            // are overwritten each iteration, and the off-diagonal lower entries stay zero.
            if (trSolver == "exact") Jaug = LinAlg.Dense(mres + n, n);
            double alpha = 0;
            bool regularize = true;
            // The regularize option is read and then removed from trOptions, so the caller's
            // dictionary is changed.
            if (trSolver == "lsmr")
            {
                regularize = trOptions.ContainsKey("regularize") ? Convert.ToBoolean(trOptions["regularize"]) : true;
                trOptions.Remove("regularize");
            }
            // Without an explicit cap, the evaluation budget is 100 per variable, for example 300
            // for three variables.
            int nfevCap = maxNfevOpt ?? x0.Length * 100;
            int? status = null;
            int iter = 0;
            double? stepNorm = null, actualRed = null;

            if (verbose == 2) Common.PrintHeaderNonlinear();

            object Jh = null;
            double[] uf = null, svals = null, qtr = null;
            Matrix<double> VH = null, RtR = null, VM = null;
            double[] d = null, s_ = null;

            while (true)
            {
                // The scaling is recomputed at the current x on each pass, because it depends on
                // the bounds and the gradient at that point. The first-order measure is the
                // infinity norm of g times v.
                var cl2 = Common.CLScalingVector(x, g, lb, ub);
                double[] vv = cl2.Item1, dvv = cl2.Item2;
                optimality = LinAlg.NormInf(Pmul(g, vv));
                if (optimality < gtol) status = 1;

                if (verbose == 2)
                    Common.PrintIterationNonlinear(iter, nfev, cost, actualRed, stepNorm, optimality);

                // A status set inside the previous inner loop takes effect here, after that step
                // was accepted and optimality was refreshed. The budget check uses equality
                // because nfev rises by exactly one per evaluation.
                if (status != null || nfev == nfevCap) break;

                double[] dd = (double[])vv.Clone();
                for (int i = 0; i < n; i++) if (dvv[i] != 0) dd[i] *= scale[i];
                d = new double[n];
                // d rescales the variables into the scaled space. s_ holds the diagonal term that
                // is added to the quadratic part of the model.
                for (int i = 0; i < n; i++) d[i] = Math.Sqrt(dd[i]) * scaleInv[i];
                double[] ss = new double[n];
                for (int i = 0; i < n; i++) ss[i] = g[i] * dvv[i] * scaleInv[i];
                s_ = ss;

                double[] gH = LinAlg.Mul(d, g);

                for (int i = 0; i < mres; i++) aug[i] = f[i];
                if (trSolver == "exact")
                {
                    // The augmented matrix [J diag(d); diag(sqrt|s_|)] is factored by a thin SVD.
                    // uf is aug projected on the left singular vectors, and Jh keeps the upper
                    // block for model evaluation in SelectStep.
                    Matrix<double> upper = LinAlg.ScaleColumns((Matrix<double>)J, d); // J * diag(d)
                    Jaug.SetSubMatrix(0, 0, upper);
                    for (int i = 0; i < n; i++) Jaug[mres + i, i] = Math.Sqrt(Math.Abs(s_[i]));
                    // SVD thin
                    LinAlg.SvdThin(Jaug, out var U, out var sArr, out var Vt);
                    VH = Vt.Transpose();
                    svals = sArr;
                    uf = U.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(aug)).ToArray();
                    Jh = Jaug.SubMatrix(0, mres, 0, n);
                }
                else
                {
                    Jh = Common.RightMultipliedOperator(J, d);
                    if (regularize)
                    {
                        // alpha comes from minimizing the model along -gH up to the trust-region
                        // edge; the negated minimum divided by Delta squared gives a
                        // regularization that grows with the reduction reachable within the
                        // radius.
                        var q = Common.BuildQuadratic1d(Jh, gH, LinAlg.Mul(gH, -1), s_);
                        (double, double) q01 = (q.Item1, q.Item2);
                        double newtonStep = Delta / LinAlg.Norm2(gH);
                        double value = Common.MinimizeQuadratic1d(q01.Item1, q01.Item2, 0, newtonStep, 0).Item2;
                        alpha = -value / (Delta * Delta);
                    }
                    // The regularized system adds sqrt(s_ + alpha) as a diagonal block, with
                    // negative sums clamped to zero. Its Lsmr solution and gH span the
                    // two-dimensional subspace where the step is then sought.
                    LinearOperator augOp = Common.RegularizedLsqOperator(Jh, SqrtDiag(LinAlg.Add(s_, alpha)));
                    double[] pGn = Lsmr.Solve(augOp, aug, 0, 1e-6, 1e-6, 1e8, null, false, null).x;
                    VM = LinAlg.VStackTwoColumns(gH, pGn);
                    LinAlg.QrEconomic(VM, out Matrix<double> Qm, out Matrix<double> Rm);
                    VM = Qm;
                    Matrix<double> JhV = LinAlg.JMatMat(Jh, VM);
                    // RtR is the model's quadratic form restricted to the orthonormal columns of
                    // VM: (Jh V)^T (Jh V) plus V^T diag(s_) V, added entry by entry. qtr is the
                    // gradient in the same basis.
                    RtR = JhV.TransposeThisAndMultiply(JhV);
                    int cols = VM.ColumnCount;
                    for (int k1 = 0; k1 < cols; k1++)
                    {
                        for (int k = 0; k < cols; k++)
                        {
                            double sum = 0;
                            for (int ii = 0; ii < VM.RowCount; ii++) sum += VM[ii, k1] * s_[ii] * VM[ii, k];
                            RtR[k1, k] = RtR[k1, k] + sum;
                        }
                    }
                    qtr = VM.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(gH)).ToArray();
                }

                // theta is at least 0.995 and approaches 1 as optimality falls (for example,
                // optimality 0.001 gives 0.999), so steps stop ever closer to the bounds near
                // convergence.
                double theta = Math.Max(0.995, 1 - optimality);
                double actualReduction = -1;
                double[] xNew = null, fNew = null;
                double minModelFunc = cost;
                // Steps are retried with an updated radius until one lowers the cost or the budget
                // is spent. The alpha returned by the exact solver carries into the next try.
                while (actualReduction <= 0 && nfev < nfevCap)
                {
                    double[] p_h; double pred_reduction;
                    if (trSolver == "exact")
                    {
                        var r = Common.SolveLsqTrustRegion(n, mres, uf, svals, VH, Delta, alpha, 0.01, 10);
                        p_h = r.Item1; alpha = r.Item2;
                    }
                    else
                    {
                        double[] pHatIter = Common.SolveTrustRegion2d(RtR, qtr, Delta).Item1;
                        p_h = LinAlg.JMatVec(VM, pHatIter);
                    }

                    double[] p_ = LinAlg.Mul(d, p_h);
                    var ss2 = SelectStep(x, Jh, s_, gH, p_, p_h, d, Delta, lb, ub, theta);
                    double[] xOnB = ss2.Item1; double[] pStepB = ss2.Item2; pred_reduction = ss2.Item3;
                    // The selected step is moved strictly inside the bounds before the residuals
                    // are evaluated.
                    xNew = Common.MakeStrictlyFeasible(LinAlg.Add(x, xOnB), lb, ub, 0);
                    fNew = fun(xNew);
                    nfev++;
                    double stepHNorm = LinAlg.Norm2(pStepB);
                    // Non-finite residuals count as an evaluation but cannot be compared. The
                    // radius becomes a quarter of the scaled step length and the step is
                    // recomputed.
                    if (!LinAlg.AllFinite(fNew))
                    {
                        Delta = 0.25 * stepHNorm;
                        continue;
                    }
                    if (lossFunction != null)
                        minModelFunc = LossCostOnly(lossFunction, fNew);
                    else minModelFunc = 0.5 * LinAlg.Dot(fNew, fNew);
                    actualReduction = cost - minModelFunc;
                    // The radius update is told whether the step used more than 95% of the radius.
                    // It also returns the ratio of actual to predicted reduction, which feeds the
                    // termination test.
                    var tr = Common.UpdateTrRadius(Delta, actualReduction, pred_reduction, stepHNorm, stepHNorm > 0.95 * Delta);
                    double DeltaNew = tr.Item1, ratio = tr.Item2;
                    stepNorm = LinAlg.Norm2(xOnB);
                    var term = Common.CheckTermination(actualReduction, cost, stepNorm.Value, LinAlg.Norm2(x), ratio, ftol, xtol);
                    if (term != null) { status = term; break; }
                    // Scaling alpha by the radius ratio keeps the regularization in step with the
                    // new radius; for example, halving Delta doubles alpha.
                    alpha *= Delta / DeltaNew;
                    Delta = DeltaNew;
                }
                // Only a cost decrease moves x. The Jacobian is then re-evaluated and rescaled for
                // the loss, and with jac scaling the previous scale is passed to ComputeJacScale.
                if (actualReduction > 0)
                {
                    x = xNew;
                    f = fNew;
                    f_true = (double[])f.Clone();
                    cost = minModelFunc;
                    J = jac(x);
                    njev++;
                    if (lossFunction != null)
                    {
                        var r = lossFunction(f);
                        var ji = Common.ScaleForRobustLossFunction(J, f, r);
                        J = ji.Item1; f = ji.Item2;
                    }
                    g = Common.ComputeGrad(J, f);
                    if (jacScale)
                    {
                        var js = Common.ComputeJacScale(J, scale);
                        scaleInv = js.Item1; scale = js.Item2;
                    }
                }
                else { stepNorm = 0; actualRed = 0; }
                // A halting callback sets status -2 and ends the loop; the callback sees the raw
                // residuals and the current cost.
                iter++;
                if (callback != null) { var r = new OptimizeResult { x = x, fun = f_true, nit = iter, nfev = nfev }; r["cost"] = cost; if (Callbacks.CallCallbackMaybeHalt(callback, r)) { status = -2; break; } }
                actualRed = actualReduction > 0 ? actualReduction : 0;
            }
            // A null status here means the budget ran out, which is reported as status 0. The
            // active mask marks variables within xtol of a bound.
            if (status == null) status = 0;
            var activeMask = Common.FindActiveConstraints(x, lb, ub, xtol);
            return new OptimizeResult { x = x, cost = cost, fun = f_true, jac = J, grad = g,
                optimality = optimality, active_mask = activeMask, nfev = nfev, njev = njev, status = status.Value };
        }

        // --- trf_no_bounds ---
        public static OptimizeResult TrfNoBounds(
            Func<double[], double[]> fun, Func<double[], object> jac, double[] x0, double[] f0, object J0,
            double ftol, double xtol, double gtol, int? maxNfevOpt, object xScale,
            Func<double[], double[][]> lossFunction, string trSolver,
            Dictionary<string, object> trOptions, int verbose, Func<OptimizeResult, bool?> callback = null)
        {
            // This has the same outer and inner loop structure as TrfBounds, but without
            // reflection or feasibility projection. d is fixed to the inverse scale, and
            // optimality is the infinity norm of g itself.
            int n = x0.Length;
            double[] x = (double[])x0.Clone();
            double[] f = (double[])f0.Clone();
            double[] f_true = (double[])f.Clone();
            int nfev = 1;
            object J = J0;
            int njev = 1;
            var (m, _) = LinAlg.JShape(J);

            double[][] rhoBox;
            double cost;
            if (lossFunction != null)
            {
                rhoBox = lossFunction(f);
                cost = 0.5 * rhoBox[0].Sum();
                var jinf = Common.ScaleForRobustLossFunction(J, f, rhoBox);
                J = jinf.Item1; f = jinf.Item2;
            }
            else { rhoBox = null; cost = 0.5 * LinAlg.Dot(f, f); }

            double[] g = Common.ComputeGrad(J, f);

            bool jacScale = xScale is string sxs && sxs == "jac";
            double[] scaleInv, scale;
            if (jacScale)
            {
                var js = Common.ComputeJacScale(J, null);
                scaleInv = js.Item1; scale = js.Item2;
            }
            else
            {
                double[] sv = (double[])xScale;
                scaleInv = sv;
                scale = new double[n];
                for (int i = 0; i < n; i++) scale[i] = 1.0 / sv[i];
            }
            // The initial radius is the norm of x0 times scale, or 1 when that norm is zero.
            double Delta = LinAlg.Norm2(Pmul(x0, scale));
            if (Delta == 0) Delta = 1;

            double damp = 0; bool regularize = true;
            // damp and regularize are read and then removed from trOptions, changing the caller's
            // dictionary; damp defaults to 0.
            if (trSolver == "lsmr")
            {
                damp = trOptions.ContainsKey("damp") ? Convert.ToDouble(trOptions["damp"]) : 0.0;
                regularize = trOptions.ContainsKey("regularize") ? Convert.ToBoolean(trOptions["regularize"]) : true;
                trOptions.Remove("damp");
                trOptions.Remove("regularize");
            }
            int nfevCap = maxNfevOpt ?? x0.Length * 100;
            double alpha = 0;
            int? status = null;
            int iter = 0;
            double? stepNorm = null, actualRed = null;
            double optimality;

            if (verbose == 2) Common.PrintHeaderNonlinear();

            while (true)
            {
                optimality = LinAlg.NormInf(g);
                if (optimality < gtol) status = 1;

                if (verbose == 2)
                    Common.PrintIterationNonlinear(iter, nfev, cost, actualRed, stepNorm, optimality);

                if (status != null || nfev == nfevCap) break;

                double[] d = scaleInv;
                double[] gH = LinAlg.Mul(d, g);

                object JH;
                double[] uf = null, svals = null, qtr = null;
                Matrix<double> VH = null, RtR = null, VM = null;
                if (trSolver == "exact")
                {
                    // The exact solver factors J diag(d) directly, and uf projects the residuals
                    // on its left singular vectors.
                    JH = LinAlg.ScaleColumns((Matrix<double>)J, d);
                    LinAlg.SvdThin((Matrix<double>)JH, out var U, out var sArr, out var Vt);
                    VH = Vt.Transpose();
                    svals = sArr;
                    uf = U.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(f)).ToArray();
                }
                else
                {
                    JH = Common.RightMultipliedOperator(J, d); // J * diag(d)
                    if (regularize)
                    {
                        var q = Common.BuildQuadratic1d(JH, gH, LinAlg.Mul(gH, -1), null);
                        double newtonStep = Delta / LinAlg.Norm2(gH);
                        double value = Common.MinimizeQuadratic1d(q.Item1, q.Item2, 0, newtonStep, 0).Item2;
                        alpha = -value / (Delta * Delta);
                    }
                    // Regularization and user damping combine as sqrt(damp^2 + alpha), which is
                    // used as Lsmr's damping; for example, damp 0.3 and alpha 0.16 give 0.5.
                    double dampFull = Math.Sqrt(damp * damp + alpha);
                    double[] pGn = Lsmr.Solve((LinearOperator)JH, f, dampFull, 1e-6, 1e-6, 1e8, null, false, null).x;
                    VM = LinAlg.VStackTwoColumns(gH, pGn);
                    LinAlg.QrEconomic(VM, out Matrix<double> Qm, out Matrix<double> Rm);
                    VM = Qm;
                    Matrix<double> jhh = LinAlg.JMatMat(JH, VM);
                    RtR = jhh.TransposeThisAndMultiply(jhh);
                    qtr = VM.TransposeThisAndMultiply(Vector<double>.Build.DenseOfArray(gH)).ToArray();
                }

                double actualReduction = -1;
                double[] xNew = null, fNew = null;
                double minModelFunc = cost;
                while (actualReduction <= 0 && nfev < nfevCap)
                {
                    double[] pRegIter;
                    double predReduction;
                    if (trSolver == "exact")
                    {
                        var r = Common.SolveLsqTrustRegion(n, m, uf, svals, VH, Delta, alpha, 0.01, 10);
                        pRegIter = r.Item1; alpha = r.Item2;
                    }
                    else
                    {
                        double[] pSub = Common.SolveTrustRegion2d(RtR, qtr, Delta).Item1;
                        pRegIter = LinAlg.JMatVec(VM, pSub);
                    }
                    // The predicted reduction is the negated model value of the scaled step; the
                    // model has no diagonal term here.
                    predReduction = -Common.EvaluateQuadratic(JH, gH, pRegIter, null);

                    double[] pStep = LinAlg.Mul(d, pRegIter);
                    // Without bounds, the step is applied as is.
                    xNew = LinAlg.Add(x, pStep);
                    fNew = fun(xNew);
                    nfev++;
                    double stepHNorm = LinAlg.Norm2(pRegIter);
                    if (!LinAlg.AllFinite(fNew))
                    {
                        Delta = 0.25 * stepHNorm;
                        continue;
                    }
                    if (lossFunction != null)
                        minModelFunc = LossCostOnly(lossFunction, fNew);
                    else minModelFunc = 0.5 * LinAlg.Dot(fNew, fNew);
                    actualReduction = cost - minModelFunc;
                    var tr = Common.UpdateTrRadius(Delta, actualReduction, predReduction, stepHNorm, stepHNorm > 0.95 * Delta);
                    double DeltaNew = tr.Item1, ratio = tr.Item2;
                    stepNorm = LinAlg.Norm2(pStep);
                    var term = Common.CheckTermination(actualReduction, cost, stepNorm.Value, LinAlg.Norm2(x), ratio, ftol, xtol);
                    if (term != null) { status = term; break; }
                    alpha *= Delta / DeltaNew;
                    Delta = DeltaNew;
                }
                if (actualReduction > 0)
                {
                    x = xNew;
                    f = fNew;
                    f_true = (double[])f.Clone();
                    cost = minModelFunc;
                    J = jac(x);
                    njev++;
                    if (lossFunction != null)
                    {
                        var r = lossFunction(f);
                        var ji = Common.ScaleForRobustLossFunction(J, f, r);
                        J = ji.Item1; f = ji.Item2;
                    }
                    g = Common.ComputeGrad(J, f);
                    if (jacScale)
                    {
                        var js = Common.ComputeJacScale(J, scale);
                        scaleInv = js.Item1; scale = js.Item2;
                    }
                }
                else { stepNorm = 0; actualReduction = 0; }
                iter++;
                if (callback != null) { var r = new OptimizeResult { x = x, fun = f_true, nit = iter, nfev = nfev }; r["cost"] = cost; if (Callbacks.CallCallbackMaybeHalt(callback, r)) { status = -2; break; } }
                actualRed = actualReduction > 0 ? actualReduction : 0;
            }
            if (status == null) status = 0;
            // The active mask is all zeros because no variable can sit on a bound; optimality is
            // recomputed from the final gradient.
            return new OptimizeResult { x = x, cost = cost, fun = f_true, jac = J, grad = g,
                optimality = LinAlg.NormInf(g), active_mask = new int[n], nfev = nfev, njev = njev,
                status = status.Value };
        }

        /// <summary>
        /// Returns x[i] * scaleInv[i] / sqrt(v[i]) for each component; TrfBounds passes scale as
        /// the second argument to form its initial radius.
        /// </summary>
        private static double[] DivSqrt(double[] x, double[] scaleInv, double[] v)
        {
            double[] r = new double[x.Length];
            for (int i = 0; i < x.Length; i++) r[i] = x[i] * scaleInv[i] / Math.Sqrt(v[i]);
            return r;
        }

        /// <summary>
        /// Component-wise product; the result has a's length, so b must be at least as long.
        /// </summary>
        private static double[] Pmul(double[] a, double[] b)
        {
            double[] r = new double[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] * b[i];
            return r;
        }

        /// <summary>
        /// Evaluates the loss for the trial residuals and returns half the sum of its first row,
        /// the same cost formula used at the start.
        /// </summary>
        private static double LossCostOnly(Func<double[], double[][]> lf, double[] f)
        {
            var r = lf(f);
            return 0.5 * r[0].Sum();
        }

        /// <summary>
        /// Square roots with negative entries clamped to zero; for example, {4, -0.3} gives {2, 0}.
        /// </summary>
        private static double[] SqrtDiag(double[] v)
        {
            double[] r = new double[v.Length];
            for (int i = 0; i < v.Length; i++) r[i] = Math.Sqrt(v[i] < 0 ? 0 : v[i]);
            return r;
        }
    }
}
