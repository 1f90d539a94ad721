/*
 * Regularizes a matrix of averaged times between sensors on a plane. The double overload converts
 * to and from GeneralMatrix and forwards to the IMatrix overload. That overload averages each
 * pair's two directions and fits a line of time against chord length over first- and second-ring
 * neighbor pairs, skipping their smallest and largest. The line's intercept, clamped to
 * tc_min..tc_max, is subtracted from every off-diagonal entry, which is then scaled by a + (1 −
 * a)·sin²(θ/2) of the sensors' angular separation. Ring neighbors are taken by index distance, so
 * coordinate order must follow the matrix rows.
 */
using Mechanical.Conditions;
using F3DModel.Core;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using static Mechanical.Conditions.Ensure;
using Zennorio.Model.Math;

namespace Zennorio.F3DModel.Velocity
{
    public static class RegularizeTime
    {
        internal static Matrix<double> Irregular(Matrix<double> asymm_avg_times, IReadOnlyList<Vector2D> plane_coordinates, double a, float tc_min, float tc_max, out float time_correction)
        {
            return ((GeneralMatrix)Irregular(
                GeneralMatrix.FromMathNetMatrix(asymm_avg_times), plane_coordinates, (float)a, tc_min, tc_max, out time_correction
                )).ToMathNetMatrix();
        }

        public static IMatrix Irregular(IMatrix asymm_avg_times, IReadOnlyList<Vector2D> plane_coordinates, float a, float tc_min, float tc_max, out float time_correction)
        {
            if (asymm_avg_times == null)
            {
                throw new ArgumentNullException("asymm_avg_times");
            }

            if (plane_coordinates == null)
            {
                throw new ArgumentNullException("plane_coordinates");
            }

            // The matrix must be square and as large as the coordinate list; otherwise
            // ArgumentException is thrown.
            if (asymm_avg_times.RowCount != asymm_avg_times.ColumnCount)
            {
                throw new ArgumentException($"Matrix is not square! (rows: {asymm_avg_times.RowCount}; columns: {asymm_avg_times.ColumnCount})");
            }

            if (asymm_avg_times.RowCount != plane_coordinates.Count)
            {
                throw new ArgumentException($"Size mismatch between avg. times matrix and plane coordinates! (avg. times side: {asymm_avg_times.RowCount}; plane coord. count: {plane_coordinates.Count})");
            }

            int n = asymm_avg_times.ColumnCount;

            double theta;
            double sum_x2y2 = 0;
            var sum_x2 = 0.0;
            var sum_xy = 0.0;
            var sum_x = 0.0;
            var sum_y = 0.0;
            var sum_2y = 0.0;

            IMatrix symm_avg_times = new GeneralMatrix(n, n);

            for (int i = 0; i != n; i++)
            {
                for (int j = 0; j != n; j++)
                {
                    if (i == j)
                    {
                        symm_avg_times[i, j] = 0.0;
                    }
                    else
                    {
                        // Example: 100 from i to j and 110 from j to i both become 105; the
                        // diagonal is set to 0.
                        symm_avg_times[i, j] = (asymm_avg_times[i, j] + asymm_avg_times[j, i]) / 2.0;
                    }
                }
            }

            // Kikeresi, hogy hol a legkisebb /legnagyobb időkülönbség.
            int minx = 0;
            int miny = 0;
            int maxx = 0;
            int maxy = 0;
            var minraw = double.MaxValue;
            var maxraw = double.MinValue;

            // Only pairs one or two positions apart along the index ring, wrapping around, are
            // searched; strict comparisons keep the first extreme in row-major order, so with all
            // values equal the same pair is both min and max and only that pair is excluded below.
            for (int i = 0; i != n; i++)
            {
                for (int j = 0; j != n; j++)
                {
                    if (i != j && (Math.Abs(i - j) == 1 || Math.Abs(i - j) == n - 1 || Math.Abs(i - j) == 2 ||
                        Math.Abs(i - j) == n - 2))
                    {
                        if (minraw > symm_avg_times[i, j])
                        {
                            minraw = symm_avg_times[i, j];
                            minx = i;
                            miny = j;
                        }
                        if (maxraw < symm_avg_times[i, j])
                        {
                            maxraw = symm_avg_times[i, j];
                            maxx = i;
                            maxy = j;
                        }
                    }
                }
            }


            for (int i = 0; i != n; i++)
            {
                for (int j = 0; j != n; j++)
                {
                    // The fit uses first and second ring neighbors only and skips the smallest and
                    // largest averaged time among them (both mirrored entries), the likeliest outliers.
                    if ((Math.Abs(i - j) == 1 || Math.Abs(i - j) == n - 1 || Math.Abs(i - j) == 2 ||
                        Math.Abs(i - j) == n - 2) && (i != minx || j != miny) && (i != maxx || j != maxy) &&
                        (i != miny || j != minx) && (i != maxy || j != maxx))
                    {
                        // theta is the angle between the two sensors as seen from the origin,
                        // folded to 0..pi.
                        theta = Math.Abs(Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X) - Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X));
                        if (theta > Math.PI)
                            theta = 2 * Math.PI - theta;

                        // sum_x counts the fitted pairs and sum_2y sums the chord values x, so the
                        // formula below is the least-squares intercept (Σy·Σx² − Σx·Σxy) / (n·Σx²
                        // − (Σx)²).
                        sum_x += 1;
                        // x = 2*sin(theta/2) is the chord length on a unit circle, so times are
                        // fit as intercept + slope*chord.
                        var x = Math.Sin(theta / 2.0) * 2.0;
                        var y = symm_avg_times[i, j];
                        sum_2y += x;
                        sum_x2 += (x * x);
                        sum_xy += (x * y);
                        sum_y += y; ;
                        sum_x2y2 += (y * y);
                    }
                }
            }

