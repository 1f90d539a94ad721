/*
 * Turns one layer's measured travel times into a 51×51 grid of colors. Render gets averaged time
 * matrices and the tree species from CalculateTimeMatrixes, regularizes the times, derives
 * pairwise velocities, rebuilds a time matrix from those clamped velocities, interpolates a
 * velocity map over the grid, and colors each cell after standardizing it against an automatic
 * reference velocity. The showLudwig flag selects the branch that adds blind-sensor data and keeps
 * blind sensors in the coordinate list; RegularizeTime rejects a coordinate count that differs
 * from the matrix side, and Render then returns null. The other public methods build 3×3
 * homogeneous matrices that place grid cells on the sensor plane and the plane on a screen, and
 * apply such a matrix to a point.
 */
using Mechanical.Conditions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Linq;
using System.Threading;
using F3DModel.Core;
using Zennorio.Log;
using Zennorio.F3DModel.Calibration;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Taxonomy2;

namespace Zennorio.F3DModel.Velocity
{
    public static class Layer2DRenderer
    {
        internal static Color32[,] Render(Project project, Layer layer, CancellationToken cancellationToken, IProgress<float> progress, bool showLudwig)
        {
            // Argument checks run before any work: a null layer or a sensor layout that fails
            // IsValid throws, and only after that is a null project rejected.
            layer.NotNull();

            layer.SensorLayout.IsValid(out Exception lastError).IsTrue(() => new InvalidOperationException("Invalid sensor layout!"));

            if (project == null) { throw new ArgumentNullException("project"); }


            // Throws ArgumentException if the project has no tree species id or the id is not
            // found in the taxonomy; that exception is not caught here.
            CalculateTimeMatrixes(project, layer, showLudwig, out TaxonomyNode treeSpecies,
                out Zennorio.Model.OuterExtSensorLayout.Value<Vector2D>[] allPlaneCoords,
                out Matrix<double> avgTimes, out Matrix<double> stdDevs, out double[] symmDiffs);


            // Coordinates are filtered the same way the time matrix was built: every entry with
            // showLudwig, only non-blind ones otherwise.
            var validSensors = showLudwig ? allPlaneCoords.Select(lv => lv.Val).ToArray() :
                allPlaneCoords.Where(lv => lv.Kind != Zennorio.Model.OuterExtSensorLayout.RawDataKind.BlindSensor).Select(lv => lv.Val).ToArray();
            
            float timeCorrection;
            Matrix<double> regularizedTimeMatrix;
            try
            {
                // Returns symmetric times with an offset subtracted, where the offset is fitted
                // from neighbor pairs and clamped to the project's MinT0..MaxT0, and then scaled
                // using the species value A.
                regularizedTimeMatrix = RegularizeTime.Irregular(
                    avgTimes, validSensors, treeSpecies.A,
                    (float)project.ProjectOptions.Sensors.MinT0, (float)project.ProjectOptions.Sensors.MaxT0, out timeCorrection);
            }
            catch (Exception ex)
            {
                // Any failure while regularizing, including a count mismatch between validSensors
                // and avgTimes, is logged and becomes a null result, so callers must handle a null
                // grid.
                FLog.Warn("Failed to create regularized time matrix!", ex);
                return null;
            }
            var distances = VelocityGraph.CalculateDistances(validSensors);
            var velocityGraph = VelocityGraph.CalculateGraph(distances, regularizedTimeMatrix, project.MinRawLineVelocityInMpsF3D);

            // The diagonal keeps the regularized value; every other entry is recomputed from
            // distance and the clamped velocity graph, so the map is built from those velocities
            // rather than from the raw times.
            var clampedTime = GetClampedTimeMatrix(regularizedTimeMatrix, distances, velocityGraph);

            // The map size 51 must match the hard-coded 51 in the color loop below, which indexes
            // the map directly.
            VelocityMap.CalculateMap(validSensors, clampedTime, 51, project.ProjectOptions.Sensors.MaxVelocityMps, out Matrix<double> velocityMap, cancellationToken, progress);

            // The reference is a trimmed mean of the ring-neighbor edges of the velocity graph;
            // the standardizer combines it with project, layer and species.
            ReferenceVelocities.CalculateAutoReferenceVelocities(velocityGraph, out double reference_velocity);
            VelocityStandardizer standardizer = VelocityStandardizer.From(project, layer, treeSpecies, reference_velocity);
            ColorScheme colorScheme = ColorScheme.Detailed;

            // create the colors in labview direction (y up)
            Color32[,] velocityColors = new Color32[51, 51];

            for (int y = 0; y < 51; y++)
            {
                for (int x = 0; x < 51; x++)
                {
                    // The map's second index is reversed, so output row y reads map column 50 − y;
                    // for y = 0 the value comes from index 50, giving a y-up image.
                    double val = velocityMap[x, 51 - y - 1];

                    // A map value of exactly zero is drawn as fully transparent black and skips
                    // standardization.
                    if (val == 0)
                    {
                        velocityColors[x, y] = new Color32(0, 0, 0, 0);
                    }
                    else
                    {
                        val = standardizer.Standardize(val);

                        FloatColor color = colorScheme.Evaluate(val);

                        // Channels in 0..1 are scaled to 0..255 and truncated by the byte cast,
                        // e.g. 0.5 becomes 127; alpha is passed first here.
                        velocityColors[x, y] = new Color32((byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255));
                    }
                }
            }

            return velocityColors;
        }

