/*
 * Computes the horizontal wind force on a tree as drag factor × exposed area × half the air
 * density × velocity squared, and the bending moment of that force about a given height. The
 * exposed area is the stored crown area plus the full-span area from the trunk area calculator,
 * while the force acts at the crown center height. Inputs are set either through Try setters,
 * which report validation failure as false, or from a crown model via SetCrownModel.
 * CalculateWindForce checks all of them again before computing.
 */
using Zennorio.F3DModel.Evaluation.EN1991;
using Mechanical.Conditions;
using Mechanical.Core;
using System;

namespace Zennorio.F3DModel.Evaluation.Uniform {
	public class UniformWindModel : IWindModel {
		/// <summary>
		/// Air density in kg/m³, used in the dynamic-pressure term.
		/// </summary>
		const double RhoAir = 1.2754;

		double dragFactor;
		double area;
		double windVelocity;
		double centerHeight;
		IAreaCalculator trunkAreaCalculator;

		public double DragFactor {
			get => dragFactor;
			private set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(dragFactor), value);
				if(value > 1) {
					throw new ArgumentOutOfRangeException().Store(nameof(value), value);
				}
				dragFactor = value;
			}
		}

		/// <summary>
		/// Any exception from the setter is swallowed and the previous value is kept; the other Try
		/// setters behave the same way.
		/// </summary>
		public bool TrySetDragFactor(double value) {
			try {
				DragFactor = value;
				return true;
			}
			catch { }
			return false;
		}

		public double CrownAreaInSquareMeters {
			get => area;
			private set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(area), value);
				area = value;
			}
		}

		public bool TrySetCrownAreaInSquareMeters(double value) {
			try {
				CrownAreaInSquareMeters = value;
				return true;
			} catch { }
			return false;
		}

		public double WindVelocityInMeterPerSeconds {
			get => windVelocity;
			private set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(windVelocity), value);
				windVelocity = value;
			}
		}

		public bool TrySetWindVelocityInMeterPerSeconds(double value) {
			try {
				WindVelocityInMeterPerSeconds = value;
				return true;
			} catch { }
			return false;
		}

		public double CrownCenterHeightInMeters {
			get => centerHeight;
			private set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(centerHeight), value);
				centerHeight = value;
			}
		}

		public bool TrySetCrownCenterHeightInMeters(double value) {
			try {
				CrownCenterHeightInMeters = value;
				return true;
			} catch { }
			return false;
		}

		public IAreaCalculator TrunkAreaCalculator {
			get => trunkAreaCalculator;
			set {
				Ensure.That(value).NotNull();
				trunkAreaCalculator = value;
			}
		}

		public void CalculateWindForce(out double forceInNewtons, out double heightInMeters) {
			// Make sure everything is set (if not: throw)
			DragFactor = DragFactor;
			CrownAreaInSquareMeters = CrownAreaInSquareMeters;
			WindVelocityInMeterPerSeconds = WindVelocityInMeterPerSeconds;
			CrownCenterHeightInMeters = CrownCenterHeightInMeters;
			TrunkAreaCalculator = TrunkAreaCalculator;

			double windArea, windTotalArea, windCenterHeightNotUsed;
			windArea = TrunkAreaCalculator.GetAreaBetween(TrunkAreaCalculator.MinHeightInMeters,
			                                              TrunkAreaCalculator.MaxHeightInMeters,
			                                              out windCenterHeightNotUsed);
			// Crown area plus the trunk area calculator's area.
			windTotalArea = CrownAreaInSquareMeters + windArea;
			// Example: a drag factor of 0.5, a total area of 10 m² and a velocity of 20 m/s give
			// 0.5 × 10 × 0.6377 × 400 = 1275.4 N.
			forceInNewtons = DragFactor * windTotalArea * (0.5 * RhoAir) * (WindVelocityInMeterPerSeconds * WindVelocityInMeterPerSeconds);
			// The force is reported at the crown center height, even though the trunk area also
			// contributes to it.
			heightInMeters = CrownCenterHeightInMeters;
		}

		public double CalculateMomentum(double layerHeightInMeters) {
			Ensure.That(layerHeightInMeters).NotInfinityOrNaN().NonNegative();
			double windForceInNewtons, windHeightInMeters;
			CalculateWindForce(out windForceInNewtons, out windHeightInMeters);
			// The lever arm is the force height above the layer. A force of 1275.4 N at 8 m about
			// a layer at 3 m gives 6377 N·m; a layer above the force height gives a negative
			// value.
			double momentum = (windHeightInMeters - layerHeightInMeters) * windForceInNewtons;
			return momentum;
		}

		public void SetCrownModel(ICrownModel crownModel) {
			if(crownModel.NullReference()) {
				throw new ArgumentNullException().StoreFileLine();
			}
			double crownArea;
			// On false, the previously stored area stays unchanged.
			if(crownModel.TryGetTotalArea(out crownArea)) {
				CrownAreaInSquareMeters = crownArea;
			}
			if(crownModel is ManualCrownModel) {
				CrownCenterHeightInMeters = ((ManualCrownModel)crownModel).CrownCenterHeightInMeters;
				return;
			}
			if(crownModel is UniformCalculatorCrownModel) {
				CrownCenterHeightInMeters = ((UniformCalculatorCrownModel)crownModel).CrownCenterHeightInMeters;
				return;
			}
			// Any other model type, EN1991CalculatorCrownModel included, reaches this point after
			// its area has already been stored.
			throw new ArgumentException("Unknown crown model!").Store("crownModelType", crownModel.GetType());
		}
	}
}
