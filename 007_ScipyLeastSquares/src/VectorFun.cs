/*
 * Wraps the residual function and the Jacobian source, counting evaluations. The Jacobian wrapper
 * either calls a user function or, for a finite-difference method name, approximates the
 * derivative through the wrapped residual function, whose own counter then advances too.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace ScipyLeastSquares
{
    internal class VectorFunWrapper
    {
        public Func<double[], double[]> Fun;
        public int nfev;
        public VectorFunWrapper(Func<double[], double[]> fun) { Fun = fun; nfev = 0; }
        /// <summary>
        /// Counts the call before evaluating, so a call that throws is still counted.
        /// </summary>
        public double[] Call(double[] x)
        {
            nfev++;
            return LinAlg.AtLeast1D(Fun(x));
        }
    }

    internal class FdOptions
    {
        public string method;
        public double? relStep;
        public (Matrix<double> mat, int[] groups)? sparsity;
        public (double[] lb, double[] ub) bounds;
        public object workers;
        public bool fullOutput = true;
    }

    internal class VectorJacWrapper
    {
        public object Jac;
        public VectorFunWrapper Fun;
        public FdOptions FdOptions;
        public int njev;
        public int nfev;

        public VectorJacWrapper(object jac, VectorFunWrapper fun, FdOptions fd)
        {
            Jac = jac; Fun = fun; FdOptions = fd; njev = 0; nfev = 0;
        }

        public object Call(double[] x, double[] f0)
        {
            // A callable Jacobian receives a copy of x, so changes it makes to the array do not
            // reach the caller's point.
            if (Jac is Func<double[], object> f)
            {
                njev++;
                return f((double[])x.Clone());
            }
            // Finite differences reuse f0 as the base value and add the reported evaluation count
            // to this wrapper's nfev.
            if (Jac is string s && FdMethods.IsFd(s))
            {
                var r = NumDiff.ApproxDerivative(Fun.Call, x, FdOptions.method, FdOptions.relStep, null,
                    f0, FdOptions.bounds, FdOptions.sparsity, false, FdOptions.workers);
                var (jm, nfev) = r;
                this.nfev += nfev;
                return jm;
            }
            // Any other jac value, including an unrecognized method name, throws.
            throw new InvalidOperationException("unsupported jac");
        }
    }
}
