/*
 * Predicates used as Validator values on inputs and links, grouped by value type. The Double
 * checks build on Regular, which rejects NaN and both infinities. The nullable variants first
 * require a value and then defer to the matching Double check.
 */
using System;

namespace Zennorio.DataFlow {
    static class Validators {

        public static class NotNullDouble {

            public static bool HasValue(double? d) {
                return d.HasValue;
            }

            public static bool Regular(double? d) {
                return HasValue(d) && Validators.Double.Regular(d.Value);
            }

            public static bool Positive(double? d) {
                return HasValue(d) && Validators.Double.Positive(d.Value);
            }
            
            public static bool NonNegative(double? d) {
                return HasValue(d) && Validators.Double.NonNegative(d.Value);
            }

            public static Predicate<double?> InRange(double min, double max) {
                // The bounds are captured by the closure, and both ends are inclusive.
                return new Predicate<double?>(d => HasValue(d) && Validators.Double.InRange(min, max)(d.Value));
            }

        }

        public static class Double {

            public static bool Regular(double d) {
                return !(double.IsNaN(d) || double.IsInfinity(d));
            }

            public static bool Positive(double d) {
                return Regular(d) && d > 0;
            }

            public static bool NonNegative(double d) {
                return Regular(d) && d >= 0;
            }

            public static Predicate<double> InRange(double min, double max) {
                // Inclusive on both ends, so InRange(0, 1) accepts 0 and 1. NaN fails because
                // every comparison with it is false, and infinities are rejected only by the
                // bounds, not by a Regular check.
                return new Predicate<double>(d => min <= d && d <= max);
            }

        }

        public static class Int32 {

            public static bool Positive(int i) {
                return i > 0;
            }

            public static bool NonNegative(int i) {
                return i >= 0;
            }

            public static Predicate<int> InRange(int min, int max) {
                return new Predicate<int>(i => min <= i && i <= max);
            }

        }

    }

}
