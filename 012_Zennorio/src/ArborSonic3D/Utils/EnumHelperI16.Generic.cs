/*
 * Builds lookup tables for a short-backed enum once per enum type, in the static constructor. It
 * answers name, value, description, validity and flag queries from those tables. The constructor
 * rejects non-enum types and other underlying types. It then fills the name-related tables before
 * the flag tables, because the flag pass reads values back through s_ValuesByUnderlying. Public
 * lookups first consult these dictionaries. On a miss, Parse, GetName, IsValid, GetFlags and
 * ToObject fall back to Enum or the raw helpers and add the result, so the static tables keep
 * growing after construction. Single flags are nonzero declared values with no other nonzero
 * declared value inside them, and validity and flag decomposition are built from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Info;

namespace Zennorio.ArborSonic3D.Utils
{
/// <summary> A helper class for enums, with additional methods like: 
/// get name from value, get description, filling bit-flags from underlying value, etc.
/// </summary>
internal static class EnumHelperI16<TEnum>
    where TEnum : struct, IComparable, IFormattable, IConvertible
{
    private static Type                         s_EnumType;
    private static Type                         s_UnderlyingType;
    private static string[]                     s_Names;
    /// <summary>
    /// Distinct underlying values of the declared members; aliases that share a value appear once.
    /// </summary>
    private static short[]                       s_Values;
    private static bool                         s_bHasFlags;

    /// <summary>
    /// Keyed by exact name; Parse and GetName add further keys later, such as trimmed numeric
    /// strings.
    /// </summary>
    private static Dictionary<string, TEnum>    s_ValuesByNames = new Dictionary<string, TEnum>();
    /// <summary>
    /// Filled only by case-insensitive Parse and keyed by the lower-cased input; the constructor
    /// leaves it empty.
    /// </summary>
    private static Dictionary<string, TEnum>    s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();
    private static Dictionary<TEnum, string>    s_NamesByValues = new Dictionary<TEnum, string>();
    private static Dictionary<short, string>     s_NamesByUnderlying = new Dictionary<short, string>();
    private static Dictionary<short, TEnum>      s_ValuesByUnderlying = new Dictionary<short, TEnum>();

    private static Dictionary<string, string>   s_DescriptionsByName = new Dictionary<string, string>();
    private static Dictionary<TEnum, string>    s_DescriptionsByValue = new Dictionary<TEnum, string>();
    private static Dictionary<short, string>     s_DescritpionsByUnderlying = new Dictionary<short, string>();

    private static Dictionary<short, bool>       s_IsSingleByUnderlying = new Dictionary<short, bool>();
    private static Dictionary<TEnum, bool>      s_IsSingleByValue = new Dictionary<TEnum, bool>();
    /// <summary>
    /// Both arrays come from splitting s_IsSingleByValue; a declared 0 lands in the multi array
    /// because 0 is never a single flag.
    /// </summary>
    private static TEnum[]                      s_SingleFlagValues;
    private static TEnum[]                      s_MultiFlagValues;
    /// <summary>
    /// Boxed default(TEnum), compared through Equals to detect the zero value without converting
    /// TEnum.
    /// </summary>
    private static readonly object              s_NoFlagsValue = default(TEnum);

    private static Dictionary<short, bool>       s_IsValidByUnderlying = new Dictionary<short, bool>();
    private static Dictionary<short, TEnum[]>    s_ValueFlagsByUnderlying = new Dictionary<short, TEnum[]>();
    /// <summary>
    /// Underlying values of the single flags; IsValid_Raw and GetFlags_Raw scan them in this order.
    /// </summary>
    private static short[]                       s_SingleFlagUnderlyingValues;
    private static Dictionary<short, short[]>     s_UnderlyingFlagsByUnderlying = new Dictionary<short, short[]>();

    /// <summary>
    /// Caches the comma-joined names that GetNameFromValid builds for undeclared values, and null
    /// for invalid ones.
    /// </summary>
    private static Dictionary<short, string>     s_NameByValidUnderlying = new Dictionary<short, string>();


    static EnumHelperI16()
    {
        s_EnumType = typeof(TEnum);
        if (!s_EnumType.IsEnum)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The type provided ({0}) is not an enum!",
                    s_EnumType.GetLongFriendlyName())));
        s_UnderlyingType = Enum.GetUnderlyingType(s_EnumType);
        if (typeof(short) != s_UnderlyingType)
                throw CallInfo.DecorateException(new ArgumentException(string.Format("The underlying type specified ({0}) is not the one it really has! (which would be: {1})",
                    typeof(short).GetShortFriendlyName(), s_UnderlyingType.GetShortFriendlyName())));

        s_Names =  Enum.GetNames(s_EnumType);
        var values = Enum.GetValues(s_EnumType);
        // Each element is a boxed TEnum, which unboxes to short because short is its underlying
        // type; Distinct removes alias duplicates.
        s_Values = values.Cast<short>().Distinct().ToArray();

        s_bHasFlags = s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length != 0;

        // Order matters: Fill_OtherDictionaries reads s_ValuesByUnderlying, which this call fills.
        Fill_NameRelatedDictionaries();
        Fill_OtherDictionaries();
    }
    private static void Fill_NameRelatedDictionaries()
    { TEnum value; short underlying; string name, description;

        foreach (var @string in s_Names)
        {
            value = (TEnum)Enum.Parse(s_EnumType, @string);
            underlying = Convert.ToInt16(value);
            description = GetDescription_Raw(@string);
            s_ValuesByNames.Add(@string, value);
            s_DescriptionsByName.Add(@string, description);

            // Only the first name seen for a value claims the value-keyed entries; later aliases
            // fall into the else branch.
            if (!s_NamesByValues.TryGetValue(value, out name))
            {
                s_NamesByValues.Add(value, @string);
                s_NamesByUnderlying.Add(underlying, @string);
                s_ValuesByUnderlying.Add(underlying, value);
                s_DescriptionsByValue.Add(value, description);
                s_DescritpionsByUnderlying.Add(underlying, description);

            } else
            /* Check if this was the aliased value
             * and the first attached alias does not have the description configured: */
            {   name = Enum.GetName(s_EnumType, value);
                // For an alias, the value-keyed entries are rewritten with whichever name
                // Enum.GetName reports and with that name's description, so they agree with
                // Enum.GetName.
                s_NamesByValues[value] = name;
                s_NamesByUnderlying[underlying] = name;
                description = GetDescription_Raw(name);
                s_DescriptionsByValue[value] = description;
                s_DescritpionsByUnderlying[underlying] = description;
            }
        }
    }

    private static void Fill_OtherDictionaries()
    { bool single; int u = 0;

        foreach (var value in s_Values)
        {
            var typed = s_ValuesByUnderlying[value];
            // Classification needs only s_Values, so it can run before the single-flag array
            // exists.
            single = IsSingleFlag_Raw(value);
            s_IsSingleByUnderlying.Add(value, single);
            s_IsSingleByValue.Add(typed, single);
            if (single) ++u;
        }
        s_SingleFlagValues = new TEnum[u];
        // The size comes from the count of distinct values, so aliases are not counted twice.
        s_MultiFlagValues = new TEnum[s_IsSingleByUnderlying.Count - u];
        
        int s = 0; int m = 0;
        foreach (var pair in s_IsSingleByValue)
        {   if (pair.Value)
            {
                s_SingleFlagValues[s] = pair.Key;
                ++s;
            }
            else
            {
                s_MultiFlagValues[m] = pair.Key;
                ++m;
            }
        }

        s_SingleFlagUnderlyingValues = new short[u];
        s = 0;
        foreach (var pair in s_IsSingleByUnderlying)
        {   if (pair.Value)
            {
                s_SingleFlagUnderlyingValues[s] = pair.Key;
                ++s;
            }
        }

        short[] array;
        TEnum[] bigarray;
        foreach (var value in s_Values)
        {
            // IsValid_Raw reads s_SingleFlagUnderlyingValues, so this loop must follow that
            // array's construction.
            s_IsValidByUnderlying.Add(value, IsValid_Raw(value));
            // GetFlags_Raw calls IsValid, which finds the entry just added above instead of
            // recomputing it.
            array = GetFlags_Raw(value);
            s_UnderlyingFlagsByUnderlying.Add(value, array);
            // ToObject resolves each single flag from s_ValuesByUnderlying, which already holds
            // every declared value.
            bigarray = UnderlyingArrayToValueArray(array);
            s_ValueFlagsByUnderlying.Add(value, bigarray);
        }
    }

    /// <summary>
    /// These return the stored arrays themselves, not copies.
    /// </summary>
    public static string[]  Names               { get { return s_Names; } }
    public static short[]    Values              { get { return s_Values; } }
    public static bool      HasFlags            { get { return s_bHasFlags; } }

    /// <summary>
    /// NOTE: This static array is a READ-ONLY reference, 
    /// it must not be changed by outer code.
    /// (i.e. do NOT call Array.Clone/Array.Copy or Array.Clear/Array.ForEach on it)
    /// </summary>
    public static TEnum[]   SingleFlagValues    { get { return s_SingleFlagValues; } }
    /// <summary>
    /// NOTE: This static array is a READ-ONLY reference, 
    /// it must not be changed by outer code.
    /// (i.e. do NOT call Array.Clone/Array.Copy or Array.Clear/Array.ForEach on it)
    /// </summary>
    public static TEnum[]   MultiFlagValuesDefined { get { return s_MultiFlagValues; } }



    /// <summary>
    /// Trims the input, then returns the cached value for that exact text. On a miss, Enum.Parse
    /// resolves it, numeric text and comma-separated names included, and the trimmed text becomes a
    /// new key. Enum.Parse throws on text it cannot resolve, and nothing is cached then.
    /// </summary>
    public static TEnum     Parse(string sValue)
    {
        Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");
        sValue = sValue.Trim();
        TEnum value;
        if (s_ValuesByNames.TryGetValue(sValue, out value))
            return value;

        value = (TEnum)Enum.Parse(s_EnumType, sValue);
        // A numeric string such as "3" becomes a name key here, and it also becomes the value's
        // name if the value had none yet.
        s_ValuesByNames.Add(sValue, value);
        if (!s_NamesByValues.ContainsKey(value))
            s_NamesByValues.Add(value, sValue);
        return value;
    }
    public static TEnum     Parse(string sValue, bool bIgnoreCase)
    {
        Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");
        sValue = sValue.Trim();
        TEnum value;
        if (bIgnoreCase)
        {
            // Case-insensitive lookups use their own cache keyed by lower-cased text, so "Red" and
            // "RED" share one entry; these lookups do not update the name tables.
            var lower = sValue.ToLowerInvariant();
            if (s_ValuesByLowerCaseNames.TryGetValue(lower, out value))
                return value;

            value = (TEnum)Enum.Parse(s_EnumType, sValue, bIgnoreCase);
            s_ValuesByLowerCaseNames.Add(lower, value);
            return value;
        }
        else
        {
            if (s_ValuesByNames.TryGetValue(sValue, out value))
                return value;

            value = (TEnum)Enum.Parse(s_EnumType, sValue);
            s_ValuesByNames.Add(sValue, value);
            if (!s_NamesByValues.ContainsKey(value))
                s_NamesByValues.Add(value, sValue);
            return value;
        }
    }

    /// <summary>
    /// Null or empty text fails without calling Parse; any exception from Parse, unknown names
    /// included, becomes false with default(TEnum).
    /// </summary>
    public static bool      TryParse(string sValue, out TEnum result)
    {
        if (string.IsNullOrEmpty(sValue))
        {   result = default(TEnum);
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
    /// <summary>
    /// Works like the two-argument TryParse, passing the case choice on to Parse.
    /// </summary>
    public static bool      TryParse(string sValue, bool bIgnoreCase, out TEnum result)
    {
        if (string.IsNullOrEmpty(sValue))
        {   result = default(TEnum);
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

    /// <summary>
    /// The description tables hold a key for every declared name or value even when the description
    /// is null, which is why they serve as the definition check.
    /// </summary>
    public static bool      IsDefined(TEnum value)          { return s_DescriptionsByValue.ContainsKey(value); }
    public static bool      IsDefined(short     underlyingValue) { return s_DescritpionsByUnderlying.ContainsKey(underlyingValue); }
    public static bool      IsDefined(string   sName)           { return s_DescriptionsByName.ContainsKey(sName); }

    

    /// <summary>
    /// 0 is valid only if the enum declares 0, and any declared value is valid. Otherwise each
    /// contained single flag is stripped, and the value is valid once nothing remains. With singles
    /// 1, 2, 4: 6 strips 2, then 4, giving 0, so it is valid. 8 never matches, so it is invalid.
    /// </summary>
    private static bool     IsValid_Raw(short underlyingValue)
    {
        // Zero fits inside every flag pattern, so it is valid only when declared.
        if (0 == underlyingValue)
            return IsDefined((short)0);
        if (IsDefined(underlyingValue))
            return true;

        short andwith;

        for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
        {
            andwith = s_SingleFlagUnderlyingValues[i];

            if (andwith == (underlyingValue & andwith))
            {
                // ~ yields an int; the cast brings the mask back to short so that only this flag's
                // bits are cleared.
                underlyingValue &= unchecked ((short)~andwith);
                if (0 == underlyingValue)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Results for undeclared values are computed once and then cached as well.
    /// </summary>
    public static bool      IsValid(short underlyingValue)
    {
        bool result;
        if (s_IsValidByUnderlying.TryGetValue(underlyingValue, out result))
            return result;

        result = IsValid_Raw(underlyingValue);
        s_IsValidByUnderlying.Add(underlyingValue, result);
        return result;
    }

    /// <summary>
    /// A value is a single flag when it is nonzero and no other nonzero declared value has all its
    /// bits inside it. With 0, 1, 2 and 3 declared: for 1, the 0 entry is skipped and 2 and 3 do
    /// not fit inside 1, so 1 is single. For 3, the declared 1 fits inside and differs, so 3 is not
    /// single. When only 0 and 3 are declared, 3 counts as single.
    /// </summary>
    private static bool     IsSingleFlag_Raw(short underlyingValue)
    {
        short value, andwith;

        for (int i = 0; i < s_Values.Length; i++)
        {
            value = s_Values[i];
            andwith = value;

            if (andwith == (underlyingValue & andwith))
            {
                // A value matching itself passes unless it is zero; a zero entry fits inside every
                // value, so it never disqualifies another.
                if (value == underlyingValue)
                {   if (0 == underlyingValue)
                        return false;
                }
                else if (0 != value) return false;
            }
        }
        return true;
    }

    public static bool      IsSingleFlag(short underlyingValue)
    {
        bool result;
        if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out result))
            return result;

        // Since s_IsSingleByUnderlying already have all possible values, any value not found there is not valid
        return false;
    }
    public static bool      IsSingleFlag(TEnum value)
    {
        bool result;
        if (s_IsSingleByValue.TryGetValue(value, out result))
            return result;

        // Since s_IsSingleByValue already have all possible values, any value not found there is not valid
        return false;
    }

    /// <summary>
    /// True only for a declared, nonzero value that is not a single flag; undeclared values give
    /// false.
    /// </summary>
    public static bool      IsMultiFlagDefined(short underlyingValue)
    {
        bool result;
        if (s_IsSingleByUnderlying.TryGetValue(underlyingValue, out result))
        {   if (0 == underlyingValue)
                return false;

            return !result;
        }
        return false;
    }
    public static bool      IsMultiFlagDefined(TEnum value)
    {
        bool result;
        if (s_IsSingleByValue.TryGetValue(value, out result))
        {   if (value.Equals(s_NoFlagsValue))
                return false;

            return !result;
        }
        return false;
    }

    /// <summary>
    /// Zero passes here whether or not the enum declares it.
    /// </summary>
    public static bool      IsSingleFlagOrDefault(short underlyingValue)
    {
        return IsSingleFlag(underlyingValue) ? true : (0 == underlyingValue);
    }
    public static bool      IsSingleFlagOrDefault(TEnum value)
    {
        return IsSingleFlag(value) ? true : value.Equals(s_NoFlagsValue);
    }

    /// <summary>
    /// Reads the first DescriptionAttribute on the enum field of that name through reflection, and
    /// returns null when there is none.
    /// </summary>
    private static string   GetDescription_Raw(string name)
    {
        var fieldInfo = s_EnumType.GetField(name);

        var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(
            typeof(DescriptionAttribute),
            false);

        if (attributes.Length == 0)
            return null;

        return attributes[0].Description;
    }

    /// <summary> It retrieves the Description attribute of the specified enum value.
    /// </summary>
    public static string    GetDescription(TEnum value)
    {
        string description;
        if (s_DescriptionsByValue.TryGetValue(value, out description))
            return description;

        return null;
    }
    public static string    GetDescription(short     underlyingValue)
    {
        string description;
        if (s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out description))
            return description;

        return null;
    }
    public static string    GetDescription(string   sName)
    {
        string description;
        if (s_DescriptionsByName.TryGetValue(sName, out description))
            return description;

        return null;
    }

    /// <summary>
    /// On a miss, Enum.GetName's answer is cached, null included for undeclared values; only a
    /// non-null name is added to the reverse table.
    /// </summary>
    public static string    GetName(TEnum value)
    {
        string name;
        if (s_NamesByValues.TryGetValue(value, out name))
            return name;

        name = Enum.GetName(s_EnumType, value);
        s_NamesByValues.Add(value, name);
        if (null != name)
            s_ValuesByNames.Add(name, value);
        return name;
    }
    /// <summary>
    /// Caches whatever Enum.GetName returns, null included, so later misses are answered from the
    /// table.
    /// </summary>
    public static string    GetName(short underlyingValue)
    {
        string name;
        if (s_NamesByUnderlying.TryGetValue(underlyingValue, out name))
            return name;

        name = Enum.GetName(s_EnumType, underlyingValue);
        s_NamesByUnderlying.Add(underlyingValue, name);
        return name;
    }
    /// <summary>
    /// Declared values return their name. Other values are split into their single flags and the
    /// flag names are joined: with A = 1 and B = 4 declared, 5 gives "A, B". An invalid value has
    /// no flags, so null is returned and cached.
    /// </summary>
    public static string    GetNameFromValid(short underlyingValue)
    {
        string name = GetName(underlyingValue);
        if (null == name)
        {   if (s_NameByValidUnderlying.TryGetValue(underlyingValue, out name))
                return name;

            short[] flags;
            GetFlags(underlyingValue, out flags);

            if (0 != flags.Length)
            {
                var sb = new System.Text.StringBuilder();
                // Each flag is itself declared, so the recursive call returns its plain name.
                name = GetNameFromValid(flags[0]);
                sb.Append(name);
                for (int i = 1; i < flags.Length; i++)
                {
                    sb.Append(", ");
                    sb.Append(GetNameFromValid(flags[i]));
                }
                name = sb.ToString();
            }

            s_NameByValidUnderlying.Add(underlyingValue, name);
            return name;
        }
        return name;
    }




    /// <summary>
    /// Invalid values give an empty array. Otherwise, every single flag fully contained in the
    /// value is listed in array order: with singles 1, 2 and 4, the value 6 yields [2, 4], and a
    /// declared 0 yields an empty array.
    /// </summary>
    private static short[]    GetFlags_Raw(short underlyingValue)
    {
        if (!IsValid(underlyingValue))
            return new short[0];
        
        var lst = new List<short>(s_SingleFlagUnderlyingValues.Length + 1);
        short andwith;

        for (int i = 0; i < s_SingleFlagUnderlyingValues.Length; i++)
        {
            andwith = s_SingleFlagUnderlyingValues[i];

            if (andwith == (underlyingValue & andwith))
            {
                lst.Add(andwith);
            }
        }
        var flags = new short[lst.Count];
        lst.CopyTo(flags);
        return flags;
    }

    private static TEnum[] UnderlyingArrayToValueArray(short[] array)
    {
        var bigarray = new TEnum[array.Length];
        for (int i = 0; i < array.Length; i++)
            bigarray[i] = ToObject(array[i]);
        return bigarray;
    }

    /// <summary>
    /// Returns the cached array itself, shared by all callers; a miss fills both flag caches.
    /// </summary>
    public static TEnum[]   GetFlags(short underlyingValue)
    {
        TEnum[] valueflags;
        if (s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out valueflags))
            return valueflags;

        var underlyingflags = GetFlags_Raw(underlyingValue);
        s_UnderlyingFlagsByUnderlying.Add(underlyingValue, underlyingflags);

        valueflags = UnderlyingArrayToValueArray(underlyingflags);
        s_ValueFlagsByUnderlying.Add(underlyingValue, valueflags);
        return valueflags;
    }

    /// <summary>
    /// Fills the same two caches as GetFlags(short), so either overload can hit entries the other
    /// one added.
    /// </summary>
    public static void GetFlags(short underlyingValue, out short[] array)
    {
        if (!s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
        {
            array = GetFlags_Raw(underlyingValue);
            s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);

            var valueflags = UnderlyingArrayToValueArray(array);
            s_ValueFlagsByUnderlying.Add(underlyingValue, valueflags);
        }
    }

    /// <summary>
    /// Delegates to Enum.Format without caching.
    /// </summary>
    public static string    Format(TEnum value, string sFormat)
    {
        return Enum.Format(s_EnumType, value, sFormat);
    }

    /// <summary>
    /// Undeclared values are created with Enum.ToObject and added to the same table the constructor
    /// filled.
    /// </summary>
    public static TEnum ToObject(short underlyingValue)
    {
        TEnum converted;
        if (s_ValuesByUnderlying.TryGetValue(underlyingValue, out converted))
            return converted;

        converted = (TEnum)Enum.ToObject(s_EnumType, underlyingValue);
        s_ValuesByUnderlying.Add(underlyingValue, converted);
        return converted;
    }
}
}
