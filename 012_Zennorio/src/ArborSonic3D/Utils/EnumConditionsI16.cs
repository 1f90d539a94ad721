/*
 * Provides shared validation conditions for an enum type TEnum. Each condition checks a value
 * through the matching EnumHelperI16<TEnum> predicate and throws ArgumentException naming the
 * checked argument when the check fails. One instance of each private condition class is created
 * in a static field and handed out through a read-only property, so every caller for the same
 * TEnum gets the same object. Four conditions take the enum value itself and add the text from
 * EnumHelperI16<TEnum>.GetNameFromValid to their message. IsValid takes a raw short instead and
 * reports only the argument id. The conditions keep no state of their own, so Test can be called
 * in any order.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// As a static generic class, each closed TEnum gets its own copy of the static fields below.
    /// The constraint also admits structs that are not enums; nothing in this class checks that
    /// TEnum is an enum.
    /// </summary>
    internal static class EnumConditionsI16<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {

        //---------------------------------------------------------------------

        private static IsDefinedCondition isDefinedCondition =
            new IsDefinedCondition();

        /// <summary>
        /// Typed over short rather than TEnum, so it tests a raw number, for instance one read
        /// before any cast to the enum.
        /// </summary>
        private static IsValidCondition isValidCondition =
            new IsValidCondition();

        private static IsSingleFlagCondition isSingleFlagCondition =
            new IsSingleFlagCondition();

        private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition =
            new IsMultiFlagDefinedCondition();

        private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition =
            new IsSingleFlagOrDefaultCondition();


        //---------------------------------------------------------------------

        public static IValidationCondition<TEnum> IsDefined
        {
            get
            {
                // The shared instance is returned; no condition object is created per call.
                return isDefinedCondition;
            }
        }

        //---------------------------------------------------------------------

        public static IValidationCondition<short> IsValid
        {
            get
            {
                return isValidCondition;
            }
        }

        //---------------------------------------------------------------------

        public static IValidationCondition<TEnum> IsSingleFlag
        {
            get
            {
                return isSingleFlagCondition;
            }
        }

        //---------------------------------------------------------------------

        public static IValidationCondition<TEnum> IsMultiFlagDefined
        {
            get
            {
                return isMultiFlagDefinedCondition;
            }
        }

        //---------------------------------------------------------------------

        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        {
            get
            {
                return isSingleFlagOrDefaultCondition;
            }
        }


        //---------------------------------------------------------------------
        #region class IsDefinedCondition

        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            //-----------------------------------------------------------------

            public void Test(TEnum value, string id)
            {
                // On success Test returns with no effect; only the failure branch does any work.
                if (!EnumHelperI16<TEnum>.IsDefined(value))
                {
                    // The name lookup runs only after the check has failed, so passing values
                    // never pay for it. The value is first converted to short with
                    // Convert.ToInt16.
                    string sName = EnumHelperI16<TEnum>.GetNameFromValid(System.Convert.ToInt16(value));

                    // A null name is printed as an empty string, so the message then ends with
                    // "(GetNameFromValid: )".
                    throw new ArgumentException(
                        string.Format(
                            "The enum value ({0}) is not defined! (GetNameFromValid: {1})",
                            id,
                            sName == null ? String.Empty : sName
                        )
                    );
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------
        #region class IsValidCondition

        private class IsValidCondition : IValidationCondition<short>
        {
            //-----------------------------------------------------------------

            public void Test(short value, string id)
            {
                // Unlike the other conditions, no name lookup is done here: the failing value is a
                // bare short and the message carries only id.
                if (!EnumHelperI16<TEnum>.IsValid(value))
                {
                    throw new ArgumentException(
                        string.Format(
                            "The enum value ({0}) is not valid!",
                            id
                        )
                    );
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------
        #region class IsSingleFlagCondition

        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            //-----------------------------------------------------------------

            public void Test(TEnum value, string id)
            {
                // Passes only when EnumHelperI16 classes the value as a single flag; the failure
                // path matches IsDefinedCondition apart from the message text.
                if (!EnumHelperI16<TEnum>.IsSingleFlag(value))
                {
                    string sName = EnumHelperI16<TEnum>.GetNameFromValid(System.Convert.ToInt16(value));

                    // id names the argument under test, not the value, so the value shows up only
                    // through the looked-up name.
                    throw new ArgumentException(
                        string.Format(
                            "The enum value ({0}) is not a single flag! (GetNameFromValid: {1})",
                            id,
                            sName == null ? String.Empty : sName
                        )
                    );
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------
        #region class IsMultiFlagDefinedCondition

        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            //-----------------------------------------------------------------

            public void Test(TEnum value, string id)
            {
                // Same pattern as the conditions above, with EnumHelperI16.IsMultiFlagDefined as
                // the check.
                if (!EnumHelperI16<TEnum>.IsMultiFlagDefined(value))
                {
                    string sName = EnumHelperI16<TEnum>.GetNameFromValid(System.Convert.ToInt16(value));

                    throw new ArgumentException(
                        string.Format(
                            "The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})",
                            id,
                            sName == null ? String.Empty : sName
                        )
                    );
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------
        #region class IsSingleFlagOrDefaultCondition

        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            //-----------------------------------------------------------------

            public void Test(TEnum value, string id)
            {
                if (!EnumHelperI16<TEnum>.IsSingleFlagOrDefault(value))
                {
                    // The name is looked up with the same short conversion as in the other
                    // conditions.
                    string sName = EnumHelperI16<TEnum>.GetNameFromValid(System.Convert.ToInt16(value));

                    // A null name again becomes an empty string in the message.
                    throw new ArgumentException(
                        string.Format(
                            "The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})",
                            id,
                            sName == null ? String.Empty : sName
                        )
                    );
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------

    } // class EnumConditionsI16

} // namespace Zennorio.ArborSonic3D.Utils
