/*
 * Builds, once per long-backed enum type, lookup tables linking names, values, underlying longs
 * and DescriptionAttribute texts, plus a split of the declared values into single flags and
 * combinations. Parse, name, description, validity and flag-decomposition queries are answered
 * from these tables. The static constructor rejects non-enum types and any underlying type other
 * than long. It then fills the name tables before the flag tables, because the flag pass reads
 * values back from the name tables. Lookups that miss compute the answer, often through
 * System.Enum, and store it, so later calls for the same input read the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    internal static class EnumHelperI64<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region Static
        #region Private
        private static Type s_EnumType;
        private static Type s_UnderlyingType;

        private static string[] s_Names;
        /// <summary>
        /// Holds each distinct declared underlying value once; aliases that share a value collapse
        /// into a single entry.
        /// </summary>
        private static long[] s_Values;

        private static bool s_bHasFlags;

        private static readonly Dictionary<string, TEnum> s_ValuesByNames = new Dictionary<string, TEnum>();
        /// <summary>
        /// Keyed by the ToLowerInvariant form of the trimmed input and filled only by
        /// case-insensitive Parse calls.
        /// </summary>
        private static readonly Dictionary<string, TEnum> s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();
        private static readonly Dictionary<TEnum, string> s_NamesByValues = new Dictionary<TEnum, string>();
        private static readonly Dictionary<long, string> s_NamesByUnderlying = new Dictionary<long, string>();
        private static readonly Dictionary<long, TEnum> s_ValuesByUnderlying = new Dictionary<long, TEnum>();

        private static readonly Dictionary<string, string> s_DescriptionsByName = new Dictionary<string, string>();
        private static readonly Dictionary<TEnum, string> s_DescriptionsByValue = new Dictionary<TEnum, string>();
        private static readonly Dictionary<long, string> s_DescritpionsByUnderlying = new Dictionary<long, string>();

        /// <summary>
        /// Contains only declared values after construction; IsSingleFlag treats anything absent as
        /// not a single flag.
        /// </summary>
        private static readonly Dictionary<long, bool> s_IsSingleByUnderlying = new Dictionary<long, bool>();
        private static readonly Dictionary<TEnum, bool> s_IsSingleByValue = new Dictionary<TEnum, bool>();
        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;
        /// <summary>
        /// Boxed default(TEnum), i.e. zero; Equals on a TEnum compares against it to detect the
        /// no-flags value whether or not zero is declared.
        /// </summary>
        private static readonly object s_NoFlagsValue = default(TEnum);

        private static readonly Dictionary<long, bool> s_IsValidByUnderlying = new Dictionary<long, bool>();
        private static readonly Dictionary<long, TEnum[]> s_ValueFlagsByUnderlying = new Dictionary<long, TEnum[]>();
        /// <summary>
        /// The table that IsValid_Raw and GetFlags_Raw strip and collect against; it must be filled
        /// before either runs.
        /// </summary>
        private static long[] s_SingleFlagUnderlyingValues;
        private static readonly Dictionary<long, long[]> s_UnderlyingFlagsByUnderlying = new Dictionary<long, long[]>();
        private static readonly Dictionary<long, string> s_NameByValidUnderlying = new Dictionary<long, string>();
        #endregion


        #region Static Constructor
        /// <summary>
        /// If this constructor throws, the runtime reports a TypeInitializationException on every
        /// later use of this closed type.
        /// </summary>
        static EnumHelperI64()
        {
            s_EnumType = typeof(TEnum);
            if (!s_EnumType.IsEnum)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The type provided ({0}) is not an enum!", s_EnumType.GetLongFriendlyName())));

            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);
            if (typeof(long) != s_UnderlyingType)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The underlying type specified ({0}) is not the one it really has! (which would be: {1})",
                    typeof(long).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName())));

            s_Names = Enum.GetNames(s_EnumType);
            var array = Enum.GetValues(s_EnumType);
            // Enum.GetValues returns boxed enum values; unboxing them to long works because long
            // is their underlying type, and Distinct removes the duplicates that aliases produce.
            s_Values = array.Cast<long>().Distinct().ToArray();

            s_bHasFlags = s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0;


            Fill_NameRelatedDictionaries();

            Fill_OtherDictionaries();
        }
        #endregion

        #region Static Initializer Methods
        private static void Fill_NameRelatedDictionaries()
        {
            foreach (var name in s_Names)
            {
                var value = (TEnum) Enum.Parse(s_EnumType, name);
                var underlying = Convert.ToInt64(value);
                // Read per name, so every alias keeps its own description in s_DescriptionsByName
                // even when the value-keyed tables keep only one.
                var sDesc = GetDescription_Raw(name);
                // Will always add this (even if their value won't be unique)
                s_ValuesByNames.Add(name, value);
                s_DescriptionsByName.Add(name, sDesc);
                // Will always only add the first unique value, subsequent names that have the same value will be ignored
                string otherName;
                // When two names share a value, only the first reaches the value-keyed tables
                // here; later names take the else branch. Example: A = 1 and B = 1 give one entry
                // for 1.
                if (!s_NamesByValues.TryGetValue(value, out otherName))
                {
                    s_NamesByValues.Add(value, name);
                    s_NamesByUnderlying.Add(underlying, name);
                    s_ValuesByUnderlying.Add(underlying, value);
                    s_DescriptionsByValue.Add(value, sDesc);
                    s_DescritpionsByUnderlying.Add(underlying, sDesc);
                }
                else // Will always use the one that is the same as ToString() returns
                {
                    // Replaces the first-seen name with whichever alias Enum.GetName picks, so the
                    // value-keyed tables match that choice. s_ValuesByUnderlying keeps the first
                    // value, which is equal anyway.
                    otherName = Enum.GetName(s_EnumType, value);
                    s_NamesByValues[value] = otherName;
                    s_NamesByUnderlying[underlying] = otherName;

                    sDesc = GetDescription_Raw(otherName);
                    s_DescriptionsByValue[value] = sDesc;
                    s_DescritpionsByUnderlying[underlying] = sDesc;
                }
            }
        }

        /// <summary>
        /// Must run after Fill_NameRelatedDictionaries because it reads s_ValuesByUnderlying for
        /// each distinct value.
        /// </summary>
        private static void Fill_OtherDictionaries()
        {
            var iSingleFlagCount = 0;
            foreach (var underlying in s_Values)
            {
                var value = s_ValuesByUnderlying[underlying];

                var isSingle = IsSingleFlag_Raw(underlying);

                s_IsSingleByUnderlying.Add(underlying, isSingle);
                s_IsSingleByValue.Add(value, isSingle);

                if (isSingle)
                    ++iSingleFlagCount;
            }

            s_SingleFlagValues = new TEnum[iSingleFlagCount];
            // The multi array also receives zero when zero is declared, since IsSingleFlag_Raw
            // reports zero as not single.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - iSingleFlagCount];

            int singleIndex = 0, multiIndex = 0;
            foreach (var kvp in s_IsSingleByValue)
            {
                if (kvp.Value)
                {
                    s_SingleFlagValues[singleIndex] = kvp.Key;
                    ++singleIndex;
                }
                else
                {
                    s_MultiFlagValues[multiIndex] = kvp.Key;
                    ++multiIndex;
                }
            }

            s_SingleFlagUnderlyingValues = new long[iSingleFlagCount];
            singleIndex = 0;
            foreach (var kvp in s_IsSingleByUnderlying)
            {
                if (kvp.Value)
                {
                    s_SingleFlagUnderlyingValues[singleIndex] = kvp.Key;
                    ++singleIndex;
                }
            }

            // Runs after s_SingleFlagUnderlyingValues is complete. IsValid_Raw and GetFlags_Raw
            // read it, and adding the validity entry first lets GetFlags_Raw's IsValid call hit
            // the cache.
            foreach (var underlying in s_Values)
            {
                s_IsValidByUnderlying.Add(underlying, IsValid_Raw(underlying));

                var flags = GetFlags_Raw(underlying);
                s_UnderlyingFlagsByUnderlying.Add(underlying, flags);

                var values = UnderlyingArrayToValueArray(flags);
                s_ValueFlagsByUnderlying.Add(underlying, values);
            }
        }
        #endregion


        #region Static API Properties
        // ReSharper disable InconsistentNaming
        public static string[] Names => s_Names;
        /// <summary>
        /// Each property returns the helper's own array, not a copy.
        /// </summary>
        public static long[] Values => s_Values;
        // ReSharper restore InconsistentNaming
        public static bool HasFlags => s_bHasFlags;
        public static TEnum[] SingleFlagValues => s_SingleFlagValues;
        public static TEnum[] MultiFlagValuesDefined => s_MultiFlagValues;
        #endregion


        #region Static API Methods

        public static TEnum Parse(string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));
            // Lookup and caching use the trimmed text, so " A" and "A" share one entry.
            sValue = sValue.Trim();

            TEnum value;
            if (s_ValuesByNames.TryGetValue(sValue, out value))
                return value;

             // Enum.Parse also accepts numeric text and comma-separated names and throws on
             // anything unknown. Those strings are cached as names too, so a value first reached
             // as "5" gets "5" stored as its name when none was recorded.
             value = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, value);
            if (!s_NamesByValues.ContainsKey(value))
                s_NamesByValues.Add(value, sValue);

            return value;
        }

        public static TEnum Parse(string sValue, bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, nameof(sValue));
            sValue = sValue.Trim();

            if (bIgnoreCase)
            {
                var sLower = sValue.ToLowerInvariant();

                TEnum value;
                if (s_ValuesByLowerCaseNames.TryGetValue(sLower, out value))
                    return value;

                value = (TEnum)Enum.Parse(s_EnumType, sValue, true);
                // The case-insensitive path fills only its own lower-case table and leaves the
                // name and value tables unchanged.
                s_ValuesByLowerCaseNames.Add(sLower, value);

                return value;
            }
            else
            {
                TEnum value;
                if (s_ValuesByNames.TryGetValue(sValue, out value))
                    return value;

                value = (TEnum)Enum.Parse(s_EnumType, sValue);
                s_ValuesByNames.Add(sValue, value);
                if (!s_NamesByValues.ContainsKey(value))
                    s_NamesByValues.Add(value, sValue);

                return value;
            }
        }


        public static bool TryParse(string sValue, out TEnum result)
        {
            // Null and empty return false directly. Any other input goes to Parse, and every
            // exception it throws, including those for whitespace-only text, is caught and turned
            // into false.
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


        public static bool IsDefined(TEnum value)
        {
            // Declared values only, since this table is filled only during construction; a valid
            // combination of flags that has no member of its own returns false.
            return s_DescriptionsByValue.ContainsKey(value);
        }

        public static bool IsDefined(long underlyingValue)
        {
            return s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
        }

        public static bool IsDefined(string sName)
        {
            return s_DescriptionsByName.ContainsKey(sName);
        }


        /// <summary>
        /// Strips matching single flags one at a time and succeeds once nothing is left. Example:
        /// single flags 1, 2, 4 make 6 valid; 8 is left over and makes 9 invalid. A declared value
        /// is always valid, as 3 beside 1 with no member 2.
        /// </summary>
        private static bool IsValid_Raw(long underlyingValue)
        {
            // This is an anomaly, if the value to test is 0 then it will only be valid if 0 is valid ... So we check for this here right away.
            if (underlyingValue == 0L)
                return IsDefined(0L);
            // Declared values, including multi-flag constants whose bits are not all covered by
            // single flags, are valid without decomposition.
            if (IsDefined(underlyingValue))
                return true;

            // Each matching single flag removes its bits, and any bits still set when the loop
            // ends make the value invalid.
            foreach (var flag in s_SingleFlagUnderlyingValues)
            {
                if ((underlyingValue & flag) == flag)
                {
                    underlyingValue &= ~flag;

                    if (underlyingValue == 0L)
                        return true;
                }
            }

            return false;
        }

        public static bool IsValid(long underlyingValue)
        {
            bool result;
            if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out result))
                return result;

            // Results for undeclared values are cached too, so this table grows with each new
            // number tested.
            result = IsValid_Raw(underlyingValue);
            s_IsValidByUnderlying.Add(underlyingValue, result);

            return result;
        }


        /// <summary>
        /// "Single" here is relative to the declared values, not a bit count. A value is single
        /// when no other nonzero declared value is contained in it. Example: with members 0, 1, 2
        /// and 3, value 3 contains 1 and is not single, while 2 is. With members 1 and 6 only, 6
        /// counts as single. Zero is never single.
        /// </summary>
        private static bool IsSingleFlag_Raw(long underlyingValue)
        {
            foreach (var sv in s_Values)
            {
                if ((underlyingValue & sv) == sv)
                {
                    if (sv != underlyingValue)
                    {
                        if (sv != 0L)
                            return false;
                    }
                    else if (underlyingValue == 0L)
                        return false;
                }
            }

            return true;
        }

        public static bool IsSingleFlag(long underlyingValue)
        {
            bool result;
            // Undeclared values are absent from the table and report false, even when they happen
            // to be one bit.
            return s_IsSingleByUnderlying.TryGetValue(underlyingValue, out result) ? result : false;
        }

        public static bool IsSingleFlag(TEnum value)
        {
            bool result;
            return s_IsSingleByValue.TryGetValue(value, out result) ? result : false;
        }


        /// <summary>
        /// True only for a declared, nonzero value that is not a single flag. Example: with 1, 2
        /// and 3 declared, 3 qualifies, while an undeclared 5 does not.
        /// </summary>
        public static bool IsMultiFlagDefined(long underlyingValue)
        {
            bool result;
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out result))
            {
                if (underlyingValue == 0L)
                    return false;

                return !result;
            }

            return false;
        }

        public static bool IsMultiFlagDefined(TEnum value)
        {
            bool result;
            if (s_IsSingleByValue.TryGetValue(value, out result))
            {
                if (value.Equals(s_NoFlagsValue))
                    return false;

                return !result;
            }

            return false;
        }


        public static bool IsSingleFlagOrDefault(long underlyingValue)
        {
            // Zero is accepted here even when the enum declares no zero member.
            return IsSingleFlag(underlyingValue) || underlyingValue == 0L;
        }

        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            return IsSingleFlag(value) || value.Equals(s_NoFlagsValue);
        }


        private static string GetDescription_Raw(string name)
        {
            // The name always comes from Enum.GetNames, so the field lookup finds a declared
            // member. The first DescriptionAttribute is used, or null when there is none.
            var fi = s_EnumType.GetField(name);
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length == 0 ? null : attributes[0].Description;
        }

        public static string GetDescription(TEnum value)
        {
            string desc;
            return s_DescriptionsByValue.TryGetValue(value, out desc) ? desc : null;
        }

        public static string GetDescription(long underlyingValue)
        {
            string desc;
            return s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out desc) ? desc : null;
        }

        public static string GetDescription(string sName)
        {
            string desc;
            return s_DescriptionsByName.TryGetValue(sName, out desc) ? desc : null;
        }


        public static string GetName(TEnum value)
        {
            string result;
            if (s_NamesByValues.TryGetValue(value, out result))
                return result;

            // Null results for undeclared values are cached as well, but only a real name gets the
            // reverse entry in s_ValuesByNames.
            result = Enum.GetName(s_EnumType, value);
            s_NamesByValues.Add(value, result);
            if (result != null)
                s_ValuesByNames.Add(result, value);

            return result;
        }

        public static string GetName(long underlyingValue)
        {
            string result;
            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out result))
                return result;

            // This cache is kept apart from the TEnum-keyed one in GetName(TEnum), so each
            // overload fills only its own table.
            result = Enum.GetName(s_EnumType, underlyingValue);
            s_NamesByUnderlying.Add(underlyingValue, result);

            return result;
        }


        /// <summary>
        /// Falls back to composing the names of the contained single flags. Example: Read = 1 and
        /// Write = 2 with no member 3 give "Read, Write" for 3. An invalid value yields no flags,
        /// so null is returned and cached.
        /// </summary>
        public static string GetNameFromValid(long underlyingValue)
        {
            var result = GetName(underlyingValue);
            if (result == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out result))
                    return result;

                long[] flags;
                GetFlags(underlyingValue, out flags);
                if (flags.Length > 0)
                {
                    var sb = new StringBuilder();

                    // Each flag is a declared single value, so the recursive call resolves through
                    // GetName without recursing further.
                    result = GetNameFromValid(flags[0]);
                    sb.Append(result);

                    for (var i = 1; i < flags.Length; ++i)
                    {
                        sb.Append(", ");
                        sb.Append(GetNameFromValid(flags[i]));
                    }

                    result = sb.ToString();
                }

                s_NameByValidUnderlying.Add(underlyingValue, result);
                return result;
            }

            return result;
        }


        private static long[] GetFlags_Raw(long underlyingValue)
        {
            // Invalid values produce an empty array, which is what GetNameFromValid relies on to
            // return null.
            if (!IsValid(underlyingValue))
                return new long[0];

            var values = new List<long>(s_SingleFlagUnderlyingValues.Length + 1);

            // Collects every single flag contained in the value. For a declared value whose bits
            // are not all covered by single flags, the result holds only the covered ones.
            foreach (var flag in s_SingleFlagUnderlyingValues)
            {
                if ((underlyingValue & flag) == flag)
                    values.Add(flag);
            }

            var array = new long[values.Count];
            values.CopyTo(array);
            return array;
        }

        private static TEnum[] UnderlyingArrayToValueArray(long[] array)
        {
            var result = new TEnum[array.Length];
            for (var i = 0; i < array.Length; ++i)
                result[i] = ToObject(array[i]);
            return result;
        }

        /// <summary>
        /// Two levels of caching: first the TEnum array, then the long array it is built from. A
        /// miss on either is computed and stored.
        /// </summary>
        public static TEnum[] GetFlags(long underlyingValue)
        {
            TEnum[] result;
            if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out result))
                return result;

            long[] uArray;
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out uArray))
            {
                uArray = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, uArray);
            }

            result = UnderlyingArrayToValueArray(uArray);
            s_ValueFlagsByUnderlying.Add(underlyingValue, result);

            return result;
        }

        public static void GetFlags(long underlyingValue, out long[] array)
        {
            // On a miss both caches are filled, so a later GetFlags(long) call for the same value
            // finds its TEnum array ready.
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
            {
                array = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                var vArray = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(underlyingValue, vArray);
            }
        }


        public static string Format(TEnum value, string sFormat)
        {
            return Enum.Format(s_EnumType, value, sFormat);
        }


        public static TEnum ToObject(long underlyingValue)
        {
            TEnum result;
            if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out result))
                return result;

            // Undeclared numbers are converted by Enum.ToObject and cached as well, so this table
            // can hold values that have no name.
            result = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);
            s_ValuesByUnderlying.Add(underlyingValue, result);

            return result;
        }
        #endregion
        #endregion
    }
}
