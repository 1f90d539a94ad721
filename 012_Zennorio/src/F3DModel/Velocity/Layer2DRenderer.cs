/*
 * Turns one layer's measured times into a 51×51 coloured velocity image and supplies 3×3
 * homogeneous matrices that place that image on the sensor plane and the plane on screen. Render
 * regularises the times, rebuilds a time matrix from the distances and the velocity graph, has
 * VelocityMap compute the velocity grid, then standardises and colours each nonzero cell.
 * GetMap2PlaneMatrix and GetPlane2ScreenMatrix produce matrices that Transform applies to points.
 */
using Zennorio.Log;
using Zennorio.Taxonomy2;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Mechanical.Conditions;
using System;
using System.Linq;
using System.Threading;

namespace Zennorio.F3DModel.Velocity
{
    internal static class Layer2DRenderer
    {
        internal static Color32[,] Render(Project project, Layer layer, TaxonomyNode treeSpecies, CancellationToken cancellationToken, IProgress<float> progress)
        {
            Ensure.That(layer).NotNull();
            Ensure.That(layer.SensorLayout.IsValid(out var layoutException)).IsTrue(() => new InvalidOperationException("Invalid sensor layout!"));

            if (treeSpecies == null)
                throw new ArgumentNullException(nameof(treeSpecies));
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            TimeProcessor.Process(AutoRowFilter.SelectRows(layer, project.ProjectOptions), out var laserTimes, out var soundTimes, out var regCorrTimes);
            Matrix<double> regTimes;
            float resolution;

            try
            {
                // Regularisation failure is logged as a warning and Render returns null instead of
                // throwing, so callers must handle a null image.
                regTimes = RegularizeTime.Irregular(laserTimes, layer.SensorLayout.PlaneCoordinates, treeSpecies.A, project.ProjectOptions.Sensors.MinT0, project.ProjectOptions.Sensors.MaxT0, out resolution);
            }
            catch (Exception ex)
            {
                FLog.Warn("Failed to create regularized time matrix!", ex);
                return null;
            }

            Matrix<double> distances = VelocityGraph.CalculateDistances(layer.SensorLayout.PlaneCoordinates);
            Matrix<double> unclampedVelocity = VelocityGraph.CalculateGraph(distances, regTimes, project.MinRawLineVelocityInMpsF3D);
            // Replaces each off-diagonal time with distance / velocity taken from the velocity
            // graph.
            Matrix<double> clampedTime = GetClampedTimeMatrix(regTimes, distances, unclampedVelocity);
            // 51 is the grid size; it must match the image loops below and the 25-pixel centre in
            // GetMap2PlaneMatrix.
            VelocityMap.CalculateMap(layer.SensorLayout.PlaneCoordinates, clampedTime, 51, project.ProjectOptions.Sensors.MaxVelocityMps, out var velocityMap, cancellationToken, progress);
            ReferenceVelocities.CalculateAutoReferenceVelocities(unclampedVelocity, out var maxUnclampedVelocity);
            // The standardiser receives the largest unclamped velocity found by the
            // reference-velocity step.
            var self = VelocityStandardizer.From(project, layer, treeSpecies, maxUnclampedVelocity);
            ColorScheme colorScheme = ColorScheme.Detailed;
            var img = new Color32[51, 51];
            for (int i = 0; i < 51; ++i)
            {
                for (int j = 0; j < 51; ++j)
                {
                    // Reads column 50 − i, so the second image index runs in the opposite
                    // direction to the map's.
                    var v = velocityMap[j, 51 - i - 1];
                    if (v == 0)
                    {
                        // A zero velocity marks a cell with no value and gets an all-zero colour.
                        img[j, i] = new Color32(0, 0, 0, 0);
                    }
                    else
                    {
                        v = self.Standardize(v);
                        FloatColor cVelocity = colorScheme.Evaluate(v);
                        // Each float channel is scaled by 255 and truncated to a byte, with alpha
                        // passed first.
                        img[j, i] = new Color32((byte)(cVelocity.A * 255f), (byte)(cVelocity.R * 255f), (byte)(cVelocity.G * 255f), (byte)(cVelocity.B * 255f));
                    }
                }
            }
            return img;
        }

        /// <summary>
        /// Convert centimeter to meter.
        /// </summary>
        private static double FromCmToM(double cm)
        {
            return cm / 100.0;
        }

        /// <summary>
        /// Convert second to microsecond.
        /// </summary>
        private static double FromSecToUSec(double sec)
        {
            return sec * 1e6;
        }

