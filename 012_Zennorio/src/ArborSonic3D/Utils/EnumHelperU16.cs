/*
 * Builds a set of lookup tables, once per enum type with a ushort underlying type, over the enum's
 * declared members. It answers name, value, description and flag questions from those tables. The
 * static constructor rejects other types, then fills the name-keyed and value-keyed maps first and
 * the flag tables second. That order matters because the flag step reads s_ValuesByUnderlying and
 * the validity step reads s_SingleFlagUnderlyingValues. A "single flag" here is a declared nonzero
 * value that contains no other declared nonzero value's bits. A value is valid when it is declared
 * or is fully made up of such single flags. Lookups of undeclared values are computed on first use
 * and added to the same dictionaries, so the tables grow after start-up.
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
    /// <summary>
    /// The constraint does not require an enum; the static constructor enforces that. An exception
    /// thrown there surfaces as TypeInitializationException on first use of any member and leaves
    /// the type unusable.
    /// </summary>
    internal static class EnumHelperU16<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        private static Type s_EnumType;
        private static Type s_UnderlyingType;
        /// <summary>
        /// Every declared name, aliases included, in the order Enum.GetNames returns.
        /// </summary>
        private static string[] s_Names;
        /// <summary>
        /// Distinct underlying values, so aliases that share a number appear once.
        /// </summary>
        private static ushort[] s_Values;
        private static bool s_bHasFlags;

        /// <summary>
        /// Keyed by exact, case-sensitive text. Holds every declared name and, after Parse, any
        /// other text it accepted, such as "5" or "A, B".
        /// </summary>
        private static Dictionary<string, TEnum> s_ValuesByNames =
            new Dictionary<string, TEnum>();

        /// <summary>
        /// Filled only by Parse with bIgnoreCase set, keyed by the lower-cased input; it starts
        /// empty.
        /// </summary>
        private static Dictionary<string, TEnum> s_ValuesByLowerCaseNames =
            new Dictionary<string, TEnum>();

        /// <summary>
        /// One name per value. Where aliases share a value, it holds the one Enum.GetName picks.
        /// Undeclared values are added by Parse and by GetName, which may store null.
        /// </summary>
        private static Dictionary<TEnum, string> s_NamesByValues =
            new Dictionary<TEnum, string>();

        private static Dictionary<ushort, string> s_NamesByUnderlying =
            new Dictionary<ushort, string>();

        /// <summary>
        /// Gains undeclared values through ToObject, so its count is not the number of declared
        /// members.
        /// </summary>
        private static Dictionary<ushort, TEnum> s_ValuesByUnderlying =
            new Dictionary<ushort, TEnum>();

        /// <summary>
        /// Holds null for a member without a DescriptionAttribute. ContainsKey on the description
        /// maps therefore still tells whether a member is declared, which IsDefined relies on.
        /// </summary>
        private static Dictionary<string, string> s_DescriptionsByName =
            new Dictionary<string, string>();

        private static Dictionary<TEnum, string> s_DescriptionsByValue =
            new Dictionary<TEnum, string>();

        private static Dictionary<ushort, string> s_DescritpionsByUnderlying =
            new Dictionary<ushort, string>();

        /// <summary>
        /// Filled only for declared values; IsSingleFlag answers false for anything missing here.
        /// </summary>
        private static Dictionary<ushort, bool> s_IsSingleByUnderlying =
            new Dictionary<ushort, bool>();

        private static Dictionary<TEnum, bool> s_IsSingleByValue =
            new Dictionary<TEnum, bool>();

        private static TEnum[] s_SingleFlagValues;
        private static TEnum[] s_MultiFlagValues;

        /// <summary>
        /// The enum's zero value held as an object, compared with Equals to spot the no-flags
        /// value.
        /// </summary>
        private static readonly object s_NoFlagsValue = default(TEnum);

        //--------------------

        private static Dictionary<ushort, bool> s_IsValidByUnderlying =
            new Dictionary<ushort, bool>();

        /// <summary>
        /// This cache and s_UnderlyingFlagsByUnderlying always gain the same key together: in
        /// Fill_OtherDictionaries and in both GetFlags overloads.
        /// </summary>
        private static Dictionary<ushort, TEnum[]> s_ValueFlagsByUnderlying =
            new Dictionary<ushort, TEnum[]>();

        private static ushort[] s_SingleFlagUnderlyingValues;

        private static Dictionary<ushort, ushort[]> s_UnderlyingFlagsByUnderlying =
            new Dictionary<ushort, ushort[]>();

        /// <summary>
        /// Caches GetNameFromValid results for numbers without a declared name, including null for
        /// numbers that cannot be split into single flags.
        /// </summary>
        private static Dictionary<ushort, string> s_NameByValidUnderlying =
            new Dictionary<ushort, string>();

        //---------------------------------------------------------------------

        static EnumHelperU16()
        {
            s_EnumType = typeof(TEnum);

            if (!s_EnumType.IsEnum)
            {
                throw CallInfo.DecorateException(
                    new ArgumentException(
                        string.Format(
                            "The type provided ({0}) is not an enum!",
                            s_EnumType.GetLongFriendlyName()
                        )
                    )
                );
            }

            //--------------------

            s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);

            // Only an enum declared with a ushort base is accepted, because every table below is
            // keyed by ushort and built with Convert.ToUInt16.
            if (typeof(ushort) != s_UnderlyingType)
            {
                throw CallInfo.DecorateException(
                    new ArgumentException(
                        string.Format(
                            "The underlying type specified ({0}) is not the one it really has! (which would be: {1})",
                            typeof(ushort).GetShortFriendlyName(),
                            s_UnderlyingType.GetShortFriendlyName()
                        )
                    )
                );

            }

            //--------------------

            s_Names = Enum.GetNames(s_EnumType);

            // Enum.GetValues returns one entry per name, so aliases repeat, in value order.
            // Distinct below leaves one entry per number, so s_Values can be shorter than s_Names.
            Array values = Enum.GetValues(s_EnumType);

            //--------------------

            s_Values = values.Cast<ushort>().Distinct().ToArray();

            //--------------------

            s_bHasFlags = (
                s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0
            );

            //--------------------

            Fill_NameRelatedDictionaries();

            // Must follow Fill_NameRelatedDictionaries. It reads s_ValuesByUnderlying for every
            // value, and IsValid_Raw uses s_DescritpionsByUnderlying for its zero check.
            Fill_OtherDictionaries();
        }

        //---------------------------------------------------------------------

        private static void Fill_NameRelatedDictionaries()
        {
            TEnum tValue;
            ushort underlyingValue;

            string sPrevName;

            string sDescription;

            foreach (string sName in s_Names)
            {
                // Parsing the name yields the value even for aliases; Convert.ToUInt16 then goes
                // through the enum's IConvertible to the ushort underlying value.
                tValue = (TEnum)Enum.Parse(s_EnumType, sName);

                underlyingValue = Convert.ToUInt16(tValue);

                sDescription = GetDescription_Raw(sName);

                // The name-keyed maps get every name, aliases included, so IsDefined(string) and
                // GetDescription(string) work for each alias.
                s_ValuesByNames.Add(sName, tValue);

                s_DescriptionsByName.Add(sName, sDescription);

                // The first name met for a value fills all value-keyed maps; a later alias takes
                // the else branch.
                if (!s_NamesByValues.TryGetValue(tValue, out sPrevName))
                {
                    s_NamesByValues.Add(tValue, sName);

                    s_NamesByUnderlying.Add(underlyingValue, sName);

                    s_ValuesByUnderlying.Add(underlyingValue, tValue);

                    s_DescriptionsByValue.Add(tValue, sDescription);

                    s_DescritpionsByUnderlying.Add(underlyingValue, sDescription);
                }
                else
                {
                    // For an alias, the stored name becomes whatever Enum.GetName returns for the
                    // value, and the description is reread for that name. Both value-keyed maps
                    // then describe the same member. Example: with A = 1 and B = 1, they hold
                    // whichever of A or B Enum.GetName picks.
                    sPrevName = Enum.GetName(s_EnumType, tValue);

                    s_NamesByValues[tValue] = sPrevName;

                    s_NamesByUnderlying[underlyingValue] = sPrevName;

                    sDescription = GetDescription_Raw(sPrevName);

                    s_DescriptionsByValue[tValue] = sDescription;

                    s_DescritpionsByUnderlying[underlyingValue] = sDescription;
                }
            }
        }

        //---------------------------------------------------------------------

        private static void Fill_OtherDictionaries()
        {
            bool bIsSingleFlag;

            int i = 0;
            // First pass classifies each distinct declared value and counts the single flags to
            // size the two arrays below.
            foreach (ushort underlyingValue in s_Values)
            {
                TEnum value = s_ValuesByUnderlying[underlyingValue];

                bIsSingleFlag = IsSingleFlag_Raw(underlyingValue);

                s_IsSingleByUnderlying.Add(underlyingValue, bIsSingleFlag);

                s_IsSingleByValue.Add(value, bIsSingleFlag);

                if (bIsSingleFlag)
                {
                    i++;
                }
            }

            s_SingleFlagValues = new TEnum[i];
            // Everything not single goes to the multi-flag array. That includes a declared zero,
            // because IsSingleFlag_Raw reports zero as not single.
            s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - i];

            i = 0;
            int j = 0;
            foreach (KeyValuePair<TEnum, bool> kvp in s_IsSingleByValue)
            {
                if (kvp.Value)
                {
                    s_SingleFlagValues[i] = kvp.Key;

                    i++;
                }
                else
                {
                    s_MultiFlagValues[j] = kvp.Key;

                    j++;
                }
            }

            // i now equals the single-flag count, so this array has the same length as
            // s_SingleFlagValues.
            s_SingleFlagUnderlyingValues = new ushort[i];

            i = 0;
            foreach (KeyValuePair<ushort, bool> kvp in s_IsSingleByUnderlying)
            {
                if (kvp.Value)
                {
                    s_SingleFlagUnderlyingValues[i] = kvp.Key;

                    i++;
                }
            }


            ushort[] pUnderlyingArray;
            TEnum[] pValueArray;
            // This pass needs s_SingleFlagUnderlyingValues complete, because IsValid_Raw and
            // GetFlags_Raw both walk it.
            foreach (ushort underlyingValue in s_Values)
            {
                // The validity entry must be added before GetFlags_Raw runs. GetFlags_Raw calls
                // IsValid, which would otherwise compute and add the same key itself, and this Add
                // would then throw on a duplicate key.
                s_IsValidByUnderlying.Add(
                    underlyingValue,
                    IsValid_Raw(underlyingValue)
                );

                pUnderlyingArray = GetFlags_Raw(underlyingValue);

                s_UnderlyingFlagsByUnderlying.Add(
                    underlyingValue,
                    pUnderlyingArray
                );

                // Converted through ToObject, whose cache already holds every declared value, so
                // no new entries are made here.
                pValueArray = UnderlyingArrayToValueArray(pUnderlyingArray);

                s_ValueFlagsByUnderlying.Add(
                    underlyingValue,
                    pValueArray
                );
            }
        }

        //---------------------------------------------------------------------

        public static string[] Names
        {
            get
            {
                // The internal array itself is returned, as with the other array properties below.
                return s_Names;
            }
        }

        //---------------------------------------------------------------------

        public static ushort[] Values
        {
            get
            {
                return s_Values;
            }
        }

        //---------------------------------------------------------------------

        public static bool HasFlags
        {
            get
            {
                // Only reported: no method in this class consults it, so the flag logic runs
                // whether or not FlagsAttribute is present.
                return s_bHasFlags;
            }
        }

        //---------------------------------------------------------------------

        public static TEnum[] SingleFlagValues
        {
            get
            {
                return s_SingleFlagValues;
            }
        }

        //---------------------------------------------------------------------

        public static TEnum[] MultiFlagValuesDefined
        {
            get
            {
                // Includes a declared zero, even though IsMultiFlagDefined returns false for zero.
                return s_MultiFlagValues;
            }
        }


        //---------------------------------------------------------------------

        public static TEnum Parse(string sValue)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            //--------------------

            sValue = sValue.Trim();

            TEnum tValue;

            //--------------------

            if (s_ValuesByNames.TryGetValue(sValue, out tValue))
            {
                // The cache is checked with the trimmed text, so " A " and "A" share one entry.
                return tValue;
            }

            //--------------------

            tValue = (TEnum)Enum.Parse(s_EnumType, sValue);

            //--------------------

            s_ValuesByNames.Add(sValue, tValue);

            // A value that already has a name, such as a declared one parsed from its number,
            // keeps it.
            if (!s_NamesByValues.ContainsKey(tValue))
            {
                // An undeclared value parsed from text, say "5" or "A, B", is stored under that
                // text, and GetName(TEnum) returns it from then on.
                s_NamesByValues.Add(tValue, sValue);
            }

            //--------------------

            return tValue;
        }

        //---------------------------------------------------------------------

        public static TEnum Parse(string sValue, bool bIgnoreCase)
        {
            Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");

            //--------------------

            sValue = sValue.Trim();

            TEnum tValue;

            //--------------------

            if (bIgnoreCase)
            {
                // Case-insensitive parsing keeps its own cache keyed by ToLowerInvariant text. It
                // touches no other map, so it never changes what GetName or IsDefined report.
                string sLowerCased = sValue.ToLowerInvariant();

                //--------------------

                if (s_ValuesByLowerCaseNames.TryGetValue(sLowerCased, out tValue))
                {
                    return tValue;
                }

                //--------------------

                tValue = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);

                //--------------------

                s_ValuesByLowerCaseNames.Add(sLowerCased, tValue);

                //--------------------

                return tValue;
            }
            else
            {
                //--------------------

                if (s_ValuesByNames.TryGetValue(sValue, out tValue))
                {
                    return tValue;
                }

                //--------------------

                tValue = (TEnum)Enum.Parse(s_EnumType, sValue);

                //--------------------

                s_ValuesByNames.Add(sValue, tValue);

                // As in the one-argument Parse, a value that already has a name keeps it.
                if (!s_NamesByValues.ContainsKey(tValue))
                {
                    s_NamesByValues.Add(tValue, sValue);
                }

                //--------------------

                return tValue;
            }
        }

        //---------------------------------------------------------------------

        public static bool TryParse(string sValue, out TEnum result)
        {
            // Null and empty input return false before Parse is reached. Whitespace-only text goes
            // on to Parse and ends in an exception that is caught below.
            if (string.IsNullOrEmpty(sValue))
            {
                result = default(TEnum);

                return false;
            }

            //--------------------
            try
            {
                // Any exception from Parse, such as an unknown name or a number beyond the ushort
                // range, becomes false with the default value.
                result = EnumHelperU16<TEnum>.Parse(sValue);

                return true;
            }
            catch
            {
            }

            //--------------------

            result = default(TEnum);

            return false;
        }

        //---------------------------------------------------------------------

        public static bool TryParse(string sValue, bool bIgnoreCase, out TEnum result)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                result = default(TEnum);

                return false;
            }

            //--------------------
            try
            {
                // Same handling as the one-argument TryParse, passing bIgnoreCase through.
                result = EnumHelperU16<TEnum>.Parse(sValue, bIgnoreCase);

                return true;
            }
            catch
            {
            }

            //--------------------

            result = default(TEnum);

            return false;
        }


        //---------------------------------------------------------------------

        public static bool IsDefined(TEnum value)
        {
            // Declared values only: s_DescriptionsByValue is filled once at start-up and never
            // grows, unlike s_NamesByValues.
            return s_DescriptionsByValue.ContainsKey(value);
        }

        //---------------------------------------------------------------------

        public static bool IsDefined(ushort underlyingValue)
        {
            return s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
        }

        //---------------------------------------------------------------------

        public static bool IsDefined(string sName)
        {
            // Exact, case-sensitive match against declared names and aliases; text accepted by
            // Parse does not count.
            return s_DescriptionsByName.ContainsKey(sName);
        }


        //---------------------------------------------------------------------

        private static bool IsValid_Raw(ushort underlyingValue)
        {
            // Zero cannot be built from single flags, which are never zero, so it is valid only if
            // declared.
            if (underlyingValue == 0)
            {
                return EnumHelperU16<TEnum>.IsDefined((ushort)0);
            }

            // A declared value is valid even where no single flag covers some of its bits, as 3
            // beside 1 with no member 2.
            if (EnumHelperU16<TEnum>.IsDefined(underlyingValue))
            {
                return true;
            }

            ushort singleFlagUnderlying;
            // Greedy pass: each single flag whose bits all remain set is cleared, in the order of
            // s_SingleFlagUnderlyingValues. Example with single flags 1, 2 and 4: 6 clears 2 and
            // then 4, reaching 0, so true. 9 clears 1, leaving 8, and ends false.
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                singleFlagUnderlying = s_SingleFlagUnderlyingValues[i];

                if ((underlyingValue & singleFlagUnderlying) == singleFlagUnderlying)
                {
                    underlyingValue &= (ushort)~singleFlagUnderlying;

                    if (underlyingValue == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //---------------------------------------------------------------------

        public static bool IsValid(ushort underlyingValue)
        {
            bool bIsValid;

            // Declared values were stored at start-up; any other number is worked out once and
            // cached.
            if (!s_IsValidByUnderlying.TryGetValue(underlyingValue, out bIsValid))
            {
                bIsValid = IsValid_Raw(underlyingValue);

                s_IsValidByUnderlying.Add(underlyingValue, bIsValid);
            }

            return bIsValid;
        }

        //---------------------------------------------------------------------

        private static bool IsSingleFlag_Raw(ushort underlyingValue)
        {
            ushort singleFlagUnderlying;
            // A value is single when it is nonzero and no other nonzero declared value has all its
            // bits inside it; it need not be one bit. Example with members 0, 1, 2, 3: for 3,
            // member 1 lies inside and differs, so false. For 2, only 0 and 2 itself lie inside,
            // so true. With only members 3 and 4, 3 counts as single.
            for (int i = 0; i < s_Values.Length; i++)
            {
                singleFlagUnderlying = s_Values[i];

                if ((underlyingValue & singleFlagUnderlying) == singleFlagUnderlying)
                {
                    if (singleFlagUnderlying == underlyingValue)
                    {
                        // Zero matches itself, and zero is never a single flag.
                        if (underlyingValue == 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Zero lies inside every value, so it is passed over rather than counted
                        // as a contained member.
                        if (singleFlagUnderlying != 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        //---------------------------------------------------------------------

        public static bool IsSingleFlag(ushort underlyingValue)
        {
            bool bIsSingleFlagDefined;

            // Reads only the table of declared values, so an undeclared number gives false, even a
            // power of two.
            if (s_IsSingleByUnderlying.TryGetValue(
                underlyingValue,
                out bIsSingleFlagDefined
            ))
            {
                return bIsSingleFlagDefined;
            }

            return false;
        }

        //---------------------------------------------------------------------

        public static bool IsSingleFlag(TEnum value)
        {
            bool bIsSingleFlagDefined;

            if (s_IsSingleByValue.TryGetValue(
                value,
                out bIsSingleFlagDefined
            ))
            {
                return bIsSingleFlagDefined;
            }

            return false;
        }

        //---------------------------------------------------------------------

        public static bool IsMultiFlagDefined(ushort underlyingValue)
        {
            bool bIsSingleFlagDefined;

            if (s_IsSingleByUnderlying.TryGetValue(
                underlyingValue,
                out bIsSingleFlagDefined
            ))
            {
                // Zero is classed as not single, so without this check a declared zero would be
                // reported as a multi-flag constant.
                if (underlyingValue == 0)
                {
                    return false;
                }

                return !bIsSingleFlagDefined;
            }

            return false;
        }

        //---------------------------------------------------------------------

        public static bool IsMultiFlagDefined(TEnum value)
        {
            bool bIsSingleFlagDefined;

            if (s_IsSingleByValue.TryGetValue(
                value,
                out bIsSingleFlagDefined
            ))
            {
                // Same zero exclusion as the ushort overload, comparing against the boxed default
                // value.
                if (value.Equals(s_NoFlagsValue))
                {
                    return false;
                }

                return !bIsSingleFlagDefined;
            }

            return false;
        }

        //---------------------------------------------------------------------

        public static bool IsSingleFlagOrDefault(ushort underlyingValue)
        {
            if (EnumHelperU16<TEnum>.IsSingleFlag(underlyingValue))
            {
                return true;
            }

            // Zero passes here whether or not the enum declares it.
            return (underlyingValue == 0);
        }

        //---------------------------------------------------------------------

        public static bool IsSingleFlagOrDefault(TEnum value)
        {
            if (EnumHelperU16<TEnum>.IsSingleFlag(value))
            {
                return true;
            }

            return value.Equals(s_NoFlagsValue);
        }


        //---------------------------------------------------------------------

        private static string GetDescription_Raw(string name)
        {
            // Each enum member is a public static field of the enum type, so GetField finds it by
            // name; only the first DescriptionAttribute is read.
            FieldInfo pFieldInfo = s_EnumType.GetField(name);

            //--------------------

            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])pFieldInfo.GetCustomAttributes(
                    typeof(DescriptionAttribute), false
                );

            //--------------------

            if (attrs.Length == 0)
            {
                // This null is stored as the description, so null from the public lookups also
                // means no attribute.
                return null;
            }

            //--------------------

            return attrs[0].Description;
        }

        //---------------------------------------------------------------------

        public static string GetDescription(TEnum value)
        {
            string sValue;

            //--------------------

            if (s_DescriptionsByValue.TryGetValue(value, out sValue))
            {
                // Null both for an undeclared value and for a declared member without a
                // DescriptionAttribute; IsDefined tells the two apart.
                return sValue;
            }

            //--------------------

            return null;
        }

        //---------------------------------------------------------------------

        public static string GetDescription(ushort underlyingValue)
        {
            string sValue;

            //--------------------

            if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out sValue))
            {
                return sValue;
            }

            //--------------------

            return null;
        }

        //---------------------------------------------------------------------

        public static string GetDescription(string sName)
        {
            string sValue;

            //--------------------

            if (s_DescriptionsByName.TryGetValue(sName, out sValue))
            {
                return sValue;
            }

            //--------------------

            return null;
        }


        //---------------------------------------------------------------------

        public static string GetName(TEnum value)
        {
            string sValue;

            //--------------------

            if (s_NamesByValues.TryGetValue(value, out sValue))
            {
                // Declared values are found here from start-up. Any other value falls through to
                // Enum.GetName, which gives null, and that null is cached so the lookup is not
                // repeated.
                return sValue;
            }

            //--------------------

            sValue = Enum.GetName(s_EnumType, value);

            //--------------------

            s_NamesByValues.Add(value, sValue);

            //--------------------

            // An undeclared value, such as a combination of flags, has no name to add.
            if (sValue != null)
            {
                s_ValuesByNames.Add(sValue, value);
            }

            //--------------------

            return sValue;
        }

        //---------------------------------------------------------------------

        public static string GetName(ushort underlyingValue)
        {
            string sValue;

            //--------------------

            if (s_NamesByUnderlying.TryGetValue(underlyingValue, out sValue))
            {
                return sValue;
            }

            //--------------------

            sValue = Enum.GetName(s_EnumType, underlyingValue);

            //--------------------

            s_NamesByUnderlying.Add(underlyingValue, sValue);

            // A null from Enum.GetName is cached as well. Enum.GetName accepts the ushort because
            // it is the enum's underlying type.
            return sValue;
        }


        //---------------------------------------------------------------------

        public static string GetNameFromValid(ushort underlyingValue)
        {
            // A declared number returns its name at once; only nameless numbers reach the flag
            // split.
            string sValue = GetName(underlyingValue);

            if (sValue == null)
            {
                if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out sValue))
                {
                    return sValue;
                }

                ushort[] pFlagsArray;
                // The flags come back empty for any number IsValid rejects, an undeclared zero
                // included, and sValue then stays null.
                GetFlags(underlyingValue, out pFlagsArray);

                if (pFlagsArray.Length > 0)
                {
                    StringBuilder text = new StringBuilder();

                    // Each part is a single flag and therefore declared, so the recursive call
                    // returns at its first GetName and goes no deeper. Example with single flags A
                    // = 1, B = 2, C = 4 and no member 6: 6 gives B and C joined by ", ".
                    sValue = GetNameFromValid(pFlagsArray[0]);

                    text.Append(sValue);

                    for (int i = 1; i < pFlagsArray.Length; i++)
                    {
                        text.Append(", ");

                        text.Append(GetNameFromValid(pFlagsArray[i]));
                    }

                    sValue = text.ToString();
                }

                // Cached even when null, so an invalid number is not split again.
                s_NameByValidUnderlying.Add(underlyingValue, sValue);
            }

            return sValue;
        }


        //---------------------------------------------------------------------

        private static ushort[] GetFlags_Raw(ushort underlyingValue)
        {
            // An invalid number yields an empty array rather than the flags it partly contains.
            if (!EnumHelperU16<TEnum>.IsValid(underlyingValue))
            {
                return new ushort[0];
            }

            List<ushort> ret = new List<ushort>(s_SingleFlagUnderlyingValues.Length + 1);

            ushort singleFlagUnderlying;
            for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
            {
                singleFlagUnderlying = s_SingleFlagUnderlyingValues[i];

                // Collects each single flag whose bits all lie within the number; for 0 none
                // match, since single flags are nonzero.
                if ((underlyingValue & singleFlagUnderlying) == singleFlagUnderlying)
                {
                    ret.Add(singleFlagUnderlying);
                }
            }

            ushort[] retArray = new ushort[ret.Count];

            ret.CopyTo(retArray);

            return retArray;
        }

        //---------------------------------------------------------------------

        private static TEnum[] UnderlyingArrayToValueArray(ushort[] array)
        {
            TEnum[] ret = new TEnum[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                // ToObject adds any number it has not seen to s_ValuesByUnderlying.
                ret[i] = EnumHelperU16<TEnum>.ToObject(array[i]);
            }

            return ret;
        }

        //---------------------------------------------------------------------

        public static TEnum[] GetFlags(ushort underlyingValue)
        {
            TEnum[] array;

            // Declared values were cached at start-up. For any other number the result, empty when
            // invalid, is computed once and stored in both flag caches, and the same array is
            // returned on later calls.
            if (s_ValueFlagsByUnderlying.TryGetValue(
                    underlyingValue,
                    out array
            ))
            {
                return array;
            }

            ushort[] underlyingArray = GetFlags_Raw(underlyingValue);

            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingArray);

            array = UnderlyingArrayToValueArray(underlyingArray);

            s_ValueFlagsByUnderlying.Add(underlyingValue, array);

            return array;
        }

        //---------------------------------------------------------------------

        public static void GetFlags(ushort underlyingValue, out ushort[] array)
        {
            // On a miss both caches are filled, as in the TEnum[] overload, so they keep the same
            // keys.
            if (!s_UnderlyingFlagsByUnderlying.TryGetValue(
                    underlyingValue,
                    out array
            ))
            {
                array = GetFlags_Raw(underlyingValue);

                s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

                TEnum[] tempArray = UnderlyingArrayToValueArray(array);

                s_ValueFlagsByUnderlying.Add(underlyingValue, tempArray);
            }
        }

        //---------------------------------------------------------------------

        public static string Format(TEnum value, string sFormat)
        {
            // Enum.Format accepts the enum format strings G, D, X and F and throws FormatException
            // for others.
            return Enum.Format(s_EnumType, value, sFormat);
        }

        //---------------------------------------------------------------------

        public static TEnum ToObject(ushort underlyingValue)
        {
            TEnum tValue;

            //--------------------

            if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out tValue))
            {
                // Declared values come from the start-up table. A new number is converted by
                // Enum.ToObject, which accepts any ushort whether declared or not, and is then
                // cached.
                return tValue;
            }

            //--------------------

            tValue = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);

            //--------------------

            s_ValuesByUnderlying.Add(underlyingValue, tValue);

            //--------------------

            return tValue;
        }

    }
}
