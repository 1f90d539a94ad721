/*
 * Wraps enum checks as reusable validation conditions and adds non-generic forwarding methods.
 * EnumConditions<TEnum> keeps one shared instance of each condition. Each Test method asks
 * EnumHelper<TEnum> whether the value passes and, if not, throws an ArgumentException that names
 * the id. The TEnum-typed conditions also add the text GetNameFromValid returns for the value
 * converted to int. The static class EnumHelper repeats the generic queries as generic methods, so
 * TEnum is inferred from the argument.
 */
using System;
using System.Runtime.CompilerServices;

using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// Each condition is stateless, so one static instance per kind serves every caller for a given
    /// TEnum.
    /// </summary>
    internal static class EnumConditions<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Test(
                TEnum value, string id)
            {
                if (EnumHelper<TEnum>.IsDefined(value) == false)
                {
                    // Convert.ToInt32 works through IConvertible, which the constraint requires. A
                    // null name is replaced by an empty string in the message.
                    string sName = EnumHelper<TEnum>.GetNameFromValid(Convert.ToInt32(value));

                    throw new ArgumentException(
                        string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})",
                        id, sName ?? string.Empty));
                }
            }
        }
        private static IsDefinedCondition isDefinedCondition =
            new IsDefinedCondition();
        public static IValidationCondition<TEnum> IsDefined
        { get { return isDefinedCondition; } }

        /// <summary>
        /// Unlike the other conditions, this one tests a raw int rather than a TEnum, and its
        /// message carries only the id.
        /// </summary>
        private class IsValidCondition : IValidationCondition<int>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Test(
                int value, string id)
            {
                if (EnumHelper<TEnum>.IsValid(value) == false)
                {
                    throw new ArgumentException(
                        string.Format("The enum value ({0}) is not valid!",
                        id));
                }
            }
        }
        private static IsValidCondition isValidCondition =
            new IsValidCondition();
        public static IValidationCondition<int> IsValid
        { get { return isValidCondition; } }

        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Test(
                TEnum value, string id)
            {
                // The check runs on the TEnum overload, while the name lookup converts the same
                // value to int first.
                if (EnumHelper<TEnum>.IsSingleFlag(value) == false)
                {
                    string sName = EnumHelper<TEnum>.GetNameFromValid(Convert.ToInt32(value));

                    throw new ArgumentException(
                        string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})",
                        id, sName ?? string.Empty));
                }
            }
        }
        private static IsSingleFlagCondition isSingleFlagCondition =
            new IsSingleFlagCondition();
        public static IValidationCondition<TEnum> IsSingleFlag
        { get { return isSingleFlagCondition; } }

        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Test(
                TEnum value, string id)
            {
                // The message text differs per condition, so a caught exception tells which rule
                // failed.
                if (EnumHelper<TEnum>.IsMultiFlagDefined(value) == false)
                {
                    string sName = EnumHelper<TEnum>.GetNameFromValid(Convert.ToInt32(value));

                    throw new ArgumentException(
                        string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})",
                        id, sName ?? string.Empty));
                }
            }
        }
        private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition =
            new IsMultiFlagDefinedCondition();
        public static IValidationCondition<TEnum> IsMultiFlagDefined
        { get { return isMultiFlagDefinedCondition; } }

        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Test(
                TEnum value, string id)
            {
                if (EnumHelper<TEnum>.IsSingleFlagOrDefault(value) == false)
                {
                    string sName = EnumHelper<TEnum>.GetNameFromValid(Convert.ToInt32(value));

                    throw new ArgumentException(
                        string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})",
                        id, sName ?? string.Empty));
                }
            }
        }
        private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition =
            new IsSingleFlagOrDefaultCondition();
        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        { get { return isSingleFlagOrDefaultCondition; } }
    }

    /// <summary>
    /// Each method passes its argument unchanged to the same-named member of
    /// EnumHelper&lt;TEnum&gt; and returns that member's result.
    /// </summary>
    internal static class EnumHelper
    {
        public static bool IsDefined<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.IsDefined(value);
        }

        public static bool IsSingleFlag<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.IsSingleFlag(value);
        }

        public static bool IsMultiFlagDefined<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.IsMultiFlagDefined(value);
        }

        public static bool IsSingleFlagOrDefault<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.IsSingleFlagOrDefault(value);
        }

        public static string GetDescription<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.GetDescription(value);
        }

        public static string GetName<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.GetName(value);
        }

        public static string Format<TEnum>(TEnum value, string sFormat)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            return EnumHelper<TEnum>.Format(value, sFormat);
        }
    }
}
