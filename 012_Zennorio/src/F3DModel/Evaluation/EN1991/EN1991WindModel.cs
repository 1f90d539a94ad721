/*
 * Estimates the wind load on a tree by cutting its height into horizontal slices. For each slice
 * it asks the trunk and crown area calculators for the exposed area and centre height, then
 * multiplies that area by a drag factor and the peak velocity pressure at the slice top. Private
 * setters validate every parameter, and the public TrySet methods wrap them. Both public
 * calculations first re-run those setters, so unset or invalid state throws before any slicing.
 * CalculateAllSlices picks the slice boundaries and CalculateSingleSlice produces the
 * TreeSliceForce items. The public methods then reduce these to a resultant force with its height,
 * or to a moment about a given height.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using Mechanical.Collections;
using System;
using System.Collections.Generic;
using static Mechanical.Conditions.ConditionsExtensions;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    /// <summary>
    /// A new instance cannot calculate anything yet. Drag factor and wind velocity start at zero,
    /// which their setters reject, and both area calculators start null. All four must be set
    /// before CalculateWindForce or CalculateMomentum.
    /// </summary>
    internal class EN1991WindModel : IWindModel
    {
        public const double DefaultAirTemperatureInCelsius = 9.231957653157224;

        /// <summary>
        /// Cr and Iv throw for any evaluation height above this value.
        /// </summary>
        private const double Zmax = 200.0; // [m] not part of the EN1991 forumulas, but an input somewhere

        /// <summary>
        /// Cached once and used only by the Terrain setter to check membership.
        /// </summary>
        private static readonly TerrainCategory[] AllTerrainCategories = TerrainCategory.GetAll();

        private double dragFactor = default;

        private double basicWindVelocity = default;

        /// <summary>
        /// Starts at a finite value, so the temperature stays valid even if never set.
        /// </summary>
        private double airTemperatureInCelsius = DefaultAirTemperatureInCelsius;

        private TerrainCategory terrain = TerrainCategory.City;

        private IAreaCalculator trunkAreaCalculator = default;

        private IAreaCalculator crownAreaCalculator = default;

        public double DragFactor
        {
            get => this.dragFactor;
            // Accepts values in (0, 1]. For example, 0.3 is stored, while 0, 1.5 and NaN throw
            // before the field changes.
            private set
            {
                value
                    .ThrowIfInfinityNaNOrNonPositive(nameof(this.dragFactor));

                if (value > 1.0)
                {
                    throw new ArgumentOutOfRangeException()
                        .Store(nameof(value), value);
                }

                this.dragFactor = value;
            }
        }

        /// <summary>
        /// The setter throws before assigning, so a false result leaves the previous drag factor in
        /// place. Every exception is caught, not just range errors.
        /// </summary>
        public bool TrySetDragFactor(double value)
        {
            try
            {
                this.DragFactor = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public double BasicWindVelocityInMeterPerSeconds
        {
            get => this.basicWindVelocity;
            // Only finite positive values pass, so the zero default fails validation until a real
            // velocity is set.
            private set
            {
                value
                    .ThrowIfInfinityNaNOrNonPositive(nameof(this.basicWindVelocity));

                this.basicWindVelocity = value;
            }
        }

        public bool TrySetBasicWindVelocityInMeterPerSeconds(double value)
        {
            try
            {
                this.BasicWindVelocityInMeterPerSeconds = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public double DryAirTemperatureInCelsius
        {
            get => this.airTemperatureInCelsius;
            // Any finite temperature is accepted, including values below absolute zero in Kelvin.
            private set
            {
                value
                    .ThrowIfInfinityOrNaN(nameof(this.airTemperatureInCelsius));
                this.airTemperatureInCelsius = value;
            }
        }

        public bool TrySetDryAirTemperatureInCelsius(double value)
        {
            try
            {
                this.DryAirTemperatureInCelsius = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public TerrainCategory Terrain
        {
            get => this.terrain;
            // TerrainCategory defines no equality of its own, so the comparison is by reference.
            // The constructor is private, so any non-null value is one of the five listed
            // instances. Null matches no entry and is rejected.
            private set
            {
                var foundTerrain = false;
                foreach (var terrain in AllTerrainCategories)
                {
                    if (terrain == value)
                    {
                        foundTerrain = true;
                        break;
                    }
                }

                if (!foundTerrain)
                {
                    throw new ArgumentException()
                        .Store(nameof(this.terrain), value);
                }

                this.terrain = value;
            }
        }

        public bool TrySetTerrain(TerrainCategory value)
        {
            try
            {
                this.Terrain = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public IAreaCalculator TrunkAreaCalculator
        {
            get => this.trunkAreaCalculator;
            // Null is rejected here, so the calculator can only be null before it has been set for
            // the first time.
            set
            {
                Ensure.That(value)
                        .NotNull();
                this.trunkAreaCalculator = value;
            }
        }

        public IAreaCalculator CrownAreaCalculator
        {
            get => this.crownAreaCalculator;
            set
            {
                Ensure.That(value)
                        .NotNull();
                this.crownAreaCalculator = value;
            }
        }

        /// <summary>
        /// Assigning each property to itself re-runs its setter's validation. This turns an unset
        /// drag factor, zero velocity, or null calculator into an exception here instead of a bad
        /// result later. Temperature is not re-checked because its setter keeps it finite from the
        /// start.
        /// </summary>
        private TreeSliceForce[] TestParametersAndCalculateSlices()
        {
            this.DragFactor = this.DragFactor;
            this.BasicWindVelocityInMeterPerSeconds = this.BasicWindVelocityInMeterPerSeconds;
            this.Terrain = this.Terrain;
            this.TrunkAreaCalculator = this.TrunkAreaCalculator;
            this.CrownAreaCalculator = this.CrownAreaCalculator;

            var slices = CalculateAllSlices(
                this.DragFactor, this.BasicWindVelocityInMeterPerSeconds, this.DryAirTemperatureInCelsius, this.Terrain,
                this.TrunkAreaCalculator, this.CrownAreaCalculator);

            // An empty slice list would make CalculateWindForce divide zero by zero, so
            // calculation fails here instead.
            Ensure
                .That(slices)
                .NotNullOrEmpty();

            return slices;
        }

        /// <summary>
        /// Returns the total force and the height of its line of action, which is the
        /// force-weighted mean of the slice centres. Example: slices of 100 N at 2 m and 300 N at 6
        /// m give 400 N at (200 + 1800) / 400 = 5 m. The division is defined because each slice
        /// force is positive and the list is non-empty.
        /// </summary>
        public void CalculateWindForce(out double forceInNewtons, out double heightInMeters)
        {
            var slices = this.TestParametersAndCalculateSlices();
            double totalForceInNewtons = 0.0;
            double totalTorque = 0.0;
            foreach (var slice in slices)
            {
                totalForceInNewtons += slice.ForceInNewtons;
                totalTorque += slice.ForceInNewtons * slice.CenterHeightInMeters;
            }
            forceInNewtons = totalForceInNewtons;
            heightInMeters = totalTorque / totalForceInNewtons;
        }

        /// <summary>
        /// Sums the moment of every slice about a horizontal line at the given height, using each
        /// slice's centre height as its lever arm. A slice centred at or below the layer
        /// contributes nothing, even if its top reaches above the layer.
        /// </summary>
        public double CalculateMomentum(double layerHeightInMeters)
        {
            Ensure.That(layerHeightInMeters)
                .NotInfinityOrNaN()
                .NonNegative();

            var slices = this.TestParametersAndCalculateSlices();
            double momentum = 0.0;

            foreach (var slice in slices)
            {
                double relativeHeight = slice.CenterHeightInMeters - layerHeightInMeters;

                // Clamping to zero keeps slices under the layer from reducing the moment.
                if (relativeHeight < 0.0)
                {
                    relativeHeight = 0.0;
                }

                if (slice.ForceInNewtons < 0.0)
                {
                    throw new Exception(
                            "Negative \"slice\" forces are invalid!")
                        .StoreFileLine();
                }

                var sliceMomentum = relativeHeight * slice.ForceInNewtons;
                momentum += sliceMomentum;
            }

            return momentum;
        }

        /// <summary>
        /// The tree height is taken from the crown calculator alone. Trunk area above the crown's
        /// maximum height therefore falls outside every slice. Each height interval yields up to
        /// two slices, one for the trunk and one for the crown.
        /// </summary>
        private static TreeSliceForce[] CalculateAllSlices(
            double dragFactor, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain,
            IAreaCalculator trunkAreaCalculator, IAreaCalculator crownAreaCalculator)
        {
            if (trunkAreaCalculator.NullReference())
            {
                throw new ArgumentNullException(nameof(trunkAreaCalculator))
                    .StoreFileLine();
            }
            if (crownAreaCalculator.NullReference())
            {
                throw new ArgumentNullException(nameof(crownAreaCalculator))
                    .StoreFileLine();
            }

            var treeMaxHeightInMeters = crownAreaCalculator.MaxHeightInMeters;
            var results = new List<TreeSliceForce>();

            // Changing values to either 4 or 5 (arbitrary) produced wildly different result
            // perhaps due to different calculation of areas between minimums and heights
            if (treeMaxHeightInMeters <= terrain.Zmin)
            {
                // Single slice
                CalculateSingleSlice(0.0,
                    treeMaxHeightInMeters, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }
            else if (treeMaxHeightInMeters <= terrain.Zmin * 2)
            {
                // No inner slices, but there are boundary slices
                CalculateSingleSlice(0.0,
                    terrain.Zmin, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
                // Example for City terrain (Zmin 10 m) and a 15 m crown top: this branch produces
                // the intervals [0, 10] and [10, 15].
                CalculateSingleSlice(terrain.Zmin,
                    treeMaxHeightInMeters, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }
            else
            {
                // This is the normal condition, with boundary slices and a number of inner slices

                // To correct large abnomalities, the method had to be changed:
                // First get one bottom slice and one top slice as before,
                // but divide the middle areas in four (could be 5, or something else) slices.
                // In old version is was 10 - and the results were "wildly" different.
                // NOTE: might be more correct to calculate the areas 1-by-1 using the area calculator
                // instead of using an estimate and calculating it in big blocks.
                // That would, however, be very unefficient and slow.

                CalculateSingleSlice(0.0, terrain.Zmin,
                    trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);

                // The middle span excludes one Zmin band at the bottom and one at the top. Example
                // for City terrain and a 30 m crown: range = 30 − 10 − 10 = 10 and step = 2.5,
                // giving inner intervals [10, 12.5], [12.5, 15], [15, 17.5] and [17.5, 20]. The
                // top interval is then [20, 30].
                var range = treeMaxHeightInMeters - terrain.Zmin - terrain.Zmin;
                var step = range / 4;

                for (int i = 0; i < 4; ++i)
                {
                    var minHeight = terrain.Zmin + (step * i);
                    var maxHeight = minHeight + step;
                    CalculateSingleSlice(minHeight, maxHeight,
                        trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
                }

                CalculateSingleSlice(treeMaxHeightInMeters - terrain.Zmin, treeMaxHeightInMeters,
                    trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Trunk and crown are evaluated independently over the same interval. The trunk always
        /// uses a drag factor of 1.0, and the crown uses the configured factor. A part that has no
        /// positive area or centre height in the interval adds no slice.
        /// </summary>
        private static void CalculateSingleSlice(double minHeight, double maxHeight,
            IAreaCalculator trunkAreaCalculator, IAreaCalculator crownAreaCalculator, double crownDragFactor, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain,
            List<TreeSliceForce> results)
        {
            // Filters out the zero area and NaN centre that GetClampedAreaBetween returns for
            // empty or non-overlapping ranges. This keeps TreeSliceForce's positivity checks from
            // throwing.
            bool IsValidNumber(double value) =>
                !double.IsNaN(value) && !double.IsInfinity(value) && value > 1E-10;

            // Calculating trunk force
            var trunkMaxHeight = maxHeight;
            double trunkCenterHeight; // center height of the slice area
            var trunkWindArea =
                GetClampedAreaBetween(
                    minHeight, ref trunkMaxHeight, out trunkCenterHeight, trunkAreaCalculator);
            if (IsValidNumber(trunkWindArea) && IsValidNumber(trunkCenterHeight))
            {
                // The pressure is taken at the clamped top of the slice, which is the highest
                // point of that part within the interval.
                var trunkForce = CalculateForceAtHeight(1.0, trunkWindArea, basicWindVelocity, airTemperatureInCelsius, terrain, trunkMaxHeight);
                var trunkSlice = new TreeSliceForce(
                    minHeight, trunkMaxHeight, trunkCenterHeight, trunkForce, true);
                results.Add(trunkSlice);
            }

            // Calculating crown force
            var maxHeight2 = maxHeight;
            // Uses a fresh copy of maxHeight because the trunk call may have lowered the previous
            // copy through the ref parameter.
            var crownWindArea =
                GetClampedAreaBetween(
                    minHeight, ref maxHeight2, out trunkCenterHeight, crownAreaCalculator);
            if (IsValidNumber(crownWindArea) && IsValidNumber(trunkCenterHeight))
            {
                var crownForce = CalculateForceAtHeight(crownDragFactor, crownWindArea, basicWindVelocity, airTemperatureInCelsius, terrain, maxHeight2);
                var crownSlice = new TreeSliceForce(
                    minHeight, maxHeight2, trunkCenterHeight, crownForce, false);
                results.Add(crownSlice);
            }
        }

        /// <summary>
        /// Restricts the requested interval to the calculator's own height range before asking for
        /// the area. The clamped top is written back through maxHeight so the caller evaluates wind
        /// at the real top. The bottom is clamped only locally.
        /// </summary>
        private static double GetClampedAreaBetween(
            double minHeight, ref double maxHeight, out double centerHeight,
            IAreaCalculator areaCalculator)
        {
            if (minHeight > maxHeight)
            {
                throw new ArgumentException(
                        "minHeight larger than maxHeight!")
                    .Store(nameof(minHeight), minHeight)
                    .Store(nameof(maxHeight), maxHeight);
            }

            // A zero-height interval has no area. NaN marks the centre as unusable, so the caller
            // skips it.
            if (minHeight == maxHeight)
            {
                centerHeight = double.NaN;
                return 0.0;
            }

            // Touching a range edge counts as no overlap. For example, a trunk topping out at 8 m
            // returns no area for the interval [8, 12].
            if (minHeight >= areaCalculator.MaxHeightInMeters ||
                (maxHeight <= areaCalculator.MinHeightInMeters))
            {
                centerHeight = double.NaN;
                return 0.0;
            }

            minHeight = Math.Max(
                areaCalculator.MinHeightInMeters, minHeight);
            maxHeight = Math.Min(
                areaCalculator.MaxHeightInMeters, maxHeight);
            return areaCalculator.GetAreaBetween(minHeight, maxHeight, out centerHeight);
        }

        /// <summary>
        /// Force is drag factor × peak velocity pressure × area. A zero factor or zero area passes
        /// these checks and gives zero force.
        /// </summary>
        private static double CalculateForceAtHeight(
            double dragFactor, double area, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain, double z)
        {
            dragFactor
                .ThrowIfInfinityNaNOrNegative(nameof(dragFactor));

            area
                .ThrowIfInfinityNaNOrNegative(nameof(area));

            return dragFactor*Qp(terrain, z, basicWindVelocity, airTemperatureInCelsius)*area;
        }

        /// <summary>
        /// Roughness factor: 0.19 · (z0 / z0 of Agriculture)^0.07 · ln(z / z0). Heights below Zmin
        /// are raised to Zmin. Example for City terrain at z = 20 m: 0.19 · 20^0.07 · ln 20 ≈ 0.19
        /// · 1.233 · 2.996 ≈ 0.702.
        /// </summary>
        private static double Cr(TerrainCategory terrain, double z)
        {
            if (terrain.NullReference())
            {
                throw new ArgumentNullException(nameof(terrain))
                    .StoreFileLine();
            }

            z
                .ThrowIfInfinityNaNOrNegative(nameof(z));

            if (z < terrain.Zmin)
            {
                z = terrain.Zmin;
            }

            if (z > Zmax)
            {
                throw new ArgumentOutOfRangeException(nameof(z))
                    .Store(nameof(z), z)
                    .Store(nameof(Zmax), Zmax);
            }

            var z0Grass = TerrainCategory.Agriculture.Z0;
            return 0.19*Math.Pow(terrain.Z0/z0Grass, 0.07)*Math.Log(z/terrain.Z0);
        }

        /// <summary>
        /// Mean wind velocity is the roughness factor times the basic velocity. For example, 0.702
        /// × 25 m/s ≈ 17.6 m/s.
        /// </summary>
        private static double Vm(TerrainCategory terrain, double z, double basicWindVelocity)
        {
            basicWindVelocity
                .ThrowIfInfinityNaNOrNegative(nameof(basicWindVelocity));

            return Cr(terrain, z)*basicWindVelocity;
        }

        /// <summary>
        /// Turbulence intensity 1 / ln(z / z0), with the same Zmin floor and Zmax limit as Cr. For
        /// City terrain at 20 m it is 1 / ln 20 ≈ 0.334.
        /// </summary>
        private static double Iv(TerrainCategory terrain, double z)
        {
            if (terrain.NullReference())
            {
                throw new ArgumentNullException(nameof(terrain))
                    .StoreFileLine();
            }

            z
                .ThrowIfInfinityNaNOrNegative(nameof(z));

            if (z < terrain.Zmin)
            {
                z = terrain.Zmin;
            }

            if (z > Zmax)
            {
                throw new ArgumentOutOfRangeException(nameof(z))
                    .Store(nameof(z), z)
                    .Store(nameof(Zmax), Zmax);
            }

            var result = 1.0/Math.Log(z/terrain.Z0);
            return result;
        }

        /// <summary>
        /// Peak velocity pressure (1 + 7·Iv) · ρ/2 · vm², in pascals. Example for City terrain at
        /// 20 m, 25 m/s and 10 °C: 3.34 × 0.623 × 308 ≈ 641 Pa.
        /// </summary>
        private static double Qp(TerrainCategory terrain, double z, double basicWindVelocity, double airTemperatureInCelsius)
        {
            var Vm = EN1991WindModel.Vm(terrain, z, basicWindVelocity);
            var airDensity = GetAirDensity(
                airTemperatureInCelsius);

            var result = (1.0 + 7.0*Iv(terrain, z))*(airDensity/2.0)*(Vm*Vm);
            return result;
        }

        /// <summary>
        /// Uses the ideal gas law with standard sea-level pressure, 101325 Pa, and the specific gas
        /// constant of dry air. Example: 10 °C gives 283.15 K and 101325 / (287.058 × 283.15) ≈
        /// 1.247 kg/m³.
        /// </summary>
        private static double GetAirDensity(double airTemperatureInCelsius)
        {
            if (double.IsNaN(airTemperatureInCelsius) ||
                double.IsInfinity(airTemperatureInCelsius))
            {
                throw new ArgumentOutOfRangeException()
                    .Store("airTemperatureInCelsius", airTemperatureInCelsius);
            }

            var airTemperatureInKelvin = airTemperatureInCelsius + 273.15;
            // 128.6.2:
            var rho = 101325.0/(287.058*airTemperatureInKelvin);

            return rho;
        }

        /// <summary>
        /// Only EN1991CalculatorCrownModel is accepted, and it becomes the crown area calculator.
        /// Null and every other model type throw, so the crown calculator keeps its previous value.
        /// </summary>
        public void SetCrownModel(ICrownModel crownModel)
        {
            if (crownModel.NullReference())
            {
                throw new ArgumentNullException()
                    .StoreFileLine();
            }
            else if (crownModel is EN1991CalculatorCrownModel)
            {
                this.CrownAreaCalculator = (EN1991CalculatorCrownModel) crownModel;
                return;
            }

            throw new ArgumentException(
                    "Unknown crown model!")
                .Store("crownModelType", crownModel.GetType());
        }
    }
}
