/*
 * Holds per-sensor timing statistics for one measurement: a tap count, average times, standard
 * deviations and a symmetry value. HasTooHighDeviation turns each sensor's deviation into a
 * whole-number percentage of its average time and compares it with a threshold.
 */
using System;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.F3DModel
{
    internal struct SensorInfo
    {
        public readonly int NumTaps;
        public readonly int[] AvgTimePerSensor;
        public readonly double[] StdDeviationPerSensor;
        public readonly double SymmDiff;

        /// <summary>
        /// Arrays are stored by reference, not copied, so the caller's later changes show through.
        /// </summary>
        public SensorInfo( int numTaps, int[] avgTimePerSensor, double[] stdDeviationPerSensor, double symm_diff )
        {
            if ( numTaps < 0 )
                throw new ArgumentOutOfRangeException( nameof( numTaps ) ).StoreFileLine();
            if ( avgTimePerSensor.NullReference() )
                throw new ArgumentNullException( nameof( avgTimePerSensor ) ).StoreFileLine();
            if ( stdDeviationPerSensor.NullReference() )
                throw new ArgumentNullException( nameof( stdDeviationPerSensor ) ).StoreFileLine();

            this.NumTaps = numTaps;
            this.AvgTimePerSensor = avgTimePerSensor;
            this.StdDeviationPerSensor = stdDeviationPerSensor;
            this.SymmDiff = symm_diff;
        }
        
        /// <summary>
        /// Zero taps counts as too high, with maxRelTimeError left at 0. AvgTimePerSensor must be
        /// at least as long as StdDeviationPerSensor. Sensors with average 0 are skipped. Example:
        /// deviation 3.2 and average 40 give 8 percent, which meets a threshold of 5. The loop
        /// keeps going after a hit, so maxRelTimeError is the largest value over all sensors.
        /// </summary>
        public bool HasTooHighDeviation( double relTimeErrorThreshold, out int maxRelTimeError )
        {
            maxRelTimeError = 0;
            if ( this.NumTaps == 0 )
                return true;

            bool hasTooHighDeviation = false;
            for ( int i = 0; i < this.StdDeviationPerSensor.Length; ++i )
            {
                if ( this.AvgTimePerSensor[ i ] != 0 )
                {
                    int relTimeError = (int)Math.Round( this.StdDeviationPerSensor[ i ] / this.AvgTimePerSensor[ i ] * 100 );
                    hasTooHighDeviation = hasTooHighDeviation || relTimeError >= relTimeErrorThreshold;
                    maxRelTimeError = Math.Max( maxRelTimeError, relTimeError );
                }
            }
            
            return hasTooHighDeviation;
        }
    }
}
