using System;

namespace Zennorio.ArborSonic3D.Utils.Validation
{
    /// <summary>
    /// This class contains conditions which are only and exclusively intended to be used for Doubles.
    /// </summary>
    class DoubleConditions
    {
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is non-zero.
        /// </summary>
        public static IValidationCondition<double> IsNonZero
        {
            get
            {
                return s_nonZero;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is negative.
        /// </summary>
        public static IValidationCondition<double> IsNegative
        {
            get
            {
                return s_negative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is non-negative.
        /// </summary>
        public static IValidationCondition<double> IsNonNegative
        {
            get
            {
                return s_nonNegative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is positive.
        /// </summary>
        public static IValidationCondition<double> IsPositive
        {
            get
            {
                return s_positive;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double equals a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsEqualTo
        {
            get
            {
                return s_equalTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double does not equal a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsNotEqualTo
        {
            get
            {
                return s_notEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is less than a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsLessThan
        {
            get
            {
                return s_lessThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is less than nor equal to a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsLessThanOrEqualTo
        {
            get
            {
                return s_lessThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is greater than a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsGreaterThan
        {
            get
            {
                return s_greaterThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is greater than or equal to a given value.
        /// </summary>
        public static IValidationCondition<double, double> IsGreaterThanOrEqualTo
        {
            get
            {
                return s_greaterThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<double, double, double> IsInRange
        {
            get
            {
                return s_inRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is not in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<double, double, double> IsNotInRange
        {
            get
            {
                return s_notInRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is non-zero.
        /// </summary>
        public static IValidationCondition<double, double> TolerantIsNonZero
        {
            get
            {
                return s_tolerantIsNonZero;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is negative.
        /// </summary>
        public static IValidationCondition<double, double> TolerantIsNegative
        {
            get
            {
                return s_tolerantIsNegative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is non-negative.
        /// </summary>
        public static IValidationCondition<double, double> TolerantIsNonNegative
        {
            get
            {
                return s_tolerantIsNonNegative;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is positive.
        /// </summary>
        public static IValidationCondition<double, double> TolerantIsPositive
        {
            get
            {
                return s_tolerantIsPositive;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double equals a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsEqualTo
        {
            get
            {
                return s_tolerantIsEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double does not equal a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsNotEqualTo
        {
            get
            {
                return s_tolerantIsNotEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is less than a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsLessThan
        {
            get
            {
                return s_tolerantIsLessThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is less than nor equal to a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsLessThanOrEqualTo
        {
            get
            {
                return s_tolerantIsLessThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is greater than a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsGreaterThan
        {
            get
            {
                return s_tolerantIsGreaterThan;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is greater than or equal to a given value.
        /// </summary>
        public static IValidationCondition<double, double, double> TolerantIsGreaterThanOrEqualTo
        {
            get
            {
                return s_tolerantIsGreaterThanOrEqualTo;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is not in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<double, double, double, double> TolerantNotInRange
        {
            get
            {
                return s_tolerantNotInRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is in the valid range of values of a given range.
        /// </summary>
        public static IValidationCondition<double, double, double, double> TolerantIsInRange
        {
            get
            {
                return s_tolerantIsInRange;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is not NaN (not a number).
        /// </summary>
        public static IValidationCondition<double> IsNotNaN
        {
            get
            {
                return s_notNaN;
            }
        }
        /// <summary>
        /// A singleton for the basic condition of an assertion where the Double is not infinity.
        /// </summary>
        public static IValidationCondition<double> IsNotInfinity
        {
            get
            {
                return s_notInfinity;
            }
        }

        /// <summary>
        /// These instances hold no state, so one shared instance per condition can serve every
        /// caller and thread. The properties above return these same objects on every access.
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
        private static TolerantIsNonZeroCondition s_tolerantIsNonZero = new TolerantIsNonZeroCondition();
        private static TolerantIsNegativeCondition s_tolerantIsNegative = new TolerantIsNegativeCondition();
        private static TolerantIsNonNegativeCondition s_tolerantIsNonNegative = new TolerantIsNonNegativeCondition();
        private static TolerantIsPositiveCondition s_tolerantIsPositive = new TolerantIsPositiveCondition();
        private static TolerantIsEqualToCondition s_tolerantIsEqualTo = new TolerantIsEqualToCondition();
        private static TolerantIsNotEqualToCondition s_tolerantIsNotEqualTo = new TolerantIsNotEqualToCondition();
        private static TolerantIsLessThanCondition s_tolerantIsLessThan = new TolerantIsLessThanCondition();
        private static TolerantIsLessThanOrEqualToCondition s_tolerantIsLessThanOrEqualTo = new TolerantIsLessThanOrEqualToCondition();
        private static TolerantIsGreaterThanCondition s_tolerantIsGreaterThan = new TolerantIsGreaterThanCondition();
        private static TolerantIsGreaterThanOrEqualToCondition s_tolerantIsGreaterThanOrEqualTo = new TolerantIsGreaterThanOrEqualToCondition();
        private static TolerantNotInRangeCondition s_tolerantNotInRange = new TolerantNotInRangeCondition();
        private static TolerantIsInRangeCondition s_tolerantIsInRange = new TolerantIsInRangeCondition();
        private static NotNaNCondition s_notNaN = new NotNaNCondition();
        private static NotInfinityCondition s_notInfinity = new NotInfinityCondition();

        private class NonZeroCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // NaN never compares equal to zero, so NaN passes this check. Only exact zero
                // fails, and -0.0 counts as zero because it equals 0.
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" is zero!", id));
                }
            }
        }
        private class NegativeCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // Every comparison with NaN is false, so NaN passes this check and is accepted as
                // negative. Combine it with IsNotNaN where that matters.
                if (value >= 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-negative!", id, value));
                }
            }
        }
        private class NonNegativeCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // NaN passes here because NaN < 0 is false. Negative zero also passes, since -0.0
                // < 0 is false.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is negative!", id, value));
                }
            }
        }
        private class PositiveCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // Zero fails, and NaN passes because NaN <= 0 is false. Positive infinity passes.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format("\"{0}\" (having a value of {1}) is non-positive!", id, value));
                }
            }
        }
        private class EqualToCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // NaN never equals anything, including itself, so a NaN value or a NaN param
                // always fails this check.
                if (value != param)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class NotEqualToCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // NaN is never equal, so a NaN value or a NaN param always passes this check.
                if (value == param)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class LessThanCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // If either side is NaN the comparison is false and the check passes.
                if (value >= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class LessThanOrEqualToCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // A NaN on either side makes the comparison false, so the check passes.
                if (value > param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class GreaterThanCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // A NaN on either side makes the comparison false, so the check passes.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class GreaterThanOrEqualToCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // A NaN on either side makes the comparison false, so the check passes.
                if (value < param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})!",
                        id, value, p_id, param));
                }
            }
        }
        private class InRangeCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // The range is closed, so both p1 and p2 themselves pass. If p1 > p2, no value
                // fits and every non-NaN value fails. A NaN value passes because both comparisons
                // are false.
                if (p1 > value || value > p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!",
                        id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        private class NotInRangeCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // This is the exact complement of InRangeCondition for non-NaN input, and both
                // ends count as inside. If p1 > p2, this check never throws.
                if (p1 <= value && value <= p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])!",
                        id, value, p1_id, p2_id, p1, p2));
                }
            }
        }
        private class TolerantIsNonZeroCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // The tolerance param is the smallest magnitude still accepted as non-zero, and it
                // is inclusive. With param 0.01, 0.005 and -0.005 fail, while 0.01 passes. With
                // param 0 only |value| < 0 could fail, so nothing fails, not even zero.
                if (System.Math.Abs(value) < param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is zero! The tolerance value named \"{2}\" was: {3}",
                        id, value, p_id, param));
                }
            }
        }
        private class TolerantIsNegativeCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // The tolerance makes this check stricter, because the value must lie below
                // -param. With param 0.1, -0.05 fails and -0.2 passes. A negative param loosens it
                // instead.
                if (value >= (-param))
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is non-negative! The tolerance value named \"{2}\" was: {3}",
                        id, value, p_id, param));
                }
            }
        }
        private class TolerantIsNonNegativeCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // The tolerance makes this check looser, because values down to -param count as
                // non-negative. With param 0.1, -0.05 passes and -0.2 fails. This is the exact
                // complement of TolerantIsNegativeCondition.
                if (value < (-param))
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is negative! The tolerance value named \"{2}\" was: {3}",
                        id, value, p_id, param));
                }
            }
        }
        private class TolerantIsPositiveCondition : IValidationCondition<double, double>
        {
            public void Test(double value, string id, double param, string p_id)
            {
                // The tolerance makes this check stricter, because the value must exceed param.
                // With param 0.1, 0.05 fails and 0.2 passes. This mirrors the negative check, not
                // the non-zero check.
                if (value <= param)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is non-positive! The tolerance value named \"{2}\" was: {3}",
                        id, value, p_id, param));
                }
            }
        }
        private class TolerantIsEqualToCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // p2 is an inclusive absolute tolerance around p1. With p1 10 and p2 0.1, 10.1
                // passes and 10.2 fails. A negative p2 makes every value fail.
                if (System.Math.Abs(value - p1) > p2)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) does not equal \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantIsNotEqualToCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // This is the exact complement of TolerantIsEqualToCondition, so a value exactly
                // p2 away from p1 counts as equal and fails.
                if (System.Math.Abs(value - p1) <= p2)
                {
                    throw new ArgumentException(string.Format(
                        "\"{0}\" (having a value of {1}) equals \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantIsLessThanCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // The tolerance shrinks the limit, so the value must be below p1 - p2. With p1 10
                // and p2 0.1, 9.95 fails and 9.8 passes.
                if (value >= p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantIsLessThanOrEqualToCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // The tolerance widens the limit to p1 + p2. With p1 10 and p2 0.1, 10.05 passes
                // and 10.2 fails.
                if (value > p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not less than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantIsGreaterThanCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // The tolerance raises the limit, so the value must exceed p1 + p2. With p1 10 and
                // p2 0.1, 10.05 fails and 10.2 passes.
                if (value <= p1 + p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantIsGreaterThanOrEqualToCondition : IValidationCondition<double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id)
            {
                // The tolerance lowers the limit to p1 - p2. With p1 10 and p2 0.1, 9.95 passes
                // and 9.8 fails.
                if (value < p1 - p2)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not greater than or equal to \"{2}\" (which has a value of {3})! The tolerance value named \"{4}\" was: {5}",
                        id, value, p1_id, p1, p2_id, p2));
                }
            }
        }
        private class TolerantNotInRangeCondition : IValidationCondition<double, double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id)
            {
                // The forbidden range is widened by p3 on both ends, so values just outside [p1,
                // p2] still fail. With p1 0, p2 1 and p3 0.1, the value 1.05 fails and 1.2 passes.
                // The message shows the unwidened bounds.
                if (p1 - p3 <= value && value <= p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}",
                        id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }
        private class TolerantIsInRangeCondition : IValidationCondition<double, double, double, double>
        {
            public void Test(double value, string id, double p1, string p1_id, double p2, string p2_id, double p3, string p3_id)
            {
                // The accepted range is [p1 - p3, p2 + p3]. With p1 0, p2 1 and p3 0.1, the value
                // -0.1 passes and -0.2 fails. The message shows the unwidened bounds.
                if (p1 - p3 > value || value > p2 + p3)
                {
                    throw new ArgumentOutOfRangeException(string.Format(
                        "\"{0}\" (having a value of {1}) is not in the range specified by \"{2}\" and \"{3}\" (which evaluates to [{4}, {5}])! The tolerance value named \"{6}\" was: {7}",
                        id, value, p1_id, p2_id, p1, p2, p3_id, p3));
                }
            }
        }
        private class NotNaNCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // The comparison conditions above let NaN through, or reject it, depending on the
                // operator, so this is the dependable NaN check.
                if (double.IsNaN(value))
                {
                    throw new ArithmeticException(string.Format("\"{0}\" is not-a-number!", id));
                }
            }
        }
        private class NotInfinityCondition : IValidationCondition<double>
        {
            public void Test(double value, string id)
            {
                // Both positive and negative infinity fail. NaN is not infinity and passes.
                if (double.IsInfinity(value))
                {
                    throw new ArithmeticException(string.Format("\"{0}\" (having a value of {1}) is infinity!", id, value));
                }
            }
        }
    }
}
