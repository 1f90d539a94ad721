// Stands in for Mechanical.Conditions.ConditionsExtensions of the outside library Mechanical:
// exception data (Store, StoreFileLine) and the conditions tested on an IConditionContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mechanical.Core;

namespace Mechanical.Conditions
{
    public static class ConditionsExtensions
    {
        private const string FileLineKey = "FileLine";

        #region Exception data

        /// <summary>
        /// Stores a named value in the exception's data, together with the position of the call.
        /// </summary>
        public static TException Store<TException>(this TException exception, string name, object value, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            where TException : Exception
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            exception.Data.SafeAdd(name ?? "null", SafeString.DebugPrint(value));
            return StoreFileLine(exception, new FileLine(filePath, memberName, lineNumber));
        }

        /// <summary>
        /// Stores the position of the call in the exception's data.
        /// </summary>
        public static TException StoreFileLine<TException>(this TException exception, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            where TException : Exception
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            return StoreFileLine(exception, new FileLine(filePath, memberName, lineNumber));
        }

        private static TException StoreFileLine<TException>(TException exception, FileLine position)
            where TException : Exception
        {
            // The first position stored is where the exception was made; later ones do not replace it.
            if (!exception.Data.Contains(FileLineKey))
                exception.Data.SafeAdd(FileLineKey, position.ToString());

            return exception;
        }

        #endregion

        #region Conditions

        private static Exception Failed<T>(IConditionContext<T> context, string condition, Func<string, string, Exception> create)
        {
            var message = SafeString.InvariantFormat(
                "{0} failed: {1} = {2} (at {3})",
                condition,
                context.ObjectName,
                SafeString.DebugPrint(context.Object),
                context.SourcePos);

            var exception = create(message, context.ObjectName);
            exception.Data.SafeAdd(context.ObjectName ?? "null", SafeString.DebugPrint(context.Object));
            return StoreFileLine(exception, context.SourcePos ?? new FileLine(string.Empty, string.Empty, 0));
        }

        private static Exception ArgumentFailed<T>(IConditionContext<T> context, string condition)
        {
            return Failed(context, condition, (message, name) => new ArgumentException(message, name));
        }

        private static Exception OutOfRangeFailed<T>(IConditionContext<T> context, string condition)
        {
            return Failed(context, condition, (message, name) => new ArgumentOutOfRangeException(name, message));
        }

        private static Exception NullFailed<T>(IConditionContext<T> context, string condition)
        {
            return Failed(context, condition, (message, name) => new ArgumentNullException(name, message));
        }

        private static void CheckContext<T>(IConditionContext<T> context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
        }

        public static IConditionContext<T> NotNull<T>(this IConditionContext<T> context)
        {
            CheckContext(context);
            if (context.Object == null)
                throw NullFailed(context, "NotNull");
            return context;
        }

