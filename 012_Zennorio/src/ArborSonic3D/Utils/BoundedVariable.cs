using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    ///     The out of range policy that may be applied to the value whenever one attempts to set it.
    /// </summary>
    public enum OutOfRangePolicy
    {
        /// <summary>
        ///     Any value set that is out-of-range is silently ignored.
        /// </summary>
        [PortedWithModifications]
        Ignore,

        /// <summary>
        ///     An exception is thrown when attempting to set a value which is out of range.
        /// </summary>
        ThrowException,

        /// <summary>
        ///     Any value set that is out-of-range will set the value to either the high or low bound it exceeds.
        /// </summary>
        TakeBoundery,

        /// <summary>
        ///     Any value set that is out-of-range will wrap around in a circular manner; adding the difference of the low and
        ///     high bounds.
        /// </summary>
        ContinueCircular
    }

    /// <summary>
    ///     Designed to emulate a variable with high and low bounds, this class stores a decimal value and handles all the logic
    ///     for a pre-set out of range policy.
    /// </summary>
    public class BoundedVariable
    {
        /// <summary>
        /// Starts at zero, even when zero lies outside the bounds, because the constructor never
        /// assigns through the Value setter.
        /// </summary>
        private decimal value = 0;

        /// <summary>
        ///     Creates the bounded variable object with the specified bounds and out of range policy.
        /// </summary>
        /// <param name="low_bound">The low bound.</param>
        /// <param name="high_bound">The high bound.</param>
        /// <param name="policy">The policy.</param>
        public BoundedVariable(decimal low_bound, decimal high_bound, OutOfRangePolicy policy)
        {
            // Equal bounds are allowed, which gives a range of one value.
            Ensure.IsGreaterThanOrEqualTo(high_bound, "high_bound", low_bound, "low_bound");
            LowBound = low_bound;
            HighBound = high_bound;
            Policy = policy;
        }

        /// <summary>
        /// The doubles are cast to decimal, so a NaN, an infinity, or a magnitude beyond the
        /// decimal range throws OverflowException.
        /// </summary>
        [PortedWithModifications]
        public BoundedVariable(double low_bound, double high_bound, OutOfRangePolicy policy)
            :
            this((decimal)low_bound, (decimal)high_bound, policy)
        {
        }

        public OutOfRangePolicy Policy
        {
            get;
            set;
        }

        /// <summary>
        /// The bounds can be changed after construction without being checked against each other,
        /// and the stored value is not re-clamped when they change.
        /// </summary>
        public decimal LowBound
        {
            get;
            set;
        }

        public decimal HighBound
        {
            get;
            set;
        }

        public decimal Value
        {
            get => value;

            set
            {
                // The policy is applied on every assignment. Both bounds are inclusive under every
                // policy.
                switch (Policy)
                {
                    case OutOfRangePolicy.Ignore:
                        {
                            // Out-of-range input is dropped silently and the previous value stays.
                            if (LowBound <= value && HighBound >= value)
                                this.value = value;
                            break;
                        }

                    case OutOfRangePolicy.ThrowException:
                        {
                            if (LowBound > value || HighBound < value)
                                throw new ArgumentOutOfRangeException(typeof(BoundedVariable).Name);

                            this.value = value;
                            break;
                        }

                    case OutOfRangePolicy.TakeBoundery:
                        {
                            if (LowBound > value)
                                this.value = LowBound;
                            else if (HighBound < value)
                                this.value = HighBound;
                            else this.value = value;
                            break;
                        }

                    case OutOfRangePolicy.ContinueCircular:
                        {
                            // Shifts by whole periods of (High - Low). For example, with bounds
                            // 0..10, the value 23 becomes 13 and then 3, and -4 becomes 6. If High
                            // equals Low the period is zero, so the value is set to that single
                            // bound.
                            this.value = value;
                            if (HighBound == LowBound)
                                this.value = LowBound;
                            while (LowBound > this.value)
                                this.value += (HighBound - LowBound);
                            while (HighBound < this.value)
                                this.value -= (HighBound - LowBound);
                            break;
                        }

                    default:
                        {
                            // Reached only for a Policy that is cast from an integer not defined
                            // in the enum.
                            throw new NotImplementedException(StringHelper.FormatInvariant(
                                "{0} doesn't support Policy={1}.", typeof(BoundedVariable).Name, Policy));
                        }
                }
            }
        }

        [PortedWithModifications]
        public double AsDouble
        {
            get => (double)Value;

            set => Value = (decimal)value;
        }

        /// <summary>
        /// Casting decimal to int truncates toward zero and throws OverflowException outside the
        /// int range.
        /// </summary>
        [PortedWithModifications]
        public static explicit operator int(BoundedVariable var) => (int)var.Value;

        [PortedWithModifications]
        public static explicit operator double(BoundedVariable var) => (double)var.Value;
    }
}
