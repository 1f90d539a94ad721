/*
 * Turns the asymmetric average travel times between sensors into a symmetric, corrected time
 * matrix. First, each pair's two directions are averaged. Then a least-squares line of time
 * against 2·sin(alpha/2) is fitted over pairs one or two steps apart around the ring, leaving out
 * the shortest and the longest such pair. Its intercept becomes time_correction, which is clamped
 * to [tc_min, tc_max] and subtracted from every off-diagonal time. Last, each time is scaled by a
 * + (1 − a)·sin²(alpha/2), where alpha is the angle between the two sensors as seen from the
 * origin of plane_coordinates.
 */
using System;

using Mechanical.Conditions;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
   internal static class RegularizeTime
   {
      /// <summary>
      /// 3 - angle between radial paths. Irregular changes if 2 is lower or higher
      /// a - beta−irregular_parameter
      /// </summary>
      internal static Matrix<double> Irregular(Matrix<double> asymm_avg_times,
         System.Collections.ObjectModel.ReadOnlyCollection<Vector2D> plane_coordinates,
         double a, float tc_min, float tc_max, out float time_correction)
      {
         if (asymm_avg_times.RowCount != plane_coordinates.Count || asymm_avg_times.ColumnCount != plane_coordinates.Count)
            throw new ArgumentException()
               .Store("AvgTimes_RowCount", asymm_avg_times.RowCount)
               .Store("AvgTimes_ColumnCount", asymm_avg_times.ColumnCount)
               .Store("PlaneCoord_Count", plane_coordinates.Count);

         // This range keeps the final scale factor between a and 1.
         if (a < 0.0 || a > 1.0)
            throw new ArgumentOutOfRangeException()
               .Store(nameof(a), a);

         int number_of_sensors = asymm_avg_times.ColumnCount;

         Double alpha;
         double N = 0;
         double sum1 = 0;
         double sum2 = 0;
         double sum3 = 0;
         double sum4 = 0;
         double sum5 = 0;
         // The diagonal stays zero here and through the later steps, which all skip i == j.
         MathNet.Numerics.LinearAlgebra.Double.DenseMatrix symm_avg_times = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(number_of_sensors, number_of_sensors);
         for (int i = 0; i != number_of_sensors; i++)
         {
            for (int j = 0; j != number_of_sensors; j++)
            {
               if (i == j)
                  symm_avg_times[i, j] = 0;
               else
                  symm_avg_times[i, j] = (asymm_avg_times[i, j] + asymm_avg_times[j, i]) / 2.0;
            }
         }

         {
            int min_row = 0;
            int min_col = 0;
            int max_row = 0;
            int max_col = 0;
            var min_val = double.MaxValue;
            var max_val = double.MinValue;
            // Finds the shortest and the longest pair among the neighbours used below, so the fit
            // can leave out both their cells, (i, j) and the mirror (j, i).
            for (int i = 0; i != number_of_sensors; ++i)
               for (int j = 0; j != number_of_sensors; ++j)
                  if (i != j && (Math.Abs(i - j) == 1 || Math.Abs(i - j) == number_of_sensors - 1 || Math.Abs(i - j) == 2 || Math.Abs(i - j) == number_of_sensors - 2))
                  {
                     if (min_val > symm_avg_times[i, j])
                     {
                        min_val = symm_avg_times[i, j];
                        min_row = i;
                        min_col = j;
                     }
                     if (max_val < symm_avg_times[i, j])
                     {
                        max_val = symm_avg_times[i, j];
                        max_row = i;
                        max_col = j;
                     }
                  }

            // Both (i, j) and (j, i) enter the sums, so every point is counted twice; doubling
            // every point leaves the fitted line unchanged.
            for (int i = 0; i != number_of_sensors; i++)
               for (int j = 0; j != number_of_sensors; j++)
                  if ((Math.Abs(i - j) == 1 || (Math.Abs(i - j) == (number_of_sensors - 1)) || Math.Abs(i - j) == 2 || Math.Abs(i - j) == number_of_sensors - 2)
                     && (min_row != i || min_col != j) && (min_row != j || min_col != i)
                     && (max_row != i || max_col != j) && (max_row != j || max_col != i))
                  {
                     // Polar angles can differ by up to 2π, and folding maps the gap into [0, π].
                     // For example, 170° and −170° give 340°, which folds to 20°.
                     alpha = Math.Abs(Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X) - Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X));
                     if (alpha > Math.PI)
                        alpha = 2 * Math.PI - alpha;
                     N = N + 1;
                     // Here x = 2·sin(alpha/2) is the chord between the two directions on a unit
                     // circle, with sum1 = Σx, sum2 = Σx², sum3 = Σx·t and sum4 = Σt.
                     sum1 = sum1 + Math.Sin(alpha / 2.0) * 2.0;
                     sum2 = sum2 + Math.Sin(alpha / 2.0) * 2.0 * (float)Math.Sin(alpha / 2.0) * 2.0;
                     sum3 = sum3 + Math.Sin(alpha / 2.0) * 2.0 * symm_avg_times[i, j];
                     sum4 = sum4 + symm_avg_times[i, j];
                     sum5 = sum5 + symm_avg_times[i, j] * symm_avg_times[i, j];
                  }
         }

         time_correction = 0;

         // This is the intercept of the least-squares line: (Σt·Σx² − Σx·Σxt) / (N·Σx² − (Σx)²).
         // With no usable pairs, or with all x equal, the denominator is zero and the correction
         // stays 0 before clamping.
         if (N * sum2 - sum1 * sum1 != 0)
            time_correction = (float)((sum4 * sum2 - sum1 * sum3) / (N * sum2 - sum1 * sum1));

         if (time_correction > tc_max)
            time_correction = tc_max;
         else
         {
            if (time_correction < tc_min)
               time_correction = tc_min;
         }

         // Only the diagonal is skipped, so the same correction shifts every pair, not just the
         // pairs used in the fit.
         for (int i = 0; i != number_of_sensors; i++)
            for (int j = 0; j != number_of_sensors; j++)
               if (i != j)
                  symm_avg_times[i, j] = symm_avg_times[i, j] - time_correction;

         for (int i = 0; i != number_of_sensors; i++)
            for (int j = 0; j != number_of_sensors; j++)
               if (i != j)
               {
                  alpha = Math.Abs(Math.Atan2(plane_coordinates[i].Y, plane_coordinates[i].X) - Math.Atan2(plane_coordinates[j].Y, plane_coordinates[j].X));
                  if (alpha > Math.PI)
                     alpha = 2 * Math.PI - alpha;
                  // Example: a = 0.5 and alpha = 60° give sin(30°) = 0.5 and a factor of 0.5 +
                  // 0.5·0.25 = 0.625. Opposite sensors (alpha = 180°) keep a factor of 1.
                  symm_avg_times[i, j] = symm_avg_times[i, j] * (a + (1 - a) * Math.Pow(Math.Sin(alpha / 2.0), 2.0));
               }
         return symm_avg_times;
      }
   }
}
