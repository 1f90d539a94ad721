/*
 * Supplies ready-made validation checks for uint values, each a nested class whose Test method
 * returns normally when the value passes and throws when it fails. Single-value checks take the
 * value and its identifier, comparisons add one operand with its own identifier, and range checks
 * add lower and upper bounds with theirs. One instance of each check is created in a static
 * readonly field and handed out through a static property typed as the shared interface. Ordering
 * and range failures throw ArgumentOutOfRangeException, equality and parity failures throw
 * ArgumentException, and identifiers and values are formatted into the exception text.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    internal class UInt32Conditions
    {
        /// <summary>
        /// Each property returns the same stored instance on every read, exposed only through the
        /// interface so the nested class stays private to this type.
        /// </summary>
        public static IValidationCondition<uint> IsNonZero
        {
            get
            {
                return nonZero;
            }
        }
        public static IValidationCondition<uint> IsNegative
        {
            get
            {
                return negative;
            }
        }
        public static IValidationCondition<uint> IsNonNegative
        {
            get
            {
                return nonNegative;
            }
        }
        public static IValidationCondition<uint> IsPositive
        {
            get
            {
                return positive;
            }
        }
        public static IValidationCondition<uint, uint> IsEqualTo
        {
            get
            {
                return equalTo;
            }
        }
        public static IValidationCondition<uint, uint> IsNotEqualTo
        {
            get
            {
                return notEqualTo;
            }
        }
        public static IValidationCondition<uint, uint> IsLessThan
        {
            get
            {
                return lessThan;
            }
        }
        public static IValidationCondition<uint, uint> IsLessThanOrEqualTo
        {
            get
            {
                return lessThanOrEqualTo;
            }
        }
        public static IValidationCondition<uint, uint> IsGreaterThan
        {
            get
            {
                return greaterThan;
            }
        }
        public static IValidationCondition<uint, uint> IsGreaterThanOrEqualTo
        {
            get
            {
                return greaterThanOrEqualTo;
            }
        }
        public static IValidationCondition<uint, uint, uint> IsInRange
        {
            get
            {
                return inRange;
            }
        }
        public static IValidationCondition<uint, uint, uint> IsNotInRange
        {
            get
            {
                return notInRange;
            }
        }
        public static IValidationCondition<uint> IsEven
        {
            get
            {
                return even;
            }
        }
        public static IValidationCondition<uint> IsOdd
        {
            get
            {
                return odd;
            }
        }
        /// <summary>
        /// Rejects only 0; the text names the identifier but not the value, which can only be 0
        /// here.
        /// </summary>
        class NonZeroCondition : IValidationCondition<uint>
        {
            /// <summary>
            /// Test returns nothing on success; failure is reported only by throwing, so callers
            /// rely on the exception to stop execution.
            /// </summary>
            public void Test(uint value, string id)
            {
                if (value == 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
            }
        }
        class NegativeCondition : IValidationCondition<uint>
        {
            public void Test(uint value, string id)
            {
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
            }
        }
        class NonNegativeCondition : IValidationCondition<uint>
        {
            public void Test(uint value, string id)
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
            }
        }
        /// <summary>
        /// An unsigned value is &lt;= 0 only when it is 0, so this rejects the same values as
        /// NonZeroCondition, with the value included in the text.
        /// </summary>
        class PositiveCondition : IValidationCondition<uint>
        {
            public void Test(uint value, string id)
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
            }
        }
        /// <summary>
        /// Exact comparison: value 3 with param 4 throws, value 4 with param 4 passes.
        /// </summary>
        class EqualToCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value != param)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Throws only when the two are identical; 3 against 4 passes.
        /// </summary>
        class NotEqualToCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value == param)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Strict bound: value 5 against param 5 throws and 4 passes; a param of 0 rejects every
        /// value.
        /// </summary>
        class LessThanCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value >= param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Inclusive bound: value 5 against param 5 passes, 6 throws.
        /// </summary>
        class LessThanOrEqualToCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value > param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Strict bound: value 5 against param 5 throws; a param of uint.MaxValue rejects every
        /// value.
        /// </summary>
        class GreaterThanCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value <= param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Inclusive bound, so a param of 0 accepts every value.
        /// </summary>
        class GreaterThanOrEqualToCondition : IValidationCondition<uint, uint>
        {
            public void Test(uint value, string id, uint param, string p_id)
            {
                if (value < param)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
            }
        }
        /// <summary>
        /// Both bounds are inclusive: with p1 2 and p2 5, the values 2 and 5 pass and 1 and 6
        /// throw; if p1 exceeds p2 no value passes.
        /// </summary>
        class InRangeCondition : IValidationCondition<uint, uint, uint>
        {
            public void Test(uint value, string id, uint p1, string p1_id, uint p2, string p2_id)
            {
                if (p1 > value || value > p2)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
            }
        }
        /// <summary>
        /// Exact complement of InRangeCondition: with bounds 2 and 5, 3 throws and 6 passes; if p1
        /// exceeds p2 nothing throws.
        /// </summary>
        class NotInRangeCondition : IValidationCondition<uint, uint, uint>
        {
            public void Test(uint value, string id, uint p1, string p1_id, uint p2, string p2_id)
            {
                if (p1 <= value && value <= p2)
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
            }
        }
        /// <summary>
        /// Uses the remainder after division by 2, so 0 counts as even and passes.
        /// </summary>
        class EvenCondition : IValidationCondition<uint>
        {
            public void Test(uint value, string id)
            {
                if (value % 2 != 0)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
            }
        }
        /// <summary>
        /// Rejects any value with remainder 0, including 0 itself.
        /// </summary>
        class OddCondition : IValidationCondition<uint>
        {
            public void Test(uint value, string id)
            {
                if (value % 2 == 0)
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) is even!", id, value));
            }
        }
        /// <summary>
        /// The conditions keep no fields, so one instance of each is created at type initialisation
        /// and reused for every call.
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
