/*
 * Builds two square matrices over the sensor positions: CalculateDistances gives the symmetric
 * pairwise distances, and CalculateGraph divides each distance by the matching regularized time to
 * get a speed per pair, never below a given minimum.
 */
using System;
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Velocity
{
    internal static class VelocityGraph
    {
        internal static Matrix<double> CalculateDistances(IReadOnlyList<Vector2D> planeCoordinates)
        {
            // distance in centimeters

            Ensure.That(planeCoordinates).NotNull();
            
            int size = planeCoordinates.Count;
            var distances = new DenseMatrix(size, size);

            for (int i = 0; i != distances.RowCount; i++)
            {
                // Starting at i + 1 computes each pair once and mirrors it; the diagonal keeps the
                // zero a new DenseMatrix starts with.
                for (int j = i + 1; j != distances.ColumnCount; j++)
                {
                    distances[i, j] = distances[j, i] = (planeCoordinates[i] - planeCoordinates[j]).Length;
                }
            }

            return distances;
        }

        internal static Matrix<double> CalculateGraph(Matrix<double> distances, Matrix<double> regularizedTimes, double minLineVelocityMps)
        {
            // velocity in meters per second

            Ensure.That(distances).NotNull();
            Ensure.That(regularizedTimes).NotNull();

            Ensure.That(distances.RowCount).Equal(regularizedTimes.RowCount);
            Ensure.That(distances.ColumnCount).Equal(regularizedTimes.ColumnCount);

            DenseMatrix velocity = new DenseMatrix(distances.RowCount, distances.ColumnCount);

            for (int i = 0; i < distances.RowCount; i++)
                for (int j = 0; j < distances.ColumnCount; j++)
                    velocity[i, j] = distances[i, j] == 0.0
                        ? minLineVelocityMps
                        : Math.Max(minLineVelocityMps, FromCmToM(distances[i, j]) / FromUSecToSec(regularizedTimes[i, j]));
            return velocity;
        }

        private static double FromCmToM(double cm) => cm / 100.0;

        private static double FromUSecToSec(double usec) => usec * 1e-6;
   }
}
