/*
 * Offers the same set of shared validation checks as the 32-bit version, for ulong values: each
 * nested class implements Test, returning normally on a passing value and throwing on a failing
 * one. Instances are created once in static readonly fields and exposed through static properties
 * typed as the condition interfaces, so callers pick a check by property and pass the value with
 * its identifier, plus operands and their identifiers for comparisons and ranges. Comparison and
 * range failures raise ArgumentOutOfRangeException; equality and parity failures raise
 * ArgumentException, with identifiers and values formatted into the exception text.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal class UInt64Conditions
    {
        /// <summary>
        /// Reading a property never allocates; it returns the instance made when the type was
        /// initialised.
        /// </summary>
        public static IValidationCondition<ulong> IsNonZero
        {
            get
            {
                return nonZero;
            }
        }
        public static IValidationCondition<ulong> IsNegative
        {
            get
            {
                return negative;
            }
        }
        public static IValidationCondition<ulong> IsNonNegative
        {
            get
            {
                return nonNegative;
            }
        }
        public static IValidationCondition<ulong> IsPositive
        {
            get
            {
                return positive;
            }
        }
        public static IValidationCondition<ulong, ulong> IsEqualTo
        {
            get
            {
                return equalTo;
            }
        }
        public static IValidationCondition<ulong, ulong> IsNotEqualTo
        {
            get
            {
                return notEqualTo;
            }
        }
        public static IValidationCondition<ulong, ulong> IsLessThan
        {
            get
            {
                return lessThan;
            }
        }
        public static IValidationCondition<ulong, ulong> IsLessThanOrEqualTo
        {
            get
            {
                return lessThanOrEqualTo;
            }
        }
        public static IValidationCondition<ulong, ulong> IsGreaterThan
        {
            get
            {
                return greaterThan;
            }
        }
        public static IValidationCondition<ulong, ulong> IsGreaterThanOrEqualTo
        {
            get
            {
                return greaterThanOrEqualTo;
            }
        }
        public static IValidationCondition<ulong, ulong, ulong> IsInRange
        {
            get
            {
                return inRange;
            }
        }
        public static IValidationCondition<ulong, ulong, ulong> IsNotInRange
        {
            get
            {
                return notInRange;
            }
        }
        public static IValidationCondition<ulong> IsEven
        {
            get
            {
                return even;
            }
        }
        public static IValidationCondition<ulong> IsOdd
        {
            get
            {
                return odd;
            }
        }
        /// <summary>
        /// Only 0 fails, and the text names the identifier alone.
        /// </summary>
        class NonZeroCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value == 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
            }
        }
        class NegativeCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
            }
        }
        class NonNegativeCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
            }
        }
        /// <summary>
        /// For an unsigned 64-bit value &lt;= 0 matches only 0, so this rejects what
        /// NonZeroCondition rejects but reports the value.
        /// </summary>
        class PositiveCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
            }
        }
        /// <summary>
        /// Compares exactly with !=; 18446744073709551615 against the same number passes.
        /// </summary>
        class EqualToCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value != param)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Throws only when both values are identical.
        /// </summary>
        class NotEqualToCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value == param)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Strict: equal values throw, and a param of 0 leaves no value that passes.
        /// </summary>
        class LessThanCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value >= param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Inclusive: equal values pass; only a value above param throws.
        /// </summary>
        class LessThanOrEqualToCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value > param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Strict: equal values throw, and a param of ulong.MaxValue leaves no value that passes.
        /// </summary>
        class GreaterThanCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value <= param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Inclusive, so a param of 0 lets every value pass.
        /// </summary>
        class GreaterThanOrEqualToCondition : IValidationCondition<ulong, ulong>
        {
            public void Test(ulong value, string id, ulong param, string p_id)
            {
                if (value < param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Bounds are inclusive on both ends: with p1 10 and p2 20, 10 and 20 pass while 9 and 21
        /// throw; reversed bounds reject every value.
        /// </summary>
        class InRangeCondition : IValidationCondition<ulong, ulong, ulong>
        {
            public void Test(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id)
            {
                if (p1 > value || value > p2)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
            }
        }
        /// <summary>
        /// Throws exactly where InRangeCondition would pass: with bounds 10 and 20, 15 throws and
        /// 21 passes; reversed bounds let every value pass.
        /// </summary>
        class NotInRangeCondition : IValidationCondition<ulong, ulong, ulong>
        {
            public void Test(ulong value, string id, ulong p1, string p1_id, ulong p2, string p2_id)
            {
                if (p1 <= value && value <= p2)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
            }
        }
        /// <summary>
        /// Parity comes from the remainder after division by 2, so 0 is even and passes.
        /// </summary>
        class EvenCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value % 2 != 0)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
            }
        }
        /// <summary>
        /// Fails for every even value, 0 included.
        /// </summary>
        class OddCondition : IValidationCondition<ulong>
        {
            public void Test(ulong value, string id)
            {
                if (value % 2 == 0)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
            }
        }
        /// <summary>
        /// The conditions keep no fields, so each is built once here and shared by every caller
        /// through the properties above.
        /// </summary>
        readonly static NonZeroCondition nonZero = new NonZeroCondition();
        readonly static NegativeCondition negative = new NegativeCondition();
        readonly static NonNegativeCondition nonNegative = new NonNegativeCondition();
        readonly static PositiveCondition positive = new PositiveCondition();
        readonly static EqualToCondition equalTo = new EqualToCondition();
        readonly static NotEqualToCondition notEqualTo = new NotEqualToCondition();
        readonly static LessThanCondition lessThan = new LessThanCondition();
        readonly static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        readonly static GreaterThanCondition greaterThan = new GreaterThanCondition();
        readonly static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        readonly static InRangeCondition inRange = new InRangeCondition();
        readonly static NotInRangeCondition notInRange = new NotInRangeCondition();
        readonly static EvenCondition even = new EvenCondition();
        readonly static OddCondition odd = new OddCondition();
    }
}
