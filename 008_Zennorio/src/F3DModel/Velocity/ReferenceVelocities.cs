/*
 * Computes one reference velocity as a trimmed mean over ring-neighbor edges of a velocity graph.
 * Each sensor's edges to the next and second-next sensor, wrapping at the end, are marked in a
 * SymmetricSelection; then the highest values and then the lowest are removed one at a time, and
 * the edges still marked are averaged. All steps share one selection, so lower trimming works on
 * what upper trimming left.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace Zennorio.F3DModel.Velocity
{
    internal static class ReferenceVelocities
    {
        internal static void CalculateAutoReferenceVelocities(Matrix<double> velocity_graph, out double avg_velocity)
        {
            var choosen = new SymmetricSelection(velocity_graph.RowCount);
            SelectNeighbors(choosen, 2);

            // round(n·2·0.25) is a quarter of the 2n neighbor edges, removed from each end.
            // Example: 10 sensors give 20 edges; 5 highest and 5 lowest are dropped and 10 are
            // averaged.
            int to_be_removed = (int)Math.Round(velocity_graph.RowCount * 2 * 0.25); // 25%

            DeselectUpperValues(velocity_graph, choosen, to_be_removed);
            DeselectLowerValues(velocity_graph, choosen, to_be_removed);

            avg_velocity = AvarageSelected(velocity_graph, choosen);
        }


        private static void SelectNeighbors(SymmetricSelection selection, int degree)
        {
            int range = selection.Size;
            for (int i = 0; i < range; i++)
            {
                for (int dst = 1; dst <= degree; dst++)
                {
                    // The modulo wraps the last sensors to the first ones; the indexer marks both
                    // [i, j] and [j, i].
                    selection[i, (i + dst) % range] = true;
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

        private static void DeselectOutliers(Matrix<double> velocity_graph, SymmetricSelection selection, int to_be_removed_count, double initial_value, Func<double, double, bool> comparer)
        {
            int range = velocity_graph.RowCount;
            // Each pass scans all still-marked neighbor edges and clears the single most extreme
            // one; the comparison is strict, so ties keep the first edge found.
            for (int removed_idx = 0; removed_idx < to_be_removed_count; removed_idx++)
            {
                double extremity_value = initial_value;
                int extremity_i = -1;
                int extremity_dst = 0;
                for (int i = 0; i < range; i++)
                {
                    for (int dst = 1; dst <= 2; dst++)
                    {
                        if (selection[i, (i + dst) % range])
                        {
                            var edge_value = velocity_graph[i, (i + dst) % range];
                            if (comparer(extremity_value, edge_value))
                            {
                                extremity_value = edge_value;
                                extremity_dst = dst;
                                extremity_i = i;
                            }
                        }
                    }
                }

                // When nothing is marked any more, extremity_i stays −1 and the pass changes
                // nothing.
                if (extremity_i != -1)
                {
                    selection[extremity_i, (extremity_i + extremity_dst) % range] = false;
                }
            }
        }

        private static double AvarageSelected(Matrix<double> velocity_graph, SymmetricSelection selection)
        {
            double sum = 0;
            int count = 0;
            for (int i = 0; i < velocity_graph.RowCount; i++)
            {
                // Only j > i is read, so each symmetric pair counts once and diagonal marks never
                // count; an empty selection gives 0/0, which is NaN.
                for (int j = i + 1; j < velocity_graph.ColumnCount; j++)
                {
                    if (selection[i, j])
                    {
                        sum += velocity_graph[i, j];
                        ++count;
                    }
                }
            }
            return sum / count;
        }

        private class SymmetricSelection
        {
            private bool[,] s;
            public SymmetricSelection(int size) { this.s = new bool[size, size]; }
            public int Size => this.s.GetLength(0);
            /// <summary>
            /// Setting writes both mirrored cells, keeping the selection symmetric; reading looks
            /// only at the given order.
            /// </summary>
            public bool this[int i, int j] { get => this.s[i, j]; set => this.s[j, i] = this.s[i, j] = value; }
        }
    }
}
