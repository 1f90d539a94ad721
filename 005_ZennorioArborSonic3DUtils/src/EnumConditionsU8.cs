/*
 * Supplies reusable validation conditions for enums. Each condition passes its check to the
 * matching EnumHelperU8<TEnum> method and throws an ArgumentException carrying the caller's id
 * when that check fails. The static constructor creates one instance of each nested condition per
 * closed TEnum type, and the public properties hand out those shared instances, so every caller
 * for a given TEnum gets the same object. The conditions keep no state of their own. Four of them
 * test a TEnum value, while IsValid tests a raw byte.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
	public static class EnumConditionsU8<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible
	{
		private class IsDefinedCondition : IValidationCondition<TEnum>
		{
			public void Test(TEnum value, string id)
			{
				if (!EnumHelperU8<TEnum>.IsDefined(value))
				{
					// Builds a readable name for the rejected value from its byte form. A null
					// name becomes an empty string, and the message reports the id and that name
					// rather than the number itself.
					string nameFromValid = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
					throw new ArgumentException(string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})", id, (nameFromValid == null) ? string.Empty : nameFromValid));
				}
			}
		}

		/// <summary>
		/// This condition takes a raw byte instead of TEnum, so a number can be rejected before it
		/// is cast to the enum. Its message carries only the id.
		/// </summary>
		private class IsValidCondition : IValidationCondition<byte>
		{
			public void Test(byte value, string id)
			{
				if (!EnumHelperU8<TEnum>.IsValid(value))
				{
					throw new ArgumentException(string.Format("The enum value ({0}) is not valid!", id));
				}
			}
		}

		private class IsSingleFlagCondition : IValidationCondition<TEnum>
		{
			public void Test(TEnum value, string id)
			{
				if (!EnumHelperU8<TEnum>.IsSingleFlag(value))
				{
					string nameFromValid = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
					throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})", id, (nameFromValid == null) ? string.Empty : nameFromValid));
				}
			}
		}

		private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
		{
			public void Test(TEnum value, string id)
			{
				if (!EnumHelperU8<TEnum>.IsMultiFlagDefined(value))
				{
					string nameFromValid = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
					throw new ArgumentException(string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})", id, (nameFromValid == null) ? string.Empty : nameFromValid));
				}
			}
		}

		private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
		{
			public void Test(TEnum value, string id)
			{
				if (!EnumHelperU8<TEnum>.IsSingleFlagOrDefault(value))
				{
					string nameFromValid = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
					throw new ArgumentException(string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})", id, (nameFromValid == null) ? string.Empty : nameFromValid));
				}
			}
		}

		private static IsDefinedCondition isDefinedCondition;

		private static IsValidCondition isValidCondition;

		private static IsSingleFlagCondition isSingleFlagCondition;

		private static IsMultiFlagDefinedCondition isMultiFlagDefinedCondition;

		private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition;

		public static IValidationCondition<TEnum> IsDefined
		{
			get
			{
				return EnumConditionsU8<TEnum>.isDefinedCondition;
			}
		}

		public static IValidationCondition<byte> IsValid
		{
			get
			{
				return EnumConditionsU8<TEnum>.isValidCondition;
			}
		}

		public static IValidationCondition<TEnum> IsSingleFlag
		{
			get
			{
				return EnumConditionsU8<TEnum>.isSingleFlagCondition;
			}
		}

		public static IValidationCondition<TEnum> IsMultiFlagDefined
		{
			get
			{
				return EnumConditionsU8<TEnum>.isMultiFlagDefinedCondition;
			}
		}

		public static IValidationCondition<TEnum> IsSingleFlagOrDefault
		{
			get
			{
				return EnumConditionsU8<TEnum>.isSingleFlagOrDefaultCondition;
			}
		}

		/// <summary>
		/// The runtime runs this before any static member is first read, so the properties never
		/// hand out null.
		/// </summary>
		static EnumConditionsU8()
		{
			EnumConditionsU8<TEnum>.isDefinedCondition = new IsDefinedCondition();
			EnumConditionsU8<TEnum>.isValidCondition = new IsValidCondition();
			EnumConditionsU8<TEnum>.isSingleFlagCondition = new IsSingleFlagCondition();
			EnumConditionsU8<TEnum>.isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
			EnumConditionsU8<TEnum>.isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();
		}
	}
}
