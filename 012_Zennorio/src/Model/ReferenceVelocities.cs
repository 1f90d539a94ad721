/*
 * Estimates a reference velocity from a square velocity matrix by averaging the middle half of the
 * velocities between each sensor and its next one and two neighbours around the ring, read in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.Model.Math;

namespace Zennorio.Model
{
    static class ReferenceVelocities
    {
        /// <summary>
        /// Automatically determines the reference velocity
        /// </summary>
        public static double CalculateAutoReferenceVelocities(IMatrix velocity_graph)
        {
            int sensorCount = velocity_graph.RowCount;

            List<double> values = Enumerable.Range(0, sensorCount).Select(
                i => new[] {
                        velocity_graph[i, (i + 1) % sensorCount],
                        velocity_graph[i, (i + 2) % sensorCount],
                        velocity_graph[(i + 1) % sensorCount, i],
                        velocity_graph[(i + 2) % sensorCount, i]
                    }
                ).SelectMany(i => i).OrderBy(i => i)
                                            .ToList();
            // With 5 sensors there are 20 values: the lowest 5 are skipped and the next 10 are
            // averaged.
            int half_cnt = values.Count / 4;
            double avg = values.Skip(half_cnt).Take(values.Count*2/4).Average();
            return avg;
        }
    }
}
