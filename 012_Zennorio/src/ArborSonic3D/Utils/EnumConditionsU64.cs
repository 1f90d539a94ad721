/*
 * Supplies ready-made validation conditions for enums whose values are handled as ulong, and each
 * condition delegates its check to EnumHelperU64<TEnum>. Each condition is a stateless nested
 * class with one shared instance per closed TEnum, exposed through a static property. Test does
 * nothing when the check passes and otherwise throws ArgumentException naming the caller's id. All
 * conditions except IsValid also append the name that GetNameFromValid finds for the value.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    internal static class EnumConditionsU64<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        public static IValidationCondition<TEnum> IsDefined => isDefinedCondition;
        /// <summary>
        /// Unlike the others this takes a raw ulong, so a number can be checked before it is cast
        /// to TEnum.
        /// </summary>
        public static IValidationCondition<ulong> IsValid => isValidCondition;
        public static IValidationCondition<TEnum> IsSingleFlag => isSingleFlagCondition;
        public static IValidationCondition<TEnum> IsMultiFlagDefined => isMultiFlagDefinedCondition;
        public static IValidationCondition<TEnum> IsSingleFlagOrDefault => isSingleFlagOrDefaultCondition;

        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!(EnumHelperU64<TEnum>.IsDefined(value)))
                {
                    // The value is widened to ulong for the name lookup, and a null name is
                    // printed as an empty string so the message still formats.
                    string nameFromValid = EnumHelperU64<TEnum>.GetNameFromValid(Convert.ToUInt64(value));

                    // {0} is filled with the caller's id, not the value, so the value shows only
                    // through the looked-up name.
                    throw new ArgumentException(string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})",
                        id, nameFromValid ?? string.Empty));
                }
            }
        }
        
        private class IsValidCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (!(EnumHelperU64<TEnum>.IsValid(value)))
                {
                    // This message carries only the id; no name is looked up for the raw value.
                    throw new ArgumentException(string.Format("The enum value ({0}) is not valid!",
                        id));
                }
            }
        }
        
        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!(EnumHelperU64<TEnum>.IsSingleFlag(value)))
                {
                    string nameFromValid = EnumHelperU64<TEnum>.GetNameFromValid(Convert.ToUInt64(value));

                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})",
                        id, nameFromValid ?? string.Empty));
                }
            }
        }
        
        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                if (!(EnumHelperU64<TEnum>.IsMultiFlagDefined(value)))
                {
                    string nameFromValid = EnumHelperU64<TEnum>.GetNameFromValid(Convert.ToUInt64(value));

                    throw new ArgumentException(string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})",
                        id, nameFromValid ?? string.Empty));
                }
            }
        }
        
        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            public void Test(TEnum value, string id)
            {
                // This check passes for the default value as well as for a single flag, as decided
                // by IsSingleFlagOrDefault.
                if(!(EnumHelperU64<TEnum>.IsSingleFlagOrDefault(value)))
                {
                    string nameFromValid = EnumHelperU64<TEnum>.GetNameFromValid(Convert.ToUInt64(value));

                    throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})",
                        id, nameFromValid ?? string.Empty));
                }
            }
        }

        /// <summary>
        /// These are initialised once per closed generic type, e.g. EnumConditionsU64&lt;A&gt; and
        /// EnumConditionsU64&lt;B&gt; each get their own five instances; having no fields, each
        /// instance can serve every caller.
        /// </summary>
        private static IsDefinedCondition isDefinedCondition = new IsDefinedCondition();
        private static IsValidCondition isValidCondition = new IsValidCondition();
        private static IsSingleFlagCondition isSingleFlagCondition = new IsSingleFlagCondition();
        private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
        private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();
    }
}
