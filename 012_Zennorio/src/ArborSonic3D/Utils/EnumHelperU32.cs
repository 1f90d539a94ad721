using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.ComponentModel;

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// This static class provides generic methods to help you work with an enum with the underlying type System.UInt32.
    /// <para/> The methods with &quot;nameOf&quot; as a parameter act the same way as methods that take the string as parameter.
    /// <para/> The methods with &quot;valueOf&quot; as a parameter act the same way as methods that take the underlying value as parameter.
    /// <para/> The methods with &quot;flagOf&quot; or &quot;flagsOf&quot; as a parameter act the same way as methods that take the enum value as parameter.
    /// </summary>
    /// <typeparam name="TEnum">The enum you want to work with.</typeparam>
    static class EnumHelperU32<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region Variables
        /// <summary>
        /// All of the state below is filled once by the static constructor and is shared by every
        /// caller of the same TEnum.
        /// </summary>
        private static Type s_EnumType;
        private static Type s_UnderlyingType;

        #region The essence of an enum type
        private static string[] s_Names;
        private static uint[] s_Values;
        private static bool s_bHasFlags;
        #endregion

        #region The important dictionaries
        private static Dictionary<string, TEnum> s_ValuesByNames = new Dictionary<string, TEnum>();

        private static Dictionary<string, TEnum> s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();

        private static Dictionary<TEnum, string> s_NamesByValues = new Dictionary<TEnum, string>();

        private static Dictionary<uint, string> s_NamesByUnderlying = new Dictionary<uint, string>();

        private static Dictionary<uint, TEnum> s_ValuesByUnderlying = new Dictionary<uint, TEnum>();

        private static Dictionary<string, string> s_DescriptionsByName = new Dictionary<string, string>();

        private static Dictionary<TEnum, string> s_DescriptionsByValue = new Dictionary<TEnum, string>();

        private static Dictionary<uint, string> s_DescritpionsByUnderlying = new Dictionary<uint, string>();

        private static Dictionary<uint, bool> s_IsSingleByUnderlying = new Dictionary<uint, bool>();

        private static Dictionary<TEnum, bool> s_IsSingleByValue = new Dictionary<TEnum, bool>();
        #endregion

        #region Flag-related
        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;
        /// <summary>
        /// Boxed default value (underlying 0), compared with Equals so generic TEnum values can be
        /// tested for zero without a numeric conversion.
        /// </summary>
        private static readonly object s_NoFlagsValue = default(TEnum);
        #endregion

        #region The cache dictionaries
        private static Dictionary<uint, bool> s_IsValidByUnderlying = new Dictionary<uint, bool>();

        private static Dictionary<uint, TEnum[]> s_ValueFlagsByUnderlying = new Dictionary<uint, TEnum[]>();

        #region Protected ones
        /// <summary>
        /// The underlying values of the single flags. IsValid_Raw and GetFlags_Raw read this array,
        /// so it must be filled before either one runs.
        /// </summary>
        private static uint[] s_SingleFlagUnderlyingValues;

        private static Dictionary<uint, uint[]> s_UnderlyingFlagsByUnderlying = new Dictionary<uint, uint[]>();

        private static Dictionary<uint, string> s_NameByValidUnderlying = new Dictionary<uint, string>();
        #endregion
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Any exception thrown here reaches callers as a TypeInitializationException, and the
        /// helper for this TEnum then stays unusable for the rest of the process.
        /// </summary>
        static EnumHelperU32()
        {
            #region Type setup
            s_EnumType = typeof( TEnum );
            if (!s_EnumType.IsEnum)
            {
                throw new ArgumentException( string.Format( "The type provided ({0}) is not an enum!", s_EnumType.GetLongFriendlyName() ) ).DecorateException();
            }

            s_UnderlyingType = Enum.GetUnderlyingType( s_EnumType );
            // Only enums backed by uint are accepted, because every lookup below is keyed by uint.
            if (typeof( uint ) != s_UnderlyingType)
            {
                throw new ArgumentException( string.Format( "The underlying type specified ({0}) is not the one it really has! (which would be: {1})", typeof( uint ).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName() ) ).DecorateException();
            }
            #endregion

            #region Names, values and flags related
            s_Names = Enum.GetNames( s_EnumType );

            Array arValues = Enum.GetValues( s_EnumType );
            // Aliases (two names sharing one value) would otherwise give duplicate keys in the
            // value-keyed dictionaries filled later.
            s_Values = arValues.Cast<uint>().Distinct().ToArray();
            

            s_bHasFlags = s_EnumType.GetCustomAttributes( typeof( FlagsAttribute ), inherit: false ).Length > 0;
            #endregion

            // Name-related dictionaries must be filled first, because Fill_OtherDictionaries reads
            // s_ValuesByUnderlying for every value.
            Fill_NameRelatedDictionaries();
            Fill_OtherDictionaries();
        }

        /// <summary>
        /// Fills the name, value and description lookups. Every name gets its own entry, but each
        /// value keeps a single name, so aliases collapse onto one entry.
        /// </summary>
        private static void Fill_NameRelatedDictionaries()
        {
            TEnum valueOftemp;
            uint underlyingValue;
            string sNamesByValuesValue;
            string descriptionString;

            foreach (string sName in s_Names)
            {
                valueOftemp = (TEnum)Enum.Parse( s_EnumType, sName );
                underlyingValue = Convert.ToUInt32( valueOftemp );

                // The description is null when the member has no DescriptionAttribute; a null is
                // still stored, so IsDefined, which checks the key, still works.
                descriptionString = GetDescription_Raw( sName );

                s_ValuesByNames.Add( sName, valueOftemp );
                s_DescriptionsByName.Add( sName, descriptionString );

                if (!s_NamesByValues.TryGetValue( valueOftemp, out sNamesByValuesValue ))
                {
                    s_NamesByValues.Add( valueOftemp, sName );
                    s_NamesByUnderlying.Add( underlyingValue, sName );
                    s_ValuesByUnderlying.Add( underlyingValue, valueOftemp );

                    s_DescriptionsByValue.Add( valueOftemp, descriptionString );
                    s_DescritpionsByUnderlying.Add( underlyingValue, descriptionString );
                }
                else
                {
                    // When a value has aliases, the name that Enum.GetName reports replaces
                    // whichever alias happened to come first, and the description follows that
                    // name.
                    sNamesByValuesValue = Enum.GetName( s_EnumType, valueOftemp );
                    s_NamesByValues[valueOftemp] = sNamesByValuesValue;
                    s_NamesByUnderlying[underlyingValue] = sNamesByValuesValue;

                    descriptionString = GetDescription_Raw( sNamesByValuesValue );
                    s_DescriptionsByValue[valueOftemp] = descriptionString;
                    s_DescritpionsByUnderlying[underlyingValue] = descriptionString;
                }
            }
        }

        /// <summary>
        /// Classifies each distinct value as a single flag or a combination, then builds the flag
        /// arrays and precomputes validity and flag breakdowns.
        /// </summary>
        private static void Fill_OtherDictionaries()
        {
            bool bIsSingleFlag;
            int nSingleFlagCount = 0;

            foreach (uint underlyingValue in s_Values)
            {
                TEnum valueOf = s_ValuesByUnderlying[underlyingValue];

                bIsSingleFlag = IsSingleFlag_Raw( underlyingValue );

                s_IsSingleByUnderlying.Add( underlyingValue, bIsSingleFlag );
                s_IsSingleByValue.Add( valueOf, bIsSingleFlag );

                if (bIsSingleFlag)
                {
                    nSingleFlagCount++;
                }
            }

            s_SingleFlagValues = new TEnum[nSingleFlagCount];
            // s_IsSingleByUnderlying holds one entry per distinct value, so the two arrays
            // together hold every defined value exactly once; zero ends up in the multi array.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - nSingleFlagCount];

            int nSingleCounter = 0;
            int nMultiCounter = 0;
            foreach (KeyValuePair<TEnum, bool> keyValuePair in s_IsSingleByValue)
            {
                if (keyValuePair.Value) //bIsSingle
                {
                    s_SingleFlagValues[nSingleCounter] = keyValuePair.Key; //TEnum
                    nSingleCounter++;
                }
                else
                {
                    s_MultiFlagValues[nMultiCounter] = keyValuePair.Key; //TEnum
                    nMultiCounter++;
                }
            }


            s_SingleFlagUnderlyingValues = new uint[nSingleFlagCount];

            nSingleCounter = 0;
            foreach (KeyValuePair<uint, bool> keyValuePair in s_IsSingleByUnderlying)
            {
                if (keyValuePair.Value) //bIsSingle
                {
                    s_SingleFlagUnderlyingValues[nSingleCounter] = keyValuePair.Key; //UInt32
                    nSingleCounter++;
                }
            }


            // This loop must run after s_SingleFlagUnderlyingValues is complete, because
            // IsValid_Raw and GetFlags_Raw both depend on it.
            foreach (uint underlyingValue in s_Values)
            {
                s_IsValidByUnderlying.Add( underlyingValue, IsValid_Raw( underlyingValue ) );

                uint[] arrFlagsUInt = GetFlags_Raw( underlyingValue );
                s_UnderlyingFlagsByUnderlying.Add( underlyingValue, arrFlagsUInt );

                TEnum[] arrFlags = UnderlyingArrayToValueArray( arrFlagsUInt );
                s_ValueFlagsByUnderlying.Add( underlyingValue, arrFlags );
            }
        }
        #endregion

        #region Properties

        #region Types of values
        public static string[] Names
        {
            get
            {
                // This returns the cached array itself, so a caller that writes into it changes
                // what every other caller sees.
                return s_Names;
            }
        }

        public static uint[] Values
        {
            get
            {
                return s_Values;
            }
        }

        public static bool HasFlags
        {
            get
            {
                return s_bHasFlags;
            }
        }


        public static TEnum[] SingleFlagValues
        {
            get
            {
                return s_SingleFlagValues;
            }
        }

        public static TEnum[] MultiFlagValuesDefined
        {
            get
            {
                return s_MultiFlagValues;
            }
        }
        #endregion
        #endregion

        #region Public Methods

        #region Parse
        /// <summary>
        /// Converts the string representation (which is the one of the enum member name) of the enum member to an enum instance.
        /// </summary>
        /// <param name="sValue">The string value of the enum member.</param>
        /// <returns>An enum member value with name of <paramref name="sValue"/>.</returns>
        public static TEnum Parse( string sValue )
        {
            Ensure.IsNotNullOrEmptyOrHollow( sValue, "sValue" );
            // Trimming happens before the cache lookup, so " A" and "A" share one cache entry.
            sValue = sValue.Trim();

            TEnum valueTemp;
            if (s_ValuesByNames.TryGetValue( sValue, out valueTemp ))
            {
                return valueTemp;
            }

            // Enum.Parse also accepts numeric strings and comma-separated lists such as "A, B".
            // Whatever it accepts is cached here under the trimmed input text.
            valueTemp = (TEnum)Enum.Parse( s_EnumType, sValue );
            s_ValuesByNames.Add( sValue, valueTemp );
            if (!s_NamesByValues.ContainsKey( valueTemp ))
            {
                s_NamesByValues.Add( valueTemp, sValue );
            }
            return valueTemp;
        }

        /// <summary>
        /// Converts the string representation (which is the one of the enum member name) of the enum member to an enum instance.
        /// <para/>e.g.: <code>EnumHelperU32{DayOfWeek}.Parse("Monday");</code> <para/>This returns the enum with the value of DayOfWeek.Monday.
        /// </summary>
        /// <param name="sValue">The string value of the enum member.</param>
        /// <param name="bIgnoreCase">Specified whether or not the parse should ignore casing when it tries to get the enum member.</param>
        /// <returns>An enum member value with name of <paramref name="sValue"/>.</returns>
        public static TEnum Parse( string sValue, bool bIgnoreCase )
        {
            Ensure.IsNotNullOrEmptyOrHollow( sValue, "sValue" );
            sValue = sValue.Trim();

            TEnum valueTemp;

            if (bIgnoreCase)
            {
                // The lower-case cache uses invariant casing, so its hits do not depend on the
                // current culture.
                string sValueLower = sValue.ToLowerInvariant();
                if (s_ValuesByLowerCaseNames.TryGetValue( sValueLower, out valueTemp ))
                {
                    return valueTemp;
                }

                valueTemp = (TEnum)Enum.Parse( s_EnumType, sValue, ignoreCase: bIgnoreCase );
                s_ValuesByLowerCaseNames.Add( sValueLower, valueTemp );
                return valueTemp;
            }

            if (s_ValuesByNames.TryGetValue( sValue, out valueTemp ))
            {
                return valueTemp;
            }

            valueTemp = (TEnum)Enum.Parse( s_EnumType, sValue );
            s_ValuesByNames.Add( sValue, valueTemp );
            if (!s_NamesByValues.ContainsKey( valueTemp ))
            {
                s_NamesByValues.Add( valueTemp, sValue );
            }
            return valueTemp;
        }


        /// <summary>
        /// Converts the string representation (which is the one of the enum member name) of the enum member to an enum instance.
        /// </summary>
        /// <param name="sValue">The string value of the enum member.</param>
        /// <param name="result">The enum member value with name of <paramref name="sValue"/>.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public static bool TryParse( string sValue, out TEnum result )
        {
            // Whitespace-only input passes this check, but it makes Parse throw, which the catch
            // below turns into false.
            if (string.IsNullOrEmpty( sValue ))
            {
                result = default( TEnum );
                return false;
            }

            try
            {
                result = Parse( sValue );
                return true;
            }
            catch
            {
                result = default( TEnum );
                return false;
            }
        }

        /// <summary>
        /// Converts the string representation (which is the one of the enum member name) of the enum member to an enum instance.
        /// </summary>
        /// <param name="sValue">The string value of the enum member.</param>
        /// <param name="bIgnoreCase">Specified whether or not the parse should ignore casing when it tries to get the enum member.</param>
        /// <param name="result">The enum member value with name of <paramref name="sValue"/>.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public static bool TryParse( string sValue, bool bIgnoreCase, out TEnum result )
        {
            if (string.IsNullOrEmpty( sValue ))
            {
                result = default( TEnum );
                return false;
            }

            try
            {
                result = Parse( sValue, bIgnoreCase );
                return true;
            }
            catch
            {
                result = default( TEnum );
                return false;
            }
        }
        #endregion


        #region IsDefined
        /// <summary>
        /// Returns a value indicating whether a specified value is defined in an enumeration.
        /// </summary>
        /// <param name="value">An enum constant value.</param>
        /// <returns>True if <paramref name="value"/> is a valid value of the enumeration; otherwise, false.</returns>
        public static bool IsDefined( TEnum value )
        {
            // This is a membership test on the value-keyed dictionary; a null description still
            // counts as defined.
            return s_DescriptionsByValue.ContainsKey( value );
        }

        /// <summary>
        /// Returns a value indicating whether a specified value is defined in an enumeration.
        /// </summary>
        /// <param name="underlyingValue">The underlying value.</param>
        /// <returns>True if <paramref name="underlyingValue"/> is a valid value of the enumeration; otherwise, false.</returns>
        public static bool IsDefined( uint underlyingValue )
        {
            return s_DescritpionsByUnderlying.ContainsKey( underlyingValue );
        }

        /// <summary>
        /// Returns a value indicating whether the specified name is defined in an enumeration.
        /// </summary>
        /// <param name="sName">The name of the constant in the enumeration.</param>
        /// <returns>True if <paramref name="sName"/> is a valid value of the enumeration; otherwise, false.</returns>
        public static bool IsDefined( string sName )
        {
            return s_DescriptionsByName.ContainsKey( sName );
        }
        #endregion

        #region IsValid

        #region Flags related
        /// <summary>
        /// Strips matching single flags from the value until nothing is left. Example with A=1,
        /// B=2, C=4 declared: 3 clears 1, then 2, reaching 0, so it is valid; 8 never matches a
        /// flag and is invalid. A declared value is always valid, as 3 beside 1 with no member 2.
        /// </summary>
        private static bool IsValid_Raw( uint underlyingValue )
        {
            if (underlyingValue == 0)
            {
                // Zero contains every flag trivially, so it counts as valid only when a member
                // with value 0 is declared.
                return EnumHelperU32<TEnum>.IsDefined( 0 );
            }

            if (EnumHelperU32<TEnum>.IsDefined( underlyingValue ))
            {
                return true;
            }

            uint flag;
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                flag = s_SingleFlagUnderlyingValues[i];

                if ((underlyingValue & flag) == flag)
                {
                    underlyingValue &= ~flag;
                    if (underlyingValue == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether a value is valid without a value check. This is only valid with enums that have a flag-like nature and flags that are combined by or-ing them together.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum value to test.</param>
        /// <returns>True if <paramref name="underlyingValue"/> is a valid value of the enumeration; otherwise, false.</returns>
        public static bool IsValid( uint underlyingValue )
        {
            // Results for undeclared values are cached on first use, so this cache grows with
            // every distinct value that is tested.
            bool bIsValid;
            if (s_IsValidByUnderlying.TryGetValue( underlyingValue, out bIsValid ))
            {
                return bIsValid;
            }

            bIsValid = IsValid_Raw( underlyingValue );
            s_IsValidByUnderlying.Add( underlyingValue, bIsValid );
            return bIsValid;
        }
        #endregion
        #endregion

        #region IsFlag
        /// <summary>
        /// A value is a single flag when no other non-zero declared value is fully contained in it.
        /// Example with A=1, B=2, AB=3: AB contains 1, so it is not single; A contains only itself
        /// (and 0), so it is single.
        /// </summary>
        private static bool IsSingleFlag_Raw( uint underlyingValue )
        {
            uint valueTemp;
            for (int i = 0; i < s_Values.Length; i++)
            {
                valueTemp = s_Values[i];

                if ((underlyingValue & valueTemp) == valueTemp)
                {
                    if (valueTemp == underlyingValue)
                    {
                        // Zero equals itself and is contained in every value, so it is rejected
                        // explicitly here.
                        if (underlyingValue == 0)
                        {
                            return false;
                        }
                        continue;
                    }

                    // The declared zero member is contained in every value, so it must not
                    // disqualify one.
                    if (valueTemp != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified enum value is a single flag. The default value of zero will not be considered a single flag value by this method.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum constant to test.</param>
        /// <returns>True if <paramref name="underlyingValue"/> is a single flag; otherwise, false.</returns>
        public static bool IsSingleFlag( uint underlyingValue )
        {
            bool bIsSingleFlag;
            // Undeclared values are not classified, so they always return false rather than being
            // tested bit by bit.
            if (s_IsSingleByUnderlying.TryGetValue( underlyingValue, out bIsSingleFlag ))
            {
                return bIsSingleFlag;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the enum value is a single flag. The default value of zero will not be considered a single flag value by this method.
        /// </summary>
        /// <param name="value">The enum value to test.</param>
        /// <returns>True if <paramref name="value"/> is a single flag; otherwise, false.</returns>
        public static bool IsSingleFlag( TEnum value )
        {
            bool bIsSingleFlag;
            if (s_IsSingleByValue.TryGetValue( value, out bIsSingleFlag ))
            {
                return bIsSingleFlag;
            }
            return false;
        }


        /// <summary>
        /// Determines whether the specified enum value is a predefined multi-flag constant - NOT a valid combination. Zero will always return false. Single-flags will always return false. Multi-flags have to be defined at compile-time to be valid.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum constant to test.</param>
        /// <returns>True if <paramref name="underlyingValue"/> is a multi-flag; otherwise, false.</returns>
        public static bool IsMultiFlagDefined( uint underlyingValue )
        {
            bool bIsSingleFlag;
            if (s_IsSingleByUnderlying.TryGetValue( underlyingValue, out bIsSingleFlag ))
            {
                // Zero has an entry marked not single, so without this check it would be reported
                // as a multi-flag.
                if (underlyingValue == 0)
                {
                    return false;
                }

                return !bIsSingleFlag;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the enum value is predefined multi-flag constant - NOT a valid combination. Zero will always return false. Single-flags will always return false. Multi-flags have to be defined at compile-time to be valid.
        /// </summary>
        /// <param name="value">The enum value to test.</param>
        /// <returns>True if <paramref name="value"/> is a multi-flag; otherwise, false.</returns>
        public static bool IsMultiFlagDefined( TEnum value )
        {
            bool bIsSingleFlag;
            if (s_IsSingleByValue.TryGetValue( value, out bIsSingleFlag ))
            {
                if (value.Equals( s_NoFlagsValue ))
                {
                    return false;
                }

                return !bIsSingleFlag;
            }
            return false;
        }


        /// <summary>
        /// Determines whether the specified enum value is a single flag or default. Zero will always be considered as defined but not a single-flag.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum constant to test.</param>
        /// <returns>True if <paramref name="underlyingValue"/> is a single flag or default value; otherwise, false.</returns>
        public static bool IsSingleFlagOrDefault( uint underlyingValue )
        {
            if (EnumHelperU32<TEnum>.IsSingleFlag( underlyingValue ))
            {
                return true;
            }

            // Zero is accepted here even when no zero member is declared.
            return underlyingValue == 0;
        }

        /// <summary>
        /// Determines whether the enum value is a single flag or default. Zero will always be considered as defined but not a single-flag.
        /// </summary>
        /// <param name="value">The enum value to test.</param>
        /// <returns>True if <paramref name="value"/> is a single flag or default value; otherwise, false.</returns>
        public static bool IsSingleFlagOrDefault( TEnum value )
        {
            if (IsSingleFlag( value ))
            {
                return true;
            }

            return value.Equals( s_NoFlagsValue );
        }
        #endregion


        #region Values

        #region Descriptions
        private static string GetDescription_Raw( string name )
        {
            // The field is looked up by member name, which is why each alias reads its own
            // attribute.
            FieldInfo field = s_EnumType.GetField( name );
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes( typeof( DescriptionAttribute ), inherit: false );

            if (attributes.Length == 0)
            {
                return null;
            }

            return attributes[0].Description;
        }

        /// <summary>
        /// Gets the description of the given enum item.
        /// If there is no description the method will return null.
        /// </summary>
        /// <param name="value">The enum value to get its description.</param>
        /// <returns>The description of the enum member or null if there is none.</returns>
        public static string GetDescription( TEnum value )
        {
            string description;
            if (s_DescriptionsByValue.TryGetValue( value, out description ))
            {
                return description;
            }
            return null;
        }

        /// <summary>
        /// Gets the description of the given enum value with an underlying value of type <see cref="System.UInt32"/>.
        /// If there is no description or the enum is not valid the method will return null.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum member to get the description of.</param>
        /// <returns>The description of the enum member or null if there is none.</returns>
        public static string GetDescription( uint underlyingValue )
        {
            string description;
            if (s_DescritpionsByUnderlying.TryGetValue( underlyingValue, out description ))
            {
                return description;
            }
            return null;
        }

        /// <summary>
        /// Gets the description of the given enum name.
        /// If there is no description or the given name doesn't represent a valid enum name the method will return null.
        /// </summary>
        /// <param name="sName">The enum member name to get the description of.</param>
        /// <returns>The description of the enum member or null if there is none.</returns>
        public static string GetDescription( string sName )
        {
            string description;
            if (s_DescriptionsByName.TryGetValue( sName, out description ))
            {
                return description;
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Gets the name of the given enum value.
        /// If the value has no name, the method will return null.
        /// </summary>
        /// <param name="value">The enum value to get its name.</param>
        /// <returns>A string containing the name of the given enum value.</returns>
        public static string GetName( TEnum value )
        {
            string sName;
            if (s_NamesByValues.TryGetValue( value, out sName ))
            {
                return sName;
            }
            sName = Enum.GetName( s_EnumType, value );
            s_NamesByValues.Add( value, sName );
            if (sName != null)
            {
                s_ValuesByNames.Add( sName, value );
            }
            return sName;
        }

        /// <summary>
        /// Gets the name of the given raw enum value. Returns null if <paramref name="underlyingValue"/> is not a defined value!
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum member to get the name of.</param>
        /// <returns>A string containing the name of the enum member.</returns>
        public static string GetName( uint underlyingValue )
        {
            string sName;
            if (s_NamesByUnderlying.TryGetValue( underlyingValue, out sName ))
            {
                return sName;
            }
            // Enum.GetName returns null for an undeclared value, and that null is cached, so later
            // lookups for the same value skip the reflection call.
            sName = Enum.GetName( s_EnumType, underlyingValue );
            s_NamesByUnderlying.Add( underlyingValue, sName );
            return sName;
        }


        #region Name from valid
        /// <summary>
        /// Gets the name of the given enum value but only if <paramref name="underlyingValue"/> is either a single flag or a defined multi-flag constant!
        /// If the underlyingValue is not valid, the method will return null.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum constant to get the name of.</param>
        /// <returns>A string containing a formatted list of names (null if name not found).</returns>
        public static string GetNameFromValid( uint underlyingValue ) //MSDN: 'Gets a string containing a formatted list of the names of the members whose values are contained in the specified value.'
        {
            // A declared value returns its own name straight away, including a predefined
            // combination, which is not broken into flags.
            string name = EnumHelperU32<TEnum>.GetName( underlyingValue );

            if (name == null)
            {
                if (s_NameByValidUnderlying.TryGetValue( underlyingValue, out name ))
                {
                    return name;
                }

                // Each element is a single flag and therefore a declared value, so the recursive
                // calls resolve through GetName without recursing further. Example with A=1, B=2
                // and no member for 3: 3 gives "A, B".
                uint[] flags;
                EnumHelperU32<TEnum>.GetFlags( underlyingValue, out flags );
                if (flags.Length > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    name = EnumHelperU32<TEnum>.GetNameFromValid( flags[0] );
                    sb.Append( name );

                    for (int i = 1; i < flags.Length; i++)
                    {
                        sb.Append( ", " );
                        sb.Append( EnumHelperU32<TEnum>.GetNameFromValid( flags[i] ) );
                    }

                    name = sb.ToString();
                }

                // An invalid value produces no flags, so null is cached and returned for it.
                s_NameByValidUnderlying.Add( underlyingValue, name );

                return name;
            }
            return name;
        }
        #endregion

        #region Get flags
        private static uint[] GetFlags_Raw( uint underlyingValue )
        {
            // An invalid value yields an empty array rather than a partial breakdown.
            if (!EnumHelperU32<TEnum>.IsValid( underlyingValue ))
            {
                return new uint[0];
            }

            // Flags come out in declaration-dictionary order, not sorted by value.
            List<uint> foundFlags = new List<uint>( s_SingleFlagUnderlyingValues.Length + 1 );
            
            uint singleFlag;
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                singleFlag = s_SingleFlagUnderlyingValues[i];
                if ((underlyingValue & singleFlag) == singleFlag)
                {
                    foundFlags.Add( singleFlag );
                }
            }

            uint[] arr = new uint[foundFlags.Count];
            foundFlags.CopyTo( arr );
            return arr;
        }

        private static TEnum[] UnderlyingArrayToValueArray( uint[] array )
        {
            TEnum[] arr = new TEnum[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // A flag is always a declared value, so this is normally a dictionary hit.
                arr[i] = EnumHelperU32<TEnum>.ToObject( array[i] );
            }
            return arr;
        }

        /// <summary>
        /// Gets all singular flags that were combined into <paramref name="underlyingValue"/>.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum.</param>
        /// <returns>An array containing all flags combined into <paramref name="underlyingValue"/> or empty array if none.</returns>
        public static TEnum[] GetFlags( uint underlyingValue )
        {
            TEnum[] arFlags;
            // Declared values are precomputed by the constructor; any other value is computed once
            // and stored in both caches.
            if (s_ValueFlagsByUnderlying.TryGetValue( underlyingValue, out arFlags ))
            {

                return arFlags;
            }

            uint[] arFlagsUInt = GetFlags_Raw( underlyingValue );
            s_UnderlyingFlagsByUnderlying.Add( underlyingValue, arFlagsUInt );

            arFlags = UnderlyingArrayToValueArray( arFlagsUInt );
            s_ValueFlagsByUnderlying.Add( underlyingValue, arFlags );
            return arFlags;
        }

        /// <summary>
        /// Gets all singular flags that were combined into <paramref name="underlyingValue"/>.
        /// <para/>Useful if you want the underlying values only and don't want to convert them to an array of enums.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum.</param>
        /// <param name="array">An array containing all flags combined into <paramref name="underlyingValue"/> or empty array if none.</param>
        public static void GetFlags( uint underlyingValue, out uint[] array )
        {
            // This fills the same pair of caches as the TEnum overload, so the two overloads stay
            // consistent whichever one runs first.
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue( underlyingValue, out array ))
            {
                array = GetFlags_Raw( underlyingValue );
                s_UnderlyingFlagsByUnderlying.Add( underlyingValue, array );
                TEnum[] arFlags = UnderlyingArrayToValueArray( array );
                s_ValueFlagsByUnderlying.Add( underlyingValue, arFlags );
            }
        }
        #endregion
        #endregion

        #region Other
        /// <summary>
        /// Converts the specified value of an enumerated type to its equivalent string representation according to the specified format.
        /// </summary>
        /// <param name="value">The enum member value.</param>
        /// <param name="sFormat">A string containing a format specification.</param>
        /// <returns>The string representation of the value of this instance as specified by format.</returns>
        public static string Format( TEnum value, string sFormat )
        {
            return Enum.Format( s_EnumType, value, sFormat );
        }

        /// <summary>
        /// Converts the raw underlying value of a specified enumerated type to an instance of that enumerated type.
        /// </summary>
        /// <param name="underlyingValue">The raw underlying value of the enum value.</param>
        /// <returns>A new enum member with the specified value.</returns>
        public static TEnum ToObject( uint underlyingValue )
        {
            TEnum valueTemp;
            if (s_ValuesByUnderlying.TryGetValue( underlyingValue, out valueTemp ))
            {
                return valueTemp;
            }

            // An undeclared value is still converted and cached, so later calls with the same
            // number return the same TEnum.
            valueTemp = (TEnum)Enum.ToObject( s_EnumType, underlyingValue );
            s_ValuesByUnderlying.Add( underlyingValue, valueTemp );
            return valueTemp;
        }
        #endregion
        #endregion
    }
}
