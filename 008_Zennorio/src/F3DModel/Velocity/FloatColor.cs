/*
 * Holds a color as four float channels, each between 0 and 1. It converts to and from eight hex
 * digits in R, G, B, A order, using 255 as the full-scale value in both directions.
 */
using Mechanical.Conditions;
using System;
using System.Globalization;
using static Mechanical.Conditions.Ensure;

namespace Zennorio.F3DModel.Velocity
{
	public struct FloatColor
	{
		public static readonly FloatColor Black = FloatColor.FromRGBA(0.0f, 0.0f, 0.0f, 1.0f);
		public static readonly FloatColor White = FloatColor.FromRGBA(1.0f, 1.0f, 1.0f, 1.0f);
		public static readonly FloatColor Red = FloatColor.FromRGBA(1.0f, 0.0f, 0.0f, 1.0f);
		public static readonly FloatColor Green = FloatColor.FromRGBA(0.0f, 1.0f, 0.0f, 1.0f);
		public static readonly FloatColor Blue = FloatColor.FromRGBA(0.0f, 0.0f, 1.0f, 1.0f);

		public readonly float R;
		public readonly float G;
		public readonly float B;
		public readonly float A;

		/// <summary>
		/// Private, so every value goes through this range check; any channel below 0 or above 1
		/// throws.
		/// </summary>
		FloatColor(float r, float g, float b, float a)
		{
			if (r < 0.0f || r > 1.0f ||
				g < 0.0f || g > 1.0f ||
				b < 0.0f || b > 1.0f ||
				a < 0.0f || a > 1.0f)
				throw new ArgumentOutOfRangeException().Store("r", r).Store("g", g).Store("b", b).Store("a", a);

			R = r;
			G = g;
			B = b;
			A = a;
		}

		public static FloatColor FromRGBA(float r, float g, float b, float a)
		{
			return new FloatColor(r, g, b, a);
		}

		public static FloatColor FromString(string hexadec_string)
		{
			// Only eight-character strings are accepted, two hex digits per channel.
			That(hexadec_string.Length).Equal(8);

			return new FloatColor(
				ParseHexadec(hexadec_string.Substring(0, 2)),
				ParseHexadec(hexadec_string.Substring(2, 2)),
				ParseHexadec(hexadec_string.Substring(4, 2)),
				ParseHexadec(hexadec_string.Substring(6, 2)));
		}

		static float ParseHexadec(string str)
		{
			int parsed;
			if (!(int.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out parsed)))
				throw new FormatException("Invalid color code.").Store("str", str);

			// Two hex digits give 0 to 255, so the result stays within 0 to 1; for example, "80"
			// is 128 and gives about 0.502.
			return parsed / 255.0f;
		}

		public override string ToString()
		{
			// Scales each channel back to 0–255 and rounds, so 0.502 becomes 128 and prints as
			// "80", matching what FromString read.
			return
				((int)(Math.Round(R * 255.0f))).ToString("X2") +
				((int)(Math.Round(G * 255.0f))).ToString("X2") +
				((int)(Math.Round(B * 255.0f))).ToString("X2") +
				((int)(Math.Round(A * 255.0f))).ToString("X2");
		}
	}
}
