/*
 * Supplies a fixed set of int checks, each a private nested class whose Test method returns
 * quietly when the value meets its rule and throws otherwise. Every check is created once in a
 * static field and handed out through a read-only property typed as an IValidationCondition
 * interface. Callers pick a rule by property and then call Test with the value and the name to
 * report. One-value rules take only the value and its id, comparison rules add a second operand
 * and its id, and range rules add a lower and an upper bound with their ids. Sign, order and range
 * failures throw ArgumentOutOfRangeException; equality and parity failures throw
 * ArgumentException.
 */
namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal class Int32Conditions
    {
        /// <summary>
        /// The condition classes keep no fields, so one instance, built when the type is first
        /// used, serves every caller. The same field-plus-property pattern repeats for each rule
        /// below.
        /// </summary>
        static NonZeroCondition nonZero = new NonZeroCondition();
        public static IValidationCondition<int> IsNonZero
        {
            get { return nonZero; }
        }

        static NegativeCondition negative = new NegativeCondition();
        public static IValidationCondition<int> IsNegative
        {
            get { return negative; }
        }

        static NonNegativeCondition nonNegative = new NonNegativeCondition();
        public static IValidationCondition<int> IsNonNegative
        {
            get { return nonNegative; }
        }

        static PositiveCondition positive = new PositiveCondition();
        public static IValidationCondition<int> IsPositive
        {
            get { return positive; }
        }

        /// <summary>
        /// Two-operand rules take the other operand together with its own id, so the failure text
        /// can name both sides and show both values.
        /// </summary>
        static EqualToCondition equalTo = new EqualToCondition();
        public static IValidationCondition<int, int> IsEqualTo
        {
            get { return equalTo; }
        }

        static NotEqualToCondition notEqualTo = new NotEqualToCondition();
        public static IValidationCondition<int, int> IsNotEqualTo
        {
            get { return notEqualTo; }
        }

        static LessThanCondition lessThan = new LessThanCondition();
        public static IValidationCondition<int, int> IsLessThan
        {
            get { return lessThan; }
        }

        static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        public static IValidationCondition<int, int> IsLessThanOrEqualTo
        {
            get { return lessThanOrEqualTo; }
        }

        static GreaterThanCondition greaterThan = new GreaterThanCondition();
        public static IValidationCondition<int, int> IsGreaterThan
        {
            get { return greaterThan; }
        }

        static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        public static IValidationCondition<int, int> IsGreaterThanOrEqualTo
        {
            get { return greaterThanOrEqualTo; }
        }

        /// <summary>
        /// Range rules take two bounds in a fixed order, lower first; see InRangeCondition for how
        /// they are applied.
        /// </summary>
        static InRangeCondition inRange = new InRangeCondition();
        public static IValidationCondition<int, int, int> IsInRange
        {
            get { return inRange; }
        }

        static NotInRangeCondition notInRange = new NotInRangeCondition();
        public static IValidationCondition<int, int, int> IsNotInRange
        {
            get { return notInRange; }
        }

        static EvenCondition even = new EvenCondition();
        public static IValidationCondition<int> IsEven
        {
            get { return even; }
        }

        static OddCondition odd = new OddCondition();
        public static IValidationCondition<int> IsOdd
        {
            get { return odd; }
        }

        class NonZeroCondition : IValidationCondition<int>
        {
            /// <summary>
            /// Only zero fails. The text names the id but not the value, since the value is always
            /// zero when this throws.
            /// </summary>
            public void Test(int value, string id)
            {
                if (value == 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }

        class NegativeCondition : IValidationCondition<int>
        {
            public void Test(int value, string id)
            {
                // Zero counts as non-negative and fails here: -1 passes, while 0 and 5 throw.
                if (value >= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        class NonNegativeCondition : IValidationCondition<int>
        {
            public void Test(int value, string id)
            {
                // Zero passes; only values below it throw, e.g. -1.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        class PositiveCondition : IValidationCondition<int>
        {
            public void Test(int value, string id)
            {
                // Zero fails, which is what separates this rule from IsNonNegative: 0 throws and 1
                // passes.
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        class EqualToCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // Plain numeric equality. For value 3 against param 4, the text reports both ids
                // along with 3 and 4.
                if (value != param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class NotEqualToCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // Only an exact match throws; any other pair passes, including values of opposite
                // sign.
                if (value == param)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // The comparison is strict, so a value equal to param fails: 4 against 4 throws, 3
                // against 4 passes.
                if (value >= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class LessThanOrEqualToCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // Equality passes here, e.g. 4 against 4; only a value above param throws.
                if (value > param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // The comparison is strict, so a value equal to param fails: 4 against 4 throws, 5
                // against 4 passes.
                if (value <= param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class GreaterThanOrEqualToCondition : IValidationCondition<int, int>
        {
            public void Test(int value, string id, int param, string p_id)
            {
                // A value equal to param passes; only a value below it throws.
                if (value < param)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        class InRangeCondition : IValidationCondition<int, int, int>
        {
            public void Test(int value, string id, int p1, string p1_id, int p2, string p2_id)
            {
                // Both bounds are inclusive: with p1 = 1 and p2 = 10, values 1 and 10 pass, while
                // 0 and 11 throw. The bounds are not reordered, so if p1 is above p2, every value
                // fails; for example, p1 = 5, p2 = 3 and value 4 throws because 5 > 4.
                if (p1 > value || value > p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class NotInRangeCondition : IValidationCondition<int, int, int>
        {
            public void Test(int value, string id, int p1, string p1_id, int p2, string p2_id)
            {
                // This is the exact negation of InRange. It throws only when p1 <= value <= p2
                // with inclusive ends, so for [1, 10], value 10 throws and 11 passes. If p1 is
                // above p2, nothing lies between them and no value throws.
                if (p1 <= value && value <= p2)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        class EvenCondition : IValidationCondition<int>
        {
            public void Test(int value, string id)
            {
                // In C#, the remainder keeps the sign of the dividend, so -3 % 2 is -1. Testing
                // against zero rather than one makes negative odd numbers fail too. Zero is even
                // and passes.
                if (value % 2 != 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }

        class OddCondition : IValidationCondition<int>
        {
            public void Test(int value, string id)
            {
                // Any nonzero remainder, 1 or -1, counts as odd, so -3 and 7 pass while 0 and -4
                // throw.
                if (value % 2 == 0)
                {
                    throw new System.ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }
    }
}
