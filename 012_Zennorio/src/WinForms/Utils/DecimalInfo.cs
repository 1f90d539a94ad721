/*
 * Reads a decimal's raw parts through decimal.GetBits to report its scale and sign, and rebuilds
 * it with a different number of decimal digits by scaling its 96-bit integer.
 */
using System;

namespace Zennorio.WinForms.Utils
{
	internal readonly struct DecimalInfo
	{
		internal const int MaxExponent = 28;

		internal readonly decimal Value;

		private readonly int[] bits;

		internal DecimalInfo(decimal value)
		{
			Value = value;
			bits = decimal.GetBits(value);
		}

		private int Flags => bits[3];

		/// <summary>
		/// Bits 16 to 22 of the flags word hold the scale; 1.50m has raw integer 150 and exponent
		/// 2.
		/// </summary>
		internal byte Exponent => (byte)((Flags & 0b_1111111_00000000_00000000) >> 16);

		internal bool IsNegative => (Flags & 0b_1_0000000_00000000_00000000_00000000) != 0;

		internal int GetNumDecimalDigits(bool includeTrailingZeroes)
		{
			if (includeTrailingZeroes)
				return Exponent;

			// Counts significant fraction digits by shifting one digit left and dropping the
			// integer part each round: for 1.50 the fraction 0.50 becomes 5.0, then 0, giving 1.
			decimal fractionalPart = Math.Abs(Value);
			fractionalPart -= Math.Truncate(fractionalPart);

			int digits = 0;
			while (fractionalPart > 0)
			{
				fractionalPart *= 10;
				fractionalPart -= Math.Truncate(fractionalPart);

				++digits;
			}
			return digits;
		}

		private decimal GetRawInteger() => new decimal(bits[0], bits[1], bits[2], IsNegative, 0);

		internal decimal WithDecimalDigitCount(byte decimalDigits, bool addMissingDigits)
		{
			if (decimalDigits > MaxExponent)
				throw new ArgumentOutOfRangeException(nameof(decimalDigits));

			// For 1.50 with 1 digit, the raw 150 becomes 15 at scale 1, giving 1.5. With 3 digits
			// and addMissingDigits it becomes 1500 at scale 3, giving 1.500; without
			// addMissingDigits the scale stays 2.
			decimal result = Math.Abs(GetRawInteger());
			int currentNumDecimalDigits = GetNumDecimalDigits(true);

			for (; currentNumDecimalDigits > decimalDigits; --currentNumDecimalDigits)
			{
				// This is a bit iffy logic, but if you divide a whole number n times by 10 and then truncate it'll
				// be equivalent to having moved the decimal point n places.

				result = Math.Truncate(result / 10);
			}
			if (addMissingDigits)
				for (; currentNumDecimalDigits < decimalDigits; ++currentNumDecimalDigits)
				{
					result *= 10;
				}

			int[] resultBits = decimal.GetBits(result);

			return new decimal(resultBits[0],
				resultBits[1],
				resultBits[2],
				IsNegative, checked((byte)currentNumDecimalDigits));
		}
	}
}
