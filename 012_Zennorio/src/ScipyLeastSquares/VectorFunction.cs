/*
 * Caches a vector-valued function and its Jacobian at the most recent point, so each is evaluated
 * only when the point changes. Fun and Jac both go through _updateX, which compares the new point
 * element by element and clears both freshness flags on any difference; _updateFun and _updateJac
 * then recompute lazily. The constructor evaluates f once, then J either through a supplied
 * Jacobian function or by finite differences, and tallies the calls in _nfev and _njev.
 * Finite-difference Jacobians are built from the cached f, so _updateJac refreshes f first.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace ScipyLeastSquares
{
    class VectorFunction
    {
        object _origJac;
        public double[] x;
        public int n;
        int _nfev;
        int _njev;

        bool fUpdated;
        bool JUpdated;
        public double[] f;
        public object J;
        public int m;

        /// <summary>
        /// The total also counts function calls made later by the Jacobian wrapper for finite
        /// differences.
        /// </summary>
        public int nfev => _nfev + JacWrapped.nfev;
        public int njev => _njev;
        public VectorFunWrapper FunWrapped;
        public VectorJacWrapper JacWrapped;
        public VectorFunction(Func<double[], double[]> fun, double[] x0, object jac, FdOptions fdOptions = null)
        {
            _origJac = jac;

            x = (double[])x0.Clone();
            n = x.Length;
            // A string jac must name a finite-difference method; any other string is rejected
            // before any evaluation.
            if(jac is string jacStr && !FdMethods.IsFd(jacStr))
            {
                throw new ArgumentException($"`jac` must be callable or one of "+ string.Join(", ",FdMethods.All)+".");
            }


             FunWrapped = new VectorFunWrapper(fun);

            _updateFun();

            // m, the output length, is fixed by this first evaluation.
            m = f.Length;
            if (jac is Func<double[], object> jacFun)
            {
                J = jacFun((double[])x.Clone());
                _njev += 1;

                if (!(J is LinearOperator))
                {
                    J = ToMatrix2D(J);
                }
                JUpdated = true;
            }
            else if (jac is string fdMethod && FdMethods.IsFd(fdMethod))
            {
                // fdOptions is dereferenced here, so it must be supplied when jac is a method
                // name; the just-computed f is passed as the base value.
                var (fd, fdNfev) = NumDiff.ApproxDerivative(FunWrapped.Call, x, fdOptions.method, fdOptions.relStep, null,
               f, fdOptions.bounds, fdOptions.sparsity, false, fdOptions.workers);
                J = fd;
                _nfev += fdNfev;
                JUpdated = true;
            }


            // Normalises a finite-difference result so that J ends up as either a LinearOperator
            // or a Matrix.
            if (!(J is LinearOperator) && !(J is Matrix<double>))
            {
                J = ToMatrix2D(J);
            }
            JacWrapped = new VectorJacWrapper(jac, FunWrapped, fdOptions);
        }
        private static Matrix<double> ToMatrix2D(object j)
        {
            switch (j)
            {
                case Matrix<double> m:
                    return m;
                case double[,] d:
                    return Matrix<double>.Build.DenseOfArray(d);
                case double[] d1:
                    // A 1-D array becomes a single-row matrix; for example, a length-3 array gives
                    // a 1×3 matrix.
                    return LinAlg.StackRows(new double[][] { d1 });
                default:
                    throw new InvalidOperationException("unsupported jacobian return type");
            }
        }
        private void _updateX(double[] newX)
        {
            // The comparison is exact, so a change in even one element invalidates both caches.
            if (!ArrayEqual(newX, x))
            {
                x = (double[])newX.Clone();
                fUpdated = false;
                JUpdated = false;
            }
        }
        private void _updateFun()
        {
            if (!fUpdated)
            {
                
                f = FunWrapped.Call((double[])x.Clone());
                _nfev += 1;
                fUpdated = true;
            }
        }
        private void _updateJac()
        {
            if (!JUpdated)
            {

                // Finite differences need a base f that matches x, so f is refreshed first; a
                // callable Jacobian instead counts as one Jacobian evaluation.
                if (_origJac is string)
                {
                    _updateFun();
                }
                else
                {
                    _njev += 1;
                }

                J = JacWrapped.Call((double[])x.Clone(), _origJac is string ? f : null);

                if (!(J is LinearOperator))
                {
                    J = ToMatrix2D(J);
                }

                JUpdated = true;

            }
        }
        public double[] Fun(double[] xArg)
        {
            _updateX(xArg);
            _updateFun();
            // Returns a clone, so callers cannot alter the cached f.
            return (double[])f.Clone();

        }
        public object Jac(double[] xArg)
        {
            _updateX(xArg);
            _updateJac();
            return J;
        }
        static bool ArrayEqual(double[] a, double[] b)
        {
            // Points of different lengths count as unequal, which forces recomputation.
            if (a.Length != b.Length)
            {
                return false;
            }

            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;

        }
    }
}
