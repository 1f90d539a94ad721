/*
 * Builds the sensor-to-sensor distance matrix, then turns distances and regularized times into
 * line velocities in metres per second. The conversion helpers treat distances as centimetres and
 * times as microseconds.
 */
using System;
using System.Collections.ObjectModel;

using Mechanical.Conditions;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
   internal static class VelocityGraph
   {
      internal static Matrix<double> CalculateDistances(ReadOnlyCollection<Vector2D> planeCoordinates)
      {
         Ensure.That(planeCoordinates).NotNull();

         var sensor_count = planeCoordinates.Count;

         var distances = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(sensor_count, sensor_count);

         // Only the upper triangle is computed and then mirrored; the diagonal keeps its zero.
         for (int i = 0; i != distances.RowCount; ++i)
            for (int j = i + 1; j != distances.ColumnCount; ++j)
               distances[i, j] = distances[j, i] = (planeCoordinates[i] - planeCoordinates[j]).Length;

         return distances;
      }

      internal static Matrix<double> CalculateGraph(
         Matrix<double> distances,
         Matrix<double> regularizedTimes,
         double minLineVelocityMps)
      {
         Ensure.That(distances).NotNull();
         Ensure.That(regularizedTimes).NotNull();
         Ensure.That(distances.RowCount).Equal(regularizedTimes.RowCount);
         Ensure.That(distances.ColumnCount).Equal(regularizedTimes.ColumnCount);

         var graph = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(distances.RowCount, distances.ColumnCount);

         // A zero distance, on the diagonal or between coincident sensors, takes the floor
         // velocity, and every other result is floored too. For example, 30 cm over 600 µs gives
         // 0.3 / 0.0006 = 500 m/s.
         for (int i = 0; i < distances.RowCount; ++i)
            for (int j = 0; j < distances.ColumnCount; ++j)
               graph[i, j] = distances[i, j] == 0.0
                  ? minLineVelocityMps
                  : Math.Max(minLineVelocityMps, FromCmToM(distances[i, j]) / FromUSecToSec(regularizedTimes[i, j]));

         return graph;
      }

      private static double FromCmToM(double cm) =>
         cm / 100.0;

      private static double FromUSecToSec(double usec) =>
         usec * 1e-6;
   }
}
