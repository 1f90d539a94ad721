/*
 * Exposes one shared validation condition per enum check for enums with a UInt16 underlying type.
 * Each nested condition runs the EnumHelperU16 check of the same name and throws ArgumentException
 * on failure. Four of the five also add the value's name from GetNameFromValid to the message. The
 * instances are created once in static fields and returned by the property getters, so every
 * caller shares the same field-less objects.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// This static class provides standard <see cref="IValidationCondition{T}"/> instances for all enums with an underlying value of type System.UInt16.
    /// </summary>
    /// <typeparam name="TEnum">The enum used.</typeparam>
    static class EnumConditionsU16<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed TEnum, so each enum type gets its
        /// own set of these instances.
        /// </summary>
        private static IsDefinedCondition isDefinedCondition = new IsDefinedCondition();
        private static IsValidCondition isValidCondition = new IsValidCondition();
        private static IsSingleFlagCondition isSingleFlagCondition = new IsSingleFlagCondition();
        private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
        private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();

        public static IValidationCondition<TEnum> IsDefined
        {
            get
            {
                return isDefinedCondition;
            }
        }

        /// <summary>
        /// Typed on ushort rather than TEnum, so a raw number that may be an undeclared flag
        /// combination can be tested before it is cast.
        /// </summary>
        public static IValidationCondition<ushort> IsValid
        {
            get
            {
                return isValidCondition;
            }
        }

        public static IValidationCondition<TEnum> IsSingleFlag
        {
            get
            {
                return isSingleFlagCondition;
            }
        }

        public static IValidationCondition<TEnum> IsMultiFlagDefined
        {
            get
            {
                return isMultiFlagDefinedCondition;
            }
        }

        public static IValidationCondition<TEnum> IsSingleFlagOrDefault
        {
            get
            {
                return isSingleFlagOrDefaultCondition;
            }
        }

        private class IsDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test( TEnum value, string id )
            {
                // The message names the caller's id, not the offending value; the value only
                // appears through its looked-up name.
                if (!EnumHelperU16<TEnum>.IsDefined( value ))
                {
                    // Convert.ToUInt16 reads the enum through IConvertible to get its numeric
                    // value for the name lookup.
                    string sName = EnumHelperU16<TEnum>.GetNameFromValid( Convert.ToUInt16( value ) );
                    // GetNameFromValid can yield null, which is printed as an empty string so the
                    // message never shows a null slot.
                    throw new ArgumentException( string.Format( "The enum value ({0}) is not defined! (GetNameFromValid: {1})", id, sName == null? string.Empty : sName ) );
                }
            }
        }

        private class IsValidCondition : IValidationCondition<ushort>
        {
            public void Test( ushort value, string id )
            {
                // No name lookup is attempted here because an invalid value has no name to report.
                if (!EnumHelperU16<TEnum>.IsValid( value ))
                {
                    throw new ArgumentException( string.Format( "The enum value ({0}) is not valid!", id ) );
                }
            }
        }

        private class IsSingleFlagCondition : IValidationCondition<TEnum>
        {
            public void Test( TEnum value, string id )
            {
                if (!EnumHelperU16<TEnum>.IsSingleFlag( value ))
                {
                    string sName = EnumHelperU16<TEnum>.GetNameFromValid( System.Convert.ToUInt16( value ) );
                    throw new ArgumentException( string.Format( "The enum value ({0}) is not a single flag! (GetNameFromValid: {1})", id, sName == null ? string.Empty : sName ) );
                }
            }
        }

        private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
        {
            public void Test( TEnum value, string id )
            {
                // Passes only for a declared constant that combines several flags, not for an
                // arbitrary combination of flags.
                if (!EnumHelperU16<TEnum>.IsMultiFlagDefined( value ))
                {
                    string sName = EnumHelperU16<TEnum>.GetNameFromValid( System.Convert.ToUInt16( value ) );
                    throw new ArgumentException( string.Format( "The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})", id, sName == null ? string.Empty : sName ) );
                }
            }
        }

        private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
        {
            public void Test( TEnum value, string id )
            {
                // The default value passes here even though it is not a single flag, so an "empty"
                // setting is accepted.
                if (!EnumHelperU16<TEnum>.IsSingleFlagOrDefault( value ))
                {
                    string sName = EnumHelperU16<TEnum>.GetNameFromValid( System.Convert.ToUInt16( value ) );
                    throw new ArgumentException( string.Format( "The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})", id, sName == null ? string.Empty : sName ) );
                }
            }
        }
    }
}
