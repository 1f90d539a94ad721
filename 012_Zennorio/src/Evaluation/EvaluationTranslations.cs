/*
 * Turns evaluation settings and results into display text. Labels come from the "EvaluationPanel"
 * catalog in the translator's current language, and numbers are formatted with the WinForms number
 * culture. Quantities arrive in metric units. Each value method passes them through
 * To_Unit_Symbol, which normalizes to SI, converts into the active measurement system and appends
 * the localized unit symbol. The active system is the one fixed at construction, or otherwise
 * whatever the units service reports at the moment of the call. NaN and other invalid numbers
 * mostly become empty strings, while unmapped enum values throw.
 */
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using System;
using System.Globalization;
using Zennorio.WinForms.Utils;
using Velocity = Zennorio.Model.Units.Velocity;
using Temperature = Zennorio.Model.Units.Temperature;
using Length = Zennorio.Model.Units.Length;
using Force = Zennorio.Model.Units.Force;
using Pressure = Zennorio.Model.Units.Pressure;
using Mass = Zennorio.Model.Units.Mass;
using Torque = Zennorio.Model.Units.Torque;

namespace Zennorio.Evaluation
{
	public class EvaluationTranslations
	{
		private ITranslator translator;
		private ICatalog catalog;
		private IUnitsService unitService;
		/// <summary>
		/// When null, MeasurementSystem follows the units service on every access instead of a
		/// fixed choice.
		/// </summary>
		private MeasurementSystem? ms;

		public EvaluationTranslations(
			ITranslator translator,
			IUnitsService unitService
		) : this(translator, unitService, null)
		{
		}

		public EvaluationTranslations(
			ITranslator translator,
			IUnitsService unitService,
			MeasurementSystem? measurementSystem
		)
		{
			ArborSonic3D.Utils.Validation.Ensure.IsNotNull(translator, nameof(translator));
			ArborSonic3D.Utils.Validation.Ensure.IsNotNull(unitService, nameof(unitService));

			this.translator = translator;
			// The catalog is fetched once here, but TranslationCulture reads the translator's
			// Language on each access, so labels follow later language changes within this
			// catalog.
			this.catalog = this.translator.GetCatalog("EvaluationPanel");
			this.unitService = unitService;
			this.ms = measurementSystem;
		}

		private CultureInfo NumberCulture => WinFormsUtils.NumberCulture;
		private CultureInfo TranslationCulture => this.translator.Language;

		private MeasurementSystem MeasurementSystem
		{
			get
			{
				// A system given at construction wins; otherwise the service's current system is
				// read on each call.
				return this.ms.HasValue
					? this.ms.Value
					: this.unitService.MeasurementSystem;
			}
		}

		/// <summary>Converts to the user-defined unit.</summary>
		private string To_Unit( IUnitMagnitudeGroup unitGroup, double value, MeasurementSystem valueSystem )
		{
			// A null format makes double.ToString use its general format.
			return this.To_Unit( unitGroup, value, valueSystem, null );
		}

		/// <summary>Converts to the user-defined unit.</summary>
		private string To_Unit( IUnitMagnitudeGroup unitGroup, double value, MeasurementSystem valueSystem, string unitFormat )
		{
			// Two steps let any source system reach any target, for example a metric input is
			// first normalized to SI and then converted into the Imperial unit of the same group
			// when that system is active.
			double valueInSiUnit = unitGroup.ConvertToSI( valueSystem, value );      // This converts quantity to SI units
			return unitGroup.ConvertToUnit( MeasurementSystem, valueInSiUnit ).ToString( unitFormat, NumberCulture );   // This converts quantity to current MeasurementSystem
		}

		/// <summary>Gives symbol for the user-defined unit.</summary>
		private string To_Symbol( IUnitMagnitudeGroup unitGroup )
		{
			// Symbols use the translation culture, while the numbers beside them use the number
			// culture.
			return this.unitService.GetSymbol( unitGroup, this.TranslationCulture );
		}

		/// <summary>Converts to the user-defined unit and gives symbol for the user-defined unit.</summary>
		private string To_Unit_Symbol( IUnitMagnitudeGroup unitGroup, double value, MeasurementSystem valueSystem )
		{
			return this.To_Unit_Symbol( unitGroup, value, valueSystem, null );
		}

