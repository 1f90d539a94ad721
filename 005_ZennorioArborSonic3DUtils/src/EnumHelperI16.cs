/*
 * Caches lookups for an enum whose underlying type is short: names, values, DescriptionAttribute
 * texts, and whether each declared value is a single flag or a combination. The static constructor
 * checks the type and reads the declared names and values. It then fills the name-keyed maps
 * before the flag maps, because the flag pass reads values and definedness from the first pass.
 * Public lookups read these maps. Misses for undeclared values are computed on demand and added to
 * the same dictionaries, so those caches grow with each new value asked for. The description maps
 * stay fixed and decide what counts as declared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
	public static class EnumHelperI16<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible
	{
		private static Type s_EnumType;

		private static Type s_UnderlyingType;

		private static string[] s_Names;

		private static short[] s_Values;

		private static bool s_bHasFlags;

		private static Dictionary<string, TEnum> s_ValuesByNames;

		private static Dictionary<string, TEnum> s_ValuesByLowerCaseNames;

		private static Dictionary<TEnum, string> s_NamesByValues;

		private static Dictionary<short, string> s_NamesByUnderlying;

		private static Dictionary<short, TEnum> s_ValuesByUnderlying;

		private static Dictionary<string, string> s_DescriptionsByName;

		private static Dictionary<TEnum, string> s_DescriptionsByValue;

		private static Dictionary<short, string> s_DescritpionsByUnderlying;

		/// <summary>
		/// Holds exactly the declared values. It is true for a value that is nonzero and contains
		/// no other declared nonzero value.
		/// </summary>
		private static Dictionary<short, bool> s_IsSingleByUnderlying;

		private static Dictionary<TEnum, bool> s_IsSingleByValue;

		private static TEnum[] s_SingleFlagValues;

		private static TEnum[] s_MultiFlagValues;

		/// <summary>
		/// Boxed default(TEnum), that is zero, compared with Equals to recognise the no-flags
		/// value.
		/// </summary>
		private static readonly object s_NoFlagsValue;

		private static Dictionary<short, bool> s_IsValidByUnderlying;

		private static Dictionary<short, TEnum[]> s_ValueFlagsByUnderlying;

		/// <summary>
		/// Declared single-flag values. Both the greedy validity test and flag splitting walk this
		/// array in its order.
		/// </summary>
		private static short[] s_SingleFlagUnderlyingValues;

		private static Dictionary<short, short[]> s_UnderlyingFlagsByUnderlying;

		/// <summary>
		/// Composed names for values that have no declared name. It may hold null for a value that
		/// cannot be split into flags.
		/// </summary>
		private static Dictionary<short, string> s_NameByValidUnderlying;

		/// <summary>
		/// This and the other array properties return the stored array itself, so a caller that
		/// writes into one changes what later calls see.
		/// </summary>
		public static string[] Names
		{
			get
			{
				return EnumHelperI16<TEnum>.s_Names;
			}
		}

		public static short[] Values
		{
			get
			{
				return EnumHelperI16<TEnum>.s_Values;
			}
		}

		/// <summary>
		/// Only reports whether FlagsAttribute is present. The flag methods here classify values
		/// the same way with or without it.
		/// </summary>
		public static bool HasFlags
		{
			get
			{
				return EnumHelperI16<TEnum>.s_bHasFlags;
			}
		}

		public static TEnum[] SingleFlagValues
		{
			get
			{
				return EnumHelperI16<TEnum>.s_SingleFlagValues;
			}
		}

		public static TEnum[] MultiFlagValuesDefined
		{
			get
			{
				return EnumHelperI16<TEnum>.s_MultiFlagValues;
			}
		}

		static EnumHelperI16()
		{
			EnumHelperI16<TEnum>.s_ValuesByNames = new Dictionary<string, TEnum>();
			EnumHelperI16<TEnum>.s_ValuesByLowerCaseNames = new Dictionary<string, TEnum>();
			EnumHelperI16<TEnum>.s_NamesByValues = new Dictionary<TEnum, string>();
			EnumHelperI16<TEnum>.s_NamesByUnderlying = new Dictionary<short, string>();
			EnumHelperI16<TEnum>.s_ValuesByUnderlying = new Dictionary<short, TEnum>();
			EnumHelperI16<TEnum>.s_DescriptionsByName = new Dictionary<string, string>();
			EnumHelperI16<TEnum>.s_DescriptionsByValue = new Dictionary<TEnum, string>();
			EnumHelperI16<TEnum>.s_DescritpionsByUnderlying = new Dictionary<short, string>();
			EnumHelperI16<TEnum>.s_IsSingleByUnderlying = new Dictionary<short, bool>();
			EnumHelperI16<TEnum>.s_IsSingleByValue = new Dictionary<TEnum, bool>();
			EnumHelperI16<TEnum>.s_NoFlagsValue = default(TEnum);
			EnumHelperI16<TEnum>.s_IsValidByUnderlying = new Dictionary<short, bool>();
			EnumHelperI16<TEnum>.s_ValueFlagsByUnderlying = new Dictionary<short, TEnum[]>();
			EnumHelperI16<TEnum>.s_UnderlyingFlagsByUnderlying = new Dictionary<short, short[]>();
			EnumHelperI16<TEnum>.s_NameByValidUnderlying = new Dictionary<short, string>();
			EnumHelperI16<TEnum>.s_EnumType = typeof(TEnum);
			// Failing either check throws from the type initializer, so the first use of
			// EnumHelperI16 for that TEnum fails, and so does every later use.
			if (!EnumHelperI16<TEnum>.s_EnumType.IsEnum)
			{
				throw CallInfo.DecorateException(new ArgumentException(string.Format("The type provided ({0}) is not an enum!", EnumHelperI16<TEnum>.s_EnumType.GetLongFriendlyName())));
			}
			EnumHelperI16<TEnum>.s_UnderlyingType = Enum.GetUnderlyingType(EnumHelperI16<TEnum>.s_EnumType);
			if (typeof(short) != EnumHelperI16<TEnum>.s_UnderlyingType)
			{
				throw CallInfo.DecorateException(new ArgumentException(string.Format("The underlying type specified ({0}) is not the one it really has! (which would be: {1})", typeof(short).GetShortFriendlyName(), EnumHelperI16<TEnum>.s_UnderlyingType.GetShortFriendlyName())));
			}
			EnumHelperI16<TEnum>.s_Names = Enum.GetNames(EnumHelperI16<TEnum>.s_EnumType);
			Array values = Enum.GetValues(EnumHelperI16<TEnum>.s_EnumType);
			// Aliased members share a value. The later Add calls keyed by value would throw on a
			// repeat, so each underlying value must appear once here.
			EnumHelperI16<TEnum>.s_Values = values.Cast<short>().Distinct().ToArray();
			EnumHelperI16<TEnum>.s_bHasFlags = EnumHelperI16<TEnum>.s_EnumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length != 0;
			// Must run first: Fill_OtherDictionaries reads s_ValuesByUnderlying and, through
			// IsDefined, the description maps that this pass fills.
			Fill_NameRelatedDictionaries();
			Fill_OtherDictionaries();
		}

		/// <summary>
		/// Every declared name, aliases included, goes into the name-keyed maps. The first name met
		/// for a value seeds the value-keyed maps. When an alias of that value appears later, those
		/// entries are replaced with the name Enum.GetName picks and its description, so value
		/// lookups agree with Enum.GetName.
		/// </summary>
		private static void Fill_NameRelatedDictionaries()
		{
			string[] names = EnumHelperI16<TEnum>.s_Names;
			foreach (string name in names)
			{
				TEnum enumValue = (TEnum)Enum.Parse(EnumHelperI16<TEnum>.s_EnumType, name);
				short key = Convert.ToInt16(enumValue);
				// Null when the member has no DescriptionAttribute. The null is still stored, so
				// the key alone marks the name as declared.
				string description_Raw = EnumHelperI16<TEnum>.GetDescription_Raw(name);
				EnumHelperI16<TEnum>.s_ValuesByNames.Add(name, enumValue);
				EnumHelperI16<TEnum>.s_DescriptionsByName.Add(name, description_Raw);
				string value;
				if (!EnumHelperI16<TEnum>.s_NamesByValues.TryGetValue(enumValue, out value))
				{
					EnumHelperI16<TEnum>.s_NamesByValues.Add(enumValue, name);
					EnumHelperI16<TEnum>.s_NamesByUnderlying.Add(key, name);
					EnumHelperI16<TEnum>.s_ValuesByUnderlying.Add(key, enumValue);
					EnumHelperI16<TEnum>.s_DescriptionsByValue.Add(enumValue, description_Raw);
					EnumHelperI16<TEnum>.s_DescritpionsByUnderlying.Add(key, description_Raw);
				}
				else
				{
					value = Enum.GetName(EnumHelperI16<TEnum>.s_EnumType, enumValue);
					EnumHelperI16<TEnum>.s_NamesByValues[enumValue] = value;
					EnumHelperI16<TEnum>.s_NamesByUnderlying[key] = value;
					description_Raw = EnumHelperI16<TEnum>.GetDescription_Raw(value);
					EnumHelperI16<TEnum>.s_DescriptionsByValue[enumValue] = description_Raw;
					EnumHelperI16<TEnum>.s_DescritpionsByUnderlying[key] = description_Raw;
				}
			}
		}

		/// <summary>
		/// Classifies each declared value, counts the singles, and then splits the values into
		/// arrays sized from that count. The single-flag underlying array must be complete before
		/// the last loop, because the validity and flag computations there read it.
		/// </summary>
		private static void Fill_OtherDictionaries()
		{
			int singleCount = 0;
			short[] values = EnumHelperI16<TEnum>.s_Values;
			foreach (short underlying in values)
			{
				TEnum enumValue = EnumHelperI16<TEnum>.s_ValuesByUnderlying[underlying];
				bool isSingle = EnumHelperI16<TEnum>.IsSingleFlag_Raw(underlying);
				EnumHelperI16<TEnum>.s_IsSingleByUnderlying.Add(underlying, isSingle);
				EnumHelperI16<TEnum>.s_IsSingleByValue.Add(enumValue, isSingle);
				if (isSingle)
				{
					singleCount++;
				}
			}
			EnumHelperI16<TEnum>.s_SingleFlagValues = new TEnum[singleCount];
			// Example: declared 0, 1, 2, 4 and 7 give three singles (1, 2 and 4) and 5 - 3 = 2
			// multi entries (0 and 7), because zero is classified as not single.
			EnumHelperI16<TEnum>.s_MultiFlagValues = new TEnum[EnumHelperI16<TEnum>.s_IsSingleByUnderlying.Count - singleCount];
			int singleIndex = 0;
			int multiIndex = 0;
			foreach (KeyValuePair<TEnum, bool> item in EnumHelperI16<TEnum>.s_IsSingleByValue)
			{
				if (item.Value)
				{
					EnumHelperI16<TEnum>.s_SingleFlagValues[singleIndex] = item.Key;
					singleIndex++;
				}
				else
				{
					EnumHelperI16<TEnum>.s_MultiFlagValues[multiIndex] = item.Key;
					multiIndex++;
				}
			}
			EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues = new short[singleCount];
			singleIndex = 0;
			foreach (KeyValuePair<short, bool> item2 in EnumHelperI16<TEnum>.s_IsSingleByUnderlying)
			{
				if (item2.Value)
				{
					EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues[singleIndex] = item2.Key;
					singleIndex++;
				}
			}
			short[] values2 = EnumHelperI16<TEnum>.s_Values;
			foreach (short underlyingValue in values2)
			{
				// The validity entry must be added before GetFlags_Raw runs. GetFlags_Raw calls
				// IsValid, which would otherwise compute and add this key itself and make this Add
				// throw. Each declared value is valid here, zero included, since IsValid_Raw
				// accepts any declared value.
				EnumHelperI16<TEnum>.s_IsValidByUnderlying.Add(underlyingValue, EnumHelperI16<TEnum>.IsValid_Raw(underlyingValue));
				short[] flags_Raw = EnumHelperI16<TEnum>.GetFlags_Raw(underlyingValue);
				EnumHelperI16<TEnum>.s_UnderlyingFlagsByUnderlying.Add(underlyingValue, flags_Raw);
				TEnum[] value = EnumHelperI16<TEnum>.UnderlyingArrayToValueArray(flags_Raw);
				EnumHelperI16<TEnum>.s_ValueFlagsByUnderlying.Add(underlyingValue, value);
			}
		}

		/// <summary>
		/// Looks up the trimmed text among cached exact-case names first. On a miss, Enum.Parse
		/// throws for text it cannot read, and the result is cached under that text so later calls
		/// skip Enum.Parse.
		/// </summary>
		public static TEnum Parse(string sValue)
		{
			Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");
			sValue = sValue.Trim();
			TEnum result;
			if (EnumHelperI16<TEnum>.s_ValuesByNames.TryGetValue(sValue, out result))
			{
				return result;
			}
			result = (TEnum)Enum.Parse(EnumHelperI16<TEnum>.s_EnumType, sValue);
			EnumHelperI16<TEnum>.s_ValuesByNames.Add(sValue, result);
			// A parsed value that already has a cached name, for example numeric text for a
			// defined value, keeps that name.
			if (!EnumHelperI16<TEnum>.s_NamesByValues.ContainsKey(result))
			{
				// For numeric text of an undeclared value, such as "12", this text becomes what
				// GetName(TEnum) returns for that value.
				EnumHelperI16<TEnum>.s_NamesByValues.Add(result, sValue);
			}
			return result;
		}

		/// <summary>
		/// With bIgnoreCase, the lower-invariant text keys a separate cache and no name is recorded
		/// for the value. Without it, the path matches Parse(string).
		/// </summary>
		public static TEnum Parse(string sValue, bool bIgnoreCase)
		{
			Ensure.IsNotNullOrEmptyOrHollow(sValue, "sValue");
			sValue = sValue.Trim();
			if (bIgnoreCase)
			{
				string lowerInvariant = sValue.ToLowerInvariant();
				TEnum result;
				if (EnumHelperI16<TEnum>.s_ValuesByLowerCaseNames.TryGetValue(lowerInvariant, out result))
				{
					return result;
				}
				result = (TEnum)Enum.Parse(EnumHelperI16<TEnum>.s_EnumType, sValue, bIgnoreCase);
				EnumHelperI16<TEnum>.s_ValuesByLowerCaseNames.Add(lowerInvariant, result);
				return result;
			}
			TEnum result2;
			if (EnumHelperI16<TEnum>.s_ValuesByNames.TryGetValue(sValue, out result2))
			{
				return result2;
			}
			result2 = (TEnum)Enum.Parse(EnumHelperI16<TEnum>.s_EnumType, sValue);
			EnumHelperI16<TEnum>.s_ValuesByNames.Add(sValue, result2);
			if (!EnumHelperI16<TEnum>.s_NamesByValues.ContainsKey(result2))
			{
				EnumHelperI16<TEnum>.s_NamesByValues.Add(result2, sValue);
			}
			return result2;
		}

		/// <summary>
		/// Null or empty text fails at once. Whitespace-only text reaches Parse and throws there.
		/// Any exception is caught and reported as false, with result set to default(TEnum).
		/// </summary>
		public static bool TryParse(string sValue, out TEnum result)
		{
			if (string.IsNullOrEmpty(sValue))
			{
				result = default(TEnum);
				return false;
			}
			try
			{
				result = EnumHelperI16<TEnum>.Parse(sValue);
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
				result = EnumHelperI16<TEnum>.Parse(sValue, bIgnoreCase);
				return true;
			}
			catch
			{
				result = default(TEnum);
				return false;
			}
		}

		/// <summary>
		/// Only type initialization writes the description maps, unlike the name and value caches
		/// that later lookups extend. Key presence therefore marks exactly the declared members,
		/// even when the stored description is null.
		/// </summary>
		public static bool IsDefined(TEnum value)
		{
			return EnumHelperI16<TEnum>.s_DescriptionsByValue.ContainsKey(value);
		}

		public static bool IsDefined(short underlyingValue)
		{
			return EnumHelperI16<TEnum>.s_DescritpionsByUnderlying.ContainsKey(underlyingValue);
		}

		/// <summary>
		/// Case-sensitive, and aliases count as declared.
		/// </summary>
		public static bool IsDefined(string sName)
		{
			return EnumHelperI16<TEnum>.s_DescriptionsByName.ContainsKey(sName);
		}

		/// <summary>
		/// Zero is valid only if a member for zero is defined, and any defined value is valid.
		/// Otherwise every defined single flag contained in the value is removed in turn; example:
		/// flags 1, 2, 4 and a value of 6 give 6 to 4 to 0, so true, while 8 is left over and gives
		/// false.
		/// </summary>
		private static bool IsValid_Raw(short underlyingValue)
		{
			if (underlyingValue == 0)
			{
				return EnumHelperI16<TEnum>.IsDefined((short)0);
			}
			if (EnumHelperI16<TEnum>.IsDefined(underlyingValue))
			{
				return true;
			}
			// A flag is removed only while all of its bits are still present, in the order of
			// s_SingleFlagUnderlyingValues.
			for (int i = 0; i < EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues.Length; i++)
			{
				short flag = EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues[i];
				if ((underlyingValue & flag) == flag)
				{
					underlyingValue &= (short)(~flag);
					if (underlyingValue == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The static constructor caches the declared values. Any other value is computed once and
		/// added, so each new undeclared value checked adds one entry.
		/// </summary>
		public static bool IsValid(short underlyingValue)
		{
			bool value;
			if (EnumHelperI16<TEnum>.s_IsValidByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			value = EnumHelperI16<TEnum>.IsValid_Raw(underlyingValue);
			EnumHelperI16<TEnum>.s_IsValidByUnderlying.Add(underlyingValue, value);
			return value;
		}

		/// <summary>
		/// Walks every declared value whose bits all lie in underlyingValue. The value itself is
		/// accepted unless it is zero, a contained zero is skipped, and any other contained nonzero
		/// value makes it a combination. Example: with 1, 2, 4 and 7 declared, 2 is single and 7 is
		/// not because it contains 1. A declared 3 with neither 1 nor 2 declared would still count
		/// as single.
		/// </summary>
		private static bool IsSingleFlag_Raw(short underlyingValue)
		{
			for (int i = 0; i < EnumHelperI16<TEnum>.s_Values.Length; i++)
			{
				short definedValue = EnumHelperI16<TEnum>.s_Values[i];
				if ((underlyingValue & definedValue) != definedValue)
				{
					continue;
				}
				if (definedValue == underlyingValue)
				{
					if (underlyingValue == 0)
					{
						return false;
					}
				}
				else if (definedValue != 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only declared values are in the map, so an undeclared value gives false even if it has a
		/// single set bit.
		/// </summary>
		public static bool IsSingleFlag(short underlyingValue)
		{
			bool value;
			if (EnumHelperI16<TEnum>.s_IsSingleByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			return false;
		}

		public static bool IsSingleFlag(TEnum value)
		{
			bool value2;
			if (EnumHelperI16<TEnum>.s_IsSingleByValue.TryGetValue(value, out value2))
			{
				return value2;
			}
			return false;
		}

		public static bool IsMultiFlagDefined(short underlyingValue)
		{
			bool value;
			if (EnumHelperI16<TEnum>.s_IsSingleByUnderlying.TryGetValue(underlyingValue, out value))
			{
				// Zero is stored as not single, so without this check a declared zero would be
				// reported as a multi-flag constant.
				if (underlyingValue == 0)
				{
					return false;
				}
				return !value;
			}
			return false;
		}

		public static bool IsMultiFlagDefined(TEnum value)
		{
			bool value2;
			if (EnumHelperI16<TEnum>.s_IsSingleByValue.TryGetValue(value, out value2))
			{
				// Same zero exclusion as the short overload, tested against the boxed default
				// value.
				if (value.Equals(EnumHelperI16<TEnum>.s_NoFlagsValue))
				{
					return false;
				}
				return !value2;
			}
			return false;
		}

		/// <summary>
		/// Zero passes here whether or not a member for it is declared.
		/// </summary>
		public static bool IsSingleFlagOrDefault(short underlyingValue)
		{
			if (EnumHelperI16<TEnum>.IsSingleFlag(underlyingValue))
			{
				return true;
			}
			return underlyingValue == 0;
		}

		public static bool IsSingleFlagOrDefault(TEnum value)
		{
			if (EnumHelperI16<TEnum>.IsSingleFlag(value))
			{
				return true;
			}
			return value.Equals(EnumHelperI16<TEnum>.s_NoFlagsValue);
		}

		/// <summary>
		/// Reads the public field of that name and takes its first DescriptionAttribute. The result
		/// is null when there is none.
		/// </summary>
		private static string GetDescription_Raw(string name)
		{
			FieldInfo field = EnumHelperI16<TEnum>.s_EnumType.GetField(name);
			DescriptionAttribute[] array = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (array.Length == 0)
			{
				return null;
			}
			return array[0].Description;
		}

		/// <summary>
		/// Null both for an undeclared value and for a declared one without a DescriptionAttribute.
		/// </summary>
		public static string GetDescription(TEnum value)
		{
			string value2;
			if (EnumHelperI16<TEnum>.s_DescriptionsByValue.TryGetValue(value, out value2))
			{
				return value2;
			}
			return null;
		}

		public static string GetDescription(short underlyingValue)
		{
			string value;
			if (EnumHelperI16<TEnum>.s_DescritpionsByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			return null;
		}

		public static string GetDescription(string sName)
		{
			string value;
			if (EnumHelperI16<TEnum>.s_DescriptionsByName.TryGetValue(sName, out value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// On a miss this calls Enum.GetName, which gives null for a value with no declared name.
		/// That null is cached and returned from the map on later calls.
		/// </summary>
		public static string GetName(TEnum value)
		{
			string value2;
			if (EnumHelperI16<TEnum>.s_NamesByValues.TryGetValue(value, out value2))
			{
				return value2;
			}
			value2 = Enum.GetName(EnumHelperI16<TEnum>.s_EnumType, value);
			EnumHelperI16<TEnum>.s_NamesByValues.Add(value, value2);
			if (value2 != null)
			{
				EnumHelperI16<TEnum>.s_ValuesByNames.Add(value2, value);
			}
			return value2;
		}

		/// <summary>
		/// Uses its own cache, separate from GetName(TEnum), so names that Parse records for
		/// undeclared values are not seen here.
		/// </summary>
		public static string GetName(short underlyingValue)
		{
			string value;
			if (EnumHelperI16<TEnum>.s_NamesByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			value = Enum.GetName(EnumHelperI16<TEnum>.s_EnumType, underlyingValue);
			EnumHelperI16<TEnum>.s_NamesByUnderlying.Add(underlyingValue, value);
			return value;
		}

		/// <summary>
		/// For a value with no declared name, joins the names of its single flags with ", ".
		/// Example: with A = 1, B = 2 and C = 4 declared, 6 splits into 2 and 4 and yields the
		/// names of B and C. A value that cannot be split keeps the null left by the failed
		/// TryGetValue, and that null is cached.
		/// </summary>
		public static string GetNameFromValid(short underlyingValue)
		{
			string name = EnumHelperI16<TEnum>.GetName(underlyingValue);
			if (name == null)
			{
				if (EnumHelperI16<TEnum>.s_NameByValidUnderlying.TryGetValue(underlyingValue, out name))
				{
					return name;
				}
				short[] array;
				EnumHelperI16<TEnum>.GetFlags(underlyingValue, out array);
				if (array.Length != 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// Each entry is a declared single value, so these recursive calls end at
					// GetName.
					name = EnumHelperI16<TEnum>.GetNameFromValid(array[0]);
					stringBuilder.Append(name);
					for (int i = 1; i < array.Length; i++)
					{
						stringBuilder.Append(", ");
						stringBuilder.Append(EnumHelperI16<TEnum>.GetNameFromValid(array[i]));
					}
					name = stringBuilder.ToString();
				}
				EnumHelperI16<TEnum>.s_NameByValidUnderlying.Add(underlyingValue, name);
				return name;
			}
			return name;
		}

		/// <summary>
		/// An invalid value yields an empty array. Otherwise each single flag whose bits all lie in
		/// the value is listed, in s_SingleFlagUnderlyingValues order. A declared zero is valid but
		/// contains no single flag, so it also yields an empty array.
		/// </summary>
		private static short[] GetFlags_Raw(short underlyingValue)
		{
			if (!EnumHelperI16<TEnum>.IsValid(underlyingValue))
			{
				return new short[0];
			}
			List<short> list = new List<short>(EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues.Length + 1);
			for (int i = 0; i < EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues.Length; i++)
			{
				short flag = EnumHelperI16<TEnum>.s_SingleFlagUnderlyingValues[i];
				if ((underlyingValue & flag) == flag)
				{
					list.Add(flag);
				}
			}
			short[] array = new short[list.Count];
			list.CopyTo(array);
			return array;
		}

		private static TEnum[] UnderlyingArrayToValueArray(short[] array)
		{
			TEnum[] result = new TEnum[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				result[i] = EnumHelperI16<TEnum>.ToObject(array[i]);
			}
			return result;
		}

		/// <summary>
		/// Returns the cached array itself. Every path that fills one flag map also fills the other
		/// under the same key, so the out overload can check only the short map.
		/// </summary>
		public static TEnum[] GetFlags(short underlyingValue)
		{
			TEnum[] value;
			if (EnumHelperI16<TEnum>.s_ValueFlagsByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			short[] flags_Raw = EnumHelperI16<TEnum>.GetFlags_Raw(underlyingValue);
			EnumHelperI16<TEnum>.s_UnderlyingFlagsByUnderlying.Add(underlyingValue, flags_Raw);
			value = EnumHelperI16<TEnum>.UnderlyingArrayToValueArray(flags_Raw);
			EnumHelperI16<TEnum>.s_ValueFlagsByUnderlying.Add(underlyingValue, value);
			return value;
		}

		public static void GetFlags(short underlyingValue, out short[] array)
		{
			if (!EnumHelperI16<TEnum>.s_UnderlyingFlagsByUnderlying.TryGetValue(underlyingValue, out array))
			{
				array = EnumHelperI16<TEnum>.GetFlags_Raw(underlyingValue);
				EnumHelperI16<TEnum>.s_UnderlyingFlagsByUnderlying.Add(underlyingValue, array);
				TEnum[] value = EnumHelperI16<TEnum>.UnderlyingArrayToValueArray(array);
				EnumHelperI16<TEnum>.s_ValueFlagsByUnderlying.Add(underlyingValue, value);
			}
		}

		public static string Format(TEnum value, string sFormat)
		{
			return Enum.Format(EnumHelperI16<TEnum>.s_EnumType, value, sFormat);
		}

		/// <summary>
		/// An undeclared value added here does not become declared, because IsDefined reads the
		/// description maps.
		/// </summary>
		public static TEnum ToObject(short underlyingValue)
		{
			TEnum value;
			if (EnumHelperI16<TEnum>.s_ValuesByUnderlying.TryGetValue(underlyingValue, out value))
			{
				return value;
			}
			value = (TEnum)Enum.ToObject(EnumHelperI16<TEnum>.s_EnumType, underlyingValue);
			EnumHelperI16<TEnum>.s_ValuesByUnderlying.Add(underlyingValue, value);
			return value;
		}
	}
}
