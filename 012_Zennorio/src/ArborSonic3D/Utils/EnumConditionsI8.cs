/*
 * Offers ready-made enum checks, each a condition object whose Test throws ArgumentException when
 * EnumHelperI8<TEnum> rejects the value. The static properties hand out the condition instances,
 * and callers run Test with a value and an id that appears in the message. Four of the checks take
 * a TEnum, while IsValid takes a raw SByte. For the TEnum checks, the message also carries the
 * name that GetNameFromValid returns for the value's SByte form, or empty text when that name is
 * null.
 */
namespace Zennorio.ArborSonic3D.Utils
{
    #region  >---------------------------------------------  NAMESPACES  ----------------------------------------------<
    using System;
    using Zennorio.ArborSonic3D.Utils.Validation;
    #endregion

    /// <summary>
    /// The constraint admits any struct with these three interfaces, so it does not by itself limit
    /// TEnum to enum types.
    /// </summary>
    internal static class EnumConditionsI8<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region  >-------------------------------------------  PUBLIC PROPERTIES  -------------------------------------------<
        /// <summary>
        /// Every call for a given TEnum returns the same instance, because each condition is a
        /// static field of the closed generic type.
        /// </summary>
        public static IValidationCondition<TEnum> IsDefined
        {
            get
            {
                return EnumConditionsI8<TEnum>.isDefinedCondition;
            }
        }

        /// <summary>
        /// Tests a raw SByte instead of a TEnum, so a number can be checked before it is cast to
        /// the enum; the failure message has no name part.
        /// </summary>
        public static IValidationCondition<SByte> IsValid
        {
            get
            {
                return EnumConditionsI8<TEnum>.isValidCondition;
            }
        }

        public static IValidationCondition<TEnum> IsSingleFlag
        {
            get
            {
                return EnumConditionsI8<TEnum>.isSingleFlagCondition;
            }
        }

        public static IValidationCondition<TEnum> IsMultiFlagDefined
        {
            get
            {
                return EnumConditionsI8<TEnum>.isMultiFlagDefinedCondition;
            }
        }

        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        {
            get
            {
                return EnumConditionsI8<TEnum>.isSingleFlagOrDefaultCondition;
            }
        }
        #endregion

        #region  >-------------------------------------------  PRIVATE PROPERTIES  ------------------------------------------<
        /// <summary>
        /// Each closed type EnumConditionsI8&lt;TEnum&gt; creates its own set of these stateless
        /// conditions once, when the type is initialized.
        /// </summary>
        private static IsDefinedCondition                    isDefinedCondition                  = new IsDefinedCondition();
        private static IsValidCondition                      isValidCondition                    = new IsValidCondition();
        private static IsSingleFlagCondition                 isSingleFlagCondition               = new IsSingleFlagCondition();
        private static IsMultiFlagDefinedCondition           isMultiFlagDefinedCondition         = new IsMultiFlagDefinedCondition();
        private static IsSingleFlagOrDefaultCondition        isSingleFlagOrDefaultCondition      = new IsSingleFlagOrDefaultCondition();
        #endregion

        #region  >-------------------------------------------  NESTED  CLASSES ----------------------------------------------<
        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            /// <summary>
            /// The throw happens only when the helper returns false. The id is used only in the
            /// message text.
            /// </summary>
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI8<TEnum>.IsDefined(value))
                {
                    // Convert.ToSByte reads the enum's numeric value through IConvertible, and
                    // that value is the input the name lookup takes.
                    string sNameWhenValid = EnumHelperI8<TEnum>.GetNameFromValid(Convert.ToSByte(value));
                    // The message holds the id rather than the value, and the value shows up only
                    // through the looked-up name.
                    throw new ArgumentException(string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})",
                                                              id, sNameWhenValid == null ? string.Empty : sNameWhenValid));
                }
            }
        }

        private class IsValidCondition : IValidationCondition<SByte>
        {
            /// <summary>
            /// Only the id is reported here, since a raw number that is not valid may have no name
            /// to show.
            /// </summary>
            public void Test(SByte value, string id)
            {
                if (!EnumHelperI8<TEnum>.IsValid(value))
                {
                    throw new ArgumentException(string.Format("The enum value ({0}) is not valid!", id));
                }
            }
        }

        /// <summary>
        /// Same pattern as IsDefinedCondition, but it fails on whatever the helper's IsSingleFlag
        /// rejects.
        /// </summary>
        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI8<TEnum>.IsSingleFlag(value))
                {
                    string sNameWhenValid = EnumHelperI8<TEnum>.GetNameFromValid(Convert.ToSByte(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})",
                                                              id, sNameWhenValid == null ? string.Empty : sNameWhenValid));
                }
            }
        }

        /// <summary>
        /// Same pattern as IsDefinedCondition, but it fails unless the helper reports a declared
        /// multi-flag value.
        /// </summary>
        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI8<TEnum>.IsMultiFlagDefined(value))
                {
                    string sNameWhenValid = EnumHelperI8<TEnum>.GetNameFromValid(Convert.ToSByte(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})",
                                                              id, sNameWhenValid == null ? string.Empty : sNameWhenValid));
                }
            }
        }

        /// <summary>
        /// Same pattern as IsDefinedCondition, but it fails unless the helper accepts the value as
        /// a single flag or the default.
        /// </summary>
        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI8<TEnum>.IsSingleFlagOrDefault(value))
                {
                    string sNameWhenValid = EnumHelperI8<TEnum>.GetNameFromValid(Convert.ToSByte(value));
                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})",
                                                              id, sNameWhenValid == null ? string.Empty : sNameWhenValid));
                }
            }
        }
        #endregion
    }
}
