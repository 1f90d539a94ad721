/*
 * Groups static predicates by value type: doubles, nullable doubles and ints. Regular means
 * neither NaN nor infinite, and Positive and NonNegative also require Regular for doubles. The
 * nullable checks require a value and then defer to the Double group.
 */
using System;

namespace Zennorio.DataFlow
{
	public static class Validators
	{
		/// <summary>
		/// Inside Validators, the name Double refers to the nested class, not System.Double.
		/// </summary>
		public static class NotNullDouble
		{
			public static bool HasValue(double? d)
			{
				return d.HasValue;
			}

			public static bool Regular(double? d)
			{
				return HasValue(d) && Double.Regular(d.Value);
			}

			public static bool Positive(double? d)
			{
				return HasValue(d) && Double.Positive(d.Value);
			}

			public static bool NonNegative(double? d)
			{
				return HasValue(d) && Double.NonNegative(d.Value);
			}

			public static Predicate<double?> InRange(double min, double max)
			{
				return d => HasValue(d) && Double.InRange(min, max)(d.Value);
			}

		}
		public static class Double
		{
			public static bool Regular(double d)
			{
				return !double.IsNaN(d) && !double.IsInfinity(d);
			}

			public static bool Positive(double d)
			{
				return Regular(d) && d > 0;
			}

			public static bool NonNegative(double d)
			{
				return Regular(d) && d >= 0;
			}

			/// <summary>
			/// Both bounds are inclusive and are not checked for Regular. NaN fails both
			/// comparisons and is rejected, and a min greater than max rejects everything.
			/// </summary>
			public static Predicate<double> InRange(double min, double max)
			{
				return d => min <= d && d <= max;
			}
		}

		public static class Int32
		{
			public static bool Positive(int i)
			{
				return i > 0;
			}

			public static bool NonNegative(int i)
			{
				return i >= 0;
			}

			public static Predicate<int> InRange(int min, int max)
			{
				return i => min <= i && i <= max;
			}
		}
    }
}
