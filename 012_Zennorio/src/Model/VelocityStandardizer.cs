/*
 * Linearly rescales a velocity so that LowBound maps to 0 and HighBound maps to 1, with value
 * equality based on the two bounds.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.Model
{
    public class VelocityStandardizer : IValueStandardizer, IEquatable<VelocityStandardizer>
    {
        public VelocityStandardizer(double low, double high)
        {
            Ensure.IsLessThanOrEqualTo(low, nameof(low), high, nameof(high));
            LowBound = low;
            HighBound = high;
        }

        public double LowBound { get; }
        public double HighBound { get; }

        public double Standardize(double velocity)
        {
            // Equal bounds would divide by zero, so every input maps to 0 instead. Example: bounds
            // 1000 and 3000 map 2500 to 0.75, and values outside the range fall outside 0 to 1.
            if (LowBound == HighBound)
            {
                return 0.0;
            }
            else
            {
                return (velocity - LowBound) / (HighBound - LowBound);
            }
        }

        public bool Equals(VelocityStandardizer other)
        {
            return other != null && HighBound == other.HighBound && LowBound == other.LowBound;
        }

        public static bool Equals(VelocityStandardizer left, VelocityStandardizer right)
        {
            return (left == right) || (left != null && left.Equals(right));
        }
    }
}
