/*
 * Caches lookups for an enum whose underlying type is sbyte: names, values, descriptions, which
 * values are single flags, whether a raw number is a valid flag combination, and which single
 * flags make it up. The static constructor checks the type. Fill_NameRelatedDictionaries then
 * builds name, value and description maps from the declared members, and Fill_OtherDictionaries
 * uses them to classify each distinct value and to precompute its validity and flag split. The
 * Synchronized methods add entries for inputs first seen at run time, so a repeat call is a
 * dictionary hit. Those methods lock on the closed generic type, and the lock is reentrant, so
 * GetNameFromValid can call itself and GetName while holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// The generic constraint also admits structs that are not enums, so the static constructor
    /// checks at run time.
    /// </summary>
    internal static class EnumHelperI8<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region base types

        private static Type s_EnumType;
        private static Type s_UnderlyingType;

        /// <summary>
        /// Every declared name, aliases included, so it can hold more entries than s_Values.
        /// </summary>
        private static string[] s_Names;
        /// <summary>
        /// Distinct underlying values; members that share a value collapse into one entry.
        /// </summary>
        private static sbyte[] s_Values;

        private static bool s_bHasFlags;

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Seeded with the declared names, then extended by Parse with each trimmed string it
        /// accepts, such as a numeric string or a comma-separated list.
        /// </summary>
        private static Dictionary<string, TEnum>
            s_ValuesByNames =
               new Dictionary<string, TEnum>();
        /// <summary>
        /// Starts empty and is filled only by case-insensitive Parse, keyed by the lower-invariant
        /// form of the input.
        /// </summary>
        private static Dictionary<string, TEnum>
            s_ValuesByLowerCaseNames =
               new Dictionary<string, TEnum>();

        /// <summary>
        /// One name per value; GetName and Parse also add entries for values outside the declared
        /// set.
        /// </summary>
        private static Dictionary<TEnum, string>
            s_NamesByValues =
               new Dictionary<TEnum, string>();
        private static Dictionary<sbyte, string>
            s_NamesByUnderlying =
               new Dictionary<sbyte, string>();
        /// <summary>
        /// ToObject adds the values it converts that are not declared.
        /// </summary>
        private static Dictionary<sbyte, TEnum>
            s_ValuesByUnderlying =
               new Dictionary<sbyte, TEnum>();

        /// <summary>
        /// The three description maps are filled only in the static constructor, so they double as
        /// the declared-member sets that IsDefined checks; a member without a DescriptionAttribute
        /// still has an entry, with a null description.
        /// </summary>
        private static Dictionary<string, string>
            s_DescriptionsByName =
               new Dictionary<string, string>();
        private static Dictionary<TEnum, string>
            s_DescriptionsByValue =
               new Dictionary<TEnum, string>();
        private static Dictionary<sbyte, string>
            s_DescritpionsByUnderlying =
               new Dictionary<sbyte, string>();

        /// <summary>
        /// Single-flag classification of each declared distinct value, keyed by raw number and by
        /// enum value.
        /// </summary>
        private static Dictionary<sbyte, bool>
            s_IsSingleByUnderlying =
               new Dictionary<sbyte, bool>();
        private static Dictionary<TEnum, bool>
            s_IsSingleByValue =
               new Dictionary<TEnum, bool>();

        /// <summary>
        /// A declared zero ends up in s_MultiFlagValues, because IsSingleFlag_Raw never classes
        /// zero as single.
        /// </summary>
        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;

        /// <summary>
        /// Boxed default, compared through value.Equals to test for zero in the TEnum overloads.
        /// </summary>
        private static readonly object s_NoFlagsValue = default(TEnum);
        #endregion

        #region ctor

        /// <summary>
        /// Keys are sbyte, so this cache holds at most 256 entries.
        /// </summary>
        private static Dictionary<sbyte, bool>
            s_IsValidByUnderlying =
               new Dictionary<sbyte, bool>();

        /// <summary>
        /// This map and s_UnderlyingFlagsByUnderlying hold the same flag split as enum values and
        /// as raw numbers. Every path that adds a key adds it to both, so the Add in either
        /// GetFlags overload cannot find the key already there.
        /// </summary>
        private static Dictionary<sbyte, TEnum[]>
            s_ValueFlagsByUnderlying =
               new Dictionary<sbyte, TEnum[]>();

        /// <summary>
        /// Read by IsValid_Raw and GetFlags_Raw, so it must be filled before either runs.
        /// </summary>
        private static sbyte[] s_SingleFlagUnderlyingValues;
        private static Dictionary<sbyte, sbyte[]>
            s_UnderlyingFlagsByUnderlying =
               new Dictionary<sbyte, sbyte[]>();

        /// <summary>
        /// An exception thrown here surfaces as a TypeInitializationException on every later use of
        /// this closed type.
        /// </summary>
        static EnumHelperI8()
        {
            s_EnumType = typeof(TEnum);
            if (s_EnumType.IsEnum == false)
            {
                throw new ArgumentException(
                    $"The type provided ({s_EnumType.GetLongFriendlyName()}) is not an enum!")
                    .DecorateException();
            }

            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);
            // Every map is keyed by sbyte and the values are converted with Convert.ToSByte, so
            // any other underlying type is rejected.
            if (typeof(sbyte) != s_UnderlyingType)
            {
                throw new ArgumentException(
                    $"The underlying type specified ({typeof(sbyte).GetShortFriendlyName()}) " +
                    $"is not the one it really has! (which would be: {s_UnderlyingType.GetShortFriendlyName()})")
                    .DecorateException();
            }

            s_Names = Enum.GetNames(s_EnumType);
            
            var enumvalues = Enum.GetValues(s_EnumType);
            // A boxed enum can be unboxed to its underlying type, so Cast<sbyte> works on the enum
            // values; Distinct drops the repeats that aliases produce.
            s_Values = enumvalues.Cast<sbyte>().Distinct().ToArray();

            s_bHasFlags = s_EnumType.GetCustomAttributes(
                typeof(FlagsAttribute),
                false).Length != 0;

            // Must run first: Fill_OtherDictionaries reads s_ValuesByUnderlying, which this call
            // fills.
            Fill_NameRelatedDictionaries();

            Fill_OtherDictionaries();
        }

        /// <summary>
        /// The first name seen for a value fills the value-keyed maps. A later alias overwrites the
        /// name and description with those of the name that Enum.GetName reports. The name-keyed
        /// maps keep an entry for every name.
        /// </summary>
        private static void Fill_NameRelatedDictionaries()
        {
            foreach (string sName in s_Names)
            {
                TEnum value = (TEnum)Enum.Parse(s_EnumType, sName);
                sbyte underlyingValue = Convert.ToSByte(value);
                string sDescription = GetDescription_Raw(sName);

                s_ValuesByNames.Add(sName, value);
                s_DescriptionsByName.Add(sName, sDescription);

                string sRetrievedName;
                if (s_NamesByValues.TryGetValue(value, out sRetrievedName) == false)
                {
                    s_NamesByValues.Add(value, sName);
                    s_NamesByUnderlying.Add(underlyingValue, sName);
                    s_ValuesByUnderlying.Add(underlyingValue, value);
                    s_DescriptionsByValue.Add(value, sDescription);
                    s_DescritpionsByUnderlying.Add(underlyingValue, sDescription);
                }
                else
                {
                    // Example: with A = 1 and B = 1, B's pass sets the name for 1 to whichever of
                    // A or B Enum.GetName returns, and the description follows that name.
                    sRetrievedName = Enum.GetName(s_EnumType, value);
                    s_NamesByValues[value] = sRetrievedName;
                    s_NamesByUnderlying[underlyingValue] = sRetrievedName;

                    sDescription = GetDescription_Raw(sRetrievedName);
                    s_DescriptionsByValue[value] = sDescription;
                    s_DescritpionsByUnderlying[underlyingValue] = sDescription;
                }
            }
        }

        /// <summary>
        /// Classifies each distinct value and sizes the single and multi arrays from the count. It
        /// then builds the raw single-flag list and, with that list in place, precomputes validity
        /// and flag splits.
        /// </summary>
        private static void Fill_OtherDictionaries()
        {
            int nSingleValues = 0;
            foreach (sbyte underlyingValue in s_Values)
            {
                TEnum value = s_ValuesByUnderlying[underlyingValue];

                bool bIsSingle = IsSingleFlag_Raw(underlyingValue);

                s_IsSingleByUnderlying.Add(underlyingValue, bIsSingle);
                s_IsSingleByValue.Add(value, bIsSingle);

                if (bIsSingle)
                {
                    nSingleValues++;
                }
            }
            s_SingleFlagValues = new TEnum[nSingleValues];
            // The multi-flag array gets the distinct values that are not single, zero included
            // when it is declared.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - nSingleValues];
            
            int nIndex = 0;
            int nMultiIndex = 0;
            foreach (KeyValuePair<TEnum, bool> pair in s_IsSingleByValue)
            {
                if (pair.Value)
                {
                    s_SingleFlagValues[nIndex] = pair.Key;
                    nIndex++;
                }
                else
                {
                    s_MultiFlagValues[nMultiIndex] = pair.Key;
                    nMultiIndex++;
                }
            }

            // Built before the loop below, because IsValid_Raw and GetFlags_Raw iterate this
            // array.
            s_SingleFlagUnderlyingValues = new sbyte[nSingleValues];

            nIndex = 0;
            foreach (KeyValuePair<sbyte, bool> pair in s_IsSingleByUnderlying)
            {
                if (pair.Value)
                {
                    s_SingleFlagUnderlyingValues[nIndex] = pair.Key;
                    nIndex++;
                }
            }

            foreach (sbyte underlyingValue in s_Values)
            {
                // Must come before GetFlags_Raw, which calls IsValid and finds this entry cached.
                // Reversed, IsValid would add the key itself, and this Add would then throw on the
                // duplicate.
                s_IsValidByUnderlying.Add(underlyingValue, IsValid_Raw(underlyingValue));

                sbyte[] underlyingFlags = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingFlags);

                // Each single flag is a declared value, so ToObject answers from its cache.
                TEnum[] flags = UnderlyingArrayToValueArray(underlyingFlags);
                s_ValueFlagsByUnderlying.Add(underlyingValue, flags);
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// These properties return the internal arrays, so a caller who writes into one changes the
        /// cached data.
        /// </summary>
        public static string[] Names { get { return s_Names; } }
        public static sbyte[] Values { get { return s_Values; } }
        public static bool HasFlags { get { return s_bHasFlags; } }
        public static TEnum[] SingleFlagValues { get { return s_SingleFlagValues; } }
        public static TEnum[] MultiFlagValuesDefined { get { return s_MultiFlagValues; } }
        #endregion

        #region Public

        /// <summary>
        /// Parses the trimmed text through the name cache and falls back to Enum.Parse, which also
        /// accepts numeric strings and comma lists. Unknown text throws there, and nothing is
        /// cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TEnum Parse(
            string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));

            sValue = sValue.Trim();

            TEnum value;
            if (s_ValuesByNames.TryGetValue(sValue, out value))
            {
                return value;
            }

            value = (TEnum)Enum.Parse(s_EnumType, sValue);

            // The trimmed input becomes a cache key. If its value has no name yet, the input is
            // also stored as the name, so after Parse("5") for an undeclared 5, GetName returns
            // "5".
            s_ValuesByNames.Add(sValue, value);
            if (s_NamesByValues.ContainsKey(value) == false)
            {
                s_NamesByValues.Add(value, sValue);
            }

            return value;
        }

        /// <summary>
        /// With bIgnoreCase set, only the lower-case cache is read and written. Otherwise this
        /// overload behaves exactly like Parse(string).
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TEnum Parse(
            string sValue,
            bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));

            sValue = sValue.Trim();

            if (bIgnoreCase)
            {
                string sLowerValue = sValue.ToLowerInvariant();

                if (s_ValuesByLowerCaseNames.TryGetValue(sLowerValue, out TEnum value))
                {
                    return value;
                }

                value = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);

                s_ValuesByLowerCaseNames.Add(sLowerValue, value);

                return value;
            }
            else
            {
                if (s_ValuesByNames.TryGetValue(sValue, out TEnum value))
                {
                    return value;
                }

                value = (TEnum)Enum.Parse(s_EnumType, sValue);

                s_ValuesByNames.Add(sValue, value);
                if (s_NamesByValues.ContainsKey(value) == false)
                {
                    s_NamesByValues.Add(value, sValue);
                }

                return value;
            }
        }

        /// <summary>
        /// Null or empty input returns false without calling Parse. Any exception Parse throws is
        /// caught and also gives false, with result set to default.
        /// </summary>
        public static bool TryParse(
            string sValue,
            out TEnum result)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                result = default;
                return false;
            }

            try
            {
                result = Parse(sValue);
                return true;
            }
            catch
            {
                result = default;
                return false;
            }
        }

        public static bool TryParse(
            string sValue,
            bool bIgnoreCase,
            out TEnum result)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                result = default;
                return false;
            }

            try
            {
                result = Parse(sValue, bIgnoreCase);
                return true;
            }
            catch
            {
                result = default;
                return false;
            }
        }

        /// <summary>
        /// Only declared members count; combinations and values added later by Parse or ToObject do
        /// not.
        /// </summary>
        public static bool IsDefined(TEnum value)
        {
            return s_DescriptionsByValue.ContainsKey(value);
        }

        public static bool IsDefined(sbyte underlyingValue)
        {
            return s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
        }

        /// <summary>
        /// Matches declared member names exactly and with case; text that Parse has cached is not
        /// counted.
        /// </summary>
        public static bool IsDefined(string sName)
        {
            return s_DescriptionsByName.ContainsKey(sName);
        }

        /// <summary>
        /// Zero is valid only if the enum defines a zero member. Any other value is valid when it is
        /// defined or when the single flags, removed one after another, use up all its bits. With
        /// single flags 1 and 2: 3 becomes 2 and then 0, so it is valid; 5 leaves 4, so it is not.
        /// </summary>
        private static bool IsValid_Raw(sbyte underlyingValue)
        {
            if (underlyingValue == default(sbyte))
            {
                return IsDefined(default(sbyte));
            }

            if (IsDefined(underlyingValue))
            {
                return true;
            }

            // Walks the single flags in stored order, clearing a flag only when all of its bits
            // are present.
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                sbyte evalue = s_SingleFlagUnderlyingValues[i];
                if ((underlyingValue & evalue) == evalue)
                {
                    underlyingValue = (sbyte)(underlyingValue & ~evalue);
                    if (underlyingValue == default(sbyte))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts any sbyte. A value not precomputed in the static constructor is computed once
        /// and cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool IsValid(sbyte underlyingValue)
        {
            bool bValid;

            if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out bValid))
            {
                return bValid;
            }
            else
            {
                bValid = IsValid_Raw(underlyingValue);

                s_IsValidByUnderlying.Add(underlyingValue, bValid);

                return bValid;
            }
        }

        /// <summary>
        /// A value is single when it is nonzero and no other nonzero declared value's bits fit
        /// inside it. With 0, 1, 2 and 3 declared, 2 is single, 3 is not because 1 fits inside it,
        /// and 0 is not.
        /// </summary>
        private static bool IsSingleFlag_Raw(sbyte underlyingValue)
        {
            for (int i = 0; i < s_Values.Length; i++)
            {
                sbyte evalue = s_Values[i];
                if ((underlyingValue & evalue) == evalue)
                {
                    if (evalue == underlyingValue)
                    {
                        if (underlyingValue == default(sbyte))
                        {
                            return false;
                        }
                    }
                    else if (evalue != default(sbyte))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Undeclared values give false, even when they have one bit set.
        /// </summary>
        public static bool IsSingleFlag(sbyte underlyingValue)
        {
            return s_IsSingleByUnderlying.TryGetValue(
                underlyingValue,
                out bool result) ? result : false;
        }

        public static bool IsSingleFlag(TEnum value)
        {
            return s_IsSingleByValue.TryGetValue(value, out bool result) ? result : false;
        }

        /// <summary>
        /// True only for declared values that are nonzero and not single. With 1, 2 and 3 declared,
        /// 3 gives true, while 1, 0 and an undeclared 7 give false.
        /// </summary>
        public static bool IsMultiFlagDefined(sbyte underlyingValue)
        {
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bool result))
            {
                if (underlyingValue == default(sbyte))
                {
                    return false;
                }

                return !result;
            }

            return false;
        }

        public static bool IsMultiFlagDefined(TEnum value)
        {
            if (s_IsSingleByValue.TryGetValue(value, out bool result))
            {
                if (value.Equals(s_NoFlagsValue))
                {
                    return false;
                }

                return !result;
            }

            return false;
        }

        /// <summary>
        /// Zero passes even when the enum declares no zero member.
        /// </summary>
        public static bool IsSingleFlagOrDefault(sbyte underlyingValue)
        {
            if (IsSingleFlag(underlyingValue))
            {
                return true;
            }

            return underlyingValue == default(sbyte);
        }

        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            if (IsSingleFlag(value))
            {
                return true;
            }

            return value.Equals(s_NoFlagsValue);
        }

        /// <summary>
        /// The name comes from Enum.GetNames, so GetField finds the field; the first
        /// DescriptionAttribute wins, and null means there is none.
        /// </summary>
        private static string GetDescription_Raw(string name)
        {
            FieldInfo fieldInfo = s_EnumType.GetField(name);

            var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(
                typeof(DescriptionAttribute),
                false);
            if (attributes.Length == 0)
            {
                return null;
            }

            return attributes[0].Description;
        }

        /// <summary>
        /// Null both for undeclared values and for declared members without a description.
        /// </summary>
        public static string GetDescription(TEnum value)
        {
            if (s_DescriptionsByValue.TryGetValue(value, out string result))
            {
                return result;
            }

            return null;
        }

        public static string GetDescription(sbyte underlyingValue)
        {
            if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out string result))
            {
                return result;
            }

            return null;
        }

        public static string GetDescription(string sName)
        {
            if (s_DescriptionsByName.TryGetValue(sName, out string result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// A null result for an undeclared value is cached too, so later calls skip Enum.GetName;
        /// only non-null names are added to s_ValuesByNames.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetName(TEnum value)
        {
            if (s_NamesByValues.TryGetValue(value, out string result))
            {
                return result;
            }

            result = Enum.GetName(s_EnumType, value);

            s_NamesByValues.Add(value, result);
            if (result != null)
            {
                s_ValuesByNames.Add(result, value);
            }

            return result;
        }

        /// <summary>
        /// Uses its own cache, separate from the TEnum-keyed names. Enum.GetName accepts the sbyte
        /// because it matches the underlying type.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetName(sbyte underlyingValue)
        {
            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out string result))
            {
                return result;
            }

            result = Enum.GetName(s_EnumType, underlyingValue);

            s_NamesByUnderlying.Add(underlyingValue, result);

            return result;
        }

        /// <summary>
        /// Holds joined names for undeclared values, and null for values that have no flags.
        /// </summary>
        private static Dictionary<sbyte, string>
            s_NameByValidUnderlying =
               new Dictionary<sbyte, string>();

        /// <summary>
        /// Gives the declared name if there is one, otherwise the single-flag names joined by ", ".
        /// With A = 1 and B = 2, the undeclared 3 becomes "A, B". An invalid value has no flags, so
        /// null is cached and returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetNameFromValid(sbyte underlyingValue)
        {
            string result = GetName(underlyingValue);
            
            if (result == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out result))
                {
                    return result;
                }

                GetFlags(underlyingValue, out sbyte[] flags);

                if (flags.Length > 0)
                {
                    var sb = new StringBuilder();

                    // Each flag is a declared single flag, so this recursive call resolves through
                    // GetName without recursing further.
                    result = GetNameFromValid(flags[0]);
                    sb.Append(result);
                    for (int i = 1; i < flags.Length; i++)
                    {
                        sb.Append(", ");

                        sb.Append(GetNameFromValid(flags[i]));
                    }

                    result = sb.ToString();
                }

                s_NameByValidUnderlying.Add(underlyingValue, result);

                return result;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// An invalid value yields an empty array. Otherwise every single flag whose bits all lie
        /// in the value is collected, in stored order: with single flags 1, 2 and 4, the value 3
        /// gives [1, 2].
        /// </summary>
        private static sbyte[] GetFlags_Raw(sbyte underlyingValue) //Slow
        {
            if (IsValid(underlyingValue) == false)
            {
                return new sbyte[0];
            }

            var list = new List<sbyte>(
                s_SingleFlagUnderlyingValues.Length + 1);

            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                sbyte haystack = s_SingleFlagUnderlyingValues[i];

                if ((underlyingValue & haystack) == haystack)
                {
                    list.Add(haystack);
                }
            }

            var result = new sbyte[list.Count];
            list.CopyTo(result);

            return result;
        }

        private static TEnum[] UnderlyingArrayToValueArray(sbyte[] array)
        {
            var result = new TEnum[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                result[i] = ToObject(array[i]);
            }

            return result;
        }

        /// <summary>
        /// Each call for a value returns the same cached array instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TEnum[] GetFlags(sbyte underlyingValue) //Fast after the fist invocation for underlying value
        {
            if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out TEnum[] result))
            {
                return result;
            }

            sbyte[] underlyingValues = GetFlags_Raw(underlyingValue);

            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingValues);

            result = UnderlyingArrayToValueArray(underlyingValues);

            s_ValueFlagsByUnderlying.Add(underlyingValue, result);

            return result;
        }

        /// <summary>
        /// Same cache as GetFlags(sbyte), but returns the raw numbers; a miss fills both maps.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void GetFlags(sbyte underlyingValue, out sbyte[] array)
        {
            if (s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array) == false)
            {
                array = GetFlags_Raw(underlyingValue);

                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                TEnum[] enumvalueflags = UnderlyingArrayToValueArray(array);

                s_ValueFlagsByUnderlying.Add(underlyingValue, enumvalueflags);
            }
        }

        /// <summary>
        /// Passes straight to Enum.Format, with no caching.
        /// </summary>
        public static string Format(
            TEnum value,
            string sFormat)
        {
            return Enum.Format(s_EnumType, value, sFormat);
        }

        /// <summary>
        /// Caches every value it converts, declared or not.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TEnum ToObject(
            sbyte underlyingValue)
        {
            if (s_ValuesByUnderlying.TryGetValue(
                underlyingValue,
                out TEnum value))
            {
                return value;
            }

            value = (TEnum)Enum.ToObject(
                s_EnumType,
                underlyingValue);

            s_ValuesByUnderlying.Add(underlyingValue, value);

            return value;
        }
        #endregion
    }
}