        internal static void CalculateTimeMatrixes(Project project, Layer layer, bool calculateLudwig,
            out TaxonomyNode treeSpecies, out Zennorio.Model.OuterExtSensorLayout.Value<Vector2D>[] allPlaneCoords,
            out Matrix<double> avgTimes, out Matrix<double> stdDevs, out double[] symmDiffs)
        {
            // A missing species id throws before the taxonomy lookup is attempted.
            if (project.TreeSpeciesId == null)
            {
                throw new ArgumentException("Tree species is not specified!");
            }

            // The taxonomy DB is obtained through GetOrWaitForDB and searched by id; a null node
            // throws.
            var treeSpeciesMaybe = Zennorio.Taxonomy2.LatestTaxonomy.GetOrWaitForDB().FindNode(project.TreeSpeciesId.Value);
            if (treeSpeciesMaybe is null)
            {
                throw new ArgumentException($"Unable to find tree species! ({project.TreeSpeciesId})");
            }

            treeSpecies = treeSpeciesMaybe;

            // allPlaneCoords holds every sensor, blind ones included, in both branches; filtering
            // is left to the caller.
            layer.SensorLayout.GetPlaneCoordinates(out allPlaneCoords);

            if (!calculateLudwig)
            {
                // Without Ludwig only rows selected with true are averaged, and the same rows feed
                // Process for the standard deviations and symmetric differences.
                var selectedRows = AutoRowFilter.SelectRows(layer, project.ProjectOptions, true);

                var avgTimeMat = TimeProcessor.GetAverageTimeMatrix(selectedRows);
                TimeProcessor.Process(layer.RegularSensorCount, selectedRows, avgTimeMat, out IMatrix stdDevMat, out double[] symmDiffArr);

                // The casts require TimeProcessor to return GeneralMatrix instances; any other
                // IMatrix throws InvalidCastException.
                avgTimes = ((GeneralMatrix)avgTimeMat).ToMathNetMatrix();
                stdDevs = ((GeneralMatrix)stdDevMat).ToMathNetMatrix();
                symmDiffs = symmDiffArr;
            }
            else
            {
                // With Ludwig, rows selected with true and with false are both kept and passed,
                // with the plain average matrix, species A and the T0 limits, to
                // GetBlindTimeMatrix.
                var selectedRows = AutoRowFilter.SelectRows(layer, project.ProjectOptions, true);
                var selectedBlindRows = AutoRowFilter.SelectRows(layer, project.ProjectOptions, false);
                var avgTimeMat = TimeProcessor.GetAverageTimeMatrix(selectedRows);

                var blindAvgTimeMat = TimeProcessor.GetBlindTimeMatrix(
                    layer.RegularSensorCount, allPlaneCoords,
                    tree_A: (float)treeSpecies.A,
                    tc_min: project.ProjectOptions.Sensors.MinT0, tc_max: project.ProjectOptions.Sensors.MaxT0,
                    selectedRows, selectedBlindRows, avgTimes: avgTimeMat, out TimeRow.Nullable[][] virtualRows, out TimeRow.Nullable[][] transmitterBlindRows);

                // Process runs on the virtual rows returned above, not on selectedRows, so the
                // statistics belong to the blind-extended matrix.
                TimeProcessor.Process(layer.RegularSensorCount, virtualRows, blindAvgTimeMat, out IMatrix stdDevMat, out double[] symmDiffArr);

                avgTimes = ((GeneralMatrix)blindAvgTimeMat).ToMathNetMatrix();
                stdDevs = ((GeneralMatrix)stdDevMat).ToMathNetMatrix();
                symmDiffs = symmDiffArr;
            }
        }

