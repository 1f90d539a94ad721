/*
 * Picks, for each regular sensor, the rows that agree closely with one another. SelectRows gathers
 * one sensor's OK rows and marks the columns that are non-null and non-zero in all of them.
 * Through Distance it finds the row with the lowest average distance to the rest, then keeps each
 * row within auto_filter_limit of it, storing the result at the sensor's index.
 */
using System;
using System.Linq;

namespace Zennorio.Model
{
    internal static class AutoRowFilter
    {
        /// <summary>
        /// Square root of the summed squared differences over valid columns divided by count + 1,
        /// so differences 3 and 4 give sqrt(25 / 3) ≈ 2.89. Rows of unequal length get
        /// double.MaxValue.
        /// </summary>
        private static double Distance(TimeRows.NullableRow row1, TimeRows.NullableRow row2, bool[] validColumns)
        {
            if (row1.Data.Length != row2.Data.Length)
                return double.MaxValue;

            double dist = 0;
            int count = 0;

            for (int i = 0; i != row1.Data.Length; i++)
		    {
                if (validColumns[i])
                {
                    // Valid columns are non-null in every row SelectRows passes in, so Value is
                    // read without a check.
                    double val = (row1.Data[i].Value - row2.Data[i].Value);
                    dist += val * val;
                    count++;
                }
            }

            return System.Math.Sqrt(dist / (count + 1));
        }

        public static TimeRows.NullableRow[][] SelectRows(TimeRowInfos row_infos, double auto_filter_limit, int blindNullLimit, bool useRegularSensors)
        {
            var okRows = new TimeRows.NullableRow[row_infos.RegularSensorCount][];

            for (int currentSensor = 0; currentSensor < row_infos.RegularSensorCount; ++currentSensor)
            {
                // The Where index is the row's position in the ToNullableRows sequence, and
                // GetRowState and GetSensorIndex are asked about that position. The flag keeps
                // non-blind rows when true and blind rows when false.
                var rows = row_infos.TimeRows.ToNullableRows(blindNullLimit)
                    .Where((r, rowIndex) => useRegularSensors == !r.IsBlindRow && row_infos.GetRowState(rowIndex).IsOK && row_infos.GetSensorIndex(rowIndex) == currentSensor)
                    .ToArray();

                // which columns in all rows have a value other than null or zero
                var validColumns = new bool[row_infos.RegularSensorCount];
                for (int i = 0; i < row_infos.RegularSensorCount; ++i)
                {
                    validColumns[i] = true;
                    foreach (var r in rows)
                    {
                        if (!r.Data[i].HasValue || r.Data[i] == 0.0)
                        {
                            validColumns[i] = false;
                            break;
                        }
                    }
                }



                // Each entry is the sum of distances to the other rows over the full row count, so
                // distances 2 and 4 give 6 / 3 = 2. The divisor is the same for every row and
                // leaves the ranking unchanged.
                var averageDist = new double[rows.Length];

                for (int i = 0; i != rows.Length; ++i)
                {
                    averageDist[i] = 0;
                    for (int j = 0; j != rows.Length; ++j)
                    {
                        if (j != i)
                            averageDist[i] += Distance(rows[i], rows[j], validColumns);
                    }
                    averageDist[i] /= rows.Length;
                }

                // Choose the line that fits the best with others
                double bestDist = averageDist[0];
                // Reading rows[0] needs at least one matching row, and the strict > below keeps
                // the earliest row on ties.
                TimeRows.NullableRow bestRow = rows[0];

                for (int i = 1; i < rows.Length; ++i)
                {
                    if (bestDist > averageDist[i])
                    {
                        bestDist = averageDist[i];
                        bestRow = rows[i];
                    }
                }
                // Select the lines that are close enough to the best choice
                var selectedRows = new System.Collections.Generic.List<TimeRows.NullableRow>();

                foreach (var r in rows)
                {
                    // bestRow meets itself at distance 0, so it is kept whenever the limit isn't
                    // negative.
                    if (Distance(r, bestRow, validColumns) <= auto_filter_limit)
                        selectedRows.Add(r);
                }

                okRows[currentSensor] = selectedRows.ToArray();
            }
            return okRows;
        }
    }
}
