/*
 * Provides reusable pass-or-throw checks on decimal arguments. Each private nested class
 * implements one Test method that returns silently when its rule holds and throws a message naming
 * the argument by id and showing the values involved. Every check is exposed as a single static
 * instance through a read-only property, and because the classes hold no fields, one instance
 * serves every caller. The first group compares exactly against zero, another decimal, or a closed
 * range. The second group takes an extra tolerance argument that shifts each boundary by that
 * amount. Equality checks throw ArgumentException and all others throw
 * ArgumentOutOfRangeException.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// Hosts the conditions as static members; only the properties are public, so callers reuse the
    /// shared objects rather than constructing their own.
    /// </summary>
    class DecimalConditions
    {
        #region WithoutTolerance;
        // -------- WithoutTolerance ---------

        #region ArgInfo1
        private class NonZeroCondition : IValidationCondition<decimal>
        {
            public void Test(decimal value, string id)
            {
                // Decimal equality ignores scale, so 0m, 0.0m and -0.00m all count as zero and
                // throw, while any nonzero value, however small (for example 0.0000001m), passes.
                if (value == decimal.Zero)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }
        /// <summary>
        /// Returns the shared instance held in the static field below; that field is assigned by
        /// its initializer before it is first read.
        /// </summary>
        public static IValidationCondition<decimal> IsNonZero { get { return nonZero; } }

        private static NonZeroCondition nonZero = new NonZeroCondition();
        #endregion ArgInfo1

        #region ArgInfo2
        private class NegativeCondition : IValidationCondition<decimal>
        {
            public void Test(decimal value, string id)
            {
                // Zero itself fails here, so only strictly negative values pass.
                if (value >= decimal.Zero)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }
        public static IValidationCondition<decimal> IsNegative { get { return negative; } }

        private static NegativeCondition negative = new NegativeCondition();

        #endregion ArgInfo2

        #region ArgInfo3
        private class NonNegativeCondition : IValidationCondition<decimal>
        {
            public void Test(decimal value, string id)
            {
                // Zero passes; only values below zero throw.
                if (value < decimal.Zero)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }
        public static IValidationCondition<decimal> IsNonNegative { get { return nonNegative; } }

        private static NonNegativeCondition nonNegative = new NonNegativeCondition();

        #endregion ArgInfo3

        #region ArgInfo4
        private class PositiveCondition : IValidationCondition<decimal>
        {
            public void Test(decimal value, string id)
            {
                // Zero fails, so the rule is strictly greater than zero.
                if (value <= decimal.Zero)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }
        public static IValidationCondition<decimal> IsPositive { get { return positive; } }

        private static PositiveCondition positive = new PositiveCondition();

        #endregion ArgInfo4

        #region ArgInfo5
        private class EqualToCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Comparison is by numeric value, so 2.50m equals 2.5m and passes; this exact test
                // allows no slack for rounding, which TolerantIsEqualTo provides.
                if (value != param)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsEqualTo { get { return equalTo; } }

        private static EqualToCondition equalTo = new EqualToCondition();

        #endregion ArgInfo5

        #region ArgInfo6
        private class NotEqualToCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                if (value == param)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsNotEqualTo { get { return notEqualTo; } }

        private static NotEqualToCondition notEqualTo = new NotEqualToCondition();

        #endregion ArgInfo6

        #region ArgInfo7
        private class LessThanCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Strict comparison: a value equal to param throws, for example 5 against 5.
                if (value >= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsLessThan { get { return lessThan; } }

        private static LessThanCondition lessThan = new LessThanCondition();
        #endregion ArgInfo7

        #region ArgInfo8
        private class LessThanOrEqualToCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Only a value above param throws; equal values pass.
                if (value > param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsLessThanOrEqualTo { get { return lessThanOrEqualTo; } }

        private static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();
        #endregion ArgInfo8

        #region ArgInfo9
        private class GreaterThanCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Strict counterpart of the check above: equality throws.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsGreaterThan { get { return greaterThan; } }

        private static GreaterThanCondition greaterThan = new GreaterThanCondition();

        #endregion ArgInfo9

        #region ArgInfo10
        private class GreaterThanOrEqualToCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Only a value below param throws; equal values pass.
                if (value < param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> IsGreaterThanOrEqualTo { get { return greaterThanOrEqualTo; } }

        private static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();
        #endregion ArgInfo10

        #region ArgInfo11
        private class InRangeCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // Both bounds are inclusive: with p1 = 1 and p2 = 3, the values 1 and 3 pass and
                // 0.9 throws. If p1 is greater than p2, every value throws, because any value is
                // then either below p1 or above p2. The message prints both ids first and the two
                // bound values after them.
                if (p1 > value || value > p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> IsInRange { get { return inRange; } }

        private static InRangeCondition inRange = new InRangeCondition();

        #endregion ArgInfo11

        #region ArgInfo12
        private class NotInRangeCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // Exact complement of IsInRange: it throws on the inclusive range [p1, p2], so the
                // endpoints themselves fail. When p1 is greater than p2 the condition is never
                // true and nothing throws.
                if (p1 <= value && value <= p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> IsNotInRange { get { return notInRange; } }

        private static NotInRangeCondition notInRange = new NotInRangeCondition();
        #endregion ArgInfo12

        #endregion WithoutTolerance;

        #region WithTolerance;
        // -------- WithTolerance ---------

        #region ArgInfo13
        public static IValidationCondition<decimal, decimal> TolerantIsNonZero { get { return tolerantIsNonZero; } }


        private class TolerantIsNonZeroCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // param is the tolerance: any value within param of zero, inclusive, counts as
                // zero. With param = 0.01, both 0.005 and -0.01 throw while 0.02 passes. A zero
                // tolerance reduces this to the exact IsNonZero test; a negative tolerance makes
                // the comparison false for every value, so nothing throws.
                if (System.Math.Abs(value) <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is zero! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }

        private static TolerantIsNonZeroCondition tolerantIsNonZero = new TolerantIsNonZeroCondition();
        #endregion ArgInfo13

        #region ArgInfo14
        private class TolerantIsNegativeCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // The tolerance moves the cutoff down to -param. With param = 0.1, the values
                // -0.05 and -0.1 throw and -0.2 passes, so values close to zero are not accepted
                // as negative. Negating a decimal cannot overflow, because its range is symmetric.
                if (value >= -param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> TolerantIsNegative { get { return tolerantIsNegative; } }

        private static TolerantIsNegativeCondition tolerantIsNegative = new TolerantIsNegativeCondition();
        #endregion ArgInfo14

        #region ArgInfo15
        private class TolerantIsNonNegativeCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // Here the tolerance loosens the rule: with param = 0.1, the values -0.05 and -0.1
                // pass and only values below -0.1 throw.
                if (value < -param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> TolerantIsNonNegative { get { return tolerantIsNonNegative; } }

        private static TolerantIsNonNegativeCondition tolerantIsNonNegative = new TolerantIsNonNegativeCondition();

        #endregion ArgInfo15

        #region ArgInfo16
        private class TolerantIsPositiveCondition : IValidationCondition<decimal, decimal>
        {
            public void Test(decimal value, string id, decimal param, string p_id)
            {
                // The value must exceed param itself: with param = 0.1, the value 0.1 throws and
                // 0.11 passes.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }
        public static IValidationCondition<decimal, decimal> TolerantIsPositive { get { return tolerantIsPositive; } }

        private static TolerantIsPositiveCondition tolerantIsPositive = new TolerantIsPositiveCondition();
        #endregion ArgInfo16

        #region ArgInfo17
        private class TolerantIsEqualToCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // p1 is the target and p2 the tolerance, and the distance test is inclusive. With
                // p1 = 1.0 and p2 = 0.05, the values 1.05 and 0.95 pass and 1.06 throws. Decimal
                // subtraction throws OverflowException instead of wrapping when the difference
                // leaves the decimal range, for example a value near decimal.MaxValue against a p1
                // near decimal.MinValue.
                if (System.Math.Abs(value - p1) > p2)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsEqualTo { get { return tolerantIsEqualTo; } }

        private static TolerantIsEqualToCondition tolerantIsEqualTo = new TolerantIsEqualToCondition();
        #endregion ArgInfo17

        #region ArgInfo18
        private class TolerantIsNotEqualToCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // Fails whenever value lies within p2 of p1, inclusive, so for the same inputs it
                // is the exact complement of TolerantIsEqualTo.
                if (System.Math.Abs(value - p1) <= p2)
                {
                    throw new ArgumentException(string.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsNotEqualTo { get { return tolerantIsNotEqualTo; } }

        private static TolerantIsNotEqualToCondition tolerantIsNotEqualTo = new TolerantIsNotEqualToCondition();
        #endregion ArgInfo18

        #region ArgInfo19
        private class TolerantIsLessThanCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // The tolerance tightens the bound: the value must be below p1 - p2. With p1 = 10
                // and p2 = 0.5, the values 9.5 and 9.6 throw and 9.4 passes. Computing p1 - p2 can
                // throw OverflowException near decimal.MinValue.
                if (value >= p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsLessThan { get { return tolerantIsLessThan; } }

        private static TolerantIsLessThanCondition tolerantIsLessThan = new TolerantIsLessThanCondition();
        #endregion ArgInfo19

        #region ArgInfo20
        private class TolerantIsLessThanOrEqualToCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // The tolerance loosens the bound to p1 + p2: with p1 = 10 and p2 = 0.5, the value
                // 10.5 passes and 10.6 throws.
                if (value > p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsLessThanOrEqualTo { get { return tolerantIsLessThanOrEqualTo; } }

        private static TolerantIsLessThanOrEqualToCondition tolerantIsLessThanOrEqualTo = new TolerantIsLessThanOrEqualToCondition();
        #endregion ArgInfo20

        #region ArgInfo21
        private class TolerantIsGreaterThanCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // Mirror of TolerantIsLessThan: the value must exceed p1 + p2, so with p1 = 10 and
                // p2 = 0.5, the value 10.5 throws and 10.6 passes.
                if (value <= p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsGreaterThan { get { return tolerantIsGreaterThan; } }

        private static TolerantIsGreaterThanCondition tolerantIsGreaterThan = new TolerantIsGreaterThanCondition();
        #endregion ArgInfo21

        #region ArgInfo22
        private class TolerantIsGreaterThanOrEqualToCondition : IValidationCondition<decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id)
            {
                // The bound is loosened to p1 - p2: with p1 = 10 and p2 = 0.5, the value 9.5
                // passes and 9.4 throws.
                if (value < p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal> TolerantIsGreaterThanOrEqualTo { get { return tolerantIsGreaterThanOrEqualTo; } }

        private static TolerantIsGreaterThanOrEqualToCondition tolerantIsGreaterThanOrEqualTo = new TolerantIsGreaterThanOrEqualToCondition();
        #endregion ArgInfo22

        #region ArgInfo23
        private class TolerantNotInRangeCondition : IValidationCondition<decimal, decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id)
            {
                // The excluded band is widened by p3 on both sides to the inclusive range [p1 -
                // p3, p2 + p3]. With p1 = 1, p2 = 3 and p3 = 0.5, the values 0.5 and 3.5 throw
                // while 0.4 passes. The message still prints the unwidened bounds p1 and p2
                // together with the tolerance.
                if (p1 - p3 <= value && value <= p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}", id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal, decimal> TolerantNotInRange { get { return tolerantNotInRange; } }

        private static TolerantNotInRangeCondition tolerantNotInRange = new TolerantNotInRangeCondition();
        #endregion ArgInfo23

        #region ArgInfo24
        private class TolerantIsInRangeCondition : IValidationCondition<decimal, decimal, decimal, decimal>
        {
            public void Test(decimal value, string id, decimal p1, string p1_id, decimal p2, string p2_id, decimal p3, string p3_id)
            {
                // The accepted band is [p1 - p3, p2 + p3]: with p1 = 1, p2 = 3 and p3 = 0.5, the
                // values 0.5 and 3.5 pass and 3.6 throws. If p1 - p3 exceeds p2 + p3, every value
                // throws.
                if (p1 - p3 > value || value > p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}", id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }
        public static IValidationCondition<decimal, decimal, decimal, decimal> TolerantIsInRange { get { return tolerantIsInRange; } }

        private static TolerantIsInRangeCondition tolerantIsInRange = new TolerantIsInRangeCondition();

        #endregion ArgInfo24

        #endregion WithTolerance;
           
    }
}