        public static IConditionContext<T> NotNullOrEmpty<T>(this IConditionContext<T> context)
            where T : IEnumerable
        {
            CheckContext(context);
            if (context.Object == null)
                throw NullFailed(context, "NotNullOrEmpty");

            var enumerator = context.Object.GetEnumerator();
            try
            {
                if (!enumerator.MoveNext())
                    throw ArgumentFailed(context, "NotNullOrEmpty");
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
            return context;
        }

        /// <summary>
        /// Not null, not empty, and no item is null.
        /// </summary>
        public static IConditionContext<T> NotNullEmptyOrSparse<T>(this IConditionContext<T> context)
            where T : IEnumerable
        {
            NotNullOrEmpty(context);
            foreach (var item in context.Object)
            {
                if (item == null)
                    throw ArgumentFailed(context, "NotNullEmptyOrSparse");
            }
            return context;
        }

        public static IConditionContext<string> NotNullOrWhiteSpace(this IConditionContext<string> context)
        {
            CheckContext(context);
            if (context.Object == null)
                throw NullFailed(context, "NotNullOrWhiteSpace");
            if (string.IsNullOrWhiteSpace(context.Object))
                throw ArgumentFailed(context, "NotNullOrWhiteSpace");
            return context;
        }

        public static IConditionContext<double> NotInfinityOrNaN(this IConditionContext<double> context)
        {
            CheckContext(context);
            if (double.IsNaN(context.Object) || double.IsInfinity(context.Object))
                throw OutOfRangeFailed(context, "NotInfinityOrNaN");
            return context;
        }

        public static IConditionContext<float> NotInfinityOrNaN(this IConditionContext<float> context)
        {
            CheckContext(context);
            if (float.IsNaN(context.Object) || float.IsInfinity(context.Object))
                throw OutOfRangeFailed(context, "NotInfinityOrNaN");
            return context;
        }

        /// <summary>
        /// Zero or more (NaN fails).
        /// </summary>
        public static IConditionContext<T> NonNegative<T>(this IConditionContext<T> context)
            where T : struct, IComparable<T>
        {
            CheckContext(context);
            if (!(context.Object.CompareTo(default(T)) >= 0) || IsNaN(context.Object))
                throw OutOfRangeFailed(context, "NonNegative");
            return context;
        }

        /// <summary>
        /// More than zero (NaN fails).
        /// </summary>
        public static IConditionContext<T> IsPositive<T>(this IConditionContext<T> context)
            where T : struct, IComparable<T>
        {
            CheckContext(context);
            if (!(context.Object.CompareTo(default(T)) > 0) || IsNaN(context.Object))
                throw OutOfRangeFailed(context, "IsPositive");
            return context;
        }

        public static IConditionContext<T> Equal<T>(this IConditionContext<T> context, T value)
        {
            CheckContext(context);
            if (!EqualityComparer<T>.Default.Equals(context.Object, value))
                throw ArgumentFailed(context, SafeString.InvariantFormat("Equal({0})", SafeString.DebugPrint(value)));
            return context;
        }

        public static IConditionContext<T> LessOrEqual<T>(this IConditionContext<T> context, T max)
            where T : IComparable<T>
        {
            CheckContext(context);
            if (context.Object == null || !(context.Object.CompareTo(max) <= 0) || IsNaN(context.Object))
                throw OutOfRangeFailed(context, SafeString.InvariantFormat("LessOrEqual({0})", SafeString.DebugPrint(max)));
            return context;
        }

        public static IConditionContext<T> GreaterOrEqual<T>(this IConditionContext<T> context, T min)
            where T : IComparable<T>
        {
            CheckContext(context);
            if (context.Object == null || !(context.Object.CompareTo(min) >= 0) || IsNaN(context.Object))
                throw OutOfRangeFailed(context, SafeString.InvariantFormat("GreaterOrEqual({0})", SafeString.DebugPrint(min)));
            return context;
        }

        /// <summary>
        /// Between min and max, both included.
        /// </summary>
        public static IConditionContext<T> InRange<T>(this IConditionContext<T> context, T min, T max)
            where T : IComparable<T>
        {
            CheckContext(context);
            if (context.Object == null || !(context.Object.CompareTo(min) >= 0 && context.Object.CompareTo(max) <= 0) || IsNaN(context.Object))
                throw OutOfRangeFailed(context, SafeString.InvariantFormat("InRange({0}, {1})", SafeString.DebugPrint(min), SafeString.DebugPrint(max)));
            return context;
        }

        public static IConditionContext<TEnum> IsDefined<TEnum>(this IConditionContext<TEnum> context)
            where TEnum : struct, Enum
        {
            CheckContext(context);
            if (!Enum.IsDefined(typeof(TEnum), context.Object))
                throw OutOfRangeFailed(context, "IsDefined");
            return context;
        }

        public static IConditionContext<bool> IsTrue(this IConditionContext<bool> context)
        {
            CheckContext(context);
            if (!context.Object)
                throw ArgumentFailed(context, "IsTrue");
            return context;
        }

        /// <summary>
        /// Throws the exception made by <paramref name="createException"/> when the value is false.
        /// </summary>
        public static IConditionContext<bool> IsTrue(this IConditionContext<bool> context, Func<Exception> createException)
        {
            CheckContext(context);
            if (createException == null)
                throw new ArgumentNullException(nameof(createException));

            if (!context.Object)
            {
                var exception = createException() ?? ArgumentFailed(context, "IsTrue");
                exception.Data.SafeAdd(context.ObjectName ?? "null", SafeString.DebugPrint(context.Object));
                throw StoreFileLine(exception, context.SourcePos ?? new FileLine(string.Empty, string.Empty, 0));
            }
            return context;
        }

        private static bool IsNaN<T>(T value)
        {
            return (value is double d && double.IsNaN(d)) || (value is float f && float.IsNaN(f));
        }

        #endregion
    }
}
