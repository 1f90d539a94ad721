/*
 * Reduces the near rows gathered for each sensor into three statistics. Row i of each result comes
 * from selection[i].RowsNear, whose sample rows are indexed by the other sensor j. The results are
 * the mean time per pair, the sample standard deviation around that mean, and, per sensor, the
 * root-mean-square gap between the two directions of its mean times. Process computes the averages
 * first because both other results read them.
 */
using System.Collections.Generic;

using Mechanical.Collections;
using Mechanical.Conditions;
using MathNet.Numerics.LinearAlgebra;
using Zennorio.SerialPort.BrabeLor;
using System;

namespace Zennorio.F3DModel.Velocity
{
   internal static class TimeProcessor
   {
      internal static void Process(List<AutoRowFilter.Result> selection, out Matrix<double> asymm_avg_times, out Matrix<double> asymm_std_devs, out double[] symm_differences)
      {
         Ensure.That(selection).NotNullEmptyOrSparse();
         asymm_avg_times = CalcAsymmAvgTimes(selection);
         asymm_std_devs = CalcAsymmStdDevs(selection, asymm_avg_times);
         symm_differences = CalcSymmDifferences(asymm_avg_times);
      }

      private static Matrix<double> CalcAsymmAvgTimes(List<AutoRowFilter.Result> selection)
      {
         Matrix<Double> asymm_avgs = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(selection.Count, selection.Count);
         for (int i = 0; i != selection.Count; i++)
            for (int j = 0; j != selection.Count; j++)
               if (j != i)
               {
                  // An empty RowsNear makes this division 0/0, which gives NaN.
                  var sample = selection[i].RowsNear;
                  for (int k = 0; k < sample.Count; k++)
                     asymm_avgs[i, j] += sample[k][j];
                  asymm_avgs[i, j] /= sample.Count;
               }
               else
                  asymm_avgs[i, j] = 0d;
         return asymm_avgs;
      }

      private static Matrix<double> CalcAsymmStdDevs(List<AutoRowFilter.Result> selection, Matrix<double> asymm_avgs)
      {
         var asymm_deviations = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(selection.Count, selection.Count);

         for (int i = 0; i != selection.Count; i++)
         {
            // With a single sample the n − 1 divisor would be zero, so the whole row is set to 0
            // instead.
            if (selection[i].RowsNear.Count > 1)
            {
               for (int j = 0; j < selection.Count; j++)
               {
                  var sample = selection[i].RowsNear;

                  double diff;

                  for (int k = 0; k < sample.Count; k++)
                  {
                     diff = asymm_avgs[i, j] - sample[k][j];
                     asymm_deviations[i, j] += diff * diff;
                  }
                  // This is the sample standard deviation with an n − 1 divisor. For example,
                  // samples 10 and 14 have mean 12 and squared gaps 4 + 4 = 8, so the result is √8
                  // ≈ 2.83.
                  asymm_deviations[i, j] /= sample.Count - 1;
                  asymm_deviations[i, j] = Math.Sqrt(asymm_deviations[i, j]);
               }
            }
            else
            {
               for (int j = 0; j < selection.Count; j++)
               {
                  asymm_deviations[i, j] = 0;
               }
            }
         }

         return asymm_deviations;
      }

      private static double[] CalcSymmDifferences(Matrix<double> asymm_avgs)
      {
         var symm_diff = new double[asymm_avgs.RowCount];
         for (int i = 0; i < symm_diff.Length; i++)
         {
            symm_diff[i] = 0;
            {
               double diff;
               for (int k = 0; k < symm_diff.Length; k++)
               {
                  diff = asymm_avgs[i, k] - asymm_avgs[k, i];
                  symm_diff[i] += diff * diff;
               }
            }
            // The divisor also counts sensor i itself, whose diagonal gap is 0. For example, gaps
            // 0, 3 and 4 give √(25/3) ≈ 2.89.
            symm_diff[i] /= symm_diff.Length;
            symm_diff[i] = Math.Sqrt(symm_diff[i]);
         }
         return symm_diff;
      }
   }
}
