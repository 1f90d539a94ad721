using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.F3DModel.Evaluation.Uniform;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.Units;

namespace Zennorio.Tests
{
    public class ModelTests
    {
        // n sensors evenly on a circle of radius 20 cm.
        static List<Vector2D> SensorCircle(int n)
        {
            return Enumerable.Range(0, n)
                .Select(i => new Vector2D(20 * Math.Cos(2 * Math.PI * i / n), 20 * Math.Sin(2 * Math.PI * i / n)))
                .ToList();
        }

        // A circle of 12 sensors (radius 20 cm) in a uniform 1000 m/s medium: times in µs.
        [Fact]
        public void VelocityMapOfUniformCircleIsNearTheMediumVelocity()
        {
            const int n = 12;
            var coords = SensorCircle(n);
            var times = new GeneralMatrix(n, n);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    times[i, j] = (coords[i] - coords[j]).Length * 1e4 / 1000.0;

            var radon = new InverseRadon(coords, 32);
            radon.RegularizedTimes = times;
            radon.RadonTransform();
            radon.Filtering();
            radon.BackProject(1.025);
            radon.Blur(1);
            radon.Rescale();
            radon.InvertMap(3000);

            IMatrix map = radon.VelocityMap;
            Assert.InRange(map[16, 16], 700, 1300);
            Assert.Equal(0, map[0, 0]);
        }

        // Times on the 12-sensor circle are the chord at 10 µs/cm plus a 30 µs offset, but the
        // neighbour pair 0-1 reads 200 µs too long both ways: the offset fit leaves out that outlier.
        [Fact]
        public void TimeOffsetFitLeavesOutBothCellsOfTheOutlierPair()
        {
            const int n = 12;
            var coords = SensorCircle(n);
            var times = new GeneralMatrix(n, n);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    times[i, j] = i == j ? 0 : (coords[i] - coords[j]).Length * 10 + 30;
            times[0, 1] += 200;
            times[1, 0] += 200;

            RegularizeTime.Irregular(times, coords, 0, -1000, 1000, out float offset);

            Assert.Equal(30, offset, 2);
        }

        // A ray along the y axis (phi = 0, x = 3) crosses a C-shaped outline four times; its
        // travel time runs between the outermost crossings: 3 cm at 10 µs/cm.
        [Fact]
        public void TravelTimeOfAnAxisRaySpansTheOutermostCrossings()
        {
            var coords = new[] { new Vector2D(2, 1), new Vector2D(2, 2), new Vector2D(4, 2), new Vector2D(4, 3),
                new Vector2D(0, 3), new Vector2D(0, 0), new Vector2D(4, 0), new Vector2D(4, 1) };
            var times = new GeneralMatrix(8, 8);
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < 8; j++)
                    times[i, j] = (coords[i] - coords[j]).Length * 10;

            var radon = new LinSRadonTransformator(coords, times, 1);
            Assert.Equal(30, radon.GetTravelTime(3, 0), 6);
        }

        // Inertia 2, 2 and product 1 put the principal axes at 45°; a moment about the axis
        // y = x bends the section about it, so points on that axis carry no bending stress.
        [Fact]
        public void MomentAboutAPrincipalAxisLeavesThatAxisUnstressed()
        {
            var identity = new GeneralMatrix(3, 3);
            for (int i = 0; i < 3; i++)
                identity[i, i] = 1;
            var onAxis = new List<Vector2D> { new Vector2D(100, 100), new Vector2D(-200, -200) };

            double stress = Zennorio.Model.StaticalAnalysis.MaxDirectedStress(1000, Math.PI / 4, 1, onAxis,
                identity, 2, 2, 1, Vector2D.Null, 0, 0, 0, 0);
            Assert.Equal(0, stress, 9);
        }

        [Fact]
        public void GeneralMatrixInverseUndoesTheMatrix()
        {
            var m = new GeneralMatrix(3, 3);
            double[,] values = { { 2, 0, 1 }, { 1, 3, 0 }, { 0, 1, 4 } };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    m[i, j] = values[i, j];

            var product = m * m.Inverse();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(i == j ? 1.0 : 0.0, product[i, j], 10);
            Assert.Equal(25.0, m.Determinant(), 10);
        }

        private static TrunkAreaCalculator Trunk() =>
            new TrunkAreaCalculator(new[] { 0.0, 1.0 }, new[] { 0.5, 0.45 }, 5.0);

