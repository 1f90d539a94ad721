using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// This class contains conditions which are only and exclusively intended to be used for Int16s.
    /// </summary>
    class Int16Conditions
    {
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is non-zero.
        /// </summary>
        public static IValidationCondition<short> IsNonZero
        {
            get
            {
                return s_nonZero;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is negative.
        /// </summary>
        public static IValidationCondition<short> IsNegative
        {
            get
            {
                return s_negative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is non-negative.
        /// </summary>
        public static IValidationCondition<short> IsNonNegative
        {
            get
            {
                return s_nonNegative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is positive.
        /// </summary>
        public static IValidationCondition<short> IsPositive
        {
            get
            {
                return s_positive;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 equals a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsEqualTo
        {
            get
            {
                return s_equalTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 does not equal a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsNotEqualTo
        {
            get
            {
                return s_notEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is less than a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsLessThan
        {
            get
            {
                return s_lessThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is less than nor equal to a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsLessThanOrEqualTo
        {
            get
            {
                return s_lessThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is greater than a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsGreaterThan
        {
            get
            {
                return s_greaterThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is greater than or equal to a given value.
        /// </summary>
        public static IValidationCondition<short, short> IsGreaterThanOrEqualTo
        {
            get
            {
                return s_greaterThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<short, short, short> IsInRange
        {
            get
            {
                return s_inRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is not in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<short, short, short> IsNotInRange
        {
            get
            {
                return s_notInRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is even.
        /// </summary>
        public static IValidationCondition<short> IsEven
        {
            get
            {
                return s_even;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Int16 is odd.
        /// </summary>
        public static IValidationCondition<short> IsOdd
        {
            get
            {
                return s_odd;
            }
        }

        /// <summary>
        /// These instances hold no state, so one shared instance per condition serves every caller.
        /// </summary>
        private static NonZeroCondition s_nonZero = new NonZeroCondition();
        private static NegativeCondition s_negative = new NegativeCondition();
        private static NonNegativeCondition s_nonNegative = new NonNegativeCondition();
        private static PositiveCondition s_positive = new PositiveCondition();
        private static EqualToCondition s_equalTo = new EqualToCondition();
        private static NotEqualToCondition s_notEqualTo = new NotEqualToCondition();
        private static LessThanCondition s_lessThan = new LessThanCondition();
        private static LessThanOrEqualToCondition s_lessThanOrEqualTo = new LessThanOrEqualToCondition();
        private static GreaterThanCondition s_greaterThan = new GreaterThanCondition();
        private static GreaterThanOrEqualToCondition s_greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        private static InRangeCondition s_inRange = new InRangeCondition();
        private static NotInRangeCondition s_notInRange = new NotInRangeCondition();
        private static EvenCondition s_even = new EvenCondition();
        private static OddCondition s_odd = new OddCondition();

        private class NonZeroCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }
        private class NegativeCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                // Zero counts as non-negative and fails this check.
                if (value >= 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }
        private class NonNegativeCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }
        private class PositiveCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                // Zero fails here and short.MaxValue passes.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }
        private class EqualToCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                // short values compare exactly, unlike the double conditions, so there is no
                // tolerance variant and no NaN case.
                if (value != param)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class NotEqualToCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                if (value == param)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class LessThanCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                if (value >= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class LessThanOrEqualToCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                if (value > param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class GreaterThanCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class GreaterThanOrEqualToCondition : IValidationCondition<short, short>
        {
            public void Test(short value, string id, short param, string p_id)
            {
                if (value < param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class InRangeCondition : IValidationCondition<short, short, short>
        {
            public void Test(short value, string id, short p1, string p1_id, short p2, string p2_id)
            {
                // The range is closed, so p1 and p2 themselves pass. If p1 > p2, every value
                // fails.
                if (p1 > value || value > p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!",
                        id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        private class NotInRangeCondition : IValidationCondition<short, short, short>
        {
            public void Test(short value, string id, short p1, string p1_id, short p2, string p2_id)
            {
                // Both ends count as inside. If p1 > p2, this check never throws.
                if (p1 <= value && value <= p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!",
                        id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        private class EvenCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                // C# remainder keeps the sign of the dividend, so -3 % 2 is -1. Testing != 0
                // rather than == 1 keeps negative odd numbers failing.
                if (value % 2 != 0)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }
        private class OddCondition : IValidationCondition<short>
        {
            public void Test(short value, string id)
            {
                // Testing == 0 rather than == 1 is needed because negative odd values give a
                // remainder of -1. Zero counts as even and fails.
                if (value % 2 == 0)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }
    }
}
