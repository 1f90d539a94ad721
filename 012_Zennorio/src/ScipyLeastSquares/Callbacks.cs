using System;
using System.Reflection;

namespace ScipyLeastSquares
{
    /// <summary>
    /// The user callback of least_squares: it takes either the intermediate OptimizeResult or
    /// only x, and asks the solver to stop by returning true.
    /// </summary>
    internal static class Callbacks
    {
        public static Func<OptimizeResult, bool?> WrapCallback(Delegate callback)
        {
            if (callback == null) return null;
            if (callback is Func<OptimizeResult, bool?> direct) return direct;

            ParameterInfo[] parameters = callback.Method.GetParameters();
            bool takesResult = parameters.Length == 1 && parameters[0].ParameterType == typeof(OptimizeResult);
            return result =>
            {
                object returned = callback.DynamicInvoke(takesResult ? (object)result : result.x);
                return returned as bool?;
            };
        }

        /// <summary>True when the callback asks to halt the optimization.</summary>
        public static bool CallCallbackMaybeHalt(Func<OptimizeResult, bool?> callback, OptimizeResult result)
        {
            if (callback == null) return false;
            return callback(result) == true;
        }
    }
}