		/// <summary>Converts to the user-defined unit and gives symbol for the user-defined unit.</summary>
		private string To_Unit_Symbol( IUnitMagnitudeGroup unitGroup, double value, MeasurementSystem valueSystem, string unitFormat )
		{
			return To_Unit( unitGroup, value, valueSystem, unitFormat ) +
				" " +
				To_Symbol( unitGroup );
		}

		/// <summary>Formats an angle given in degrees with the degree symbol.</summary>
		private string To_Degrees( double angle )
		{
			// F0 rounds to whole degrees, for example 12.6 becomes "13 °".
			return angle.ToString( "F0", NumberCulture ) + " °";
		}

		public string WindGroup => catalog.GetTextWithFallback( "WindGroup_Label", TranslationCulture );

		public string CrownGroup => catalog.GetTextWithFallback( "CrownGroup_Label", TranslationCulture );

		public string TrunkGroup => catalog.GetTextWithFallback( "TrunkGroup_Label", TranslationCulture );

		public string TreeGroup => catalog.GetTextWithFallback( "TreeGroup_Label", TranslationCulture );

		public string LayersGroup => catalog.GetTextWithFallback( "LayersGroup_Label", TranslationCulture );

		public string LayerDetailsGroup => catalog.GetTextWithFallback( "LayerDetailsGroup_Label", TranslationCulture );

		public string WindModel => catalog.GetTextWithFallback( "WindModel_Label", TranslationCulture );

		public string ToWindModel( WindModel model )
		{
			switch ( model )
			{
				case Zennorio.F3DModel.Evaluation.WindModel.Uniform:
					return catalog.GetTextWithFallback( "WindModelOptions_Uniform", TranslationCulture );
				case Zennorio.F3DModel.Evaluation.WindModel.EN1991:
					// This name is returned as a literal and is not looked up in the catalog.
					return "EN1991";
			}

			// Any enum value outside the two cases above, including an undefined cast integer,
			// ends here.
			throw new ArgumentException( "Unknown wind model: " + model.ToString() );
		}

		public string TerrainCategory => catalog.GetTextWithFallback( "TerrainCategory_Label", TranslationCulture );

		public string ToTerrainCategory( TerrainCategory terrain )
		{
			if ( terrain == null )
				throw new ArgumentNullException( nameof( terrain ) );

			// Only categories 0 to 4 have labels; any other number throws below.
			switch ( terrain.Category )
			{
				case 0:
					return catalog.GetTextWithFallback( "TerrainCategoryOptions_Seashore", TranslationCulture );
				case 1:
					return catalog.GetTextWithFallback( "TerrainCategoryOptions_Lakeside", TranslationCulture );
				case 2:
					return catalog.GetTextWithFallback( "TerrainCategoryOptions_Agriculture", TranslationCulture );
				case 3:
					return catalog.GetTextWithFallback( "TerrainCategoryOptions_Village", TranslationCulture );
				case 4:
					return catalog.GetTextWithFallback( "TerrainCategoryOptions_City", TranslationCulture );
			}

			throw new ArgumentException( "Unknown terrain category: " + terrain.Category.ToString() );
		}

		public string WindVelocity_EN1991 => catalog.GetTextWithFallback( "EN1991BaseWindVelocity_Label", TranslationCulture );
		public string WindVelocity_Uniform => catalog.GetTextWithFallback( "UniformWindVelocity_Label", TranslationCulture );
		public string ToWindVelocity( double? windVelocityInMps )
		{
			// Input is always metres per second, so the source system is fixed to metric whatever
			// the display system is.
			const MeasurementSystem metricPreferred = MeasurementSystem.Metric;

			// With "0.#", 12.34 m/s shows as "12.3" plus the symbol, and a missing value gives an
			// empty string.
			if ( windVelocityInMps.HasValue )
				return To_Unit_Symbol( Velocity.MpsOnlyGroup.Default, windVelocityInMps.Value, metricPreferred, "0.#" );
			else
				return string.Empty;
		}

		public string DryAirTemperature => catalog.GetTextWithFallback( "DryAirTemperature_Label", TranslationCulture );
		public string ToDryAirTemperature( double? temperatureInCelsius )
		{
			const MeasurementSystem metricPreferred = MeasurementSystem.Metric;

			// Input is in Celsius and formatted with "0", so 21.6 shows as "22" in the display
			// unit.
			if ( temperatureInCelsius.HasValue )
				return To_Unit_Symbol( Temperature.FahrenheitCelsiusGroup.Default, temperatureInCelsius.Value, metricPreferred, "0" );
			else
				return string.Empty;
		}

