/*
 * Turns a matrix of one-way average times between sensors placed around a ring into a corrected
 * symmetric matrix. It averages each pair's two directions and fits a straight line of time
 * against chord length over neighbouring pairs to find an offset. That offset is clamped to
 * [tc_min, tc_max] and taken off every off-diagonal time. Each time is then scaled by a factor
 * that depends on the angle between the two sensors and on a. plane_coordinates[k] is the position
 * of sensor k, so there must be at least as many positions as matrix columns.
 */
using System;
using System.Collections.Generic;

using Zennorio.Model.Math;

namespace Zennorio.Model
{
    /// <summary>
    /// Time regularism
    /// </summary>
    class RegularizeTime
    {
        /// <summary>
        /// Irregularity function allows you to specify a tilt position dependent
        /// assymmetric average time-correction. Adjustment of Weibull average times filter.
        /// </summary>
        /// <param name="a">Pole form factor (continuous mirror = 0 / mirror pole = 1)</param>
        /// <param name="tc_min">minimum of correction time</param>
        /// <param name="tc_max">maximum of correction time</param>
        public static IMatrix Irregular(IMatrix asymm_avg_times, IList<Vector2D> plane_coordinates, float a, float tc_min, float tc_max, 
                                        out float time_correction)
        {
            // The matrix is read as square, with this size in both directions.
            int sensorNumber = asymm_avg_times.ColumnCount;

            double angle;
            double n = 0;
            double sumx = 0;
            double sumxx = 0;
            // These are running sums for a least-squares line fit, with y the symmetric time and x
            // the chord length.
            double sumxy = 0;
            double sumy = 0;
            double sumyy = 0;
            IMatrix symm_avg_times = new GeneralMatrix(sensorNumber, sensorNumber);

            // try maximum a conditions
            int imax = 0;
            int jmax = 0;
            int imin = 0;
            int jmin = 0;
            double vmax = double.MinValue;
            double vmin = double.MaxValue;

            for (int i=0; i!=sensorNumber; i++)
            {
                for (int j=0; j!=sensorNumber; j++)
                {
                    if (i == j)
                    {
                        symm_avg_times[i, j] = 0;
                    }
                    else
                    {
                        // Cells (i, j) and (j, i) get the same mean, so the result is symmetric;
                        // e.g. times 10 and 14 both become 12.
                        symm_avg_times[i, j] = (asymm_avg_times[i, j] + asymm_avg_times[j, i])/2;
                    }
                }
            }

            for (int i=0; i!=sensorNumber; i++)
            {
                for (int j=0; j!=sensorNumber; j++)
                {
                    // Neighbour pairs are one or two steps apart, counting wrap-around: with 8
                    // sensors, 0–1, 0–2, 0–7 and 0–6 all qualify. Strict comparisons keep the
                    // first cell seen on ties.
                    if (i != j && (
                        (System.Math.Abs(i - j) == 1) || (System.Math.Abs(i - j) == (sensorNumber - 1)) ||
                        (System.Math.Abs(i - j) == 2) || (System.Math.Abs(i - j) == (sensorNumber - 2))
                        ))
                    {
                        if (vmin > symm_avg_times[i, j])
                        {
                            vmin = symm_avg_times[i, j];
                            imin = i;
                            jmin = j;
                        }
                        if (vmax < symm_avg_times[i, j])
                        {
                            vmax = symm_avg_times[i, j];
                            imax = i;
                            jmax = j;
                        }
                    }
                }
            }

            // Only pairs one or two positions apart around the ring, including wrap-around, feed
            // the fit. The smallest and largest of these pairs found above are left out as outliers,
            // both their cells (i, j) and the mirror (j, i).
            for (int i=0; i!=sensorNumber; i++)
            {
                for (int j=0; j!=sensorNumber; j++)
                {
                    if ( 
                        (System.Math.Abs(i - j) == 1) || (System.Math.Abs(i - j) == (sensorNumber - 1)) ||
                        (System.Math.Abs(i - j) == 2) || (System.Math.Abs(i - j) == (sensorNumber - 2))
                        )
                    {
                        if ((i != imin || j != jmin) && (i != jmin || j != imin))
                        {
                            if ((i != imax || j != jmax) && (i != jmax || j != imax))
                            {
                                // This is the angular distance between the two sensors as seen
                                // from the origin, taken from their polar angles.
                                angle = System.Math.Abs((System.Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X)) 
                                                 - (System.Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X)));

                                // angle correction
                                if (angle > System.Math.PI)
                                {
                                    // Atan2 gives angles in (-π, π], so the raw difference can
                                    // reach 2π; e.g. 170° and -170° differ by 340°, which is
                                    // folded here to 20°.
                                    angle = 2*System.Math.PI - angle;
                                }

                                n++;

                                // This is the chord length between two points on a unit circle
                                // separated by this angle; e.g. 60° gives 1.
                                double px = System.Math.Sin(angle/2)*2;
                                double py = symm_avg_times[i, j];

                                sumx += px;
                                sumxx += px*px;
                                sumxy += px*py;
                                sumy += py;
                                sumyy += py*py;
                            }
                        }
                    }
                }
            }

            time_correction = 0f;
            if (n*sumxx - sumx*sumx != 0)
            {
                // This is the intercept of the least-squares line, i.e. the fitted time at zero
                // chord length. When no pair is used or all chords are equal, the denominator is
                // zero and the correction stays 0 before clamping.
                time_correction = Convert.ToSingle((sumy*sumxx - sumx*sumxy)/(n*sumxx - sumx*sumx));
            }

            // Clamping runs even when no fit was made, so a zero correction is raised to tc_min
            // when tc_min is positive.
            if (time_correction > tc_max)
            {
                time_correction = tc_max;
            }
            else if (time_correction < tc_min)
            {
                time_correction = tc_min;
            }

            for (int i=0; i!=sensorNumber; i++)
            {
                for (int j=0; j!=sensorNumber; j++)
                {
                    if (i != j)
                    {
                        symm_avg_times[i, j] = symm_avg_times[i, j] - time_correction;
                    }
                }
            }

            // a(PPT) == a(PPT)+(1-a(PPT)) * sin(f/2)^2;
            for (int i=0; i!=sensorNumber; i++)
            {
                for (int j=0; j!=sensorNumber; j++)
                {
                    if (i != j)
                    {
                        // This is the same folded angle as in the fit, here rounded to float.
                        angle =
                            Convert.ToSingle(
                                System.Math.Abs((System.Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X))
                                         - (System.Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X))));

                        if (angle > System.Math.PI)
                        {
                            angle = Convert.ToSingle(2*System.Math.PI - angle);
                        }
                            
                        // b runs from a for sensors at the same angle to 1 for opposite sensors;
                        // e.g. a = 0.5 at 90° gives 0.5 + 0.5·0.5 = 0.75.
                        float b = a + (1 - a)*Convert.ToSingle(System.Math.Pow(System.Math.Sin(angle/2), 2));

                        symm_avg_times[i, j] = symm_avg_times[i, j]*b;
                    }
                }
            }

            // The returned matrix is newly allocated; the input matrix is only read.
            return symm_avg_times;
        }
    }
}