        private static double FromCmToM(double cm) => cm / 100.0;
        private static double FromSecToUSec(double sec) => sec * 1e6;
        /// <summary>
        /// Create a time matrix based on the calculated velocities. On the diagonal the original measurement times.
        /// </summary>
        /// <param name="unclampedTime">The unfixed measurement times (time of flights). Not changed by this method</param>
        /// <param name="distances">The distances between the points.</param>
        /// <param name="clampedVelocityMatix"> The modified (clamped) velocity in between the measurement points.</param>
        /// <returns>The new time matrix.</returns>
        private static Matrix<double> GetClampedTimeMatrix(Matrix<double> unclampedTime,
            Matrix<double> distances, Matrix<double> clampedVelocityMatix)
        {
            // Diagonal entries are copied unchanged; only off-diagonal ones are derived.
            var res = new DenseMatrix(unclampedTime.RowCount, unclampedTime.ColumnCount);
            for (int i = 0; i < unclampedTime.RowCount; i++)
            {
                for (int j = 0; j < unclampedTime.ColumnCount; j++)
                {
                    if (i == j)
                    {
                        res[i, j] = unclampedTime[i, j];
                    }
                    else
                    {
                        // time = distance / velocity
                        double timeInSec = FromCmToM(distances[i, j]) / clampedVelocityMatix[i, j];
                        // Example: 30 cm at velocity 1500 gives 0.3 / 1500 = 0.0002 s, stored as
                        // 200 µs; a zero velocity yields infinity.
                        double timeInU = FromSecToUSec(timeInSec); // [us]
                        res[i, j] = timeInU;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// The product applies right to left: shift by −25 (−25.5 with halfPixelOffset), flip y,
        /// then scale by d. Example: maxRadius 10 gives d = 1.025·20/50 = 0.41, and grid point (50,
        /// 0) goes to (25, −25), then (25, 25), then (10.25, 10.25).
        /// </summary>
        public static Matrix<double> GetMap2PlaneMatrix(double maxRadius, bool halfPixelOffset)
        {
            double offset = halfPixelOffset ? 0.5 : 0;
            var orig_corner_matrix = DenseMatrix.OfArray(new double[,]{
                {1,0,-25-offset},
                {0,1,-25-offset},
                {0,0,1}});
            var turn_and_flip_matrix = DenseMatrix.OfArray(new double[,]{
                {1,0,0},
                {0,-1,0},
                {0,0,1}});
            double d = 1.025 * (2 * maxRadius) / 50.0;
            var scaling_matrix = DenseMatrix.OfArray(new double[,]{
                {d,0,0},
                {0,d,0},
                {0,0,1}});

            return scaling_matrix * turn_and_flip_matrix * orig_corner_matrix;
        }

        public static Matrix<double> GetPlane2ScreenMatrix(SensorLayout layout, int screenWidth, int screenHeight,
            float pointsPaddingPx)
        {
            var plane = layout.PlaneCoordinates;
            // An empty coordinate list makes Min throw InvalidOperationException.
            double xMin = plane.Select(pt => pt.X).Min();
            double xMax = plane.Select(pt => pt.X).Max();
            double yMin = plane.Select(pt => pt.Y).Min();
            double yMax = plane.Select(pt => pt.Y).Max();

            // Only the largest absolute extent per axis counts, so plane origin always lands on
            // the screen center even for an off-center layout.
            double maxX = Math.Max(Math.Abs(xMin), Math.Abs(xMax));
            double maxY = Math.Max(Math.Abs(yMin), Math.Abs(yMax));

            double paddingRight = pointsPaddingPx;
            double paddingTop = pointsPaddingPx;

            // We'll fix the orientation later, so we act as in a math space
            // We place the (0/0) in the center first
            double centerX = screenWidth / 2.0;
            double centerY = screenHeight / 2.0;

            double scaleX = (centerX - paddingRight) / maxX;
            double scaleY = (centerY - paddingTop) / maxY;

            // The smaller scale keeps the aspect ratio and both axes inside the padding. Example:
            // a 400×300 screen, padding 10, maxX 20 and maxY 15 give scaleX 9.5 and scaleY 9.33,
            // so s = 9.33.
            double s = Math.Min(scaleX, scaleY);

            var m = new DenseMatrix(3, 3);
            m[0, 0] = s;  m[0, 1] = 0;                m[0, 2] = centerX;
            // Negating the y scale turns math y-up into screen y-down.
            m[1, 0] = 0;                m[1, 1] = -s;            m[1, 2] = centerY;
            m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = 1;

            return m;
        }

        public static Vector2D Transform(Matrix<double> m, Vector2D v)
        {
            if (m == null || m.RowCount != 3 || m.ColumnCount != 3)
            {
                throw new ArgumentNullException("Invalid matrix!").StoreFileLine();
            }

            // The point gets homogeneous w = 1 and the result's third component is dropped without
            // division, which fits the affine matrices built above.
            var vPoint = new DenseVector(new double[] { v.X, v.Y, 1 });
            var res = m * vPoint;
            return new Vector2D(res[0], res[1]);
        }
    }
}
