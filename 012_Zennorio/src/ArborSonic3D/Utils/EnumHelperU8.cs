/*
 * Builds lookup tables, once for each byte-based enum type, that connect names, enum values, raw
 * bytes and DescriptionAttribute texts, and then answers queries from those tables. The static
 * constructor checks the type and reads the names and distinct values. It fills the name and
 * description tables first, then marks each value as single or multi flag, and from that derives
 * validity and the flag breakdown of each value. Public lookups read the tables first. On a miss,
 * several of them (Parse, IsValid, GetName, GetFlags, ToObject, GetNameFromValid) compute the
 * answer and add it, so later calls reuse it. GetNameFromValid builds a name for an undeclared
 * byte by joining the names of its single flags.
 */
namespace Zennorio.ArborSonic3D.Utils
{
    #region  >---------------------------------------------  NAMESPACES  ----------------------------------------------<
    using System;
    using System.Text;
    using System.Reflection;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using Zennorio.ArborSonic3D.Utils.Info;
    using Zennorio.ArborSonic3D.Utils.Validation;
    using Zennorio.ArborSonic3D.Utils.Reflection;
    #endregion

    /// <summary>
    /// All state is static and belongs to one closed generic type, so each TEnum has its own
    /// tables, built on the first use of any member.
    /// </summary>
    internal static class EnumHelperU8<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        /// <summary>
        /// Static field initializers run before this body, so every dictionary declared below
        /// already exists here. If a check fails, the type stays unusable, and any later access for
        /// that TEnum throws TypeInitializationException.
        /// </summary>
        static EnumHelperU8()
        {
            s_EnumType = typeof(TEnum);

            if (!s_EnumType.IsEnum)
            {
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The type provided ({0}) is not an enum!",
                                                                                     s_EnumType.GetLongFriendlyName())));
            }

            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);

            // Only byte-based enums pass this check; an sbyte or int enum stops here, because
            // every raw-value table below is keyed by Byte.
            if (typeof(byte) != s_UnderlyingType)
            {
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The underlying type specified ({0}) is not the one it really has! (which would be: {1})",
                                                                                     typeof(byte).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName())));
            }

            s_Names = Enum.GetNames(s_EnumType);

            Array rawValues = Enum.GetValues(s_EnumType);
            // GetValues returns one entry per name, so aliases repeat a value, and Distinct keeps
            // one of each. Cast<Byte> unboxes each element to its underlying byte, which the check
            // above guarantees.
            s_Values = rawValues.Cast<Byte>().Distinct().ToArray();

            // This flag only feeds HasFlags. The single, multi and validity tables below are built
            // whether or not the attribute is present.
            s_bHasFlags = s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0;

            // The name tables must be filled first, because Fill_OtherDictionaries reads
            // s_ValuesByUnderlying and IsValid_Raw tests definedness through the description
            // tables.
            Fill_NameRelatedDictionaries();
            Fill_OtherDictionaries();
        }

        /// <summary>
        /// Name-keyed tables get one entry per declared name, aliases included. Value-keyed tables
        /// get one entry per distinct value. When names share a value, the entry ends up with the
        /// name Enum.GetName reports and that name's description. Example: with A = 1 and B = 1,
        /// s_ValuesByNames holds both A and B, while s_NamesByValues[1] is whichever of them
        /// Enum.GetName returns for 1.
        /// </summary>
        private static void Fill_NameRelatedDictionaries()
        {
            TEnum theEnum;
            Byte uValue;
            string sName, sDescription;

            foreach (String s in s_Names)
            {
                theEnum = (TEnum)Enum.Parse(s_EnumType, s);
                uValue = Convert.ToByte(theEnum);
                // A null description is still stored, so the description tables double as the set
                // of declared names and values that IsDefined reads.
                sDescription = GetDescription_Raw(s);

                s_ValuesByNames.Add(s, theEnum);
                s_DescriptionsByName.Add(s, sDescription);

                if (!s_NamesByValues.TryGetValue(theEnum, out sName))
                {
                    s_NamesByValues.Add(theEnum, s);
                    s_NamesByUnderlying.Add(uValue, s);
                    s_ValuesByUnderlying.Add(uValue, theEnum);
                    s_DescriptionsByValue.Add(theEnum, sDescription);
                    s_DescritpionsByUnderlying.Add(uValue, sDescription);
                }
                else
                {
                    sName = Enum.GetName(s_EnumType, theEnum);
                    s_NamesByValues[theEnum] = sName;
                    s_NamesByUnderlying[uValue] = sName;

                    sDescription = GetDescription_Raw(sName);
                    s_DescriptionsByValue[theEnum] = sDescription;
                    s_DescritpionsByUnderlying[uValue] = sDescription;
                }
            }
        }

        /// <summary>
        /// Works in three passes over the distinct values. The first pass marks each value single
        /// or not and counts the singles, which sizes s_SingleFlagValues and s_MultiFlagValues. The
        /// second pass builds the byte list of singles. The third pass computes validity and flag
        /// breakdowns, and it relies on that list because IsValid_Raw and GetFlags_Raw scan it.
        /// </summary>
        private static void Fill_OtherDictionaries()
        {
            bool bIsSingleFlag;
            Int32 iCount = 0;
            foreach (Byte uValue in s_Values)
            {
                TEnum theEnum = s_ValuesByUnderlying[uValue];

                bIsSingleFlag = IsSingleFlag_Raw(uValue);
                s_IsSingleByUnderlying.Add(uValue, bIsSingleFlag);
                s_IsSingleByValue.Add(theEnum, bIsSingleFlag);

                if (bIsSingleFlag)
                {
                    iCount++;
                }
            }

            s_SingleFlagValues = new TEnum[iCount];
            // There is one entry per distinct value, so the second array takes every value that
            // was not counted as single.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - iCount];

            iCount = 0;
            Int32 iMuiltiFCount = 0;
            foreach (KeyValuePair<TEnum, bool> itterator in s_IsSingleByValue)
            {
                if (itterator.Value)
                {
                    s_SingleFlagValues[iCount] = itterator.Key;
                    iCount++;
                }
                else
                {
                    s_MultiFlagValues[iMuiltiFCount] = itterator.Key;
                    iMuiltiFCount++;
                }
            }

            s_SingleFlagUnderlyingValues = new Byte[iCount];
            iCount = 0;
            foreach (KeyValuePair<Byte, bool> itterator in s_IsSingleByUnderlying)
            {
                if (itterator.Value)
                {
                    s_SingleFlagUnderlyingValues[iCount] = itterator.Key;
                    iCount++;
                }
            }

            Byte[] array;
            TEnum[] valueArray;
            foreach (Byte uValue in s_Values)
            {
                // The validity entry is added before GetFlags_Raw runs. GetFlags_Raw calls
                // IsValid, which on a miss would add this key itself and make this Add throw on a
                // duplicate key.
                s_IsValidByUnderlying.Add(uValue, IsValid_Raw(uValue));

                array = GetFlags_Raw(uValue);
                s_UnderlyingFlagsByUnderlying.Add(uValue, array);

                valueArray = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(uValue, valueArray);
            }
        }

        #region PUBLIC PROPERTIES

        public static string[] Names
        {
            get
            {
                return s_Names;
            }
        }

        /// <summary>
        /// Distinct raw values in the order Enum.GetValues returned them, one each even when
        /// several names share a value.
        /// </summary>
        public static Byte[] Values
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

        /// <summary>
        /// Declared values that have no other nonzero declared value inside their bits, as decided
        /// by IsSingleFlag_Raw.
        /// </summary>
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

        #region PARSE METHODS

        /// <summary>
        /// Trims the text and serves repeated inputs from s_ValuesByNames. On a miss Enum.Parse
        /// decides, so numeric text and comma-separated names are accepted too, and the trimmed
        /// input is cached under its own text. An unknown name makes Enum.Parse throw, and then
        /// nothing is cached. A parsed value with no name gets a null name cached, for example
        /// "200" when 200 is undeclared.
        /// </summary>
        public static TEnum Parse(string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            sValue = sValue.Trim();
            TEnum theEnum;
            if (s_ValuesByNames.TryGetValue(sValue, out theEnum))
            {
                return theEnum;
            }

            theEnum = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, theEnum);
            if (!s_NamesByValues.ContainsKey(theEnum))
            {
                s_NamesByValues.Add(theEnum, Enum.GetName(s_EnumType, theEnum));
            }

            return theEnum;
        }

        /// <summary>
        /// When bIgnoreCase is set, the cache key is the lower-invariant text, so "Red" and "RED"
        /// share the key "red", and that branch fills only s_ValuesByLowerCaseNames. Without
        /// bIgnoreCase the path matches Parse(string).
        /// </summary>
        public static TEnum Parse(string sValue, bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            sValue = sValue.Trim();

            TEnum theEnum;

            if (bIgnoreCase)
            {
                string sLowerCaseValue = sValue.ToLowerInvariant();
                if (s_ValuesByLowerCaseNames.TryGetValue(sLowerCaseValue, out theEnum))
                {
                    return theEnum;
                }

                theEnum = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);
                s_ValuesByLowerCaseNames.Add(sLowerCaseValue, theEnum);

                return theEnum;
            }

            if (s_ValuesByNames.TryGetValue(sValue, out theEnum))
            {
                return theEnum;
            }

            theEnum = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, theEnum);
            if (!s_NamesByValues.ContainsKey(theEnum))
            {
                s_NamesByValues.Add(theEnum, Enum.GetName(s_EnumType, theEnum));
            }

            return theEnum;
        }

        /// <summary>
        /// Null or empty text returns false at once. Any exception thrown by Parse is caught and
        /// also gives false, with result set to default(TEnum).
        /// </summary>
        public static Boolean TryParse(String sValue, out TEnum result)
        {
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
            }

            result = default(TEnum);
            return false;
        }

        /// <summary>
        /// Same contract as the overload above, with the case choice passed through to Parse.
        /// </summary>
        public static Boolean TryParse(String sValue, Boolean bIgnoreCase, out TEnum result)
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
            }

            result = default(TEnum);
            return false;
        }
        #endregion

        #region VALUE VALIDATION METHODS

        /// <summary>
        /// Only values declared by the enum count, because the description tables are filled only
        /// in the static constructor. Values reached through Parse or ToObject stay undefined.
        /// </summary>
        public static bool IsDefined(TEnum value)
        {
            return s_DescriptionsByValue.ContainsKey(value);
        }

        public static bool IsDefined(Byte underlyingValue)
        {
            return s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively, and unlike Parse it does not trim the
        /// text first.
        /// </summary>
        public static bool IsDefined(String sName)
        {
            return s_DescriptionsByName.ContainsKey(sName);
        }

        #region VALID VALUES

        /// <summary>
        /// Removes each single flag that is fully contained in the value. The value is valid only
        /// if nothing is left over. Example with singles 1, 2, 4: 6 clears 2 and then 4 and reaches
        /// 0, so it is valid. 8 never reaches 0, so it is invalid. Zero is valid only if a member
        /// equals 0. A declared value is always valid, as 3 beside 1 with no member 2.
        /// </summary>
        private static bool IsValid_Raw(Byte underlyingValue)
        {
            if (underlyingValue == 0)
            {
                return IsDefined((Byte)0);
            }

            if (IsDefined(underlyingValue))
            {
                return true;
            }

            Byte uSingleFlag;
            for (Int32 i = 0; i < s_SingleFlagUnderlyingValues.Length; ++i)
            {
                uSingleFlag = s_SingleFlagUnderlyingValues[i];

                if ((underlyingValue & uSingleFlag) == uSingleFlag)
                {
                    underlyingValue &= (Byte)~uSingleFlag;

                    if (underlyingValue == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Declared values are precomputed by the static constructor. Any other byte is computed
        /// once and added, so this cache never holds more than 256 entries.
        /// </summary>
        public static bool IsValid(Byte underlyingValue)
        {
            Boolean bResult;

            if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out bResult))
            {
                return bResult;
            }

            bResult = IsValid_Raw(underlyingValue);
            s_IsValidByUnderlying.Add(underlyingValue, bResult);
            return bResult;
        }
        #endregion

        #region SINGLE FLAG

        /// <summary>
        /// A value counts as single when no other nonzero declared value has all its bits inside
        /// it, so "single" depends on the declared members, not on the bit count. With members 1,
        /// 2, 3, the value 3 holds 1 and is not single, while 1 and 2 are. With only 1 and 6, 6 is
        /// single because 1 is not inside it. A declared 0 member is not single.
        /// </summary>
        private static bool IsSingleFlag_Raw(Byte underlyingValue)
        {
            foreach (Byte uValue in s_Values)
            {
                if ((underlyingValue & uValue) == uValue)
                {
                    if (uValue == underlyingValue)
                    {
                        if (underlyingValue == 0)
                        {
                            return false;
                        }
                    }
                    else if (uValue != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads only the table of declared values, so any undeclared byte gives false, even one
        /// with a single bit set.
        /// </summary>
        public static bool IsSingleFlag(Byte underlyingValue)
        {
            bool bResult;
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bResult))
            {
                return bResult;
            }

            return false;
        }

        public static bool IsSingleFlag(TEnum value)
        {
            bool bResult;
            if (s_IsSingleByValue.TryGetValue(value, out bResult))
            {
                return bResult;
            }

            return false;
        }
        #endregion

        #region MULTI FLAG

        /// <summary>
        /// True only for a declared, nonzero value that is not single. With members 1, 2, 3 only 3
        /// qualifies, and an undeclared 3 beside members 1 and 2 gives false.
        /// </summary>
        public static bool IsMultiFlagDefined(Byte underlyingValue)
        {
            if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out bool isSingleFlag))
            {
                if (underlyingValue == 0)
                {
                    return false;
                }

                return !isSingleFlag;
            }

            return false;
        }

        public static bool IsMultiFlagDefined(TEnum value)
        {
            if (s_IsSingleByValue.TryGetValue(value, out bool isSingleFlag))
            {
                // s_NoFlagsValue is default(TEnum) boxed, so this Equals call compares the value
                // with zero.
                if (value.Equals(s_NoFlagsValue))
                {
                    return false;
                }

                return !isSingleFlag;
            }

            return false;
        }
        #endregion

        #region SINGLE FLAG OR NO FLAGS

        /// <summary>
        /// Zero passes even when the enum declares no member for it; any other value must be a
        /// declared single flag.
        /// </summary>
        public static bool IsSingleFlagOrDefault(Byte underlyingValue)
        {
            if (IsSingleFlag(underlyingValue))
            {
                return true;
            }

            return underlyingValue == 0;
        }

        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            if (IsSingleFlag(value))
            {
                return true;
            }

            return value.Equals(s_NoFlagsValue);
        }
        #endregion
        #endregion

        #region DESCRIPTIONS

        /// <summary>
        /// Reads the DescriptionAttribute on the enum's field for this name, taking the first one
        /// if there are several and null if there is none. It is called only with names that came
        /// from Enum.GetNames or Enum.GetName.
        /// </summary>
        private static String GetDescription_Raw(String name)
        {
            FieldInfo fi = s_EnumType.GetField(name);
            DescriptionAttribute[] dna = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (dna.Length == 0)
            {
                return null;
            }

            return dna[0].Description;
        }

        /// <summary>
        /// Only declared values have entries. For a shared value, the text comes from the name
        /// chosen in Fill_NameRelatedDictionaries.
        /// </summary>
        public static String GetDescription(TEnum value)
        {
            if (s_DescriptionsByValue.TryGetValue(value, out string sDescription))
            {
                return sDescription;
            }

            return null;
        }

        public static String GetDescription(Byte underlyingValue)
        {
            if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out string sDescription))
            {
                return sDescription;
            }

            return null;
        }

        public static String GetDescription(String sName)
        {
            if (s_DescriptionsByName.TryGetValue(sName, out string sDescription))
            {
                return sDescription;
            }

            return null;
        }
        #endregion

        #region NAMES

        /// <summary>
        /// On a miss, Enum.GetName is asked and its answer is cached even when it is null, so an
        /// undeclared value is looked up only once. A non-null name is also recorded for Parse.
        /// </summary>
        public static String GetName(TEnum value)
        {
            if (s_NamesByValues.TryGetValue(value, out string sName))
            {
                return sName;
            }

            sName = Enum.GetName(s_EnumType, value);
            s_NamesByValues.Add(value, sName);
            if (sName != null)
            {
                s_ValuesByNames.Add(sName, value);
            }

            return sName;
        }

        /// <summary>
        /// Same caching as above, with the byte passed to Enum.GetName as the underlying value.
        /// </summary>
        public static String GetName(Byte underlyingValue)
        {
            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out string sName))
            {
                return sName;
            }

            sName = Enum.GetName(s_EnumType, underlyingValue);
            s_NamesByUnderlying.Add(underlyingValue, sName);

            return sName;
        }

        /// <summary>
        /// A declared byte returns its own name. Any other byte is split into single flags through
        /// GetFlags, and their names are joined with ", "; for example, singles A = 1 and B = 2
        /// give "A, B" for an undeclared 3. Each part is a declared single, so each recursive call
        /// returns at its first lookup. An invalid byte yields no flags, and null is cached for it.
        /// </summary>
        public static String GetNameFromValid(Byte underlyingValue)
        {
            string sName = GetName(underlyingValue);
            if (sName == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out sName))
                {
                    return sName;
                }

                GetFlags(underlyingValue, out byte[] array);

                if (array.Length > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    sName = GetNameFromValid(array[0]);
                    stringBuilder.Append(sName);

                    for (int i = 1; i < array.Length; i++)
                    {
                        stringBuilder.Append(", ");
                        stringBuilder.Append(GetNameFromValid(array[i]));
                    }

                    sName = stringBuilder.ToString();
                }

                s_NameByValidUnderlying.Add(underlyingValue, sName);
                return sName;
            }

            return sName;
        }
        #endregion

        #region FLAGS

        /// <summary>
        /// An invalid byte gives an empty array. Otherwise the result is every single flag whose
        /// bits all lie in the value, in table order; for example, singles 1, 2, 4 give [1, 4] for
        /// the byte 5.
        /// </summary>
        private static byte[] GetFlags_Raw(byte underlyingValue)
        {
            if (!EnumHelperU8<TEnum>.IsValid(underlyingValue))
            {
                return new byte[0];
            }

            List<byte> list = new List<byte>(s_SingleFlagUnderlyingValues.Length + 1);

            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                byte uSingleFlag = s_SingleFlagUnderlyingValues[i];

                if ((underlyingValue & uSingleFlag) == uSingleFlag)
                {
                    list.Add(uSingleFlag);
                }
            }

            Byte[] array = new Byte[list.Count];
            list.CopyTo(array);

            return array;
        }

        /// <summary>
        /// Converts through ToObject, so any byte not yet known is also cached as a TEnum.
        /// </summary>
        private static TEnum[] UnderlyingArrayToValueArray(Byte[] array)
        {
            TEnum[] valueArray = new TEnum[array.Length];

            for (Int32 i = 0; i < array.Length; i++)
            {
                valueArray[i] = ToObject(array[i]);
            }

            return valueArray;
        }

        /// <summary>
        /// Both flag caches are filled together here and in the overload below, so they hold the
        /// same keys; filling only one would make a later Add to the other throw.
        /// </summary>
        public static TEnum[] GetFlags(Byte underlyingValue)
        {
            TEnum[] array;
            if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out array))
            {
                return array;
            }

            Byte[] uArray = GetFlags_Raw(underlyingValue);
            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, uArray);

            array = UnderlyingArrayToValueArray(uArray);
            s_ValueFlagsByUnderlying.Add(underlyingValue, array);

            return array;
        }

        /// <summary>
        /// Gives the byte form of the breakdown. On a miss it also stores the TEnum form, so both
        /// caches stay in step.
        /// </summary>
        public static void GetFlags(Byte underlyingValue, out Byte[] array)
        {
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
            {
                array = GetFlags_Raw(underlyingValue);
                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                TEnum[] valueArray = UnderlyingArrayToValueArray(array);
                s_ValueFlagsByUnderlying.Add(underlyingValue, valueArray);
            }
        }
        #endregion

        #region MISCELLANEOUS

        /// <summary>
        /// Enum.Format accepts the standard enum format strings "G", "D", "X" and "F", and throws
        /// FormatException for any other.
        /// </summary>
        public static String Format(TEnum value, string sFormat)
        {
            return Enum.Format(s_EnumType, value, sFormat);
        }

        /// <summary>
        /// Declared bytes come from the table built at start-up. Other bytes are converted by
        /// Enum.ToObject and cached, and this does not make them defined.
        /// </summary>
        public static TEnum ToObject(Byte underlyingValue)
        {
            TEnum theEnum;
            if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out theEnum))
            {
                return theEnum;
            }

            theEnum = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);
            s_ValuesByUnderlying.Add(underlyingValue, theEnum);

            return theEnum;
        }
        #endregion

        #region PRIVATE PROPERTIES
        private static Type s_EnumType;
        private static Type s_UnderlyingType;

        private static String[] s_Names;
        private static Byte[] s_Values;
        private static bool s_bHasFlags;

        /// <summary>
        /// Keyed by every declared name and by every trimmed text that Parse has accepted, numeric
        /// text included.
        /// </summary>
        private static Dictionary<String, TEnum> s_ValuesByNames                = new Dictionary<string, TEnum>();
        /// <summary>
        /// Filled only by case-insensitive Parse, keyed by the lower-invariant form of the input.
        /// </summary>
        private static Dictionary<String, TEnum> s_ValuesByLowerCaseNames       = new Dictionary<string, TEnum>();
        private static Dictionary<TEnum, String> s_NamesByValues                = new Dictionary<TEnum, string>();
        private static Dictionary<Byte, String> s_NamesByUnderlying             = new Dictionary<byte, string>();
        private static Dictionary<Byte, TEnum> s_ValuesByUnderlying             = new Dictionary<byte, TEnum>();

        private static Dictionary<String, String> s_DescriptionsByName          = new Dictionary<string, string>();
        private static Dictionary<TEnum, String> s_DescriptionsByValue          = new Dictionary<TEnum, string>();
        private static Dictionary<Byte, String> s_DescritpionsByUnderlying      = new Dictionary<byte, string>();

        /// <summary>
        /// These two tables hold one entry per declared value and are not extended after the static
        /// constructor, so undeclared values read as not single.
        /// </summary>
        private static Dictionary<Byte, bool> s_IsSingleByUnderlying            = new Dictionary<byte, bool>();
        private static Dictionary<TEnum, bool> s_IsSingleByValue                = new Dictionary<TEnum, bool>();
        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;
        /// <summary>
        /// default(TEnum) boxed once and used with Equals to recognise the zero, or no-flags,
        /// value.
        /// </summary>
        private static readonly object s_NoFlagsValue                           = default(TEnum);

        /// <summary>
        /// Prefilled for declared values and extended by IsValid for any other byte.
        /// </summary>
        private static Dictionary<Byte, bool> s_IsValidByUnderlying              = new Dictionary<byte, bool>();

        private static Dictionary<Byte, TEnum[]> s_ValueFlagsByUnderlying        = new Dictionary<byte, TEnum[]>();
        /// <summary>
        /// Declared singles in the enumeration order of s_IsSingleByUnderlying; IsValid_Raw and
        /// GetFlags_Raw scan this list.
        /// </summary>
        private static Byte[] s_SingleFlagUnderlyingValues;
        private static Dictionary<Byte, Byte[]> s_UnderlyingFlagsByUnderlying    = new Dictionary<byte, byte[]>();

        /// <summary>
        /// Joined names for undeclared bytes, built by GetNameFromValid; a null entry marks a byte
        /// that has no flags.
        /// </summary>
        private static Dictionary<Byte, String> s_NameByValidUnderlying          = new Dictionary<byte, string>();
        #endregion
    }
}
