/*
 * Holds one shared instance of each byte comparison rule and hands it out through a static
 * read-only property, so callers pass values such as ByteConditions.IsLessThan into Verify.That
 * instead of creating rule objects. Each nested private class implements one of the
 * IValidationCondition interfaces. Its Test method returns quietly when the byte satisfies the
 * rule and throws otherwise. The exception is an ArgumentException or an
 * ArgumentOutOfRangeException, and its text names the checked value and any limits through the id
 * strings Test receives. The rule classes keep no fields, so all callers can share the single
 * instances without coordination.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// Only the static properties are public. Outside code sees the private rule types only through
    /// the IValidationCondition interfaces, which take one, two or three byte type arguments
    /// depending on how many values the rule compares.
    /// </summary>
    internal class ByteConditions
    {
        /// <summary>
        /// Static field initializers run once, before the class is first used. After that, every
        /// read of IsNonZero returns this same object.
        /// </summary>
        private static NonZeroCondition nonZero = new NonZeroCondition();
        public static IValidationCondition<byte> IsNonZero
        {
            get
            {
                return ByteConditions.nonZero;
            }
        }

        private static NegativeCondition negative = new NegativeCondition();
        public static IValidationCondition<byte> IsNegative
        {
            get
            {
                return ByteConditions.negative;
            }
        }

        private static NonNegativeCondition nonNegative = new NonNegativeCondition();
        public static IValidationCondition<byte> IsNonNegative
        {
            get
            {
                return ByteConditions.nonNegative;
            }
        }

        private static PositiveCondition positive = new PositiveCondition();
        public static IValidationCondition<byte> IsPositive
        {
            get
            {
                return ByteConditions.positive;
            }
        }

        /// <summary>
        /// The two-argument rules start here. Each compares the tested byte with one other byte,
        /// and both values arrive with their own id so a failure message can name both.
        /// </summary>
        private static EqualToCondition equalTo = new EqualToCondition();
        public static IValidationCondition<byte, byte> IsEqualTo
        {
            get
            {
                return ByteConditions.equalTo;
            }
        }

        private static NotEqualToCondition notEqualTo = new NotEqualToCondition();
        public static IValidationCondition<byte, byte> IsNotEqualTo
        {
            get
            {
                return ByteConditions.notEqualTo;
            }
        }

        private static LessThanCondition lessThan = new LessThanCondition();
        public static IValidationCondition<byte, byte> IsLessThan
        {
            get
            {
                return ByteConditions.lessThan;
            }
        }

        private static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        public static IValidationCondition<byte, byte> IsLessThanOrEqualTo
        {
            get
            {
                return ByteConditions.lessThanOrEqualTo;
            }
        }

        private static GreaterThanCondition greaterThan = new GreaterThanCondition();
        public static IValidationCondition<byte, byte> IsGreaterThan
        {
            get
            {
                return ByteConditions.greaterThan;
            }
        }

        private static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        public static IValidationCondition<byte, byte> IsGreaterThanOrEqualTo
        {
            get
            {
                return ByteConditions.greaterThanOrEqualTo;
            }
        }

        /// <summary>
        /// The range rules take two limits, each with its own id. In this interface shape, the
        /// first type argument is the tested value and the next two are the limits.
        /// </summary>
        private static InRangeCondition inRange = new InRangeCondition();
        public static IValidationCondition<byte, byte, byte> IsInRange
        {
            get
            {
                return ByteConditions.inRange;
            }
        }

        private static NotInRangeCondition notInRange = new NotInRangeCondition();
        public static IValidationCondition<byte, byte, byte> IsNotInRange
        {
            get
            {
                return ByteConditions.notInRange;
            }
        }

        private static EvenCondition even = new EvenCondition();
        public static IValidationCondition<byte> IsEven
        {
            get
            {
                return ByteConditions.even;
            }
        }

        private static OddCondition odd = new OddCondition();
        public static IValidationCondition<byte> IsOdd
        {
            get
            {
                return ByteConditions.odd;
            }
        }

        private class NonZeroCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                if (value == 0) {
                    // Only the id is formatted into the text, because a failure here means the
                    // value can only be zero.
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }

        private class NegativeCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                if (value >= 0) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        private class NonNegativeCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        private class PositiveCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                // For a byte, value <= 0 holds only at zero. This rule therefore rejects exactly
                // the inputs IsNonZero rejects, with a different message.
                if (value <= 0) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        private class EqualToCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                // Equality failures raise ArgumentException, while the ordering rules below raise
                // ArgumentOutOfRangeException. For example, value 3 with param 4 fails here and
                // the message carries both ids and both numbers.
                if (value != param) {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class NotEqualToCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                if (value == param) {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class LessThanCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                // The comparison is strict, so an equal value fails. With param 5, a value of 5
                // throws and a value of 4 passes.
                if (value >= param) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class LessThanOrEqualToCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                // Equality is allowed here. With param 5, a value of 5 passes and 6 throws.
                if (value > param) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class GreaterThanCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                // The comparison is strict. A byte can never exceed 255, so a param of 255 makes
                // every value fail.
                if (value <= param) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class GreaterThanOrEqualToCondition : IValidationCondition<byte, byte>
        {
            public void Test(byte value, string id, byte param, string p_id)
            {
                // Equality passes. A param of 0 therefore accepts every byte.
                if (value < param) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        private class InRangeCondition : IValidationCondition<byte, byte, byte>
        {
            public void Test(byte value, string id, byte p1, string p1_id, byte p2, string p2_id)
            {
                // Both ends are inclusive. With p1 = 10 and p2 = 20, the values 10 and 20 pass and
                // 9 or 21 throw. If p1 is greater than p2, for example [20, 10], no byte can pass.
                if (p1 > value || value > p2) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        private class NotInRangeCondition : IValidationCondition<byte, byte, byte>
        {
            public void Test(byte value, string id, byte p1, string p1_id, byte p2, string p2_id)
            {
                // This is the exact complement of InRangeCondition. With [10, 20], the values 9
                // and 21 pass and 10 throws. If p1 is greater than p2, the condition is never
                // true, so nothing throws.
                if (p1 <= value && value <= p2) {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        private class EvenCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                // The remainder is 1 for odd bytes, for example 7 % 2 = 1, which throws. Zero
                // counts as even and passes.
                if (value % 2 != 0) {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }

        private class OddCondition : IValidationCondition<byte>
        {
            public void Test(byte value, string id)
            {
                // Zero gives 0 % 2 == 0, so it fails as even. A value of 255 gives remainder 1 and
                // passes.
                if (value % 2 == 0) {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }
    }
}
