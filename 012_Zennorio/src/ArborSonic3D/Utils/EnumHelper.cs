/*
 * Precomputes and memoizes name, value, description and flag data for one int-backed enum type,
 * with all state static and shared by every caller of the same closed type EnumHelper<TEnum>. The
 * static constructor checks the type, fills the name-related dictionaries, and then the
 * flag-related ones, which read what the first pass stored. The public lookups mostly read those
 * dictionaries, but Parse, GetName, IsValid, GetFlags, ToObject and GetNameFromValid also add
 * entries for inputs they have not seen before, so several caches grow with the number of distinct
 * inputs. Here a "single flag" is a declared nonzero value that has no other declared nonzero
 * value as a proper bit subset.
 */
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Reflection;
using Zennorio.ArborSonic3D.Utils.Reflection;

#pragma warning disable 1591

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    ///     This allows for fast casting from and to enums, and static methods that provide enum name/value/description related
    ///     information. So instead of repeatedly casting and converting between integral values and enum values, or repeatedly
    ///     calling Enum.GetNames(EnumType), Enum.GetValues(EnumType), or Enum.GetName(EnumType, value), etc.; you can call static
    ///     routines located in this EnumHelper class which are much faster.<br></br>
    /// </summary>
    internal static class EnumHelper<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        // basics
        [PortedWithModifications]
        private static Type s_EnumType;

        [PortedWithModifications]
        private static Type s_UnderlyingType;

        /// <summary>
        /// Every declared name, aliases included, as returned by Enum.GetNames.
        /// </summary>
        [PortedWithModifications]
        private static string[] s_Names;

        /// <summary>
        /// Distinct underlying values, so two names that share a value give only one entry here.
        /// </summary>
        [PortedWithModifications]
        private static int[] s_Values;

        [PortedWithModifications]
        private static bool s_bHasFlags;

        /// <summary>
        /// Case-sensitive keys. It starts with the declared names, and Parse and GetName add
        /// further spellings.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<string, TEnum> s_ValuesByNames = new Dictionary<string, TEnum>();

        /// <summary>
        /// Empty at start and filled only by case-insensitive Parse, keyed on the invariant lower
        /// case of the trimmed input.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<string, TEnum> s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();

        /// <summary>
        /// Holds one name per value. When names alias a value, the one Enum.GetName reports
        /// replaces the first.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<TEnum, string> s_NamesByValues = new Dictionary<TEnum, string>();

        [PortedWithModifications]
        private static Dictionary<int, string> s_NamesByUnderlying = new Dictionary<int, string>();

        [PortedWithModifications]
        private static Dictionary<int, TEnum> s_ValuesByUnderlying = new Dictionary<int, TEnum>();

        /// <summary>
        /// These three description maps get an entry for every declared name or value even when the
        /// description is null, which lets the IsDefined overloads use ContainsKey on them as a
        /// definition test.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<string, string> s_DescriptionsByName = new Dictionary<string, string>();

        [PortedWithModifications]
        private static Dictionary<TEnum, string> s_DescriptionsByValue = new Dictionary<TEnum, string>();

        [PortedWithModifications]
        private static Dictionary<int, string> s_DescritpionsByUnderlying = new Dictionary<int, string>();

        // flags
        [PortedWithModifications]
        private static Dictionary<int, bool> s_IsSingleByUnderlying = new Dictionary<int, bool>();

        /// <summary>
        /// Holds a key for each declared value only, which is why IsSingleFlag answers false for
        /// anything undeclared.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<TEnum, bool> s_IsSingleByValue = new Dictionary<TEnum, bool>();

        /// <summary>
        /// Null until the static constructor sizes and fills it.
        /// </summary>
        [PortedWithModifications]
        private static TEnum[] s_SingleFlagValues = null;

        [PortedWithModifications]
        private static TEnum[] s_MultiFlagValues = null;

        /// <summary>
        /// The boxed zero value of TEnum, compared through Equals to spot the "no flags" value.
        /// </summary>
        [PortedWithModifications]
        private static readonly object s_NoFlagsValue = default(TEnum);

        /// <summary>
        /// Seeded with each declared value at construction, then extended by IsValid for other
        /// integers.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<int, bool> s_IsValidByUnderlying = new Dictionary<int, bool>();

        /// <summary>
        /// This cache and s_UnderlyingFlagsByUnderlying are only ever added to together, so a key
        /// sits in both or in neither, and the paired Add calls cannot meet an existing key.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<int, TEnum[]> s_ValueFlagsByUnderlying = new Dictionary<int, TEnum[]>();

        [PortedWithModifications]
        private static int[] s_SingleFlagUnderlyingValues = null;

        [PortedWithModifications]
        private static Dictionary<int, int[]> s_UnderlyingFlagsByUnderlying = new Dictionary<int, int[]>();

        /// <summary>
        /// Caches names composed by GetNameFromValid, including null for values that yield no
        /// flags.
        /// </summary>
        [PortedWithModifications]
        private static Dictionary<int, string> s_NameByValidUnderlying = new Dictionary<int, string>();

        #region Init Mehtods

        /// <summary>
        /// Runs once per TEnum before the first member access. An exception thrown here reaches
        /// callers wrapped in a TypeInitializationException, and the type then stays unusable.
        /// </summary>
        [PortedWithModifications]
        static EnumHelper()
        {
            // basics
            s_EnumType = typeof(TEnum);

            // check to make sure TEnum is actually an enum type
            if (!s_EnumType.IsEnum)
                throw CallInfo.DecorateException(new ArgumentException(StringHelper.FormatCurrent(
                    "The type provided ({0}) is not an enum!", s_EnumType.GetLongFriendlyName())));

            // Only int is accepted, since every dictionary and array below is keyed on int.
            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);

            // make sure the underlying type is Int32 (who would actually define an enum using a different type?)
            if (typeof(int) != s_UnderlyingType) // typeof = fast
                throw CallInfo.DecorateException(new ArgumentException(StringHelper.FormatCurrent(
                    "The underlying type specified ({0}) is not the one it really has! (which would be: {1})",
                    typeof(int).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName())));

            // index names and values
            s_Names = Enum.GetNames(s_EnumType);

            Array valuesArray = Enum.GetValues(s_EnumType);
            // Distinct collapses aliases, so with A = 1 and B = 1 this array holds a single 1.
            s_Values = valuesArray.Cast<int>().Distinct().ToArray();

            // flags?
            s_bHasFlags = s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0;

            // memoize dictionaries
            Fill_NameRelatedDictionaries();
            // This must come second, because it reads s_ValuesByUnderlying, which the name pass
            // fills.
            Fill_OtherDictionaries();
        }

        static void Fill_NameRelatedDictionaries()
        {
            TEnum enumVal;
            int intVal;
            string value, name;
            // Despite its name, the loop variable holds an enum member name, not a number.
            foreach (var underlyingValue in s_Names)
            {
                // cache name-to-value mappings
                enumVal = (TEnum)Enum.Parse(s_EnumType, underlyingValue);
                intVal = Convert.ToInt32(enumVal);

                // get description
                name = GetDescription_Raw(underlyingValue);
                // Enum member names are unique, so these two Add calls each see a new key.
                s_ValuesByNames.Add(underlyingValue, enumVal);
                s_DescriptionsByName.Add(underlyingValue, name);

                // values
                if (!s_NamesByValues.TryGetValue(enumVal, out value))
                {
                    // This branch runs for the first name seen for a value and fills all five
                    // value-keyed maps.
                    s_NamesByValues.Add(enumVal, underlyingValue);
                    s_NamesByUnderlying.Add(intVal, underlyingValue);
                    s_ValuesByUnderlying.Add(intVal, enumVal);
                    s_DescriptionsByValue.Add(enumVal, name);
                    s_DescritpionsByUnderlying.Add(intVal, name);
                }
                else
                {
                    // This is an alias of a value already stored. The name and description keyed
                    // by value are reset to the name Enum.GetName reports, while
                    // s_ValuesByUnderlying keeps the same enum value.
                    value = Enum.GetName(s_EnumType, enumVal);
                    s_NamesByValues[enumVal] = value;
                    s_NamesByUnderlying[intVal] = value;

                    name = GetDescription_Raw(value);
                    s_DescriptionsByValue[enumVal] = name;
                    s_DescritpionsByUnderlying[intVal] = name;
                }
            }
        }

        static void Fill_OtherDictionaries()
        {
            bool bIsSingle;
            int nofs = 0, nofm = 0;

            // is single or multi flag
            foreach (var underlyingValue in s_Values)
            {
                // Every entry of s_Values has a key here, because the name pass added each
                // distinct value.
                var value = s_ValuesByUnderlying[underlyingValue];
                bIsSingle = IsSingleFlag_Raw(underlyingValue);
                s_IsSingleByUnderlying.Add(underlyingValue, bIsSingle);
                s_IsSingleByValue.Add(value, bIsSingle);
                if (bIsSingle) nofs++;
            }

            s_SingleFlagValues = new TEnum[nofs];
            // The multi count is the number of distinct values minus the singles. Zero always
            // counts as multi, because IsSingleFlag_Raw(0) is false.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - nofs];
            nofs = 0; nofm = 0;
            // The arrays follow the dictionary's enumeration order, not any numeric sort.
            foreach (var kvp in s_IsSingleByValue)
            {
                if (kvp.Value)
                {
                    s_SingleFlagValues[nofs] = kvp.Key;
                    nofs++;
                }
                else
                {
                    s_MultiFlagValues[nofm] = kvp.Key;
                    nofm++;
                }
            }

            // The nofs count left by the loop above equals the number of singles, so it sizes this
            // array.
            s_SingleFlagUnderlyingValues = new int[nofs];
            nofs = 0;
            foreach (var kvp in s_IsSingleByUnderlying)
            {
                if (kvp.Value)
                {
                    s_SingleFlagUnderlyingValues[nofs] = kvp.Key;
                    nofs++;
                }
            }

            // is valid flag; get flags
            foreach (var underlyingValue in s_Values)
            {
                // Validity checks need s_SingleFlagUnderlyingValues, which is why this loop runs
                // after that array is built.
                s_IsValidByUnderlying.Add(underlyingValue, IsValid_Raw(underlyingValue));

                // GetFlags_Raw calls IsValid, which finds the entry added one line above.
                var array = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                // ToObject finds every single flag in s_ValuesByUnderlying, because singles are
                // declared values.
                var typedArray = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(underlyingValue, typedArray);
            }
        }

        #endregion

        #region Properties

        /// <summary>Gets the string representation of all valid enum values defined by TEnum.</summary>
        public static string[] Names
        {
            get => s_Names;
        }

        /// <summary>Gets the integral values of all valid enum values defined by TEnum.</summary>
        [PortedWithModifications]
        public static int[] Values
        {
            get => s_Values;
        }

        /// <summary>Determines if the underlying value is declared to be a flag.</summary>
        [PortedWithModifications]
        public static bool HasFlags
        {
            // This only reports whether [Flags] is present. The single/multi analysis runs whether
            // it is or not.
            get => s_bHasFlags;
        }

        [PortedWithModifications]
        public static TEnum[] SingleFlagValues
        {
            // Never contains the zero value. With None = 0, A = 1, B = 2 and AB = 3, it holds A
            // and B.
            get => s_SingleFlagValues;
        }

        [PortedWithModifications]
        public static TEnum[] MultiFlagValuesDefined
        {
            // With the members of the previous example, this holds None and AB, because zero is
            // classed as not single.
            get => s_MultiFlagValues;
        }

        #endregion

        #region Parse

        [PortedWithModifications]
        public static TEnum Parse(string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            // Trimming means " A " and "A" share one cache key.
            sValue = sValue.Trim();

            TEnum result;
            if (s_ValuesByNames.TryGetValue(sValue, out result))
                return result;

            // Enum.Parse accepts names, comma-separated names and numeric strings, and throws on
            // anything else. Failed input is therefore never cached and is parsed again on each
            // call.
            result = (TEnum)Enum.Parse(s_EnumType, sValue);
            // Each new spelling is added to s_ValuesByNames, and to s_NamesByValues only when that
            // value has no name there yet.
            s_ValuesByNames.Add(sValue, result);
            // For a numeric string such as "8" with no member 8, this records "8" as the name.
            // GetName(TEnum) then returns "8" for that value, while GetName(int), which reads
            // s_NamesByUnderlying, still returns null.
            if (!s_NamesByValues.ContainsKey(result))
                s_NamesByValues.Add(result, sValue);
            return result;
        }

        [PortedWithModifications]
        public static TEnum Parse(string sValue, bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            sValue = sValue.Trim();

            TEnum result;
            if (bIgnoreCase)
            {
                // The lower-cased key makes "Red", "RED" and "red" share one cache entry.
                var lowerCase = sValue.ToLowerInvariant();
                if (s_ValuesByLowerCaseNames.TryGetValue(lowerCase, out result))
                    return result;

                result = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);
                // Only the case-insensitive cache is updated here, so s_ValuesByNames and
                // s_NamesByValues are unchanged.
                s_ValuesByLowerCaseNames.Add(lowerCase, result);
                return result;
            }
            else
            {
                // This branch repeats Parse(string) step by step, sharing its caches.
                if (s_ValuesByNames.TryGetValue(sValue, out result))
                    return result;

                result = (TEnum)Enum.Parse(s_EnumType, sValue);
                s_ValuesByNames.Add(sValue, result);
                if (!s_NamesByValues.ContainsKey(result))
                    s_NamesByValues.Add(result, sValue);
                return result;
            }
        }

        /// <summary>Converts the string representation of the integral value to Enum.</summary>
        /// <param name="sValue"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [PortedWithModifications]
        public static bool TryParse(string sValue, out TEnum result)
        {
            // Null and empty input return false before Parse would reject them.
            if (string.IsNullOrEmpty(sValue))
            {
                result = default(TEnum);
                return false;
            }

            try
            {
                // Any exception from Parse becomes a false return with the default value.
                result = Parse(sValue);
                return true;
            }
            catch
            {
                result = default(TEnum);
                return false;
            }
        }

        /// <summary>Converts the string representation of the values to Enum.</summary>
        /// <param name="sValue"></param>
        /// <param name="bIgnoreCase"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [PortedWithModifications]
        public static bool TryParse(string sValue, bool bIgnoreCase, out TEnum result)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                result = default(TEnum);
                return false;
            }

            try
            {
                result = Parse(sValue, bIgnoreCase);
                return true;
            }
            catch
            {
                result = default(TEnum);
                return false;
            }
        }

        #endregion

        #region Definitions/Validity

        [PortedWithModifications]
        public static bool IsDefined(TEnum value)
        {
            // This works for values with a null description too, because the map still holds the
            // key.
            return s_DescriptionsByValue.ContainsKey(value);
        }

        [PortedWithModifications]
        public static bool IsDefined(int underlyingValue)
        {
            return s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
        }

        [PortedWithModifications]
        public static bool IsDefined(string sName)
        {
            // This is an exact, case-sensitive match on a declared name, with no trimming.
            return s_DescriptionsByName.ContainsKey(sName);
        }

        /// <summary>
        /// Removes declared single flags one at a time. The value is valid when every set bit is
        /// used up. For example, with A = 1 and B = 2, the value 3 is valid and 5 is not. Zero is
        /// valid only if a member equals 0. A declared value is always valid, as 3 beside 1 with no
        /// member 2.
        /// </summary>
        [PortedWithModifications]
        private static bool IsValid_Raw(int underlyingValue)
        {
            // Zero has no bits to remove, so it counts as valid only when a member equals 0.
            if (underlyingValue == 0)
                return IsDefined(0);
            if (IsDefined(underlyingValue))
                return true;

            {
                int underlyingFlag;
                // The single flags are tried in array order, and each match clears its bits before
                // the next flag is tested.
                for (int ctrFlag = 0; ctrFlag < s_SingleFlagUnderlyingValues.Length; ctrFlag++)
                {
                    underlyingFlag = s_SingleFlagUnderlyingValues[ctrFlag];
                    if ((underlyingValue & underlyingFlag) == underlyingFlag)
                    {
                        // For example, with A = 1 and B = 2, the value 3 first loses 1 and becomes
                        // 2, then loses 2 and reaches 0, so it is valid.
                        underlyingValue &= ~underlyingFlag;
                        if (underlyingValue == 0)
                            return true;
                    }
                }
            }

            return false;
        }

        [PortedWithModifications]
        public static bool IsValid(int underlyingValue)
        {
            bool bIsValid;
            if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out bIsValid))
                return bIsValid;

            // This memoizes every integer it is asked about, invalid ones included.
            bIsValid = IsValid_Raw(underlyingValue);
            s_IsValidByUnderlying.Add(underlyingValue, bIsValid);
            return bIsValid;
        }

        [PortedWithModifications]
        private static bool IsSingleFlag_Raw(int underlyingValue)
        {
            int underlyingFlag;
            // The loop looks for another declared nonzero value whose bits all lie inside
            // underlyingValue.
            for (int ctrUF = 0; ctrUF < s_Values.Length; ctrUF++)
            {
                underlyingFlag = s_Values[ctrUF];
                if ((underlyingValue & underlyingFlag) == underlyingFlag)
                {
                    // A value equal to itself is skipped, except that zero is rejected outright.
                    if (underlyingFlag == underlyingValue)
                    {
                        if (underlyingValue == 0)
                            return false;
                    }
                    else if (underlyingFlag != 0)
                        return false;
                }
            }

            return true;
        }

        [PortedWithModifications]
        public static bool IsSingleFlag(int underlyingValue)
        {
            bool bIsSingle;
            // Only declared values are in this map, so any other integer returns false.
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bIsSingle))
                return bIsSingle;
            else return false;
        }

        [PortedWithModifications]
        public static bool IsSingleFlag(TEnum value)
        {
            bool bIsSingle;
            if (s_IsSingleByValue.TryGetValue(value, out bIsSingle))
                return bIsSingle;
            else return false;
        }

        /// <summary>Determines if the enum value is a valid, defined, multi-flag value.</summary>
        /// <param name="underlyingValue"></param>
        /// <returns></returns>
        [PortedWithModifications]
        public static bool IsMultiFlagDefined(int underlyingValue)
        {
            bool bIsSingle;
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bIsSingle))
            {
                // Zero is stored as not single, so it is excluded here to avoid being reported as
                // a multi-flag.
                if (underlyingValue == 0)
                    return false;

                return !bIsSingle;
            }
            else return false;
        }

        /// <summary>Determines if the enum value is a valid, defined, multi-flag value.</summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [PortedWithModifications]
        public static bool IsMultiFlagDefined(TEnum value)
        {
            bool bIsSingle;
            if (s_IsSingleByValue.TryGetValue(value, out bIsSingle))
            {
                // This is the TEnum form of the zero check in the int overload.
                if (value.Equals(s_NoFlagsValue))
                    return false;

                return !bIsSingle;
            }
            else return false;
        }

        #endregion

        #region Flags

        [PortedWithModifications]
        public static bool IsSingleFlagOrDefault(int underlyingValue)
        {
            if (IsSingleFlag(underlyingValue))
                return true;

            // This accepts zero whether or not a member equals 0.
            return underlyingValue == 0;
        }

        [PortedWithModifications]
        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            if (IsSingleFlag(value))
                return true;

            return value.Equals(s_NoFlagsValue);
        }

        #endregion

        #region Descriptions

        [PortedWithModifications]
        private static string GetDescription_Raw(string name)
        {
            // GetField finds the public static field behind the member name. Only the first
            // DescriptionAttribute is used, and null is returned when there is none.
            FieldInfo fieldInfo = s_EnumType.GetField(name);
            DescriptionAttribute[] descriptionAttributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (descriptionAttributes.Length == 0)
                return null;
            else return descriptionAttributes[0].Description;
        }

        [PortedWithModifications]
        public static string GetDescription(TEnum value)
        {
            string sDescription;
            if (s_DescriptionsByValue.TryGetValue(value, out sDescription))
                return sDescription;
            return null;
        }

        [PortedWithModifications]
        public static string GetDescription(int underlyingValue)
        {
            string sDescription;
            if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out sDescription))
                return sDescription;
            return null;
        }

        [PortedWithModifications]
        public static string GetDescription(string sName)
        {
            string sDescription;
            if (s_DescriptionsByName.TryGetValue(sName, out sDescription))
                return sDescription;
            return null;
        }

        #endregion

        #region GetName

        /// <summary>
        ///     Returns null if the underlying value is not defined within the enum.<br></br>
        /// </summary>
        /// <remarks>
        ///     This method stores all results (both found and not found results) so that the next time it's called, there is less
        ///     overhead.
        /// </remarks>
        [PortedWithModifications]
        public static string GetName(TEnum value)
        {
            string sName;
            // Every declared value is cached at construction, so a miss here is usually an
            // undeclared value. The miss path caches the null that Enum.GetName returns for such a
            // value.
            if (s_NamesByValues.TryGetValue(value, out sName))
                return sName;

            sName = Enum.GetName(s_EnumType, value);
            s_NamesByValues.Add(value, sName);
            // Nulls are kept out of s_ValuesByNames, but they do stay in s_NamesByValues, so the
            // next lookup of the same value returns null straight from the cache.
            if (sName != null)
                s_ValuesByNames.Add(sName, value);
            return sName;
        }

        /// <summary>
        ///     Returns null if the underlying value is not defined within the enum.<br></br>
        /// </summary>
        /// <remarks>
        ///     This method stores all results (both found and not found results) so that the next time it's called, there is less
        ///     overhead.
        /// </remarks>
        [PortedWithModifications]
        public static string GetName(int underlyingValue)
        {
            string sName;
            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out sName))
                return sName;

            // Caches null for undeclared integers as well.
            sName = Enum.GetName(s_EnumType, underlyingValue);
            s_NamesByUnderlying.Add(underlyingValue, sName);
            return sName;
        }

        [PortedWithModifications]
        public static string GetNameFromValid(int underlyingValue)
        {
            // Declared values return their own name. Only undeclared integers go on to build a
            // composite name.
            string sName = GetName(underlyingValue);
            if (sName == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out sName))
                    return sName;
                else /* name not found - create a name */
                {
                    int[] array;
                    // The array lists the single flags contained in the value, or is empty when
                    // IsValid rejects the value.
                    GetFlags(underlyingValue, out array);
                    if (array.Length > 0)
                    {
                        var builder = new StringBuilder();
                        // Each part is a declared single flag, so the recursive call returns its
                        // name at once. With A = 1 and B = 2, the value 3 becomes "A, B".
                        sName = GetNameFromValid(array[0]);
                        builder.Append(sName);
                        for (int ctr = 1; ctr < array.Length; ctr++)
                        {
                            builder.Append(", ");
                            builder.Append(GetNameFromValid(array[ctr]));
                        }
                        sName = builder.ToString();
                    }

                    // When no flags were found, null is cached and returned.
                    s_NameByValidUnderlying.Add(underlyingValue, sName);
                    return sName;
                }
            }
            else return sName;
        }

        #endregion

        #region GetFlags

        [PortedWithModifications]
        private static int[] GetFlags_Raw(int underlyingValue)
        {
            // Invalid values yield an empty array, which is then cached like any other result.
            if (!IsValid(underlyingValue))
                return new int[0];

            // bitwise check all flags
            var validFlags = new List<int>(s_SingleFlagUnderlyingValues.Length + 1);
            int singleFlagUnderlyingValue;
            for (int ctr = 0; ctr < s_SingleFlagUnderlyingValues.Length; ctr++)
            {
                singleFlagUnderlyingValue = s_SingleFlagUnderlyingValues[ctr];
                // Every single flag whose bits all appear in the value is listed. A declared multi
                // value such as AB = 3 gives [1, 2].
                if ((underlyingValue & singleFlagUnderlyingValue) == singleFlagUnderlyingValue)
                    validFlags.Add(singleFlagUnderlyingValue);
            }

            var array = new int[validFlags.Count];
            validFlags.CopyTo(array);
            return array;
        }

        private static TEnum[] UnderlyingArrayToValueArray(int[] array)
        {
            var value = new TEnum[array.Length];
            for (int ctr = 0; ctr < array.Length; ctr++)
                value[ctr] = EnumHelper<TEnum>.ToObject(array[ctr]);
            return value;
        }

        [PortedWithModifications]
        public static TEnum[] GetFlags(int underlyingValue)
        {
            TEnum[] array;
            if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out array))
                return array;

            var underlyingArray = GetFlags_Raw(underlyingValue);
            // Both caches are filled here, in step with the out overload and the static
            // constructor.
            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingArray);
            array = UnderlyingArrayToValueArray(underlyingArray);
            s_ValueFlagsByUnderlying.Add(underlyingValue, array);
            return array;
        }

        [PortedWithModifications]
        public static void GetFlags(int underlyingValue, out int[] array)
        {
            // On a miss, this fills both caches as GetFlags(int) does, so later calls to either
            // overload hit.
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
            {
                array = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                var value = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(underlyingValue, value);
            }
        }

        #endregion

        #region Format

        [PortedWithModifications]
        public static string Format(TEnum value, string sFormat)
        {
            // sFormat takes the standard enum format strings such as "G", "D", "X" or "F".
            return Enum.Format(s_EnumType, value, sFormat);
        }

        #endregion

        #region ToObject

        /// <summary>
        ///     Attempts to convert an integral value into an enum value.<br></br>
        ///     This method memoizes all results, including invalid results.
        /// </summary>
        /// <param name="underlyingValue"></param>
        /// <returns></returns>
        [PortedWithModifications]
        public static TEnum ToObject(int underlyingValue)
        {
            TEnum enumValue;
            if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out enumValue))
                return enumValue;

            // Enum.ToObject returns a TEnum for any integer, declared or not, and that result is
            // memoized as well.
            enumValue = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);
            s_ValuesByUnderlying.Add(underlyingValue, enumValue);
            return enumValue;
        }

        #endregion
    }
}
