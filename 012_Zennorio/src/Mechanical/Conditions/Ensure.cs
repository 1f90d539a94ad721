/*
 * Starting point for argument checks. That captures a value, a name (defaulting to "Object") and
 * the caller's file, member and line into a condition context, and checks such as NotNull are then
 * chained onto it. Debug runs a set of such checks only in DEBUG builds.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Mechanical.Core;
namespace Mechanical.Conditions
{
    internal static class Ensure
    {
        private const string DefaultObjectName = "Object";

        [DebuggerHidden]
        public static IConditionContext<T> That<T>(T obj, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            // The caller-info attributes make the compiler fill file, member and line at each call
            // site, so the context points at the code that made the check.
            return new ConditionContext<T>(obj, DefaultObjectName, new FileLine(file, member, line));
        }

        [DebuggerHidden]
        public static IConditionContext<T> That<T>(string name, T obj, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            return new ConditionContext<T>(obj, name, new FileLine(file, member, line));
        }
        /// <summary>
        /// Conditional("DEBUG") removes calls to this method entirely from builds without the DEBUG
        /// symbol, so there neither the tests nor the argument expressions are evaluated.
        /// </summary>
        [Conditional("DEBUG"), DebuggerHidden]
        public static void Debug<T>(T obj, Action<IConditionContext<T>> tests, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            // The delegate is checked before the context is built, so a missing delegate fails
            // with its own parameter name.
            if (tests == null)
            {
                throw new ArgumentNullException(nameof(tests));
            }
            // File, member and line are forwarded explicitly so the recorded position is the
            // original caller's, not this method's.
            tests.Invoke(That(obj, file, member, line));
        }

        [Conditional("DEBUG"), DebuggerHidden]
        public static void Debug<T>(string name, T obj, Action<IConditionContext<T>> tests, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            if (tests == null)
            {
                throw new ArgumentNullException(nameof(tests));
            }
            tests.Invoke(That(name, obj, file, member, line));
        }
    }
}
