/*
 * Turns sets of nullable time rows, one set per sensor row, into matrix statistics. These are an
 * average time for each ordered sensor pair, the sample standard deviation of those times, and for
 * each sensor a root-mean-square difference between the averages in the two directions.
 * GetAverageTimeMatrix must run first, because Process takes its result and derives both the
 * deviation matrix and the difference array from it. When the regular sensor count differs from
 * the matrix size the layout counts as staggered: only even columns get deviations, and only even
 * rows get differences.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;

namespace Zennorio.Model
{
    internal static class TimeProcessor
    {
        public static Math.IMatrix GetAverageTimeMatrix(TimeRows.NullableRow[][] rows)
        {
            Ensure.IsNotNullOrEmpty(rows, nameof(rows));
            return CalcAsymmAvgTimes(rows);
        }

        public static void Process(int regularSensorCount,
            TimeRows.NullableRow[][] rows,
            Math.IMatrix asymm_avg_times,
            out Math.IMatrix asymm_std_devs,
            out double[] symm_differences)
        {
            if (asymm_avg_times == null)
            {
                throw new ArgumentNullException(nameof(asymm_avg_times));
            }

            asymm_std_devs = CalcAsymmStdDevs(regularSensorCount, rows, asymm_avg_times);
            // Sized to the matrix rows, so each sensor gets one entry; in a staggered layout the
            // odd entries end up NaN.
            symm_differences = new double[asymm_avg_times.RowCount];
            CalcSymmDifferences(regularSensorCount, asymm_avg_times, symm_differences);
        }

        /// <summary>
        /// Averages each set rows[row] per column. A null value adds zero but still counts in the
        /// divisor, so 10, null and 20 average to 10. The diagonal is always 0, and an empty set
        /// gives 0/0, that is NaN.
        /// </summary>
        private static Math.IMatrix CalcAsymmAvgTimes(TimeRows.NullableRow[][] rows)
        {
            Math.IMatrix asymm_avgs = new Math.GeneralMatrix(rows.Length, rows.Length);

            for (int row = 0; row < rows.Length; row++)
            {
                for (int col = 0; col < rows.Length; col++)
                {
                    if (row != col)
                    {
                        TimeRows.NullableRow[] row_set = rows[row];
                        for (int i = 0; i < row_set.Length; i++)
                        {
                            // Accumulate the nonempty values.
                            asymm_avgs[row, col] += row_set[i].Data[col].GetValueOrDefault();
                        }
                        // Divide the numerator by the number of rows.
                        asymm_avgs[row, col] /= row_set.Length;
                    }
                    else
                    {
                        asymm_avgs[row, col] = 0.0;
                    }
                }
            }

            return asymm_avgs;
        }

        private static Math.IMatrix CalcAsymmStdDevs(int regularSensorCount, TimeRows.NullableRow[][] rows, Math.IMatrix asymm_avgs)
        {
            int sensor_count = asymm_avgs.RowCount;
            bool stagger_flag = regularSensorCount != sensor_count;

            Math.IMatrix asymm_std_dev = new Math.GeneralMatrix(sensor_count, sensor_count);
            // Calc asymmetric standard deviations.
            for (int row = 0; row < sensor_count; row++)
            {
                bool row_even_flag = !stagger_flag || (row % 2 == 0);
                // A set with a single row has no spread, so it takes the zero branch along with
                // empty sets.
                if (rows[row].Length > 1)
                {
                    // Handle rows that are not empty
                    for (int col = 0; col < sensor_count; col++)
                    {
                        bool col_even_flag = !stagger_flag || (col % 2 == 0);

                        // Both clauses hold exactly when col_even_flag is true, so with staggering
                        // only even columns are computed and odd ones are left untouched.
                        if ((!row_even_flag || col_even_flag)
                            && (row_even_flag || col_even_flag))
                        {
                            TimeRows.NullableRow[] row_set = rows[row];
                            // Staggered rows hold one value per regular sensor, so column 4 reads
                            // Data[2]; otherwise the column is used directly as the data index.
                            int index = regularSensorCount == sensor_count ? col : col / 2;
                            int count = 0;
                            foreach (TimeRows.NullableRow r in row_set)
                            {
                                if (r.Data[index].HasValue)
                                {
                                    asymm_std_dev[row, col] += System.Math.Pow(asymm_avgs[row, col] - r.Data[index].Value, 2.0);
                                    count++;
                                }
                            }
                            // Sample variance with a divisor of count minus one; with one value or
                            // none the deviation is 0 rather than a division by zero.
                            asymm_std_dev[row, col] = count <= 1 ? 0.0 : asymm_std_dev[row, col] / (count - 1);
                            asymm_std_dev[row, col] = System.Math.Sqrt(asymm_std_dev[row, col]);
                        }
                    }
                }
                else
                {
                    // Handle rows that have no times
                    for (int col = 0; col < sensor_count; col++)
                    {
                        asymm_std_dev[row, col] = 0.0;
                    }
                }
            }
            return asymm_std_dev;
        }

        private static void CalcSymmDifferences(int regularSensorCount, Math.IMatrix asymm_avgs, double[] symm_diffs)
        {
            int sensor_count = asymm_avgs.RowCount;
            bool stagger_flag = regularSensorCount != sensor_count;

            // Calc symmetric differences.
            int inc = stagger_flag ? 2 : 1;
            // Example: with two regular sensors and averages a[0,1]=10 and a[1,0]=6, row 0 sums 0
            // and 16, divides by 2 and takes the root, about 2.83.
            for (int row_i = 0; row_i < sensor_count; row_i += inc)
            {
                symm_diffs[row_i] = 0.0;
                for (int row_j = 0; row_j < sensor_count; row_j += inc)
                {
                    symm_diffs[row_i] += System.Math.Pow(asymm_avgs[row_i, row_j] - asymm_avgs[row_j, row_i], 2.0);
                }
                symm_diffs[row_i] /= regularSensorCount;
                symm_diffs[row_i] = System.Math.Sqrt(symm_diffs[row_i]);
            }
            if (stagger_flag)
            {
                // Odd positions are skipped by the loop above and are marked NaN here.
                for (int row_i = 1; row_i < sensor_count; row_i += inc)
                {
                    symm_diffs[row_i] = double.NaN;
                }
            }
        }
    }
}
