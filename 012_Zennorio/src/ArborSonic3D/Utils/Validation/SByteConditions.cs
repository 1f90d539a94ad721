/*
 * Supplies sign, equality, ordering, inclusive-range and parity checks for sbyte values, whose
 * range is -128 to 127. Each rule is a private nested class with a Test method that returns when
 * the rule holds and throws otherwise. One shared instance of each sits in a static field and is
 * handed out as an IValidationCondition of sbyte. Callers select a rule by property, then pass the
 * value, its id and any operands with their ids. The arithmetic in these checks promotes sbyte
 * operands to int before comparing or taking a remainder, so no result can wrap.
 */
namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal class SByteConditions
    {
        /// <summary>
        /// No condition class holds state, so one instance per rule, created on first use of the
        /// type, is shared by every call.
        /// </summary>
        static NonZeroCondition nonZero = new NonZeroCondition();
        public static IValidationCondition<sbyte> IsNonZero
        {
            get { return nonZero; }
        }

        static NegativeCondition negative = new NegativeCondition();
        public static IValidationCondition<sbyte> IsNegative
        {
            get { return negative; }
        }

        static NonNegativeCondition nonNegative = new NonNegativeCondition();
        public static IValidationCondition<sbyte> IsNonNegative
        {
            get { return nonNegative; }
        }

        static PositiveCondition positive = new PositiveCondition();
        public static IValidationCondition<sbyte> IsPositive
        {
            get { return positive; }
        }

        /// <summary>
        /// Operands are typed sbyte, so a caller passing an int must cast it, and only values from
        /// -128 to 127 fit.
        /// </summary>
        static EqualToCondition equalTo = new EqualToCondition();
        public static IValidationCondition<sbyte, sbyte> IsEqualTo
        {
            get { return equalTo; }
        }

        static NotEqualToCondition notEqualTo = new NotEqualToCondition();
        public static IValidationCondition<sbyte, sbyte> IsNotEqualTo
        {
            get { return notEqualTo; }
        }

        static LessThanCondition lessThan = new LessThanCondition();
        public static IValidationCondition<sbyte, sbyte> IsLessThan
        {
            get { return lessThan; }
        }

        static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        public static IValidationCondition<sbyte, sbyte> IsLessThanOrEqualTo
        {
            get { return lessThanOrEqualTo; }
        }

        static GreaterThanCondition greaterThan = new GreaterThanCondition();
        public static IValidationCondition<sbyte, sbyte> IsGreaterThan
        {
            get { return greaterThan; }
        }

        static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        public static IValidationCondition<sbyte, sbyte> IsGreaterThanOrEqualTo
        {
            get { return greaterThanOrEqualTo; }
        }

        /// <summary>
        /// Both bounds are sbyte as well; the lower bound comes first and the two are never
        /// swapped.
        /// </summary>
        static InRangeCondition inRange = new InRangeCondition();
        public static IValidationCondition<sbyte, sbyte, sbyte> IsInRange
        {
            get { return inRange; }
        }

        static NotInRangeCondition notInRange = new NotInRangeCondition();
        public static IValidationCondition<sbyte, sbyte, sbyte> IsNotInRange
        {
            get { return notInRange; }
        }

        static EvenCondition even = new EvenCondition();
        public static IValidationCondition<sbyte> IsEven
        {
            get { return even; }
        }

        static OddCondition odd = new OddCondition();
        public static IValidationCondition<sbyte> IsOdd
        {
            get { return odd; }
        }

        class NonZeroCondition : IValidationCondition<sbyte>
        {
            /// <summary>
            /// The sbyte value is promoted to int for the comparison with the literal 0. The text
            /// has no value slot, since the value is zero whenever this throws.
            /// </summary>
            public void Test(sbyte value, string id)
            {
                if (value == 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }

        class NegativeCondition : IValidationCondition<sbyte>
        {
            public void Test(sbyte value, string id)
            {
                // Zero fails because it is not negative: -128 and -1 pass, while 0 throws.
                if (value >= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        class NonNegativeCondition : IValidationCondition<sbyte>
        {
            public void Test(sbyte value, string id)
            {
                // Zero passes; any value from -128 to -1 throws.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        class PositiveCondition : IValidationCondition<sbyte>
        {
            public void Test(sbyte value, string id)
            {
                // Zero fails here, unlike in IsNonNegative: 0 throws and 1 through 127 pass.
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        class EqualToCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // Both operands are promoted to int and compared numerically; failure text shows
                // both ids and values, which string.Format prints as decimal numbers.
                if (value != param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class NotEqualToCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // Throws only on an exact match, e.g. -1 against -1.
                if (value == param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // The comparison is strict: 5 against 5 throws and 4 passes. With param -128, no
                // sbyte value can pass.
                if (value >= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanOrEqualToCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // A value equal to param passes; with param 127, every sbyte value passes.
                if (value > param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // The comparison is strict: 5 against 5 throws and 6 passes. With param 127, no
                // sbyte value can pass.
                if (value <= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanOrEqualToCondition : IValidationCondition<sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte param, string p_id)
            {
                // A value equal to param passes; with param -128, every sbyte value passes.
                if (value < param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class InRangeCondition : IValidationCondition<sbyte, sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id)
            {
                // The range is inclusive: for p1 = 0 and p2 = 100, values 0 and 100 pass and -1
                // throws. If p1 exceeds p2, every value throws; for example, p1 = 10, p2 = 0 and
                // value 5 throws because 10 > 5.
                if (p1 > value || value > p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class NotInRangeCondition : IValidationCondition<sbyte, sbyte, sbyte>
        {
            public void Test(sbyte value, string id, sbyte p1, string p1_id, sbyte p2, string p2_id)
            {
                // This throws exactly when InRange would pass: for [0, 100], value 100 throws and
                // 101 passes. If p1 exceeds p2, no value throws.
                if (p1 <= value && value <= p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class EvenCondition : IValidationCondition<sbyte>
        {
            public void Test(sbyte value, string id)
            {
                // The remainder is taken on the value promoted to int and keeps the dividend's
                // sign, so -5 % 2 is -1 and fails. Comparing with zero rather than one covers
                // negatives, and -128 % 2 is 0, so -128 counts as even.
                if (value % 2 != 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }

        class OddCondition : IValidationCondition<sbyte>
        {
            public void Test(sbyte value, string id)
            {
                // A remainder of 1 or -1 passes, so -5 and 127 are odd; 0 and -128 throw.
                if (value % 2 == 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }
    }
}