		public string CrownModel => catalog.GetTextWithFallback( "CrownModel_Label", TranslationCulture );

		public string ToCrownModel( CrownModel model )
		{
			switch ( model )
			{
				case Zennorio.F3DModel.Evaluation.CrownModel.Manual:
					return catalog.GetTextWithFallback( "CrownModelOptions_Manual", TranslationCulture );
				case Zennorio.F3DModel.Evaluation.CrownModel.Calculator:
					return catalog.GetTextWithFallback( "CrownModelOptions_Calculator", TranslationCulture );
				case Zennorio.F3DModel.Evaluation.CrownModel.Drawn:
					return catalog.GetTextWithFallback( "CrownModelOptions_Drawn", TranslationCulture );
			}

			throw new ArgumentException( "Unknown crown model: " + model.ToString() );
		}

		public string Area => catalog.GetTextWithFallback( "Area_Label", TranslationCulture );
		public string ToArea( double crownAreaInSquareMeters )
		{
			// The input is in square metres and is shown with at most one decimal.
			return To_Unit_Symbol( Zennorio.Model.Units.Area.SquareMetre_SquareFootGroup.Default, crownAreaInSquareMeters, MeasurementSystem.Metric, "0.#" );
		}

		public string TopHeight => catalog.GetTextWithFallback( "TopHeight_Label", TranslationCulture );
		public string ToTopHeight( double crownTopInMeters )
		{
			// This and the two height methods below share the metre/foot group and the "0.#"
			// format.
			return To_Unit_Symbol( Length.MetreFootGroup.Default, crownTopInMeters, MeasurementSystem.Metric, "0.#" );
		}

		public string CenterHeight => catalog.GetTextWithFallback( "CenterHeight_Label", TranslationCulture );
		public string ToCenterHeight( double crownCoGInMeters )
		{
			return To_Unit_Symbol( Length.MetreFootGroup.Default, crownCoGInMeters, MeasurementSystem.Metric, "0.#" );
		}

		public string BottomHeight => catalog.GetTextWithFallback( "BottomHeight_Label", TranslationCulture );
		public string ToBottomHeight( double crownBottomInMeters )
		{
			return To_Unit_Symbol( Length.MetreFootGroup.Default, crownBottomInMeters, MeasurementSystem.Metric, "0.#" );
		}

		public string TiltAngle => catalog.GetTextWithFallback( "TiltAngle_Label", TranslationCulture );
		public string ToTiltAngle( double angleInRadians )
		{
			// The radian value is converted to degrees and subtracted from 90, for example 0.5236
			// rad (30°) gives 60 and shows "60 °". Math.Round uses banker's rounding before F0
			// formats the result.
			double a = (90 - ( angleInRadians * 180 / Math.PI ));   // Arbolytic convention 90 deg tilt angle means upright direction. Pioppo-F3D counts it from 0.
			return this.To_Degrees( Math.Round( a ) );
		}

		public string TiltDirection => catalog.GetTextWithFallback( "TiltDirection_Label", TranslationCulture );
		public string ToTiltDirection( double directionInRadians )
		{
			double direction = directionInRadians * 180 / Math.PI;
			// The azimuth conversion and rounding rules belong to TreeTiltDirection.
			double directionAzimuth = TreeTiltDirection.ToAzimuthDegrees( direction );
			string directionDesc = this.To_Degrees( TreeTiltDirection.Round( directionAzimuth ) );

			TreeTiltDirection.BasicOptions directionOption = TreeTiltDirection.GetOption( directionAzimuth );
			// A Manual option shows only the degrees; any other option shows its translated name
			// with the degrees in parentheses, like "<name> (45 °)".
			if ( directionOption == TreeTiltDirection.BasicOptions.Manual )
				return directionDesc;
			else
			{
				string optionDesc = TreeTiltDirection.Translate( directionOption, this.translator );
				return optionDesc + " (" + directionDesc + ")";
			}
		}

