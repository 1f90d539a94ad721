/*
 * Converts tilt directions between azimuth degrees (North 0, East 90, clockwise), an older angle
 * scale, radians, and eight compass options plus Manual. To0_360Degrees brings angle results into
 * [0, 360), and GetOption and the conversions reject NaN and infinity first. GetOption and
 * ToAzimuthDegrees(BasicOptions) map the options to and from 45-degree steps, while Translate
 * looks up an option's display text.
 */
using Zennorio.OldCommon.Translation;
using System;

namespace Zennorio.Model
{
    /// <summary>
    /// Provides methods for converting between old (Arbotom) and new (North = 0 degrees (azimuth)) and vice versa.
    /// </summary>
    public static class TreeTiltDirection
    {
        private static void ThrowIfInfinityOrNaN(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid value: {0}!", value));
            }
        }

        private static double To0_360Degrees(double degrees)
        {
            // Shifts by whole turns, so -30 gives 330 and 725 gives 5. An infinite value never
            // leaves these loops.
            while (degrees < 0)
            {
                degrees += 360;
            }
            while (degrees >= 360)
            {
                degrees -= 360;
            }
            return degrees;
        }

        public static double ToAzimuthDegrees(BasicOptions option)
        {
            switch (option)
            {
                case BasicOptions.North:
                    return 0;

                case BasicOptions.Northeast:
                    return 45;

                case BasicOptions.East:
                    return 90;

                case BasicOptions.Southeast:
                    return 135;

                case BasicOptions.South:
                    return 180;

                case BasicOptions.Southwest:
                    return 225;

                case BasicOptions.West:
                    return 270;

                case BasicOptions.Northwest:
                    return 315;

                case BasicOptions.Manual:
                default:
                    // Manual has no fixed angle, so it and any undefined value throw.
                    throw new ArgumentOutOfRangeException(string.Format("Invalid value: {0}!", option));
            }
        }

        public static BasicOptions GetOption(double azimuthDegrees)
        {
            ThrowIfInfinityOrNaN(azimuthDegrees);

            // Rounding first turns 359.6 into 360, which normalizes to 0 and gives North.
            // Math.Round rounds halves to even, so 44.5 becomes 44 and gives Manual, as does any
            // whole degree off the steps, such as 10.
            switch (System.Math.Round(To0_360Degrees(System.Math.Round(azimuthDegrees))))
            {
                case 0:
                    return BasicOptions.North;

                case 45:
                    return BasicOptions.Northeast;

                case 90:
                    return BasicOptions.East;

                case 135:
                    return BasicOptions.Southeast;

                case 180:
                    return BasicOptions.South;

                case 225:
                    return BasicOptions.Southwest;

                case 270:
                    return BasicOptions.West;

                case 315:
                    return BasicOptions.Northwest;

                default:
                    return BasicOptions.Manual;
            }
        }

        /// <summary>
        /// Converts old (Arbotom without GPS) to azimuth.
        /// </summary>
        /// <param name="oldDegrees">Degrees in old format.</param>
        /// <returns>Degrees in azimuth format.</returns>
        public static double ToAzimuthDegrees(double oldDegrees)
        {
            ThrowIfInfinityOrNaN(oldDegrees);
            // The result is 90 minus the angle, so old 0 is azimuth 90 (East) and old 90 is
            // azimuth 0 (North), and the old scale runs counterclockwise from east. The mapping is
            // its own inverse, so ToOldDegrees uses the same formula.
            return To0_360Degrees(-oldDegrees + 90);
        }

        /// <summary>
        /// Converts azimuth to old (Arbotom without GPS).
        /// </summary>
        /// <param name="azimuthDegrees">Azimuth format degrees</param>
        /// <returns>Old format degrees.</returns>
        public static double ToOldDegrees(double azimuthDegrees)
        {
            ThrowIfInfinityOrNaN(azimuthDegrees);
            // Azimuth 180 gives -90, which normalizes to 270.
            return To0_360Degrees(-azimuthDegrees + 90);
        }

        public static double ConvertToDegrees(double radians)
        {
            ThrowIfInfinityOrNaN(radians);
            // The result is normalized, so -π/2 gives 270 rather than -90.
            return To0_360Degrees(radians * (180 / System.Math.PI));
        }

        public static double ConvertToRadians(double degrees)
        {
            ThrowIfInfinityOrNaN(degrees);
            // There is no normalization here, so 720 degrees gives 4π.
            return degrees * (System.Math.PI / 180);
        }

        public static string Translate(BasicOptions option, ITranslator translator)
        {
            // The key is built from the member name, e.g. "TiltDirectionOptions_Northeast", so
            // renaming a member changes the key looked up.
            return translator.GetCatalog("EvaluationPanel").GetTextWithFallback(
                string.Format("TiltDirectionOptions_{0}", option), translator.Language);
        }

        public static double Round(double degrees)
        {
            // Rounds to a whole degree, then normalizes, so 359.7 gives 0.
            return To0_360Degrees(System.Math.Round(degrees));
        }

        /// <summary>
        /// Manual stands for any direction GetOption can't place on one of the eight 45-degree
        /// steps.
        /// </summary>
        public enum BasicOptions
        {
            North, Northeast, East, Southeast, South, Southwest, West, Northwest, Manual
        }
    }
}