        private static double UniformMomentum(double windSpeed)
        {
            var wind = new UniformWindModel();
            Assert.True(wind.TrySetDragFactor(0.25));
            Assert.True(wind.TrySetWindVelocityInMeterPerSeconds(windSpeed));
            wind.TrunkAreaCalculator = Trunk();
            wind.SetCrownModel(new ManualCrownModel { CrownAreaInSquareMeters = 60, CrownCenterHeightInMeters = 20 });
            return wind.CalculateMomentum(1.0);
        }

        private static double EN1991Momentum(double windSpeed)
        {
            var crown = new EN1991CalculatorCrownModel
            {
                CrownShape = CalculatorCrownShape.Ellipse,
                WidthInMeters = 8,
                HeightInMeters = 10,
                CrownBottomHeightInMeters = 5,
            };
            var wind = new EN1991WindModel();
            Assert.True(wind.TrySetDragFactor(0.25));
            Assert.True(wind.TrySetBasicWindVelocityInMeterPerSeconds(windSpeed));
            Assert.True(wind.TrySetTerrain(TerrainCategory.Village));
            wind.TrunkAreaCalculator = Trunk();
            wind.SetCrownModel(crown);
            return wind.CalculateMomentum(1.0);
        }

        // The safety factor is the layer's strength over the stress from this momentum, so a
        // larger momentum at a higher wind speed means a lower factor.
        [Fact]
        public void HigherWindSpeedGivesLargerMomentumInBothWindModels()
        {
            Assert.True(UniformMomentum(30) > UniformMomentum(25));
            Assert.True(UniformMomentum(25) > 0);
            Assert.True(EN1991Momentum(30) > EN1991Momentum(25));
            Assert.True(EN1991Momentum(25) > 0);
        }

        // The EN1991 slices take the trunk's centre height as their lever arm. A trunk tapering
        // from 1 m to 0.5 m over the first metre, then 0.5 m up to the crown at 2 m, has pieces
        // of 0.75 and 0.5 m² with centroids at 4/9 m and 1.5 m: (0.75 * 4/9 + 0.5 * 1.5) / 1.25.
        [Fact]
        public void TrunkCentreHeightIsTheAreaWeightedCentroid()
        {
            var trunk = new TrunkAreaCalculator(new[] { 0.0, 1.0 }, new[] { 1.0, 0.5 }, 2.0);
            Assert.Equal(1.25, trunk.GetAreaBetween(0.0, 2.0, out double centreHeight), 10);
            Assert.Equal(0.8667, centreHeight, 4);
        }

        [Fact]
        public void CrownAreaCalculatorGivesEllipseArea()
        {
            // The units service reads its symbols through the translator, as Program.Main sets it up.
            var units = TestApp.Registry.GetOne<IUnitsService>();
            using (var form = new CrownAreaCalculatorForm(units))
            {
                form.CrownShape = CalculatorCrownShape.Ellipse;
                form.WidthInMetres = 8;
                form.HeightInMetres = 10;
                Assert.Equal(62.8, form.CalculatedAreaInSquareMetre, 1);

                form.CrownShape = CalculatorCrownShape.Triangle;
                Assert.Equal(40.0, form.CalculatedAreaInSquareMetre, 6);
            }
        }

