/*
 * Supplies shared, stateless validation conditions for enums handled by EnumHelperI64. Each
 * condition's Test calls one helper predicate and, on failure, throws an ArgumentException
 * carrying the caller's id. Every Test that takes a TEnum also adds the name the helper gives back
 * for the value's long form. The generic type creates one instance per condition, and the
 * properties hand out that instance.
 */
#region Using Statements

using Zennorio.ArborSonic3D.Utils.Validation;
using System;

#endregion //Using Statements

namespace Zennorio.ArborSonic3D.Utils
{
    internal static class EnumConditionsI64<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region Public Properties

        /// <summary>
        /// Instances hold no state, so the same object can be passed to every caller for this
        /// TEnum.
        /// </summary>
        public static IValidationCondition<TEnum> IsDefined
        { get { return isDefinedCondition; } }

        /// <summary>
        /// Unlike the other conditions, this one checks a raw long, so callers can validate a
        /// number before it is converted to TEnum.
        /// </summary>
        public static IValidationCondition<long> IsValid
        { get { return isValidCondition; } }

        public static IValidationCondition<TEnum> IsSingleFlag
        { get { return isSingleFlagCondition; } }

        public static IValidationCondition<TEnum> IsMultiFlagDefined
        { get { return isMultiFlagDefinedCondition; } }

        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        { get { return isSingleFlagOrDefaultCondition; } }

        #endregion //Public Properties

        #region Private Class Methods

        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI64<TEnum>.IsDefined(value))
                {
                    // Convert.ToInt64 gives the enum's numeric value for the name lookup. A null
                    // name is printed as an empty string, so the message still formats.
                    string tmpName = EnumHelperI64<TEnum>.GetNameFromValid(Convert.ToInt64(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})", id, tmpName == null ? string.Empty : tmpName));
                }
            }
        }

        private class IsValidCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // This message carries only the id, because there is no TEnum here to turn back
                // into a name.
                if (!EnumHelperI64<TEnum>.IsValid(value))
                    throw new ArgumentException(string.Format("The enum value ({0}) is not valid!", id));
            }
        }

        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI64<TEnum>.IsSingleFlag(value))
                {
                    string tmpName = EnumHelperI64<TEnum>.GetNameFromValid(Convert.ToInt64(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})", id, tmpName == null ? string.Empty : tmpName));
                }
            }
        }

        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                // Fails for undeclared values and for declared values that the helper does not
                // class as multi-flag.
                if (!EnumHelperI64<TEnum>.IsMultiFlagDefined(value))
                {
                    string tmpName = EnumHelperI64<TEnum>.GetNameFromValid(Convert.ToInt64(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})", id, tmpName == null ? string.Empty : tmpName));
                }
            }
        }

        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                // Passes the default value as well as single flags, so an unset field is accepted.
                if (!EnumHelperI64<TEnum>.IsSingleFlagOrDefault(value))
                {
                    string tmpName = EnumHelperI64<TEnum>.GetNameFromValid(Convert.ToInt64(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})", id, tmpName == null ? string.Empty : tmpName));
                }
            }
        }

        #endregion //Private Class Methods

        #region Private Class Fields

        /// <summary>
        /// Filled during type initialisation before any property can return them, so the getters
        /// never return null.
        /// </summary>
        private static IsDefinedCondition isDefinedCondition = new IsDefinedCondition();
        private static IsValidCondition isValidCondition = new IsValidCondition();
        private static IsSingleFlagCondition isSingleFlagCondition = new IsSingleFlagCondition();
        private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
        private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();

        #endregion //Private Class Fields
    }
}
