/*
 * Guards for double arguments that throw an ArgumentException when a value is out of range; the
 * three methods differ only in whether negatives, or zero too, are rejected besides NaN and
 * infinities. The compiler fills in the optional caller parameters at each call site, and the
 * exception thrown is the one returned by ConditionsExtensions.Store, which receives the new
 * exception, the parameter name, its value and the caller's file, member and line.
 */
using System;
using System.Runtime.CompilerServices;
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Evaluation
{
    public class StaticalAnalysis
    {
        internal static void ThrowIfInfinityOrNaN(string parameterName, double parameterValue,
            [CallerFilePath] string filePath = "",
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Only NaN and the two infinities are rejected here; zero and negative values pass.
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue))
            {
                throw ConditionsExtensions.Store<ArgumentException>(new ArgumentException(), parameterName,
                    parameterValue,
                    filePath, memberName, lineNumber);
            }
        }

        internal static void ThrowIfInfinityNaNOrNegative(string parameterName, double parameterValue,
            [CallerFilePath] string filePath = "",
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // The NaN test cannot be dropped, because NaN compares false with 0, so NaN < 0 alone
            // would let it through.
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue) || parameterValue < 0)
            {
                throw ConditionsExtensions.Store<ArgumentException>(new ArgumentException(), parameterName,
                    parameterValue,
                    filePath, memberName, lineNumber);
            }
        }

        internal static void ThrowIfInfinityNaNOrNonPositive(string parameterName, double parameterValue,
            [CallerFilePath] string filePath = "",
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Zero is rejected as well, so both 0.0 and -0.0 throw.
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue) || parameterValue <= 0)
            {
                throw ConditionsExtensions.Store<ArgumentException>(new ArgumentException(), parameterName,
                    parameterValue,
                    filePath, memberName, lineNumber);
            }
        }
    }
}
