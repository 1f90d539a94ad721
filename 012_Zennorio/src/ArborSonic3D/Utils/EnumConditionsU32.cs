/*
 * Provides shared validation conditions for enum values, each a single instance exposed through a
 * static property as an IValidationCondition. Each condition's Test hands the check to
 * EnumHelperU32<TEnum> and, when it fails, throws ArgumentException naming the checked id. The
 * TEnum-typed conditions also append the value's composed name from GetNameFromValid, or an empty
 * string when that gives null. The conditions hold no state, so one instance can serve every
 * caller for a given TEnum.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// The constraint admits any struct implementing these three interfaces; this class itself
    /// makes no check that TEnum is an enum.
    /// </summary>
    internal static class EnumConditionsU32<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region IsDefined
        /// <summary>
        /// Created once per closed TEnum type and returned by the property below, so callers always
        /// receive the same object.
        /// </summary>
        private static readonly IsDefinedCondition isDefinedCondition = new IsDefinedCondition();
        public static IValidationCondition<TEnum> IsDefined
        { get { return EnumConditionsU32<TEnum>.isDefinedCondition; } }

        private class IsDefinedCondition : IValidationCondition<TEnum>
        {

            public void Test(TEnum value, string id)
            {
                if (!EnumHelperU32<TEnum>.IsDefined(value))
                {
                    // Computed only after the check has failed, purely for the message; the value
                    // is converted to its uint form for the name lookup.
                    var sName = EnumHelperU32<TEnum>.GetNameFromValid(Convert.ToUInt32(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})", id, sName ?? string.Empty));
                }
            }

        }
        #endregion


        #region IsValid
        private static readonly IsValidCondition isValidCondition = new IsValidCondition();
        /// <summary>
        /// Unlike the other conditions this one tests a raw uint rather than a TEnum, so a number
        /// can be checked before it is converted; its message carries no composed name.
        /// </summary>
        public static IValidationCondition<uint> IsValid
        { get { return EnumConditionsU32<TEnum>.isValidCondition; } }

        private class IsValidCondition : IValidationCondition<uint>
        {

            public void Test(uint value, string id)
            {
                if (!EnumHelperU32<TEnum>.IsValid(value))
                    throw new ArgumentException(string.Format("The enum value ({0}) is not valid!", id));
            }

        }
        #endregion


        #region IsSingleFlag
        private static readonly IsSingleFlagCondition isSingleFlagCondition = new IsSingleFlagCondition();
        public static IValidationCondition<TEnum> IsSingleFlag
        { get { return EnumConditionsU32<TEnum>.isSingleFlagCondition; } }

        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {

            public void Test(TEnum value, string id)
            {
                // A value that fails here may still be valid, for example a combination of single
                // flags, but this condition accepts only a lone flag.
                if (!EnumHelperU32<TEnum>.IsSingleFlag(value))
                {
                    var sName = EnumHelperU32<TEnum>.GetNameFromValid(Convert.ToUInt32(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})", id, sName ?? string.Empty));
                }
            }

        }
        #endregion


        #region IsMultiFlagDefined
        private static readonly IsMultiFlagDefinedCondition isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
        public static IValidationCondition<TEnum> IsMultiFlagDefined
        { get { return EnumConditionsU32<TEnum>.isMultiFlagDefinedCondition; } }

        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {

            public void Test(TEnum value, string id)
            {
                // Rejects single flags and undeclared combinations alike; only a declared constant
                // made of several flags passes.
                if (!EnumHelperU32<TEnum>.IsMultiFlagDefined(value))
                {
                    var sName = EnumHelperU32<TEnum>.GetNameFromValid(Convert.ToUInt32(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})", id, sName ?? string.Empty));
                }
            }

        }
        #endregion


        #region IsSingleFlagOrDefault
        private static readonly IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();
        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        { get { return EnumConditionsU32<TEnum>.isSingleFlagOrDefaultCondition; } }

        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {

            public void Test(TEnum value, string id)
            {
                // Passes for a lone flag and for the default (zero) value; the message names both
                // of the allowed cases.
                if (!EnumHelperU32<TEnum>.IsSingleFlagOrDefault(value))
                {
                    var sName = EnumHelperU32<TEnum>.GetNameFromValid(Convert.ToUInt32(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})", id, sName ?? string.Empty));
                }
            }

        }
        #endregion

    }
}
