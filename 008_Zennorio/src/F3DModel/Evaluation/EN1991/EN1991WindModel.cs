/*
 * Estimates the wind load on a tree by cutting it into height bands, turning each band's trunk and
 * crown area into a force, and combining those forces. Callers set the drag factor, basic wind
 * velocity, air temperature and terrain category through the TrySet methods, and the two area
 * calculators through their setters. Every calculation first re-runs all property validation.
 * CalculateAllSlices then picks the bands, CalculateSingleSlice clips each band to a calculator's
 * height range, and CalculateForceAtHeight multiplies drag factor, peak velocity pressure and
 * area. CalculateWindForce reduces the slices to a total force and its force-weighted height, and
 * CalculateMomentum reduces them to a moment about a given height.
 */
using Zennorio.F3DModel.Modelling;
using Mechanical.Collections;
using Mechanical.Conditions;
using Mechanical.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public class EN1991WindModel : IWindModel
    {
        public const double DefaultAirTemperatureInCelsius = 9.231957653157224;
        private double airTemperatureInCelsius = DefaultAirTemperatureInCelsius;
        private TerrainCategory terrain = TerrainCategory.City;

        /// <summary>
        /// Cached list of the five category instances. The Terrain setter accepts a value only if
        /// it is one of these exact references, since TerrainCategory defines no equality of its
        /// own.
        /// </summary>
        private static readonly TerrainCategory[] AllTerrainCategories = TerrainCategory.GetAll();

        /// <summary>
        /// From 0.60 to 1.0
        /// </summary>
        public double DragFactor
        {
            get => dragFactor;
            private set
            {
                // This check and the one below give the accepted range 0 < value ≤ 1. NaN,
                // infinities, zero and negatives are all rejected.
                StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(dragFactor), value);
                if(value > 1)
                {
                    throw new ArgumentOutOfRangeException().Store(nameof(value), value);
                }
                dragFactor = value;
            }
        }
        /// <summary>
        /// Starts at 0, which the setter rejects, so any calculation throws until a valid drag
        /// factor has been set.
        /// </summary>
        private double dragFactor;
        /// <summary>
        /// From 0.60 to 1
        /// </summary>
        public bool TrySetDragFactor(double value)
        {
            // Each TrySet method goes through the private setter and turns any validation
            // exception into false. The setter throws before assigning, so a rejected value leaves
            // the old one unchanged.
            try
            {
                DragFactor = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 39 m/s at maximum
        /// </summary>
        public double BasicWindVelocityInMeterPerSeconds
        {
            get => basicWindVelocity;
            private set
            {
                // The code checks only that the value is finite and positive.
                StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(basicWindVelocity), value);
                basicWindVelocity = value;
            }
        }
        /// <summary>
        /// Starts at 0, so like dragFactor it must be set before any calculation; otherwise the
        /// re-validation there throws.
        /// </summary>
        private double basicWindVelocity;
        /// <summary>
        /// 39 m/s at maximum
        /// </summary>
        public bool TrySetBasicWindVelocityInMeterPerSeconds(double value)
        {
            try
            {
                BasicWindVelocityInMeterPerSeconds = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The dry bulb temperature at 11 AM.
        /// If there is absolutely no chance to determine this value,
        /// its value can be set to a default value of <see cref="DefaultAirTemperatureInCelsius"/>
        /// </summary>
        public double DryAirTemperatureInCelsius
        {
            get => airTemperatureInCelsius;
            private set
            {
                // Only NaN and infinities are rejected; zero and negative Celsius values are
                // accepted.
                StaticalAnalysis.ThrowIfInfinityOrNaN(nameof(airTemperatureInCelsius), value);
                airTemperatureInCelsius = value;
            }
        }
        /// <summary>
        /// The dry bulb temperature at 11 AM.
        /// If there is absolutely no chance to determine this value,
        /// its value can be set to a default value of <see cref="DefaultAirTemperatureInCelsius"/>
        /// </summary>
        public bool TrySetDryAirTemperatureInCelsius(double value)
        {
            try
            {
                DryAirTemperatureInCelsius = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Terrain category affects the wind speed, drag and turbulence, used during the calculation.
        /// Its value is typically determined by Land Use: Tree planting is right beside the street, park or any other landscape.
        /// If there is absolutely no chance to determine this value, its value can be set to a default value of <see cref="TerrainCategory.City"/>,
        /// which is actually guaranteed to represent a more conservative, higher wind speed, drag and turbulence.
        /// </summary>
        public TerrainCategory Terrain
        {
            get => terrain;
            private set
            {
                bool found = false;
                // Membership test by reference against the five known instances. A null or any
                // other instance finds no match, and the setter throws ArgumentException.
                foreach (TerrainCategory terrainCategory in AllTerrainCategories)
                {
                    if (terrainCategory == value) { found = true; break; }
                }
                if (!found) { throw new ArgumentException().Store(nameof(terrain), value); }
                terrain = value;
            }
        }

        /// <summary>
        /// Terrain category affects the wind speed, drag and turbulence, used during the calculation.
        /// Its value is typically determined by Land Use: Tree planting is right beside the street,
        /// park or any other landscape. If there is absolutely no chance to determine this value,
        /// its value can be set to a default value of <see cref="TerrainCategory.City"/>, which is
        /// actually guaranteed to represent a more conservative, higher wind speed, drag and turbulence.
        /// </summary>
        public bool TrySetTerrain(TerrainCategory value)
        {
            try
            {
                Terrain = value;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public IAreaCalculator TrunkAreaCalculator
        {
            get => trunkAreaCalculator;
            set
            {
                // Both calculators start as null, and CalculateAllSlices also throws on a null
                // one, so both must be assigned before calculating. The crown one can be assigned
                // through SetCrownModel.
                Ensure.That(value).NotNull();
                trunkAreaCalculator = value;
            }
        }
        private IAreaCalculator trunkAreaCalculator;

        /// <summary>
        /// Its MaxHeightInMeters is also taken as the tree height that decides how
        /// CalculateAllSlices bands the tree.
        /// </summary>
        public IAreaCalculator CrownAreaCalculator
        {
            get => crownAreaCalculator;
            set
            {
                Ensure.That(value).NotNull();
                crownAreaCalculator = value;
            }
        }
        private IAreaCalculator crownAreaCalculator;

        /// <summary>
        /// Assigning each property to itself re-runs its setter's checks. An unset drag factor or
        /// wind velocity (still 0), or a null calculator, is therefore caught here before any slice
        /// is computed.
        /// </summary>
        private TreeSliceForce[] TestParametersAndCalculateSlices()
        {
            DragFactor = DragFactor;
            BasicWindVelocityInMeterPerSeconds = BasicWindVelocityInMeterPerSeconds;
            Terrain = Terrain;
            TrunkAreaCalculator = TrunkAreaCalculator;
            CrownAreaCalculator = CrownAreaCalculator;
            // The temperature is not re-assigned; GetAirDensity checks it again for NaN and
            // infinities.
            var slices = CalculateAllSlices(DragFactor, BasicWindVelocityInMeterPerSeconds, DryAirTemperatureInCelsius, Terrain, TrunkAreaCalculator, CrownAreaCalculator);
            // Slices whose area or centre height is too small are dropped, so the list can come
            // back empty. This check rejects that case before callers sum or divide.
            Ensure.That(slices).NotNullOrEmpty();
            return slices;
        }

        /// <summary>
        /// Returns the total force and the height at which that total acts.
        /// </summary>
        public void CalculateWindForce(out double forceInNewtons, out double heightInMeters)
        {
            var slices = TestParametersAndCalculateSlices();

            double sum = 0;
            double avgHeightMul = 0;

            foreach (var item in slices)
            {
                sum += item.ForceInNewtons;
                avgHeightMul += item.ForceInNewtons * item.CenterHeightInMeters;
            }

            forceInNewtons = sum;
            // Resultant height is the force-weighted mean of slice centres. For example, slices of
            // 100 N at 2 m and 300 N at 6 m give 400 N acting at (200 + 1800) / 400 = 5 m. Every
            // slice force is positive by construction, so the divisor is positive whenever a slice
            // exists.
            heightInMeters = avgHeightMul / sum;
        }

        /// <summary>
        /// Sums each slice force times its lever arm above layerHeightInMeters, giving the moment
        /// in newton-metres at that height.
        /// </summary>
        public double CalculateMomentum(double layerHeightInMeters)
        {
            Ensure.That(layerHeightInMeters).NotInfinityOrNaN().NonNegative();
            var slices = TestParametersAndCalculateSlices();

            double value = 0;

            foreach (var item in slices)
            {
                // Slices whose centre lies at or below the layer get a zero lever arm and add
                // nothing. With the layer at 3 m, 100 N at 2 m adds 0 and 300 N at 6 m adds 300 ×
                // 3 = 900 N·m.
                double localLayerHeightInMeters = item.CenterHeightInMeters - layerHeightInMeters;
                if (localLayerHeightInMeters < 0)
                {
                    localLayerHeightInMeters = 0;
                }
                if (item.ForceInNewtons < 0) { throw new Exception("Negative \"slice\" forces are invalid!").StoreFileLine(); }
                double delta = localLayerHeightInMeters * item.ForceInNewtons;
                value += delta;
            }

            return value;
        }

        /// <summary>
        /// Splits the span from 0 to the crown top into height bands. It collects up to two slices
        /// per band, trunk then crown, in bottom-to-top band order.
        /// </summary>
        private static TreeSliceForce[] CalculateAllSlices(double dragFactor, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain, IAreaCalculator trunkAreaCalculator, IAreaCalculator crownAreaCalculator)
        {
            if (trunkAreaCalculator.NullReference()) { throw new ArgumentNullException(nameof(trunkAreaCalculator)).StoreFileLine(); }
            if (crownAreaCalculator.NullReference()) { throw new ArgumentNullException(nameof(crownAreaCalculator)).StoreFileLine(); }
            // Bands only reach this crown top, so any trunk area above it is not counted.
            double maxHeight = crownAreaCalculator.MaxHeightInMeters;
            List<TreeSliceForce> results = new List<TreeSliceForce>();

            #region Calc into results
            // A tree no taller than Zmin is one band; Cr and Iv raise every height below Zmin to
            // Zmin anyway.
            if (maxHeight <= terrain.Zmin)
            {
                CalculateSingleSlice(0, maxHeight, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }
            else if (maxHeight <= 2 * terrain.Zmin)
            {
                // Between Zmin and 2·Zmin the tree splits into the band below Zmin and a single
                // band above it.
                CalculateSingleSlice(0, terrain.Zmin, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
                CalculateSingleSlice(terrain.Zmin, maxHeight, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }
            else
            {
                // Taller trees get a bottom band up to Zmin, four equal bands up to maxHeight −
                // Zmin, and a top band Zmin high. For City (Zmin 10 m) and a 30 m tree the bands
                // are 0–10, 10–12.5, 12.5–15, 15–17.5, 17.5–20 and 20–30 m.
                CalculateSingleSlice(0, terrain.Zmin, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);

                // The middle span excludes the bottom and top Zmin bands; for the 30 m City tree
                // each band is (30 − 10 − 10) / 4 = 2.5 m.
                double sliceLength = (maxHeight - terrain.Zmin - terrain.Zmin) / 4d;
                for (int i = 0; i < 4; i++)
                {
                    double minHeight = terrain.Zmin + sliceLength * i;
                    double maxSliceHeight = minHeight + sliceLength;
                    CalculateSingleSlice(minHeight, maxSliceHeight, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
                }
                CalculateSingleSlice(maxHeight - terrain.Zmin, maxHeight, trunkAreaCalculator, crownAreaCalculator, dragFactor, basicWindVelocity, airTemperatureInCelsius, terrain, results);
            }
            #endregion

            return results.ToArray();
        }

        /// <summary>
        /// Builds up to two slices for one band: the trunk slice with drag factor 1 and the crown
        /// slice with the model's drag factor. Each is appended only if its area and centre height
        /// are finite and above 1e-10.
        /// </summary>
        private static void CalculateSingleSlice(double minHeight, double maxHeight, IAreaCalculator trunkAreaCalculator, IAreaCalculator crownAreaCalculator, double crownDragFactor, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain, List<TreeSliceForce> results)
        {
            const double epsilon = 1e-10;
            bool IsValidNumber(double value) => !Double.IsNaN(value) && !Double.IsInfinity(value) && value > epsilon;

            double clampedMaxHeight = maxHeight;
            double areaCenterHeight;
            // clampedMaxHeight is passed by ref and comes back lowered to the calculator's top, so
            // the slice is evaluated and recorded at that clamped top. The bottom stored in the
            // slice stays the unclamped band bottom.
            double clampedTrunkArea = GetClampedAreaBetween(minHeight, ref clampedMaxHeight, out areaCenterHeight, trunkAreaCalculator);
            if(IsValidNumber(clampedTrunkArea) && IsValidNumber(areaCenterHeight))
            {
                // Pressure is taken at the band top. Because Cr and Iv floor z at Zmin, which
                // exceeds Z0 in every category, qp grows with z here, so the top gives the band's
                // largest pressure.
                double sliceForce = CalculateForceAtHeight(1, clampedTrunkArea, basicWindVelocity, airTemperatureInCelsius, terrain, clampedMaxHeight);
                TreeSliceForce sliceResult = new TreeSliceForce(minHeight, clampedMaxHeight, areaCenterHeight, sliceForce, true);
                results.Add(sliceResult);
            }

            // A fresh copy of the band top is needed because the trunk call above may have lowered
            // the first one.
            double clampedMaxHeight_2 = maxHeight;
            double crownAreaCenterHeight;
            double clampedCrownArea = GetClampedAreaBetween(minHeight, ref clampedMaxHeight_2, out crownAreaCenterHeight, crownAreaCalculator);
            if(IsValidNumber(clampedCrownArea)&& IsValidNumber(crownAreaCenterHeight))
            {
                double sliceForce = CalculateForceAtHeight(crownDragFactor, clampedCrownArea, basicWindVelocity, airTemperatureInCelsius, terrain, clampedMaxHeight_2);
                TreeSliceForce sliceResult = new TreeSliceForce(minHeight, clampedMaxHeight_2, crownAreaCenterHeight, sliceForce, false);
                results.Add(sliceResult);
            }
        }

        /// <summary>
        /// Clips the band to the calculator's own height range and returns the area inside it. A
        /// band wholly outside that range returns area 0 with a NaN centre, which
        /// CalculateSingleSlice then drops.
        /// </summary>
        private static double GetClampedAreaBetween(double minHeight, ref double maxHeight, out double centerHeight, IAreaCalculator areaCalculator)
        {
            if (minHeight > maxHeight) { throw new ArgumentException("minHeight larger than maxHeight!").Store(nameof(minHeight), minHeight).Store(nameof(maxHeight), maxHeight); }
            if (minHeight == maxHeight) { centerHeight = Double.NaN;  return 0; } // not necessary: empty results are filtered out later
            if (minHeight >= areaCalculator.MaxHeightInMeters || maxHeight <= areaCalculator.MinHeightInMeters) { centerHeight = Double.NaN; return 0; }
            // Only the clamped top flows back to the caller through ref; the clamped bottom stays
            // local.
            minHeight = Math.Max(areaCalculator.MinHeightInMeters, minHeight);
            maxHeight = Math.Min(areaCalculator.MaxHeightInMeters, maxHeight);
            return areaCalculator.GetAreaBetween(minHeight, maxHeight, out centerHeight);
        }

        /// <summary>
        /// Slice force in newtons: drag factor × peak velocity pressure at height z (N/m²) × area
        /// (m²).
        /// </summary>
        private static double CalculateForceAtHeight(double dragFactor, double area, double basicWindVelocity, double airTemperatureInCelsius, TerrainCategory terrain, double z)
        {
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(dragFactor), dragFactor);
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(area), area);
            return dragFactor * Qp(terrain, z, basicWindVelocity, airTemperatureInCelsius) * area;
        }

        private static double Cr(TerrainCategory terrain, double z)
        {
            if (terrain.NullReference()) { throw new ArgumentNullException(nameof(terrain)).StoreFileLine(); }
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(z), z);
            // Heights below Zmin are raised to Zmin, so the profile is constant near the ground.
            if (z < terrain.Zmin) { z = terrain.Zmin; }

            const double Zmax = 200;

            // A band top above 200 m makes this throw, so a calculator reporting a taller tree
            // makes every calculation fail.
            if (z > Zmax) { throw new ArgumentOutOfRangeException(nameof(z)).Store(nameof(z), z).Store(nameof(Zmax), Zmax); }

            // Example for City (Z0 = 1) at z = 10 m: 0.19 × (1 / 0.05)^0.07 ≈ 0.234, times ln 10 ≈
            // 2.303, gives about 0.540.
            var lowestZ0 = TerrainCategory.Agriculture.Z0;
            return 0.19 * Math.Pow(terrain.Z0 / lowestZ0, 0.07) * Math.Log(z / terrain.Z0); // Eq National Annex (A.1) EN1991-1-4
        }

        /// <summary>
        /// Mean wind velocity at z; the City example at 10 m with a 25 m/s basic velocity gives
        /// about 0.540 × 25 ≈ 13.5 m/s.
        /// </summary>
        private static double Vm(TerrainCategory terrain, double z, double basicWindVelocity)
        {
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(basicWindVelocity), basicWindVelocity);
            return Cr(terrain, z) * basicWindVelocity; // Eq Main Text (4.3) EN1991-1-4
        }

        private static double Iv(TerrainCategory terrain, double z)
        {
            if (terrain.NullReference()) { throw new ArgumentNullException(nameof(terrain)).StoreFileLine(); }
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(z), z);
            if (z < terrain.Zmin) { z = terrain.Zmin; }

            const double Zmax = 200;

            if (z > Zmax) { throw new ArgumentOutOfRangeException(nameof(z)).Store(nameof(z), z).Store(nameof(Zmax), Zmax); }

            // Uses the same Zmin floor and 200 m ceiling as Cr; City at 10 m gives 1 / 2.303 ≈
            // 0.434.
            return 1 / Math.Log(z / terrain.Z0); // Eq Main Text (4.7) EN1991-1-4
        }

        private static double Qp(TerrainCategory terrain, double z, double basicWindVelocity, double airTemperatureInCelsius)
        {
            double Vm_z = Vm(terrain, z, basicWindVelocity);
            double AirDensity = GetAirDensity(airTemperatureInCelsius);

            // Continuing the City example at 10 m with about 1.25 kg/m³ air: (1 + 7 × 0.434) ×
            // 0.625 × 13.5² ≈ 460 N/m².
            return (1 + 7 * Iv(terrain, z)) * (AirDensity / 2) * (Vm_z * Vm_z);
        }

        /// <summary>
        /// Dry-air density from the ideal gas law ρ = p / (R·T) at a fixed pressure of 101325 Pa.
        /// At the default 9.23 °C (282.38 K) it gives 101325 / (287.058 × 282.38) ≈ 1.25 kg/m³.
        /// </summary>
        private static double GetAirDensity(double airTemperatureInCelsius)
        { // pdf: The Standard Atmosphere Memo
            if (Double.IsNaN(airTemperatureInCelsius) || Double.IsInfinity(airTemperatureInCelsius))
            {
                throw new ArgumentOutOfRangeException().Store(nameof(airTemperatureInCelsius), airTemperatureInCelsius);
            }

            double kelvin = airTemperatureInCelsius + 273.15;

            const double AirPressure = 101325; // N/m2 = pascal
            const double GasConstant = 287.058;

            return AirPressure / (GasConstant * kelvin); // density
        }

        /// <summary>
        /// Only an EN1991CalculatorCrownModel is accepted, and it is used directly as the crown
        /// area calculator. Any other crown model type throws ArgumentException and leaves the
        /// current calculator in place.
        /// </summary>
        public void SetCrownModel(ICrownModel crownModel)
        {
            if (crownModel.NullReference()) { throw new ArgumentNullException().StoreFileLine(); }
            if (crownModel is EN1991CalculatorCrownModel asTrapezoid)
            {
                CrownAreaCalculator = asTrapezoid;
                return;
            }
            throw new ArgumentException("Unknown crown model!").Store("crownModelType", crownModel.GetType());
        }
    }
}