            time_correction = 0;
            // Example: points (1, 10) and (2, 12) give n 2, Σx 3, Σx² 5, Σy 22, Σxy 34, so (110 −
            // 102) / (10 − 9) = 8. A zero denominator, as with no fitted pairs or all chords
            // equal, leaves the correction at 0 before clamping.
            if (sum_x * sum_x2 - sum_2y * sum_2y != 0)
            {
                time_correction = (float)((sum_y * sum_x2 - sum_2y * sum_xy) / (sum_x * sum_x2 - sum_2y * sum_2y));
            }

            // Clamping can move a zero correction up to tc_min when tc_min is positive.
            if (time_correction > tc_max)
            {
                time_correction = tc_max;
            }
            else if (time_correction < tc_min)
            {
                time_correction = tc_min;
            }

            for (int i = 0; i != n; i++)
            {
                for (int j = 0; j != n; j++)
                {
                    if (i != j)
                    {
                        // The correction is subtracted from every off-diagonal entry, not only
                        // from the pairs used in the fit.
                        symm_avg_times[i, j] -= time_correction;
                    }
                }
            }

            for (int i = 0; i != n; i++)
            {
                for (int j = 0; j != n; j++)
                {
                    if (i != j)
                    {
                        // θ is recomputed for every off-diagonal pair, cast to float and folded to
                        // 0..π as in the fit.
                        theta = (float)Math.Abs(Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X) - Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X));

                        if (theta > Math.PI)
                            theta = (float)(2 * Math.PI - theta);

                        // Example: a = 0.5 gives factor 1 for opposite sensors (θ = π) and 0.5 +
                        // 0.5·0.5 = 0.75 for sensors a quarter turn apart; as θ shrinks the factor
                        // approaches a.
                        float regularized_time = a + (1 - a) * (float)Math.Pow(Math.Sin(theta / 2.0), 2);
                        symm_avg_times[i, j] *= regularized_time;
                    }
                }
            }

            // The result is a new matrix; the input matrix is only read.
            return symm_avg_times;
        }
    }
}
