/*
 * Turns repeated time readings into matrices: GetAverageTimeMatrix averages the readings for each
 * ordered pair, and Process then uses that matrix with the same rows to get per-pair standard
 * deviations and, per row, a root-mean-square of the differences between the two directions of
 * each pair. When the regular sensor count differs from the matrix size, only even rows and
 * columns are treated as regular. GetBlindTimeMatrix is a separate path that finds an optimal t0
 * from the regular average matrix and builds corrected rows and a full time matrix.
 */
using System;
using System.Linq;
using Zennorio.Model;
using Zennorio.Model.Math;

namespace Zennorio.F3DModel.Velocity
{
    public static class TimeProcessor
    {
        public static IMatrix GetAverageTimeMatrix(TimeRow.Nullable[][] rows)
        {
            if (rows == null || rows.Length == 0)
            {
                throw new ArgumentException("No time rows!");
            }

            return CalcAsymmAvgTimes(rows);
        }

        /// <summary>
        /// Expects the matrix from GetAverageTimeMatrix for the same rows; symm_differences gets
        /// one entry per matrix row.
        /// </summary>
        public static void Process(
            int regularSensorCount,
            TimeRow.Nullable[][] rows,
            IMatrix asymm_avg_times,
            out IMatrix asymm_std_devs,
            out double[] symm_differences)
        {
            if (asymm_avg_times == null)
            {
                throw new ArgumentNullException(nameof(asymm_avg_times));
            }

            asymm_std_devs = CalcAsymmStdDevs(regularSensorCount, rows, asymm_avg_times);
            
            symm_differences = new double[asymm_avg_times.RowCount];
            CalcSymmDifferences(regularSensorCount, asymm_avg_times, symm_differences);
        }
        
        private static IMatrix CalcAsymmAvgTimes(TimeRow.Nullable[][] rows)
        {
            // Square in the number of rows: rows[i] is the group of readings for matrix row i, and
            // Data[j] in each reading gives the value for column j, with the diagonal fixed at
            // zero.
            var matr = new GeneralMatrix(rows.Length, rows.Length);

            for (int i = 0; i < rows.Length; i++)
            {
                for (int j = 0; j < rows.Length; j++)
                {
                    if (i != j)
                    {
                        var row_data = rows[i];
                        int valid = 0;
                        for (int get = 0; get < row_data.Length; get++)
                        {
                            // A missing reading is skipped and kept out of the divisor below:
                            // readings 100, null, 200 give 150.
                            if (row_data[get].Data[j] != null)
                            {
                                matr[i, j] += row_data[get].Data[j].Value;
                                valid++;
                            }
                        }

                        // If a row has readings but all are missing for this column, the zero sum
                        // is divided by their count and stays 0.
                        matr[i, j] /= valid > 0 ? valid : row_data.Length;
                    }
                    else
                    {
                        matr[i, j] = 0;
                    }
                }
            }

            return matr;
        }
        
