/*
 * Supplies the same set of rules for long values: sign, equality, ordering, inclusive ranges and
 * parity. Each rule is a private nested class whose Test returns when the rule holds and throws
 * otherwise. A single shared instance of each class sits in a static field and is exposed as an
 * IValidationCondition of long, so callers choose the rule by property and pass the value, its id
 * and any operands with their ids. Failure text always carries the ids and, apart from the zero
 * check, the values involved. Order and sign failures use ArgumentOutOfRangeException; equality
 * and parity failures use ArgumentException.
 */
namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal class Int64Conditions
    {
        /// <summary>
        /// The nested condition classes carry no state, so sharing one instance per rule across all
        /// callers has no effect on results.
        /// </summary>
        static NonZeroCondition nonZero = new NonZeroCondition();
        public static IValidationCondition<long> IsNonZero
        {
            get { return nonZero; }
        }

        static NegativeCondition negative = new NegativeCondition();
        public static IValidationCondition<long> IsNegative
        {
            get { return negative; }
        }

        static NonNegativeCondition nonNegative = new NonNegativeCondition();
        public static IValidationCondition<long> IsNonNegative
        {
            get { return nonNegative; }
        }

        static PositiveCondition positive = new PositiveCondition();
        public static IValidationCondition<long> IsPositive
        {
            get { return positive; }
        }

        /// <summary>
        /// Comparison rules receive the other operand as a long plus its id; an int argument widens
        /// to long implicitly at the call.
        /// </summary>
        static EqualToCondition equalTo = new EqualToCondition();
        public static IValidationCondition<long, long> IsEqualTo
        {
            get { return equalTo; }
        }

        static NotEqualToCondition notEqualTo = new NotEqualToCondition();
        public static IValidationCondition<long, long> IsNotEqualTo
        {
            get { return notEqualTo; }
        }

        static LessThanCondition lessThan = new LessThanCondition();
        public static IValidationCondition<long, long> IsLessThan
        {
            get { return lessThan; }
        }

        static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        public static IValidationCondition<long, long> IsLessThanOrEqualTo
        {
            get { return lessThanOrEqualTo; }
        }

        static GreaterThanCondition greaterThan = new GreaterThanCondition();
        public static IValidationCondition<long, long> IsGreaterThan
        {
            get { return greaterThan; }
        }

        static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        public static IValidationCondition<long, long> IsGreaterThanOrEqualTo
        {
            get { return greaterThanOrEqualTo; }
        }

        /// <summary>
        /// Range rules expect the lower bound first and the upper bound second; the order is not
        /// checked or corrected.
        /// </summary>
        static InRangeCondition inRange = new InRangeCondition();
        public static IValidationCondition<long, long, long> IsInRange
        {
            get { return inRange; }
        }

        static NotInRangeCondition notInRange = new NotInRangeCondition();
        public static IValidationCondition<long, long, long> IsNotInRange
        {
            get { return notInRange; }
        }

        static EvenCondition even = new EvenCondition();
        public static IValidationCondition<long> IsEven
        {
            get { return even; }
        }

        static OddCondition odd = new OddCondition();
        public static IValidationCondition<long> IsOdd
        {
            get { return odd; }
        }

        class NonZeroCondition : IValidationCondition<long>
        {
            /// <summary>
            /// The int literal 0 is widened to long for the comparison. The text omits the value
            /// because it can only be zero here.
            /// </summary>
            public void Test(long value, string id)
            {
                if (value == 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }

        class NegativeCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // Zero fails, since it is not negative: -1 passes, and both 0 and long.MaxValue
                // throw.
                if (value >= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        class NonNegativeCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // Zero and every positive value pass; long.MinValue throws.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        class PositiveCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // Unlike IsNonNegative, zero fails here: 0 throws, 1 passes.
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        class EqualToCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // Numeric equality on the full 64-bit values, so numbers that differ only in their
                // high bits, such as 1 and 4294967297, are unequal and throw.
                if (value != param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class NotEqualToCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // Throws only when both values are identical; the text includes both ids and both
                // values.
                if (value == param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // The comparison is strict: value 10 against param 10 throws, 9 passes.
                if (value >= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanOrEqualToCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // A value equal to param passes; 11 against 10 throws.
                if (value > param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // The comparison is strict: value 10 against param 10 throws, 11 passes.
                if (value <= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanOrEqualToCondition : IValidationCondition<long, long>
        {
            public void Test(long value, string id, long param, string p_id)
            {
                // A value equal to param passes; 9 against 10 throws.
                if (value < param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class InRangeCondition : IValidationCondition<long, long, long>
        {
            public void Test(long value, string id, long p1, string p1_id, long p2, string p2_id)
            {
                // The range is inclusive at both ends, so with p1 = -5 and p2 = 5, values -5 and 5
                // pass and 6 throws. If p1 exceeds p2, the condition is true for every value, so
                // all values throw.
                if (p1 > value || value > p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class NotInRangeCondition : IValidationCondition<long, long, long>
        {
            public void Test(long value, string id, long p1, string p1_id, long p2, string p2_id)
            {
                // This throws exactly when InRange would pass: for [-5, 5], value 0 throws and -6
                // passes. With p1 above p2, the test can never be true, so nothing throws.
                if (p1 <= value && value <= p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class EvenCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // The remainder takes the sign of the dividend, so -7 % 2 is -1; comparing with
                // zero classifies negatives correctly. long.MinValue % 2 is 0, so it counts as
                // even and passes.
                if (value % 2 != 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }

        class OddCondition : IValidationCondition<long>
        {
            public void Test(long value, string id)
            {
                // A remainder of either 1 or -1 means odd and passes; 0 and long.MinValue both
                // give 0 and throw.
                if (value % 2 == 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }
    }
}