		/// <summary>
		/// The label key for wind load is "CrownF_Label".
		/// </summary>
		public string WindLoad => catalog.GetTextWithFallback( "CrownF_Label", TranslationCulture );
		public string ToWindLoad( double crownFInNewtons )
		{
			return To_Unit_Symbol( Force.Newton_PoundForceGroup.Default, crownFInNewtons, MeasurementSystem.Metric, "0" );
		}

		/// <summary>
		/// Only the symbol is returned here, for use beside values shown without one.
		/// </summary>
		public string WindLoad_Symbol => To_Symbol( Force.Newton_PoundForceGroup.Default );

		public string DragFactor => catalog.GetTextWithFallback( "DragFactor_Label", TranslationCulture );
		public string ToDragFactor( double dragFactor )
		{
			// Unitless, so no conversion is done, for example 0.256 shows as "0.26".
			return dragFactor.ToString( "0.##", NumberCulture );
		}

		public string YieldStrength => catalog.GetTextWithFallback( "YieldStrength_Label", TranslationCulture );
		public string ToYieldStrength( double yieldStrengthInMPa )
		{
			return To_Unit_Symbol( Pressure.MegaPascal_PoundPerSquareInchGroup.Default, yieldStrengthInMPa, MeasurementSystem.Metric, "0.#" );
		}

		/// <summary>
		/// Returns the converted number without a symbol and pairs with YieldStrength_Symbol.
		/// </summary>
		public string ToYieldStrength_Unit( double yieldStrengthInMPa )
		{
			return To_Unit( Pressure.MegaPascal_PoundPerSquareInchGroup.Default, yieldStrengthInMPa, MeasurementSystem.Metric, "0.#" );
		}

		public string YieldStrength_Symbol => To_Symbol( Pressure.MegaPascal_PoundPerSquareInchGroup.Default );

		public string ToGlobalSafetyFactor_WithoutRiskRating( double safetyFactor )
		{
			// The translated text is used as a composite format string and must carry a {0}
			// placeholder for the value, because malformed braces make string.Format throw
			// FormatException.
			string formatString = catalog.GetTextWithFallback( "SafetyFactor_Label", TranslationCulture );
			string safetyFactorDesc = ToGlobalSafetyFactor( safetyFactor );

			return string.Format( formatString, safetyFactorDesc );
		}

		public string ToGlobalSafetyFactor( double safetyFactor )
		{
			string ret;
			// NaN, infinities and negatives all count as insufficient data; any other value is
			// rounded to a whole percent, for example 137.6 gives "138 %".
			if ( double.IsNaN( safetyFactor ) || double.IsInfinity( safetyFactor ) || safetyFactor < 0 )
			{
				ret = catalog.GetTextWithFallback( "SafetyFactor_InsufficientData", TranslationCulture );
			}
			else
			{
				ret = safetyFactor.ToString( "0", NumberCulture ) + " %";
			}

			return ret;
		}

		public string ToLayerSafetyFactor( double safetyFactor )
		{
			string ret;
			// Unlike the global factor, only NaN is blanked here, so infinities and negative
			// values are still formatted.
			if ( double.IsNaN( safetyFactor ) )
			{
				ret = string.Empty;
			}
			else
			{
				ret = safetyFactor.ToString( "0", NumberCulture ) + " %";
			}

			return ret;
		}

		public string RiskRating => catalog.GetTextWithFallback( "RiskRating_Header", TranslationCulture );
		public string ToRiskRating( double safetyFactor )
		{
			// The same inputs that ToGlobalSafetyFactor reports as insufficient data give an empty
			// rating here.
			if ( double.IsNaN( safetyFactor ) || double.IsInfinity( safetyFactor ) || safetyFactor < 0 )
			{
				return string.Empty;
			}

			// Lower bounds are inclusive: below 50 is Extreme, 50 to below 100 is High, 100 to
			// below 150 is Moderate, and 150 or more is Low, so 99.9 is High and 100 is Moderate.
			if ( safetyFactor < 50 )
				return catalog.GetTextWithFallback( "RiskRating_Extreme", TranslationCulture );
			else if ( safetyFactor < 100 )
				return catalog.GetTextWithFallback( "RiskRating_High", TranslationCulture );
			else if ( safetyFactor < 150 )
				return catalog.GetTextWithFallback( "RiskRating_Moderate", TranslationCulture );
			else
				return catalog.GetTextWithFallback( "RiskRating_Low", TranslationCulture );
		}