        private static IMatrix CalcAsymmStdDevs(
            int regularSensorCount, TimeRow.Nullable[][] rows, IMatrix asymm_avgs)
        {
            // ReSharper disable once RedundantLogicalConditionalExpressionOperand
            var inclusive = true && regularSensorCount != asymm_avgs.RowCount;
            var matr = new GeneralMatrix(asymm_avgs.RowCount, asymm_avgs.RowCount);
            
            for (int i = 0; i < asymm_avgs.RowCount; i++)
            {
                var i_condition = !inclusive || (i % 2 == 0);
                // A row with at most one reading is filled with zeros, since no spread can be
                // measured.
                if (rows[i].Length > 1)
                {
                    for (int j = 0; j < asymm_avgs.RowCount; j++)
                    {
                        var j_condition = !inclusive || (j % 2 == 0);
                        // This test reduces to j_condition, so in inclusive mode only even columns
                        // are computed and odd ones are left unwritten, whatever the row.
                        if ((i_condition && j_condition) || (!i_condition && j_condition))
                        {
                            int count = 0;
                            foreach (var time in rows[i])
                            {
                                int col = regularSensorCount == asymm_avgs.RowCount ? j : j / 2;
                                if (time.Data[col] != null)
                                {
                                    matr[i, j] += Math.Pow(
                                    asymm_avgs[i, j] - time.Data[col].Value, 2);
                                    count++;
                                }
                            }

                            // Sample standard deviation with divisor count - 1: readings 1 and 3
                            // around an average of 2 give (1 + 1) / 1 = 2 and a result of about
                            // 1.414; one or no reading gives 0.
                            matr[i, j] = count <= 1 ? 0 : matr[i, j] / (count - 1);
                            matr[i, j] = Math.Sqrt(matr[i, j]);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < asymm_avgs.RowCount; j++)
                    {
                        matr[i, j] = 0;
                    }
                }
            }

            return matr;
        }
        
        private static void CalcSymmDifferences(
            int regularSensorCount, 
            IMatrix asymm_avgs,
            double[] symm_diffs)
        {
            // ReSharper disable once RedundantLogicalConditionalExpressionOperand
            var inclusive = true && regularSensorCount != asymm_avgs.RowCount;
            var step_size = inclusive ? 2 : 1;
            
            for (int i = 0; i < asymm_avgs.RowCount; i+= step_size)
            {
                symm_diffs[i] = 0;
                for (int j = 0; j < asymm_avgs.RowCount; j+= step_size)
                {
                    symm_diffs[i] += Math.Pow(asymm_avgs[i, j] - asymm_avgs[j, i], 2);
                }
                // The sum is divided by the regular sensor count, not by the number of terms: with
                // 2 regular sensors and averages 10 and 14 for one pair, row 0 gives sqrt(16 / 2),
                // about 2.83.
                symm_diffs[i] /= regularSensorCount;
                symm_diffs[i] = Math.Sqrt(symm_diffs[i]);
            }

            // In inclusive mode odd rows were skipped above, so their entries are set to NaN
            // rather than a computed value.
            if (inclusive)
            {
                for (int i = 1; i < asymm_avgs.RowCount; i+= step_size)
                {
                    symm_diffs[i] = Double.NaN;
                }
            }
        }


        public static IMatrix GetBlindTimeMatrix(int regularSensorCount,
            System.Collections.Generic.IReadOnlyList<OuterExtSensorLayout.Value<Vector2D>> planeCoordinates, 
            float A, float minT0, float maxT0, TimeRow.Nullable[][] regularRows, TimeRow.Nullable[][] fullRows, 
            IMatrix regularAvgMatrix, out TimeRow.Nullable[][] dtCorrRows, out TimeRow.Nullable[][] noDtCorrRows)
        {
            float optimal_t0;
            // Only non-blind sensor coordinates are passed, matching the regular average matrix,
            // and the call yields the optimal_t0 used for the full time matrix below.
            RegularizeTime.Irregular(regularAvgMatrix,
                planeCoordinates.Where(lv => lv.Kind != OuterExtSensorLayout.RawDataKind.BlindSensor).Select(lv => lv.Val).ToList(), A,
                minT0, maxT0, out optimal_t0);
            
            // The two corrected row sets differ only in the last flag, false for dtCorrRows and
            // true for noDtCorrRows.
            dtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, regularSensorCount, planeCoordinates, false);
            noDtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, regularSensorCount, planeCoordinates, true);
            var calcTimes = BlindSensors.GetTimeMatrix(regularRows, fullRows, regularSensorCount,
                optimal_t0, planeCoordinates);
            
            // The result is square in the number of calcTimes rows, and each row is copied up to
            // its own length.
            var calcTimesMatrix = new GeneralMatrix(calcTimes.Length, calcTimes.Length);
            for (int i = 0; i < calcTimes.Length; i++)
            {
                for (int j = 0; j < calcTimes[i].Length; j++)
                {
                    calcTimesMatrix[i, j] = calcTimes[i][j].Value;
                }
            }

            return calcTimesMatrix;
        }
    }
}
