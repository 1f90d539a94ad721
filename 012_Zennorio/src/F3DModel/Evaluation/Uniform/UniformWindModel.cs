/*
 * Computes the horizontal wind drag force on a crown and trunk as drag factor times exposed area
 * times half the air density times velocity squared. The exposed area is the crown area plus the
 * trunk area from an IAreaCalculator. The force acts at the crown center height, and
 * CalculateMomentum turns it into a moment about a given layer height. Inputs go through private
 * validating setters, reached via the TrySet methods or, for crown area and center height, via
 * SetCrownModel. Every input must be set before a calculation, or the calculation throws.
 */
using System;
using Zennorio.F3DModel.Evaluation.EN1991;
using Mechanical.Conditions;
using Mechanical.Core;
using static Zennorio.F3DModel.Evaluation.StaticalAnalysis;

namespace Zennorio.F3DModel.Evaluation.Uniform
{
    internal class UniformWindModel : IWindModel
    {
        private const double RhoAir = 1.2754; // kg/m3 air density

        private double dragFactor;
        private double area;
        private double windVelocity;
        private double centerHeight;
        private IAreaCalculator trunkAreaCalculator;

        public double DragFactor
        {
            get
            {
                return dragFactor;
            }
            private set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(dragFactor), value);

                // Values above 1 are refused, so the factor stays within (0, 1].
                if (value > 1)
                {
                    throw new ArgumentOutOfRangeException().Store(nameof(value), value);
                }

                dragFactor = value;
            }
        }

        public bool TrySetDragFactor(double value)
        {
            // As in the other TrySet methods, any validation exception becomes false and the
            // previous value stays in place.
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

        public double CrownAreaInSquareMeters
        {
            get
            {
                return area;
            }
            private set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(area), value);
                area = value;
            }
        }

        public bool TrySetCrownAreaInSquareMeters(double value)
        {
            try
            {
                CrownAreaInSquareMeters = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public double WindVelocityInMeterPerSeconds
        {
            get
            {
                return windVelocity;
            }
            private set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(windVelocity), value);
                windVelocity = value;
            }
        }

        public bool TrySetWindVelocityInMeterPerSeconds(double value)
        {
            try
            {
                WindVelocityInMeterPerSeconds = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public double CrownCenterHeightInMeters
        {
            get
            {
                return centerHeight;
            }
            private set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(centerHeight), value);
                centerHeight = value;
            }
        }

        public bool TrySetCrownCenterHeightInMeters(double value)
        {
            try
            {
                CrownCenterHeightInMeters = value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public IAreaCalculator TrunkAreaCalculator
        {
            get
            {
                return trunkAreaCalculator;
            }
            set
            {
                Ensure.That(value).NotNull();
                trunkAreaCalculator = value;
            }
        }

        public void CalculateWindForce(out double forceInNewtons, out double heightInMeters)
        {
            // These self-assignments rerun each setter's check, so a value never set (still 0, or
            // a null calculator) throws here instead of yielding a zero force.
            DragFactor = DragFactor;
            CrownAreaInSquareMeters = CrownAreaInSquareMeters;
            WindVelocityInMeterPerSeconds = WindVelocityInMeterPerSeconds;
            CrownCenterHeightInMeters = CrownCenterHeightInMeters;
            TrunkAreaCalculator = TrunkAreaCalculator;

            double trunkCenterHeight;

            // The trunk's own center height is discarded; only its area is added to the crown
            // area.
            var trunkArea = TrunkAreaCalculator.GetAreaBetween(TrunkAreaCalculator.MinHeightInMeters, TrunkAreaCalculator.MaxHeightInMeters, out trunkCenterHeight);
            var effectiveCrownArea = CrownAreaInSquareMeters + trunkArea;
            // Example: drag 0.25, crown 20 m², trunk 2 m² and velocity 10 m/s give 0.25 * 22 *
            // 0.6377 * 100 ≈ 350.7 N.
            forceInNewtons = DragFactor * effectiveCrownArea * (RhoAir / 2) * (WindVelocityInMeterPerSeconds * WindVelocityInMeterPerSeconds);
            heightInMeters = CrownCenterHeightInMeters;
        }

        public double CalculateMomentum(double layerHeightInMeters)
        {
            Ensure.That(layerHeightInMeters).NotInfinityOrNaN().NonNegative();
            double force;
            double centerHeight;
            CalculateWindForce(out force, out centerHeight);

            // A layer above the crown center gives a negative lever arm and moment. Example:
            // center 8 m, layer 2 m and force 350.7 N give 6 * 350.7 ≈ 2104 N·m.
            var leverArm = centerHeight - layerHeightInMeters;
            var momentum = leverArm * force;
            return momentum;
        }

        public void SetCrownModel(ICrownModel crownModel)
        {
            if (crownModel.NullReference())
            {
                throw new ArgumentNullException().StoreFileLine();
            }

            double crownArea;
            // When the model reports no area (a uniform model without dimensions), the current
            // crown area is kept; an area of 0 from a manual model throws in the setter.
            if (crownModel.TryGetTotalArea(out crownArea))
            {
                CrownAreaInSquareMeters = crownArea;
            }

            // Only the manual and uniform calculator models supply a center height. Any other
            // type, including EN1991CalculatorCrownModel, ends in ArgumentException, after the
            // crown area may already have been stored.
            var manualCrown = crownModel as ManualCrownModel;
            if (manualCrown != null)
            {
                CrownCenterHeightInMeters = manualCrown.CrownCenterHeightInMeters;
                return;
            }

            var uniformCalculatorCrown = crownModel as UniformCalculatorCrownModel;
            if (uniformCalculatorCrown != null)
            {
                CrownCenterHeightInMeters = uniformCalculatorCrown.CrownCenterHeightInMeters;
                return;
            }

            throw new ArgumentException("Unknown crown model!").Store("crownModelType", crownModel.GetType());
        }
    }
}
