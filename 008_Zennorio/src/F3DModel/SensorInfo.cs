/*
 * Holds per-sensor timing statistics gathered over a number of taps and decides whether their
 * spread is too large relative to the mean.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using System;

#nullable enable

namespace Zennorio.F3DModel
{
    public struct SensorInfo
    {
        public readonly int NumTaps;
        public readonly int[] AvgTimePerSensor;
        public readonly double[] StdDeviationPerSensor;
        public readonly double SymmDiff;

        /// <summary>
        /// numTaps must be 0 or more and both arrays non-null. The array lengths are not compared,
        /// and symm_diff is stored unchecked.
        /// </summary>
        public SensorInfo(int numTaps, int[] avgTimePerSensor, double[] stdDeviationPerSensor, double symm_diff)
        {
            if (numTaps < 0)
                throw new ArgumentOutOfRangeException(nameof(numTaps)).StoreFileLine();
            if (avgTimePerSensor.NullReference())
                throw new ArgumentNullException(nameof(avgTimePerSensor)).StoreFileLine();
            if (stdDeviationPerSensor.NullReference())
                throw new ArgumentNullException(nameof(stdDeviationPerSensor)).StoreFileLine();

            NumTaps = numTaps;
            AvgTimePerSensor = avgTimePerSensor;
            StdDeviationPerSensor = stdDeviationPerSensor;
            SymmDiff = symm_diff;
        }

        /// <summary>
        /// The relative error is the rounded percentage std/avg·100 for each sensor whose average
        /// is nonzero. For example, 3.4 / 50 gives 7, which reaches a threshold of 5; rounding is
        /// half to even, so 4.5 becomes 4. The loop keeps going after a hit so it can report the
        /// maximum. AvgTimePerSensor must be at least as long as StdDeviationPerSensor.
        /// </summary>
        public bool HasTooHighDeviation(double relTimeErrorThreshold, out int maxRelTimeError)
        {
            maxRelTimeError = 0;

            // Zero taps counts as too high, with maxRelTimeError left at 0 and the arrays not
            // read.
            if (NumTaps == 0)
                return true;

            bool isTooHigh = false;

            for (int i = 0; i < StdDeviationPerSensor.Length; i++)
            {
                if (AvgTimePerSensor[i] != 0)
                {
                    var relTimeError = (int) Math.Round(StdDeviationPerSensor[i] / AvgTimePerSensor[i] * 100);
                    isTooHigh = isTooHigh || relTimeError >= relTimeErrorThreshold;
                    maxRelTimeError = Math.Max(maxRelTimeError, relTimeError);
                }
            }

            return isTooHigh;
        }
    }
}