        [Fact]
        public void CrownAreaCalculatorShowsTheAreaInTheChosenUnits()
        {
            var units = TestApp.Registry.GetOne<IUnitsService>();
            var system = units.MeasurementSystem;
            units.MeasurementSystem = MeasurementSystem.American;
            try
            {
                using (var form = new CrownAreaCalculatorForm(units))
                {
                    form.CrownShape = CalculatorCrownShape.Triangle;
                    form.WidthInMetres = 8;
                    form.HeightInMetres = 10;
                    // the area is kept in m² (about 40, as the boxes hold feet) and shown in ft²
                    var label = (System.Windows.Forms.Label)typeof(CrownAreaCalculatorForm).GetField("AreaValue_Label", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                    Assert.Equal(string.Format("{0:0.#} {1}", form.CalculatedAreaInSquareMetre / 0.09290304, units.GetSymbol(Model.Units.Area.SquareMetre_SquareFootGroup.Default)), label.Text);
                }
            }
            finally
            {
                units.MeasurementSystem = system;
            }
        }

        [Fact]
        public void LeastSquaresRefitRecoversTheSensorRing()
        {
            double[,] exact = new double[8, 2];
            int k = 0;
            foreach (var p in global::Stitching.Stitching.CreateCircularCoords(8, 0.2))
            {
                exact[k, 0] = p[0];
                exact[k, 1] = p[1];
                k++;
            }
            var distances = global::Stitching.Stitching.DistdictFromCoords(exact);

            var start = (double[,])exact.Clone();
            var rng = new Random(1);
            for (int i = 2; i < 8; i++)
            {
                start[i, 0] += 0.01 * (rng.NextDouble() - 0.5);
                start[i, 1] += 0.01 * (rng.NextDouble() - 0.5);
            }

            var (fitted, cost) = global::Stitching.Stitching.RefitCoords(start, distances);
            Assert.True(cost < 1e-8);
            var refitted = global::Stitching.Stitching.DistdictFromCoords(fitted);
            foreach (var key in distances.Keys)
                Assert.Equal(distances[key], refitted[key], 5);
        }

        [Fact]
        public void TerrainCategoriesComeInOrderAndRejectUnknownIds()
        {
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, TerrainCategory.GetAll().Select(t => t.Category));
            Assert.Same(TerrainCategory.City, TerrainCategory.FromCategory(4));
            Assert.True(TerrainCategory.Seashore.Z0 < TerrainCategory.City.Z0);
            Assert.Throws<ArgumentOutOfRangeException>(() => TerrainCategory.FromCategory(5));
        }

        // A layout that fails its geometry is still created (it can be edited and saved), with
        // the reason kept in Error.
        [Fact]
        public void SensorLayoutsKeepTheReasonOfImpossibleInput()
        {
            // d1 = 40, d2 = 10 with a matching circumference: a ratio of 4 is too flat.
            var flat = OuterExtSensorPositions.ImportFromF3DX(OuterExtPositionScheme.Ellipse, 8, new double[] { 40, 10, 86, 5, 1 });
            Assert.False(flat.IsValid);
            Assert.IsType<TooPlaneException>(flat.Error);
            // 3 + 2 sensors per side pair give 10 sensors, not 8.
            Assert.IsType<SensorCountMissmatchException>(
                OuterExtSensorPositions.ImportFromF3DX(OuterExtPositionScheme.Rectangle, 8, new double[] { 40, 30, 3, 2, 2, 2, 2, 2, 5, 1 }).Error);
            // 6 sensors: spokes 0-1 and 0-2 of 10 cannot reach the opposite sensor 3 at 100.
            Assert.IsType<TriangleConditionVanishedException>(
                OuterExtSensorPositions.ImportFromF3DX(OuterExtPositionScheme.Irregular, 6, new double[] { 10, 10, 100, 10, 10, 10, 10, 10, 10, 1, 1 }).Error);
            Assert.True(OuterExtSensorPositions.ImportFromF3DX(OuterExtPositionScheme.Ellipse, 8, new double[] { 40, 30, 110, 5, 1 }).IsValid);
        }

        [Fact]
        public void IntersectionFindsTheSectionHitAndThePolygonInside()
        {
            var square = new[] { new Vector2D(0, 0), new Vector2D(2, 0), new Vector2D(2, 2), new Vector2D(0, 2) };
            Assert.True(Intersection.IsPointInPolygon(square, new Vector2D(1, 1)));
            Assert.False(Intersection.IsPointInPolygon(square, new Vector2D(3, 1)));

            // The line is given by a point and its normal: here the vertical line x = 1.
            var result = Intersection.Line2DWithSection2D(new Vector2D(1, -5), new Vector2D(1, 0), new Vector2D(0, 2), new Vector2D(2, 2), out Vector2D hit);
            Assert.Equal(Intersection.Result.Exact, result);
            Assert.Equal(new Vector2D(1, 2), hit);
            Assert.Equal(Intersection.Result.None,
                Intersection.Line2DWithSection2D(new Vector2D(5, -5), new Vector2D(1, 0), new Vector2D(0, 2), new Vector2D(2, 2), out hit));
            Assert.Equal(Intersection.Result.Parallel,
                Intersection.Line2DWithSection2D(new Vector2D(1, -5), new Vector2D(0, 1), new Vector2D(0, 2), new Vector2D(2, 2), out hit));
        }
    }
}