        /// <summary>
        /// Calculate time as a result of distance/velocity.
        /// </summary>
        private static Matrix<double> GetClampedTimeMatrix(Matrix<double> unclampedTime, Matrix<double> distances, Matrix<double> clampedVelocityMatix)
        {
            var outMatrix = new DenseMatrix(unclampedTime.RowCount, unclampedTime.ColumnCount);
            for (int i = 0; i < unclampedTime.RowCount; ++i)
            {
                for (int j = 0; j < unclampedTime.ColumnCount; ++j)
                {
                    // Skip diagonal
                    if (i == j)
                    {
                        outMatrix[i, j] = unclampedTime[i, j];
                        continue;
                    }

                    // Distances are converted from centimetres to metres and divided by the
                    // velocity to give seconds, then microseconds: 30 cm at 1500 gives 0.3/1500 =
                    // 0.0002 s = 200.
                    var t = FromCmToM(distances[i, j]) / clampedVelocityMatix[i, j];
                    outMatrix[i, j] = FromSecToUSec(t);
                }
            }
            return outMatrix;
        }

        /// <summary>
        /// Applied right to left: shift the pixel so that cell 25 (25.5 with the half-pixel offset)
        /// is the origin, flip y, then scale 50 pixels to 2·maxRadius with a 2.5 % margin. With
        /// maxRadius 0.2 and no offset, pixel (50, 0) becomes (25, −25), then (25, 25), then
        /// ×0.0082, giving (0.205, 0.205).
        /// </summary>
        public static Matrix<double> GetMap2PlaneMatrix(double maxRadius, bool halfPixelOffset)
        {
            var halfOffset = halfPixelOffset ? 0.5 : 0.0;

            var centerAtZero = DenseMatrix.OfArray(new double[,] {
                { 1, 0, -25 - halfOffset },
                { 0, 1, -25 - halfOffset },
                { 0, 0, 1 }
            });

            var yAxisFlip = DenseMatrix.OfArray(new double[,] {
                { 1, 0, 0 },
                { 0, -1, 0 },
                { 0, 0, 1 }
            });

            const double domainToDisplacement = 1.025; // Add a margin of 2.5 % so the edges stay away from (0.5;0.5; 50.5;50.5) and create an offset
            var resizeToTexture = DenseMatrix.OfArray(new double[,] {
                { domainToDisplacement * (2 * maxRadius) / 50, 0, 0 },
                { 0, domainToDisplacement * (2 * maxRadius) / 50, 0 },
                { 0, 0, 1 }
            });

            return resizeToTexture * yAxisFlip * centerAtZero;
        }

        public static Matrix<double> GetPlane2ScreenMatrix(SensorLayout layout, int screenWidth, int screenHeight, float pointsPaddingPx)
        {
            var coords = layout.PlaneCoordinates;
            var minX = coords.Select(pt => pt.X).Min();
            var maxX = coords.Select(pt => pt.X).Max();
            var minY = coords.Select(pt => pt.Y).Min();
            var maxY = coords.Select(pt => pt.Y).Max();

            // Uses the extent around the plane origin, not the bounding-box centre, so the origin
            // lands at the screen centre.
            var dX = Math.Max(Math.Abs(minX), Math.Abs(maxX));
            var dY = Math.Max(Math.Abs(minY), Math.Abs(maxY));

            var screenMidX = screenWidth / 2.0;
            var screenMidY = screenHeight / 2.0;
            var dRadiusX = screenMidX - pointsPaddingPx;
            var scaleX = dRadiusX / dX;
            var dRadiusY = screenMidY - pointsPaddingPx;
            var scaleY = dRadiusY / dY;
            // The smaller scale keeps both axes inside the padding. For 800×600, padding 20, dX
            // 0.3 and dY 0.25, the scales are 1266.7 and 1120, so 1120 is used and (0.3, 0.25)
            // maps to (736, 20).
            var scaleMin = Math.Min(scaleX, scaleY);

            return new DenseMatrix(3, 3)
            {
                [0, 0] = scaleMin,
                [0, 1] = 0,
                [0, 2] = screenMidX,
                [1, 0] = 0,
                [1, 1] = -scaleMin,
                [1, 2] = screenMidY,
                [2, 0] = 0,
                [2, 1] = 0,
                [2, 2] = 1
            };
        }

        public static Vector2D Transform(Matrix<double> m, Vector2D v)
        {
            if (m == null || m.RowCount != 3 || m.ColumnCount != 3)
                throw new ArgumentNullException("Invalid matrix!").StoreFileLine();
            // Homogeneous multiply; the third component is dropped without dividing, which matches
            // the affine matrices built here.
            var dvec = new DenseVector(new double[] { v.X, v.Y, 1 });
            var result = m * dvec;
            return new Vector2D(result[0], result[1]);
        }
    }
}
