/*
 * Estimates one average velocity from a square velocity graph whose rows form a ring of sensors.
 * Each sensor's pairs one and two steps ahead are selected in a shared symmetric mask. The highest
 * and the lowest selected values are then dropped one at a time, and the remaining pairs are
 * averaged over the upper triangle, so each pair counts once. The steps must run in this order,
 * because trimming and averaging read the mask that the earlier steps leave behind.
 */
using System;

using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
   internal static class ReferenceVelocities
   {
      internal static void CalculateAutoReferenceVelocities(Matrix<double> velocity_graph, out double avg_velocity)
      {
         SymmetricSelection selection = new SymmetricSelection(velocity_graph.RowCount);
         SelectNeighbors(selection, 2);
         // A quarter of 2·n is removed from each end: with 8 sensors, 16 distinct pairs are
         // selected, the 4 highest and the 4 lowest are dropped, and 8 remain.
         int to_be_removed_count = (int)Math.Round(velocity_graph.RowCount * 2 * 0.25);
         DeselectUpperValues(velocity_graph, selection, to_be_removed_count);
         DeselectLowerValues(velocity_graph, selection, to_be_removed_count);
         avg_velocity = AvarageSelected(velocity_graph, selection);
      }

      private static void SelectNeighbors(SymmetricSelection selection, int degree)
      {
         for (int size = selection.Size, i = 0; i != size; ++i)
         {
            for (int d = 1; d <= degree; ++d)
            {
               // The modulo wraps around the ring, so the last sensors pair with the first ones.
               selection[i, (i + d) % size] = true;
            }
         }
      }

      private static void DeselectUpperValues(Matrix<double> velocity_graph, SymmetricSelection selection, int to_be_removed_count)
      {
         DeselectOutliers(velocity_graph, selection, to_be_removed_count, double.NegativeInfinity, (reference, value) => reference < value);
      }

      private static void DeselectLowerValues(Matrix<double> velocity_graph, SymmetricSelection selection, int to_be_removed_count)
      {
         DeselectOutliers(velocity_graph, selection, to_be_removed_count, double.PositiveInfinity, (reference, value) => reference > value);
      }

      /// <summary>
      /// Each pass scans only the cells at offsets 1 and 2, the same ones SelectNeighbors can set,
      /// and keeps the extreme value under the strict comparer, so ties keep the first one found.
      /// That cell is then cleared in both mirror positions. Starting from an infinity lets any
      /// finite value win; when nothing is still selected, the row stays -1 and the pass changes
      /// nothing.
      /// </summary>
      private static void DeselectOutliers(Matrix<double> velocity_graph, SymmetricSelection selection, int to_be_removed_count, double initial_value, Func<double, double, bool> comparer)
      {
         int rows = velocity_graph.RowCount;
         for (int k = 0; k != to_be_removed_count; ++k)
         {
            double reference_velocity = initial_value;
            int reference_velocity_row = -1;
            int reference_velocity_offset = 0;
            for (int i = 0; i != rows; ++i)
            {
               for (int d = 1; d <= 2; ++d)
               {
                  if (selection[i, (i + d) % rows])
                  {
                     double value = velocity_graph[i, (i + d) % rows];
                     if (comparer(reference_velocity, value))
                     {
                        reference_velocity = value;
                        reference_velocity_offset = d;
                        reference_velocity_row = i;
                     }
                  }
               }
            }
            if (reference_velocity_row != -1)
               selection[reference_velocity_row, (reference_velocity_row + reference_velocity_offset) % rows] = false;
         }
      }

      private static double AvarageSelected(Matrix<double> velocity_graph, SymmetricSelection selection)
      {
         double sum = 0;
         int count = 0;
         for (int i = 0; i != velocity_graph.RowCount; ++i)
         {
            for (int j = i+1; j != velocity_graph.ColumnCount; ++j)
            {
               if (selection[i, j])
               {
                  sum += velocity_graph[i, j];
                  count++;
               }
            }
         }
         // With no selected pair this is 0/0 in doubles, which gives NaN.
         return sum / count;
      }

      /// <summary>
      /// Setting (i, j) also sets (j, i), so the mask stays symmetric and either index order reads
      /// the same flag.
      /// </summary>
      private class SymmetricSelection
      {
         private bool[,] m_selection;

         public SymmetricSelection(int size)
         {
            m_selection = new bool[size, size];
         }
         public int Size => m_selection.GetLength(0);

         public bool this[int i, int j]
         {
            get
            {
               return m_selection[i, j];
            }
            set
            {
               m_selection[j, i] = m_selection[i, j] = value;
            }
         }
      }
   }
}
