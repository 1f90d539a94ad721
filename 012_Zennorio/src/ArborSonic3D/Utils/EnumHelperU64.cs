/*
 * Builds lookup tables once per enum type whose underlying type is ulong, so later enum questions
 * are answered from dictionaries instead of repeated reflection. The static constructor first
 * rejects anything that isn't such an enum. It then fills the name, value and description maps,
 * and only after that the flag maps, because the flag pass reads the value map. A "single" flag is
 * a declared nonzero value with no other declared nonzero value inside its bits, and validity,
 * flag splitting and composite names are all derived from that set. Parse, GetName, IsValid,
 * GetFlags and ToObject also store results for inputs they haven't seen, so the tables grow with
 * use and are shared by every caller of the same TEnum.
 */
#region Using Statements

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Text;

#endregion //Using Statements

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// The generic constraints admit any struct. The enum check and the ulong check happen at run
    /// time in the static constructor.
    /// </summary>
    internal static class EnumHelperU64<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region Private Class Properties

        private static Type s_EnumType;
        private static Type s_UnderlyingType;
        private static string[] s_Names;
        /// <summary>
        /// Holds distinct underlying numbers, so aliases that share a number appear once.
        /// </summary>
        private static ulong[] s_Values;
        private static bool s_bHasFlags;

        /// <summary>
        /// Holds every declared name, plus any other text that Parse accepted, such as numeric
        /// strings.
        /// </summary>
        private static Dictionary<string, TEnum> s_ValuesByNames;
        /// <summary>
        /// Starts empty and is filled only by case-insensitive Parse, keyed by the lowercased,
        /// trimmed input.
        /// </summary>
        private static Dictionary<string, TEnum> s_ValuesByLowerCaseNames;
        private static Dictionary<TEnum, string> s_NamesByValues;
        private static Dictionary<ulong, string> s_NamesByUnderlying;
        private static Dictionary<ulong, TEnum> s_ValuesByUnderlying;

        /// <summary>
        /// The three description maps are filled only during construction, and their keys double as
        /// the sets that IsDefined tests. A member without a Description attribute is stored with a
        /// null value.
        /// </summary>
        private static Dictionary<string, string> s_DescriptionsByName;
        private static Dictionary<TEnum, string> s_DescriptionsByValue;
        private static Dictionary<ulong, string> s_DescritpionsByUnderlying;

        /// <summary>
        /// Has entries for declared values only, so the IsSingleFlag overloads report false for
        /// anything absent.
        /// </summary>
        private static Dictionary<ulong, bool> s_IsSingleByUnderlying;
        private static Dictionary<TEnum, bool> s_IsSingleByValue;
        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;

        /// <summary>
        /// The boxed default(TEnum), underlying 0, compared with Equals in the TEnum overloads.
        /// </summary>
        private static readonly object s_NoFlagsValue;

        /// <summary>
        /// Preloaded for declared values, then extended by IsValid for any number it is asked
        /// about.
        /// </summary>
        private static Dictionary<ulong, bool> s_IsValidByUnderlying;
        /// <summary>
        /// This map and s_UnderlyingFlagsByUnderlying are always filled together for the same key.
        /// Both GetFlags overloads check only one of them before adding to both, which would throw
        /// a duplicate-key error if the maps ever drifted apart.
        /// </summary>
        private static Dictionary<ulong, TEnum[]> s_ValueFlagsByUnderlying;
        private static ulong[] s_SingleFlagUnderlyingValues;
        private static Dictionary<ulong, ulong[]> s_UnderlyingFlagsByUnderlying;

        /// <summary>
        /// Caches composite names made by GetNameFromValid, including null for numbers that yield
        /// no flags.
        /// </summary>
        private static Dictionary<ulong, string> s_NameByValidUnderlying;

        #endregion //Private Class Properties

        #region Static Constructor

        static EnumHelperU64()
        {
            s_ValuesByNames = new Dictionary<string, TEnum>();
            s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();
            s_NamesByValues = new Dictionary<TEnum, string>();
            s_NamesByUnderlying = new Dictionary<ulong, string>();
            s_ValuesByUnderlying = new Dictionary<ulong, TEnum>();

            s_DescriptionsByName = new Dictionary<string, string>();
            s_DescriptionsByValue = new Dictionary<TEnum, string>();
            s_DescritpionsByUnderlying = new Dictionary<ulong, string>();

            s_IsSingleByUnderlying = new Dictionary<ulong, bool>();
            s_IsSingleByValue = new Dictionary<TEnum, bool>();

            s_NoFlagsValue = default(TEnum);

            s_IsValidByUnderlying = new Dictionary<ulong, bool>();
            s_ValueFlagsByUnderlying = new Dictionary<ulong, TEnum[]>();
            s_UnderlyingFlagsByUnderlying = new Dictionary<ulong, ulong[]>();

            s_NameByValidUnderlying = new Dictionary<ulong, string>();

            s_EnumType = typeof(TEnum);
            // Exceptions thrown here surface as TypeInitializationException on first use of this
            // generic type, and the type stays unusable afterwards.
            if (!s_EnumType.IsEnum)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The type provided ({0}) is not an enum!", s_EnumType.GetLongFriendlyName())));
            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);
            if (typeof(ulong) != s_UnderlyingType)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The underlying type specified ({0}) is not the one it really has! (which would be: {1})", typeof(ulong).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName())));
            s_Names = Enum.GetNames(s_EnumType);
            // Cast<ulong> unboxes each enum to its underlying type, which works only because of
            // the check above. Distinct drops alias duplicates so the later Add calls keyed by
            // number cannot collide.
            s_Values = Enum.GetValues(s_EnumType).Cast<ulong>().Distinct().ToArray();
            // Recorded for callers only; none of the flag computations in this type read it.
            s_bHasFlags = s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0;

            // Must run first: Fill_OtherDictionaries indexes s_ValuesByUnderlying, which is filled
            // here.
            Fill_NameRelatedDictionaries();
            Fill_OtherDictionaries();
        }

        #endregion //Static Constructor

        #region Private Class Methods

        /// <summary>
        /// Walks every declared name, aliases included. Name-keyed maps get an entry per name, and
        /// number-keyed maps get one entry per distinct value.
        /// </summary>
        private static void Fill_NameRelatedDictionaries()
        {
            TEnum tmpValue;
            ulong tmpUnderlying;
            string tmpName, tmpDescription;

            foreach (string name in s_Names)
            {
                tmpValue = (TEnum)Enum.Parse(s_EnumType, name);
                tmpUnderlying = Convert.ToUInt64(tmpValue);
                tmpDescription = GetDescription_Raw(name);

                s_ValuesByNames.Add(name, tmpValue);
                s_DescriptionsByName.Add(name, tmpDescription);

                // The first name seen for a value claims the value-keyed and number-keyed entries.
                if (!s_NamesByValues.TryGetValue(tmpValue, out tmpName))
                {
                    s_NamesByValues.Add(tmpValue, name);
                    s_NamesByUnderlying.Add(tmpUnderlying, name);
                    s_ValuesByUnderlying.Add(tmpUnderlying, tmpValue);
                    s_DescriptionsByValue.Add(tmpValue, tmpDescription);
                    s_DescritpionsByUnderlying.Add(tmpUnderlying, tmpDescription);
                }
                else
                {
                    // On a later alias, the entries are overwritten with whichever name
                    // Enum.GetName picks, and the description follows that name.
                    // s_ValuesByUnderlying is left alone because the value is the same.
                    tmpName = Enum.GetName(s_EnumType, tmpValue);
                    s_NamesByValues[tmpValue] = tmpName;
                    s_NamesByUnderlying[tmpUnderlying] = tmpName;
                    tmpDescription = GetDescription_Raw(tmpName);
                    s_DescriptionsByValue[tmpValue] = tmpDescription;
                    s_DescritpionsByUnderlying[tmpUnderlying] = tmpDescription;
                }
            }
        }

        private static void Fill_OtherDictionaries()
        {
            bool tmpBoolean;
            int singleCount = 0;
            foreach (ulong se in s_Values)
            {
                // Every distinct value came from some declared name, so this lookup cannot miss.
                TEnum singleEnum = s_ValuesByUnderlying[se];

                tmpBoolean = IsSingleFlag_Raw(se);
                s_IsSingleByUnderlying.Add(se, tmpBoolean);
                s_IsSingleByValue.Add(singleEnum, tmpBoolean);
                if (tmpBoolean)
                    singleCount++;
            }

            // The two array sizes add up to the number of distinct declared values, so both fill
            // loops end exactly full.
            s_SingleFlagValues = new TEnum[singleCount];
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - singleCount];

            int i = 0, j = 0;
            foreach (KeyValuePair<TEnum, bool> se in s_IsSingleByValue)
            {
                if (se.Value)
                {
                    s_SingleFlagValues[i] = se.Key;
                    i++;
                }
                else
                {
                    s_MultiFlagValues[j] = se.Key;
                    j++;
                }
            }

            // Must be complete before the loop below, because IsValid_Raw and GetFlags_Raw walk
            // this array.
            s_SingleFlagUnderlyingValues = new ulong[singleCount];
            i = 0;
            foreach (KeyValuePair<ulong, bool> se in s_IsSingleByUnderlying)
                if (se.Value)
                {
                    s_SingleFlagUnderlyingValues[i] = se.Key;
                    i++;
                }

            foreach (ulong se in s_Values)
            {
                // The validity entry is added before GetFlags_Raw runs, so its IsValid call finds
                // a cached result. With the order swapped, IsValid would store the key itself and
                // this Add would throw.
                s_IsValidByUnderlying.Add(se, IsValid_Raw(se));
                ulong[] tmpFlags = GetFlags_Raw(se);
                s_UnderlyingFlagsByUnderlying.Add(se, tmpFlags);
                TEnum[] tmpEnums = UnderlyingArrayToValueArray(tmpFlags);
                s_ValueFlagsByUnderlying.Add(se, tmpEnums);
            }
        }

        #endregion //Private Class Methods

        #region Public Class Properties

        public static string[] Names { get { return s_Names; } }

        public static ulong[] Values { get { return s_Values; } }

        public static bool HasFlags { get { return s_bHasFlags; } }

        public static TEnum[] SingleFlagValues { get { return s_SingleFlagValues; } }

        public static TEnum[] MultiFlagValuesDefined { get { return s_MultiFlagValues; } }

        #endregion //Public Class Properties

        #region Public Class Methods

        #region Parse

        public static TEnum Parse(string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));

            // Trimming first means " A " and "A" share one cache entry.
            sValue = sValue.Trim();
            if (s_ValuesByNames.TryGetValue(sValue, out TEnum result))
                return result;

            // Enum.Parse also accepts numbers and comma-separated lists, and these then stay in
            // s_ValuesByNames under their text. IsDefined(string) still sees only declared names.
            // If parsing throws, nothing is cached.
            result = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, result);
            // Keeps an existing name for the value instead of replacing it with the parsed text.
            if (!s_NamesByValues.ContainsKey(result))
                s_NamesByValues.Add(result, sValue);
            return result;
        }

        public static TEnum Parse(string sValue, bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));

            sValue = sValue.Trim();
            TEnum result;
            if (bIgnoreCase)
            {
                // Case-insensitive results are keyed by the lowercase form, so "Red" and "RED"
                // share one entry. The exact-case maps are not touched on this path.
                string sLower = sValue.ToLowerInvariant();
                if (s_ValuesByLowerCaseNames.TryGetValue(sLower, out result))
                    return result;

                result = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);
                s_ValuesByLowerCaseNames.Add(sLower, result);
                return result;
            }

            if (s_ValuesByNames.TryGetValue(sValue, out result))
                return result;

            result = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, result);
            if (!s_NamesByValues.ContainsKey(result))
                s_NamesByValues.Add(result, sValue);
            return result;
        }

        #endregion //Parse

        #region Try Parse

        public static bool TryParse(string sValue, out TEnum result)
        {
            // Null or "" returns false without calling Parse. Any exception from Parse also yields
            // false, with result set to default (0).
            if (string.IsNullOrEmpty(sValue))
            {
                result = default(TEnum);
                return false;
            }

            try
            {
                result = Parse(sValue);
                return true;
            }
            catch
            {
                result = default(TEnum);
                return false;
            }
        }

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

        #endregion //Try Parse

        #region IsDefined

        /// <summary>
        /// True only for declared values, because the description maps are never extended after
        /// construction.
        /// </summary>
        public static bool IsDefined(TEnum value) { return s_DescriptionsByValue.ContainsKey(value); }

        public static bool IsDefined(ulong underlyingValue) { return s_DescritpionsByUnderlying.ContainsKey(underlyingValue); }

        public static bool IsDefined(string sName) { return s_DescriptionsByName.ContainsKey(sName); }

        #endregion //IsDefined

        #region IsValid

        private static bool IsValid_Raw(ulong underlyingValue)
        {
            // Zero has no bits for flags to cover, so it counts as valid only when a member
            // declares 0.
            if (0 == underlyingValue)
                return IsDefined(0UL);
            // A declared value is valid even where no single flag covers some of its bits, as 3
            // beside 1 with no member 2.
            if (IsDefined(underlyingValue))
                return true;

            ulong tmpVal;

            // Strips each single flag found wholly inside the number. With singles 1, 2 and 4, the
            // value 6 loses 2, then 4, and reaches 0, so it is valid. The value 8 keeps its bit,
            // so it is invalid.
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                tmpVal = s_SingleFlagUnderlyingValues[i];

                if (tmpVal == (underlyingValue & tmpVal))
                {
                    underlyingValue &= ~tmpVal;
                    if (0 == underlyingValue)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Results for any number, declared or not, are stored, so this map grows with each new
        /// input.
        /// </summary>
        public static bool IsValid(ulong underlyingValue)
        {
            if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out bool result))
                return result;

            result = IsValid_Raw(underlyingValue);
            s_IsValidByUnderlying.Add(underlyingValue, result);
            return result;
        }

        #endregion //IsValid

        #region IsSingleFlag & IsMultiFlagDefined & IsSingleFlagOrDefault

        /// <summary>
        /// Fails if the value is zero, or if another nonzero declared value lies inside its bits.
        /// With members 0, 1, 2 and 3, the value 3 contains 1 and fails. The value 1 sees only 0
        /// and itself, so it passes. The rule does not require one bit: if 6 is the only nonzero
        /// member, 6 counts as single.
        /// </summary>
        private static bool IsSingleFlag_Raw(ulong underlyingValue)
        {
            ulong tmpVal;

            for (int i = 0; i < s_Values.Length; i++)
            {
                tmpVal = s_Values[i];

                if (tmpVal == (underlyingValue & tmpVal))
                {
                    if (tmpVal == underlyingValue)
                    {
                        if (0 == underlyingValue)
                            return false;
                    }
                    else
                    {
                        if (0 != tmpVal)
                            return false;
                    }
                }
            }

            return true;
        }

        public static bool IsSingleFlag(ulong underlyingValue)
        {
            // Undeclared numbers return false even when they have a single bit set.
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bool bresult))
                return bresult;
            return false;
        }

        public static bool IsSingleFlag(TEnum value)
        {
            if (s_IsSingleByValue.TryGetValue(value, out bool bresult))
                return bresult;
            return false;
        }

        public static bool IsMultiFlagDefined(ulong underlyingValue)
        {
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bool bisSingle))
            {
                // Zero is never single, so without this check a declared 0 would be reported as a
                // multi-flag value.
                if (0 == underlyingValue)
                    return false;
                return !bisSingle;
            }

            return false;
        }

        public static bool IsMultiFlagDefined(TEnum value)
        {
            if (s_IsSingleByValue.TryGetValue(value, out bool bisSingle))
            {
                if (value.Equals(s_NoFlagsValue))
                    return false;
                return !bisSingle;
            }

            return false;
        }

        public static bool IsSingleFlagOrDefault(ulong underlyingValue)
        {
            if (IsSingleFlag(underlyingValue))
                return true;
            // Zero passes here even when no member declares it.
            return 0 == underlyingValue;
        }

        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            if (IsSingleFlag(value))
                return true;
            return value.Equals(s_NoFlagsValue);
        }

        #endregion //IsSingleFlag & IsMultiFlagDefined & IsSingleFlagOrDefault

        #region Description

        private static string GetDescription_Raw(string name)
        {
            // Enum members are public static fields, so GetField finds one by its exact name. Only
            // the first Description attribute is used, and inherited ones are ignored.
            FieldInfo tmpFieldInfo = s_EnumType.GetField(name);
            DescriptionAttribute[] attributes = (DescriptionAttribute[])tmpFieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (0 == attributes.Length)
                return null;
            return attributes[0].Description;
        }

        public static string GetDescription(TEnum value)
        {
            if (s_DescriptionsByValue.TryGetValue(value, out string result))
                return result;
            return null;
        }

        public static string GetDescription(ulong underlyingValue)
        {
            if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out string result))
                return result;
            return null;
        }

        public static string GetDescription(string sName)
        {
            if (s_DescriptionsByName.TryGetValue(sName, out string result))
                return result;
            return null;
        }

        #endregion //Description

        #region GetName

        public static string GetName(TEnum value)
        {
            if (s_NamesByValues.TryGetValue(value, out string sValue))
                return sValue;
            // A value seen for the first time is cached, and its name is added to the reverse map
            // only when a name exists.
            sValue = Enum.GetName(s_EnumType, value);
            s_NamesByValues.Add(value, sValue);
            if (sValue != null)
                s_ValuesByNames.Add(sValue, value);
            return sValue;
        }

        public static string GetName(ulong underlyingValue)
        {
            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out string sValue))
                return sValue;
            // A null result for an undeclared number is cached too, so the reflection call is not
            // repeated.
            sValue = Enum.GetName(s_EnumType, underlyingValue);
            s_NamesByUnderlying.Add(underlyingValue, sValue);
            return sValue;
        }

        /// <summary>
        /// Falls back to joining the names of the value's flags. With A=1 and B=4 but no 5, the
        /// value 5 splits into [1, 4] and becomes "A, B". Each flag is declared, so each recursive
        /// call returns at GetName. A number with no flags yields null, and that null is cached.
        /// </summary>
        public static string GetNameFromValid(ulong underlyingValue)
        {
            string result = GetName(underlyingValue);
            if (result == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out result))
                    return result;

                GetFlags(underlyingValue, out ulong[] _underlyingValues);
                if (_underlyingValues.Length != 0)
                {
                    StringBuilder _sb = new StringBuilder();
                    result = GetNameFromValid(_underlyingValues[0]);
                    _sb.Append(result);
                    for (int i = 1; i < _underlyingValues.Length; i++)
                    {
                        _sb.Append(", ");
                        _sb.Append(GetNameFromValid(_underlyingValues[i]));
                    }
                    result = _sb.ToString();
                }
                s_NameByValidUnderlying.Add(underlyingValue, result);
                return result;
            }
            return result;
        }

        #endregion //GetName

        #region GetFlags

        /// <summary>
        /// Returns every single flag lying wholly inside the number, in the order of
        /// s_SingleFlagUnderlyingValues. With singles 1, 2 and 4, the value 5 gives [1, 4]. An
        /// invalid number gives an empty array.
        /// </summary>
        private static ulong[] GetFlags_Raw(ulong underlyingValue)
        {
            if (!IsValid(underlyingValue))
                return new ulong[0];

            List<ulong> values = new List<ulong>(s_SingleFlagUnderlyingValues.Length + 1);
            ulong tmpVal;
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                tmpVal = s_SingleFlagUnderlyingValues[i];

                if (tmpVal == (underlyingValue & tmpVal))
                    values.Add(tmpVal);
            }
            ulong[] result = new ulong[values.Count];
            values.CopyTo(result);
            return result;
        }

        private static TEnum[] UnderlyingArrayToValueArray(ulong[] array)
        {
            TEnum[] enumValues = new TEnum[array.Length];
            for (int i = 0; i < array.Length; i++)
                enumValues[i] = ToObject(array[i]);
            return enumValues;
        }

        public static TEnum[] GetFlags(ulong underlyingValue)
        {
            if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out TEnum[] valueArray))
                return valueArray;

            // Caches both forms of the split so the out overload finds them later.
            ulong[] underlyingValues = GetFlags_Raw(underlyingValue);
            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingValues);
            valueArray = UnderlyingArrayToValueArray(underlyingValues);
            s_ValueFlagsByUnderlying.Add(underlyingValue, valueArray);
            return valueArray;
        }

        public static void GetFlags(ulong underlyingValue, out ulong[] array)
        {
            // Mirrors the TEnum[] overload: both caches are filled together on a miss.
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
            {
                array = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);
                TEnum[] valueArray = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(underlyingValue, valueArray);
            }
        }

        #endregion //GetFlags

        #region Format

        public static string Format(TEnum value, string sFormat)
        {
            // Passed straight to Enum.Format, with no caching.
            return Enum.Format(s_EnumType, value, sFormat);
        }

        #endregion //Format

        #region ToObject

        public static TEnum ToObject(ulong underlyingValue)
        {
            if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out TEnum result))
                return result;

            // Undeclared numbers are cached as well, so repeated conversions skip Enum.ToObject.
            result = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);
            s_ValuesByUnderlying.Add(underlyingValue, result);
            return result;
        }

        #endregion //ToObject

        #endregion //Public Class Methods
    }
}