		public string DecayedAreaRatio => catalog.GetTextWithFallback( "DecayedAreaRatio_Label", TranslationCulture );
		public string ToDecayedAreaRatio( double ratio )
		{
			string ret;
			if ( double.IsNaN( ratio ) )
			{
				ret = string.Empty;
			}
			else
			{
				// The ratio is printed without scaling, so it must already be a percentage; 23.4
				// gives "23 %".
				ret = ratio.ToString( "0", this.NumberCulture );
				ret += " %";
			}

			return ret;
		}

		public string AvgWallThickness => catalog.GetTextWithFallback( "AvgWallThickness_Label", TranslationCulture );
		public string ToAvgWallThickness( double thickness )
		{
			string ret;
			if ( double.IsNaN( thickness ) )
			{
				ret = string.Empty;
			}
			else
			{
				// Printed as a plain number with up to two decimals and no unit conversion.
				ret = thickness.ToString( "0.##", this.NumberCulture );
			}

			return ret;
		}

		public string WeightAboveLayer => catalog.GetTextWithFallback( "WeightAboveLayer_Label", TranslationCulture );
		public string ToWeightAboveLayer( double weightInKilograms )
		{
			string ret;
			if ( double.IsNaN( weightInKilograms ) )
			{
				ret = string.Empty;
			}
			else
			{
				const MeasurementSystem metricPreferred = MeasurementSystem.Metric;
				// Kilograms are converted for display and rounded to whole units.
				ret = To_Unit_Symbol( Mass.KilogramPoundGroup.Default, weightInKilograms, metricPreferred, "0" );
			}

			return ret;
		}

		public string M => catalog.GetTextWithFallback( "M_Label", TranslationCulture );
		public string ToM( double mInNewtonMetres )
		{
			string ret;
			if ( double.IsNaN( mInNewtonMetres ) )
			{
				ret = string.Empty;
			}
			else
			{
				const MeasurementSystem metricPreferred = MeasurementSystem.Metric;
				// Newton metres are converted for display and rounded to whole units.
				ret = To_Unit_Symbol( Torque.NewtonMetre_InchPoundForceGroup.Default, mInNewtonMetres, metricPreferred, "0" );
			}

			return ret;
		}

		public string MaxStress => catalog.GetTextWithFallback( "MaxStress_Label", TranslationCulture );
		public string ToMaxStress( double maxStressInMPa )
		{
			string ret;
			if ( double.IsNaN( maxStressInMPa ) )
			{
				ret = string.Empty;
			}
			else
			{
				const MeasurementSystem metricPreferred = MeasurementSystem.Metric;
				// Stress keeps up to two decimals, finer than the one decimal used for yield
				// strength.
				ret = To_Unit_Symbol( Pressure.MegaPascal_PoundPerSquareInchGroup.Default, maxStressInMPa, metricPreferred, "0.##" );
			}

			return ret;
		}

		public string LayerName_Header => catalog.GetTextWithFallback( "LayerName_Header", TranslationCulture );
		public string Height_Header => catalog.GetTextWithFallback( "Height_Header", TranslationCulture );
		public string SafetyFactor_Header => catalog.GetTextWithFallback( "SafetyFactor_Header", TranslationCulture );
		/// <summary>
		/// Uses the same catalog key as RiskRating.
		/// </summary>
		public string RiskRating_Header => catalog.GetTextWithFallback( "RiskRating_Header", TranslationCulture );

		public string ToLayerHeight( double heightInCm )
		{
			// The input is in centimetres and is rounded to whole units of the display system.
			return To_Unit_Symbol( Length.CentimetreInchGroup.Default, heightInCm, MeasurementSystem.Metric, "0" );
		}

		public string ToSensorCount( int sensorCount )
		{
			return sensorCount.ToString( NumberCulture );
		}

		public string ToSensorPositions_RawData( double data, bool isRectangleAscBsc )
		{
			// When the flag is set, the value is printed raw with one decimal and no unit;
			// otherwise it is treated as centimetres and converted.
			if ( isRectangleAscBsc )
			{
				return data.ToString( "0.0", this.NumberCulture );
			}
			else
			{
				return this.To_Unit_Symbol( Length.CentimetreInchGroup.Default, data, MeasurementSystem.Metric, "0.0" );
			}
		}
	}
}
