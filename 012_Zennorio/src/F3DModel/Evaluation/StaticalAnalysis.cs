/*
 * Guard helpers that throw ArgumentException for doubles outside one of three ranges: finite,
 * finite and not negative, or finite and strictly positive. Each failing check passes the
 * parameter name and value, together with the caller's file, member and line, to Store on the
 * exception. The extension overloads forward to the static ones.
 */
using System;
using System.Runtime.CompilerServices;
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Evaluation
{
    internal static class StaticalAnalysis
    {
        /// <summary>
        /// The compiler fills the caller attributes at the call site, so callers pass only the name
        /// and value.
        /// </summary>
        internal static void ThrowIfInfinityOrNaN(string parameterName, double parameterValue,
            [CallerFilePath]string filePath = "", [CallerMemberName]string memberName = "", [CallerLineNumber]int lineNumber = 0)
        {
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue))
            {
                throw new ArgumentException().Store(parameterName, parameterValue, filePath, memberName, lineNumber);
            }
        }

        internal static void ThrowIfInfinityNaNOrNegative(string parameterName, double parameterValue,
            [CallerFilePath]string filePath = "", [CallerMemberName]string memberName = "", [CallerLineNumber]int lineNumber = 0)
        {
            // Negative zero passes here, since -0.0 < 0 is false.
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue) || parameterValue < 0)
            {
                throw new ArgumentException().Store(parameterName, parameterValue, filePath, memberName, lineNumber);
            }
        }

        internal static void ThrowIfInfinityNaNOrNonPositive(string parameterName, double parameterValue,
            [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Both 0 and -0.0 fail, since each is <= 0. The model setters use this guard, which
            // leaves zero as the value of a field that was never set.
            if (double.IsNaN(parameterValue) || double.IsInfinity(parameterValue) || parameterValue <= 0)
            {
                throw new ArgumentException().Store(parameterName, parameterValue, filePath, memberName, lineNumber);
            }
        }

        // The same guards in extension form, value first: value.ThrowIfInfinityOrNaN(nameof(value)).
        internal static void ThrowIfInfinityOrNaN(this double parameterValue, string parameterName,
            [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => ThrowIfInfinityOrNaN(parameterName, parameterValue, filePath, memberName, lineNumber);

        /// <summary>
        /// Caller details are forwarded explicitly. Without that, the inner call would take its own
        /// defaults and record this forwarding method's location instead of the original caller's.
        /// </summary>
        internal static void ThrowIfInfinityNaNOrNegative(this double parameterValue, string parameterName,
            [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => ThrowIfInfinityNaNOrNegative(parameterName, parameterValue, filePath, memberName, lineNumber);

        internal static void ThrowIfInfinityNaNOrNonPositive(this double parameterValue, string parameterName,
            [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => ThrowIfInfinityNaNOrNonPositive(parameterName, parameterValue, filePath, memberName, lineNumber);
    }
}
