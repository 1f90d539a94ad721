/*
 * Supplies shared validation checks for float, string and UInt16 values. Each check is reached
 * through a static property that returns one preallocated instance of a private nested class. Each
 * check's Test method takes the value and an id naming it, plus one value-and-id pair per extra
 * operand. Test returns nothing when the value passes and throws when it fails, putting the ids
 * and values into the text it builds. The float checks come in exact and tolerant forms, and each
 * tolerant form takes one extra operand that widens or narrows the bound. None of the nested
 * classes has fields, so reusing one instance across calls carries no state from one call to the
 * next.
 */
using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// Float checks built on plain float operators. Each test here throws only when its comparison
    /// is true, and every comparison with NaN is false, so a NaN value passes all of them except
    /// IsEqualTo, whose != is true for NaN. IsNotNaN is the check that rejects NaN outright.
    /// </summary>
    internal class SingleConditions
    {
        /// <summary>
        /// Exact zero test with no margin: 0f and -0f both fail, because -0f == 0f is true, while a
        /// tiny value such as 1e-30f passes.
        /// </summary>
        public static IValidationCondition<float> IsNonZero
        {
            get { return nonZero; }
        }

        /// <summary>
        /// -0f fails this check, because -0f &gt;= 0f is true; negative infinity passes.
        /// </summary>
        public static IValidationCondition<float> IsNegative
        {
            get { return negative; }
        }

        /// <summary>
        /// -0f passes, since it is not below 0f; negative infinity fails and positive infinity
        /// passes.
        /// </summary>
        public static IValidationCondition<float> IsNonNegative
        {
            get { return nonNegative; }
        }

        /// <summary>
        /// 0f and -0f fail; the smallest positive float, float.Epsilon, already passes.
        /// </summary>
        public static IValidationCondition<float> IsPositive
        {
            get { return positive; }
        }

        /// <summary>
        /// Compares with != and no margin, so two values that differ in their last bit fail;
        /// TolerantIsEqualTo accepts a set distance instead.
        /// </summary>
        public static IValidationCondition<float, float> IsEqualTo
        {
            get { return equalTo; }
        }

        public static IValidationCondition<float, float> IsNotEqualTo
        {
            get { return notEqualTo; }
        }

        /// <summary>
        /// Strict: a value equal to the operand throws, e.g. 5 against 5; IsLessThanOrEqualTo lets
        /// it pass.
        /// </summary>
        public static IValidationCondition<float, float> IsLessThan
        {
            get { return lessThan; }
        }

        public static IValidationCondition<float, float> IsLessThanOrEqualTo
        {
            get { return lessThanOrEqualTo; }
        }

        public static IValidationCondition<float, float> IsGreaterThan
        {
            get { return greaterThan; }
        }

        public static IValidationCondition<float, float> IsGreaterThanOrEqualTo
        {
            get { return greaterThanOrEqualTo; }
        }

        /// <summary>
        /// Bounds are inclusive: with p1 = 1 and p2 = 5, both 1 and 5 pass and 5.01 throws. The
        /// test does not reorder the bounds, so when p1 &gt; p2 the range is empty and every
        /// non-NaN value throws.
        /// </summary>
        public static IValidationCondition<float, float, float> IsInRange
        {
            get { return inRange; }
        }

        /// <summary>
        /// Throws only when p1 &lt;= value &lt;= p2, so the bounds themselves fail; when p1 &gt; p2
        /// the range is empty and no value throws.
        /// </summary>
        public static IValidationCondition<float, float, float> IsNotInRange
        {
            get { return notInRange; }
        }



        /// <summary>
        /// The second operand is the tolerance, and the value fails when its magnitude is below it.
        /// With tolerance 0.01, -0.005 throws while 0.01 and -0.01 pass. A tolerance of 0 or less
        /// never throws, since no magnitude is below it.
        /// </summary>
        public static IValidationCondition<float, float> TolerantIsNonZero
        {
            get { return tolerantIsNonZero; }
        }

        /// <summary>
        /// The value must lie strictly below minus the tolerance: with tolerance 0.1, -0.2 passes
        /// while -0.1 and -0.05 throw. A negative tolerance moves the bound above zero, letting
        /// small positive values pass.
        /// </summary>
        public static IValidationCondition<float, float> TolerantIsNegative
        {
            get { return tolerantIsNegative; }
        }

        /// <summary>
        /// Lets small negatives through down to minus the tolerance: with tolerance 0.1, -0.1
        /// passes and -0.11 throws.
        /// </summary>
        public static IValidationCondition<float, float> TolerantIsNonNegative
        {
            get { return tolerantIsNonNegative; }
        }

        /// <summary>
        /// Stricter than IsPositive, because the value must exceed the tolerance itself: with
        /// tolerance 0.1, 0.1 throws and 0.11 passes.
        /// </summary>
        public static IValidationCondition<float, float> TolerantIsPositive
        {
            get { return tolerantIsPositive; }
        }

        /// <summary>
        /// Operands are the target then the tolerance; the value passes when its distance to the
        /// target is at most the tolerance. With target 2 and tolerance 0.5, 1.5 and 2.5 pass and
        /// 2.6 throws.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsEqualTo
        {
            get { return tolerantIsEqualTo; }
        }

        /// <summary>
        /// Throws when the distance to the target is at most the tolerance, so with target 2 and
        /// tolerance 0.5, 2.5 throws and 2.6 passes.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsNotEqualTo
        {
            get { return tolerantIsNotEqualTo; }
        }

        /// <summary>
        /// The tolerance narrows the accepted side: the value must be below target minus tolerance.
        /// With target 10 and tolerance 1, 8.9 passes and 9 throws.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsLessThan
        {
            get { return tolerantIsLessThan; }
        }

        /// <summary>
        /// The tolerance widens the accepted side up to target plus tolerance: with 10 and 1, 11
        /// passes and 11.1 throws.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsLessThanOrEqualTo
        {
            get { return tolerantIsLessThanOrEqualTo; }
        }

        /// <summary>
        /// The value must exceed target plus tolerance: with 10 and 1, 11 throws and 11.1 passes.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsGreaterThan
        {
            get { return tolerantIsGreaterThan; }
        }

        /// <summary>
        /// Accepts down to target minus tolerance: with 10 and 1, 9 passes and 8.9 throws.
        /// </summary>
        public static IValidationCondition<float, float, float> TolerantIsGreaterThanOrEqualTo
        {
            get { return tolerantIsGreaterThanOrEqualTo; }
        }

        /// <summary>
        /// The forbidden band is [p1 - p3, p2 + p3], widened by the tolerance on both ends, so with
        /// 0, 1 and 0.1 the values -0.1 and 1.1 throw and 1.2 passes.
        /// </summary>
        public static IValidationCondition<float, float, float, float> TolerantNotInRange
        {
            get { return tolerantNotInRange; }
        }

        /// <summary>
        /// The accepted band is [p1 - p3, p2 + p3]: with p1 = 0, p2 = 1 and tolerance 0.1, -0.1 and
        /// 1.1 pass and 1.2 throws. A negative tolerance shrinks the band from both ends.
        /// </summary>
        public static IValidationCondition<float, float, float, float> TolerantIsInRange
        {
            get { return tolerantIsInRange; }
        }



        /// <summary>
        /// The only float check here built to reject NaN.
        /// </summary>
        public static IValidationCondition<float> IsNotNaN
        {
            get { return notNaN; }
        }

        /// <summary>
        /// Rejects both positive and negative infinity; NaN passes, since Single.IsInfinity is
        /// false for it.
        /// </summary>
        public static IValidationCondition<float> IsNotInfinity
        {
            get { return notInfinity; }
        }

        #region Validation Condition Implementations
        // The actual definitions of the above defined conditions appear below.



        #region IsNonZero

        private static NonZeroCondition nonZero = new NonZeroCondition();

        private class NonZeroCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                // Equality on floats treats -0f as equal to 0f, so both signed zeros reach the
                // throw.
                if (value == 0f)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" is zero!", id));
                }
            }
        }

        #endregion



        #region IsNegative

        private static NegativeCondition negative = new NegativeCondition();

        private class NegativeCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                // Uses >= so zero itself counts as non-negative and fails.
                if (value >= 0f)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        #endregion



        #region IsNonNegative

        private static NonNegativeCondition nonNegative = new NonNegativeCondition();

        private class NonNegativeCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                if (value < 0f)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        #endregion



        #region IsPositive

        private static PositiveCondition positive = new PositiveCondition();

        private class PositiveCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                // Uses <= so zero counts as non-positive and fails; this is the one-sided
                // counterpart of the NonNegative test above.
                if (value <= 0f)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        #endregion



        #region IsEqualTo

        private static EqualToCondition equalTo = new EqualToCondition();

        private class EqualToCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                if (value != param)
                {
                    // Equality checks throw ArgumentException while ordering checks throw
                    // ArgumentOutOfRangeException; the latter derives from ArgumentException, so a
                    // catch of ArgumentException sees both.
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsNotEqualTo

        private static NotEqualToCondition notEqualTo = new NotEqualToCondition();

        private class NotEqualToCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                if (value == param)
                {
                    // Exact equality, so 1f and 1.0000001f are different values here and pass.
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsLessThan

        private static LessThanCondition lessThan = new LessThanCondition();

        private class LessThanCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Fails on equality too, since >= covers the case value == param.
                if (value >= param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsLessThanOrEqualTo

        private static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();

        private class LessThanOrEqualToCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Only strictly greater values fail, so equality passes here.
                if (value > param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsGreaterThan

        private static GreaterThanCondition greaterThan = new GreaterThanCondition();

        private class GreaterThanCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Fails on equality too, because <= covers value == param.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsGreaterThanOrEqualTo

        private static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();

        private class GreaterThanOrEqualToCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Only strictly smaller values fail.
                if (value < param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsInRange

        private static InRangeCondition inRange = new InRangeCondition();

        private class InRangeCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // Each bound is tested on its own, and a value outside either side throws; the
                // message prints the bounds as [p1, p2] in the order given.
                if (p1 > value || value > p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        #endregion



        #region IsNotInRange

        private static NotInRangeCondition notInRange = new NotInRangeCondition();

        private class NotInRangeCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // Both comparisons must hold for the throw, so NaN in the value or in either bound
                // makes the test pass.
                if (p1 <= value && value <= p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        #endregion



        #region TolerantIsNonZero

        private static TolerantIsNonZeroCondition tolerantIsNonZero = new TolerantIsNonZeroCondition();

        private class TolerantIsNonZeroCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Math.Abs folds both signs onto one side, so -0.005f and 0.005f are compared to
                // the tolerance in the same way.
                if (Math.Abs(value) < param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is zero! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region TolerantIsNegative

        private static TolerantIsNegativeCondition tolerantIsNegative = new TolerantIsNegativeCondition();

        private class TolerantIsNegativeCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // The tolerance is negated before the comparison, so a positive tolerance pushes
                // the cut-off below zero.
                if (value >= -param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-negative! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region TolerantIsNonNegative

        private static TolerantIsNonNegativeCondition tolerantIsNonNegative = new TolerantIsNonNegativeCondition();

        private class TolerantIsNonNegativeCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // Passing values stay at or above minus the tolerance; with tolerance 0, this
                // behaves like the exact NonNegative test.
                if (value < -param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is negative! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region TolerantIsPositive

        private static TolerantIsPositiveCondition tolerantIsPositive = new TolerantIsPositiveCondition();

        private class TolerantIsPositiveCondition : IValidationCondition<float, float>
        {
            public void Test(float value, string id, float param, string p_id)
            {
                // The tolerance is compared directly as the lower bound, so a tolerance of 0 makes
                // this match the exact Positive test.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-positive! The tolerance value named \"{2}\" was: {3}", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region TolerantIsEqualTo

        private static TolerantIsEqualToCondition tolerantIsEqualTo = new TolerantIsEqualToCondition();

        private class TolerantIsEqualToCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // If value and target are both the same infinity, their difference is NaN, and NaN
                // > p2 is false, so the check passes; far-apart finite values can subtract to
                // infinity and then throw.
                if (Math.Abs(value - p1) > p2)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantIsNotEqualTo

        private static TolerantIsNotEqualToCondition tolerantIsNotEqualTo = new TolerantIsNotEqualToCondition();

        private class TolerantIsNotEqualToCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // This is the negation of the equal test above for all non-NaN inputs, so any
                // value passing one fails the other.
                if (Math.Abs(value - p1) <= p2)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantIsLessThan

        private static TolerantIsLessThanCondition tolerantIsLessThan = new TolerantIsLessThanCondition();

        private class TolerantIsLessThanCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // The bound p1 - p2 is computed first; with a large target, a small tolerance may
                // be lost to float rounding, leaving the bound equal to p1.
                if (value >= p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantIsLessThanOrEqualTo

        private static TolerantIsLessThanOrEqualToCondition tolerantIsLessThanOrEqualTo = new TolerantIsLessThanOrEqualToCondition();

        private class TolerantIsLessThanOrEqualToCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // The tolerance adds to the target before the comparison, so the value may reach
                // p1 + p2 exactly and still pass.
                if (value > p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantIsGreaterThan

        private static TolerantIsGreaterThanCondition tolerantIsGreaterThan = new TolerantIsGreaterThanCondition();

        private class TolerantIsGreaterThanCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // The value must beat target plus tolerance, so equality with that sum throws.
                if (value <= p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantIsGreaterThanOrEqualTo

        private static TolerantIsGreaterThanOrEqualToCondition tolerantIsGreaterThanOrEqualTo = new TolerantIsGreaterThanOrEqualToCondition();

        private class TolerantIsGreaterThanOrEqualToCondition : IValidationCondition<float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id)
            {
                // Values down to p1 - p2 inclusive pass; only those strictly below it throw.
                if (value < p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}", id, value, p1_id, p1, p2_id, p2));
                }
            }
        }

        #endregion



        #region TolerantNotInRange

        private static TolerantNotInRangeCondition tolerantNotInRange = new TolerantNotInRangeCondition();

        private class TolerantNotInRangeCondition : IValidationCondition<float, float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id)
            {
                // The message reports the unwidened bounds p1 and p2 together with the tolerance,
                // not the widened band the test used.
                if (p1 - p3 <= value && value <= p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}", id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }

        #endregion



        #region TolerantIsInRange

        private static TolerantIsInRangeCondition tolerantIsInRange = new TolerantIsInRangeCondition();

        private class TolerantIsInRangeCondition : IValidationCondition<float, float, float, float>
        {
            public void Test(float value, string id, float p1, string p1_id, float p2, string p2_id, float p3, string p3_id)
            {
                // Each widened bound is tested separately, and failing either one throws.
                if (p1 - p3 > value || value > p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}", id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }

        #endregion



        #region IsNotNaN

        private static NotNaNCondition notNaN = new NotNaNCondition();

        private class NotNaNCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                // Single.IsNaN is used because NaN == NaN is false, so comparing against float.NaN
                // would never match.
                if (Single.IsNaN(value))
                {
                    // NaN and infinity failures throw ArithmeticException rather than an argument
                    // exception type, so a catch of ArgumentException does not see them.
                    throw new ArithmeticException(String.Format("\"{0}\" is not-a-number!", id));
                }
            }
        }

        #endregion

        #region IsNotInfinity

        private static NotInfinityCondition notInfinity = new NotInfinityCondition();

        private class NotInfinityCondition : IValidationCondition<float>
        {
            public void Test(float value, string id)
            {
                // Single.IsInfinity is true for both signs, so either infinity throws.
                if (Single.IsInfinity(value))
                {
                    throw new ArithmeticException(String.Format("\"{0}\" (having a value of {1}) is infinity!", id, value));
                }
            }
        }

        #endregion

        #endregion
    }



    /// <summary>
    /// String checks on white space and emptiness; each one lets null pass without a test, so none
    /// of them rejects null.
    /// </summary>
    internal class StringConditions
    {
        public static IValidationCondition<string> IsNotEmpty
        {
            get { return notEmptyCondition; }
        }

        public static IValidationCondition<string> IsNotLengthy
        {
            get { return notLengthyCondition; }
        }

        public static IValidationCondition<string> IsNotHollow
        {
            get { return notHollowCondition; }
        }

        #region Validation Condition Implementations
        // The actual definitions of the above defined conditions appear below.


        #region IsNotEmpty

        private static NotEmptyCondition notEmptyCondition = new NotEmptyCondition();

        private class NotEmptyCondition : IValidationCondition<string>
        {
            public void Test(string value, string id)
            {
                // An ordinal comparison with String.Empty fails only zero-length strings; a single
                // space passes here and is caught by IsNotHollow instead.
                if (value != null && value.Equals(String.Empty, StringComparison.Ordinal))
                {
                    throw new ArgumentEmptyException(String.Format("The string value \"{0}\" is empty!", id));
                }
            }
        }

        #endregion



        #region IsNotLengthy

        private static NotLengthyCondition notLengthyCondition = new NotLengthyCondition();

        private class NotLengthyCondition : IValidationCondition<string>
        {
            public void Test(string value, string id)
            {
                // Trim removes leading and trailing white space, so "a b" passes while " a" and
                // "a\n" throw. An empty string passes, since trimming leaves it unchanged, but a
                // whitespace-only string such as " " throws here as well as in IsNotHollow.
                if (value != null && !value.Equals(value.Trim(), StringComparison.Ordinal))
                {
                    throw new ArgumentLengthyException(String.Format("The string value \"{0}\" is lengthy (i.e. untrimmed)!", id));
                }
            }
        }

        #endregion



        #region IsNotHollow

        private static NotHollowCondition notHollowCondition = new NotHollowCondition();

        private class NotHollowCondition : IValidationCondition<string>
        {
            public void Test(string value, string id)
            {
                // Strings made only of white space, such as " " or "\t\n", trim to empty and
                // throw. An empty string throws too, so this check also covers the case IsNotEmpty
                // rejects, though with a different exception type.
                if (value != null && String.Empty.Equals(value.Trim(), StringComparison.Ordinal))
                {
                    throw new ArgumentHollowException(String.Format("The string value \"{0}\" is hollow (i.e. it contains only whitespaces)!", id));
                }
            }
        }

        #endregion

        #endregion
    }



    /// <summary>
    /// The same conditions applied to UInt16 values, with IsEven and IsOdd added and no tolerant
    /// forms. Operands are promoted to int before comparing, so the comparisons are exact.
    /// </summary>
    internal class UInt16Conditions
    {
        public static IValidationCondition<UInt16> IsNonZero
        {
            get { return nonZero; }
        }

        public static IValidationCondition<UInt16> IsNegative
        {
            get { return negative; }
        }

        public static IValidationCondition<UInt16> IsNonNegative
        {
            get { return nonNegative; }
        }

        public static IValidationCondition<UInt16> IsPositive
        {
            get { return positive; }
        }

        public static IValidationCondition<UInt16, UInt16> IsEqualTo
        {
            get { return equalTo; }
        }

        public static IValidationCondition<UInt16, UInt16> IsNotEqualTo
        {
            get { return notEqualTo; }
        }

        public static IValidationCondition<UInt16, UInt16> IsLessThan
        {
            get { return lessThan; }
        }

        public static IValidationCondition<UInt16, UInt16> IsLessThanOrEqualTo
        {
            get { return lessThanOrEqualTo; }
        }

        public static IValidationCondition<UInt16, UInt16> IsGreaterThan
        {
            get { return greaterThan; }
        }

        public static IValidationCondition<UInt16, UInt16> IsGreaterThanOrEqualTo
        {
            get { return greaterThanOrEqualTo; }
        }

        public static IValidationCondition<UInt16, UInt16, UInt16> IsInRange
        {
            get { return inRange; }
        }

        public static IValidationCondition<UInt16, UInt16, UInt16> IsNotInRange
        {
            get { return notInRange; }
        }

        public static IValidationCondition<UInt16> IsEven
        {
            get { return even; }
        }

        public static IValidationCondition<UInt16> IsOdd
        {
            get { return odd; }
        }

        #region Validation Condition Implementations
        // The actual definitions of the above defined conditions appear below.



        #region IsNonZero

        private static NonZeroCondition nonZero = new NonZeroCondition();

        private class NonZeroCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                // Zero is the only value that fails.
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" is zero!", id));
                }
            }
        }

        #endregion



        #region IsNegative

        private static NegativeCondition negative = new NegativeCondition();

        private class NegativeCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                if (value >= 0)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }

        #endregion



        #region IsNonNegative

        private static NonNegativeCondition nonNegative = new NonNegativeCondition();

        private class NonNegativeCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }

        #endregion



        #region IsPositive

        private static PositiveCondition positive = new PositiveCondition();

        private class PositiveCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                // For an unsigned value, <= 0 matches only 0, so this test and the NonZero test
                // throw on the same input but with different text.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }

        #endregion



        #region IsEqualTo

        private static EqualToCondition equalTo = new EqualToCondition();

        private class EqualToCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                // Exact integer equality; this check throws ArgumentException, unlike the range
                // checks in this class.
                if (value != param)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsNotEqualTo

        private static NotEqualToCondition notEqualTo = new NotEqualToCondition();

        private class NotEqualToCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                if (value == param)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsLessThan

        private static LessThanCondition lessThan = new LessThanCondition();

        private class LessThanCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                // Equality fails too: 3 against 3 throws, and 2 against 3 passes.
                if (value >= param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsLessThanOrEqualTo

        private static LessThanOrEqualToCondition lessThanOrEqualTo = new LessThanOrEqualToCondition();

        private class LessThanOrEqualToCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                // With param 65535, the largest UInt16, no value can throw.
                if (value > param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsGreaterThan

        private static GreaterThanCondition greaterThan = new GreaterThanCondition();

        private class GreaterThanCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                // With param 65535, every value throws, since none can exceed it.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsGreaterThanOrEqualTo

        private static GreaterThanOrEqualToCondition greaterThanOrEqualTo = new GreaterThanOrEqualToCondition();

        private class GreaterThanOrEqualToCondition : IValidationCondition<UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 param, string p_id)
            {
                // With param 0, no value can throw.
                if (value < param)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!", id, value, p_id, param));
                }
            }
        }

        #endregion



        #region IsInRange

        private static InRangeCondition inRange = new InRangeCondition();

        private class InRangeCondition : IValidationCondition<UInt16, UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 p1, string p1_id, UInt16 p2, string p2_id)
            {
                // Inclusive bounds, as in the float form: with p1 = 2 and p2 = 4, values 2, 3 and
                // 4 pass. If p1 > p2, every value throws.
                if (p1 > value || value > p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        #endregion



        #region IsNotInRange

        private static NotInRangeCondition notInRange = new NotInRangeCondition();

        private class NotInRangeCondition : IValidationCondition<UInt16, UInt16, UInt16>
        {
            public void Test(UInt16 value, string id, UInt16 p1, string p1_id, UInt16 p2, string p2_id)
            {
                // The bounds themselves fail, and if p1 > p2 nothing throws.
                if (p1 <= value && value <= p2)
                {
                    throw new ArgumentOutOfRangeException(String.Format("\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!", id, value, p1_id, p2_id, p1, p2));
                }
            }
        }

        #endregion



        #region IsEven

        private static EvenCondition even = new EvenCondition();

        private class EvenCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                // The remainder of the promoted int is 0 or 1, so 0 counts as even and passes,
                // while 1 and 65535 throw.
                if (value % 2 != 0)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) is odd!", id, value));
                }
            }
        }

        #endregion



        #region IsOdd

        private static OddCondition odd = new OddCondition();

        private class OddCondition : IValidationCondition<UInt16>
        {
            public void Test(UInt16 value, string id)
            {
                // 0 and 65534 throw here, while 1 and 65535 pass.
                if (value % 2 == 0)
                {
                    throw new ArgumentException(String.Format("\"{0}\" (having a value of {1}) is even!", id, value));
                }
            }
        }

        #endregion

        #endregion
    }
}
