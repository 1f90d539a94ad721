/*
 * Keeps a tree crown's inputs (crown geometry model, manual heights and area, tilt, wind settings)
 * as registered data-flow properties and turns them into a wind force, a wind height and a
 * per-layer momentum. The constructor creates and registers each input without subscribing
 * anything. OnDataLinksConnected then subscribes the change handlers and raises each input once,
 * so every later change goes through OnCrownModelChanged or OnOtherParametersChanged into
 * ReCalculateWindModel. ReCalculateWindModel builds a new uniform or EN1991 wind model, gives it a
 * crown model from CreateCrownModel and the remaining parameters, including a trunk area
 * calculator from the parent tree, and writes 0 to both results when any step fails.
 * SerializedState writes these inputs to a setting object and reads back either the current key
 * layout or an older one through LoadSettingsUpToVersion10.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.F3DModel.Evaluation.Uniform;
using Zennorio.Model;
using Zennorio.Model.Math;
using Mechanical.Conditions;
using Mechanical.Core;
using System;
using Evaluation = Zennorio.F3DModel.Evaluation;

namespace Zennorio.Content
{
	/// <summary>
	/// Implements IMomentumProvider itself. momentum_prov hands this instance out, and its change
	/// notifications are driven by the two calculated results.
	/// </summary>
	public class CrownContent : Content, IMomentumProvider
	{
		/// <summary>
		/// Initial uniform wind velocity. SerializedState also writes it when the current value is
		/// invalid.
		/// </summary>
		private const double DefaultUniformWindVelocity = 33.0;

		/// <summary>
		/// Returned by GetDefaultEN1991WindVelocity only when the current language name is exactly
		/// "hu-HU".
		/// </summary>
		public const double DefaultEN1991WindVelocity_Hungary = 23.6;

		private const double DefaultEN1991WindVelocity_OtherCountries = 26.0;

		/// <summary>
		/// Area-only drawn crown. TotalCrownAreaInSquareMeters consults it last, after the full
		/// crown model and the calculator formula.
		/// </summary>
		private Evaluation.ICrownModel _drawnCrownAreaOnlyCalculator;

		/// <summary>
		/// Drawn calculator that stands in as the crown model when DrawnAround is selected. It also
		/// supplies total height, centre of gravity and crown bottom height in that mode.
		/// </summary>
		private IAreaCalculator _drawnAreaCalculator;

		/// <summary>
		/// Result of the last recalculation. The 0.0 written on failure does not pass the Positive
		/// validator.
		/// </summary>
		private DataInput<double> calculatedWindForce;

		private DataInput<double> calculatedWindHeight;

		/// <summary>
		/// Holds this instance as its value. Its ProxyChanged is subscribed to both results, so
		/// momentum consumers are notified whenever the results change.
		/// </summary>
		private ChangedPropagatorDataInput<IMomentumProvider> momentum_prov;

		/// <summary>
		/// Starts as true. SerializedState also yields true when the saved key is absent.
		/// </summary>
		private bool drawnModelUsesDrawnTiltAngle = true;

		/// <summary>
		/// Setting key texts. ManualCrownTopHeight maps to the "TotalHeight" key, and the two Shape
		/// entries share the text "Shape" because one sits at top level and the other inside the
		/// calculator object.
		/// </summary>
		private struct SettingNames
		{
			public const string Center = "Center";
			public const string ManualCrownTopHeight = "TotalHeight";
			public const string Area = "Area";
			public const string Shape = "Shape";
			public const string CalculatorData = "AreaCalculatorData";
			public const string Calculator_Width = "Width";
			public const string Calculator_Height = "Height";
			public const string Calculator_Shape = "Shape";
			public const string Calculator_CustomFactor = "CustomFactor";
			public const string UniformWindVelocity = "WindVelocity";
			public const string ManualTiltAngle = "TiltAngle";
			public const string DrawnModelUsesDrawnTiltAngle = "DrawnModelUsesDrawnTiltAngle";
			public const string TiltDirection = "TiltDir";
			public const string WindModel2 = "WindModel2";
			public const string TerrainCategory = "TerrainCategory";
			public const string ManualCrownBottomHeight = "ManualCrownBottomHeight";
			public const string ManualCrownCenterOfGravityHeight = "CrownCenterOfGravityHeight";
			public const string ManualCrownArea = "ManualCrownArea";
			public const string CrownModel = "CrownModel";
			public const string DryAirTemperature = "DryAirTemperature";
			public const string EN1991BaseWindVelocity = "EN1991BaseWindVelocity";
		}

		/// <summary>
		/// Creates and registers inputs only. Handlers are attached later in OnDataLinksConnected,
		/// so nothing is recalculated during construction. The results are created first so that
		/// momentum_prov exists before anything else.
		/// </summary>
		protected internal CrownContent(CrownContentType type)
			: base(type)
		{
			InitializeWindModelResults(isLateInit: false);
			InitializeTreeCrownParameters(isLateInit: false);
			InitializeTreeCrownModel(isLateInit: false);
			InitializeWindModel(isLateInit: false);
			DataInput<double> dataInput = new DataInput<double>();
			// The range 0 to π/2 limits the tilt to between upright and horizontal. The combined
			// and drawn tilt inputs use the same bound.
			dataInput.Validator = Validators.Double.InRange(0.0, Math.PI / 2.0);
			IDataInput<double> item = dataInput;
			ManualTiltAngleInRadians = dataInput;
			RegisterDataFlowProperty(item, saveValue: true, autoRaiseChangedEvent: true);
			// Set after registration so the saved value starts at 0 instead of an unset double.
			ManualTiltAngleInRadians.Value = 0.0;
			// Subscribed here rather than at link time, so toggling the flag recomputes the
			// combined tilt even before links are connected.
			DrawnModelUsesDrawnTiltAngleChanged += delegate
			{
				UpdateCombinedTiltAngleInRadians();
			};
			IDataInput<double> item2 = (DrawnTiltAngleInRadians = new DataInput<double>
			{
				Validator = Validators.Double.InRange(0.0, Math.PI / 2.0)
			});
			RegisterDataFlowProperty(item2, saveValue: true, autoRaiseChangedEvent: true);
			IDataInput<double> item3 = (ManualOrDrawnTiltAngleInRadians = new DataInput<double>
			{
				Validator = Validators.Double.InRange(0.0, Math.PI / 2.0)
			});
			RegisterDataFlowProperty(item3, saveValue: true, autoRaiseChangedEvent: true);
			IDataInput<double> item4 = (TiltDirectionInRadians = new DataInput<double>
			{
				Validator = Validators.Double.InRange(0.0, 2.0 * Math.PI)
			});
			RegisterDataFlowProperty(item4, saveValue: true, autoRaiseChangedEvent: true);
			// The default direction is North, taken from the azimuth form, converted to the older
			// degree convention and then to radians.
			TiltDirectionInRadians.Value = TreeTiltDirection.ConvertToRadians(TreeTiltDirection.ToOldDegrees(TreeTiltDirection.ToAzimuthDegrees(TreeTiltDirection.BasicOptions.North)));
			InitializeOtherParameters(isLateInit: false);
		}

		/// <summary>
		/// Runs each initializer a second time with isLateInit true, which subscribes handlers and
		/// raises Changed once, so derived values are computed from whatever was loaded. The
		/// results are wired first so the recalculations raised afterwards reach momentum_prov.
		/// </summary>
		protected override void OnDataLinksConnected()
		{
			InitializeWindModelResults(isLateInit: true);
			InitializeTreeCrownParameters(isLateInit: true);
			InitializeTreeCrownModel(isLateInit: true);
			InitializeWindModel(isLateInit: true);
			ManualTiltAngleInRadians.Changed += delegate
			{
				UpdateCombinedTiltAngleInRadians();
			};
			// Raised right after subscribing so ManualOrDrawnTiltAngleInRadians is computed at
			// once rather than on the first edit.
			ManualTiltAngleInRadians.RaiseChanged();
			DrawnTiltAngleInRadians.Changed += delegate
			{
				UpdateCombinedTiltAngleInRadians();
			};
			DrawnTiltAngleInRadians.RaiseChanged();
			InitializeOtherParameters(isLateInit: true);
		}

		public IDataInput<double> ManualTiltAngleInRadians { get; private set; }

		public IDataInput<double> DrawnTiltAngleInRadians { get; private set; }

		public bool DrawnModelUsesDrawnTiltAngle
		{
			get
			{
				return drawnModelUsesDrawnTiltAngle;
			}
			set
			{
				// Raises the event only on a real change, so assigning the same value does not
				// recompute the tilt.
				if (drawnModelUsesDrawnTiltAngle != value)
				{
					drawnModelUsesDrawnTiltAngle = value;
					this.DrawnModelUsesDrawnTiltAngleChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler DrawnModelUsesDrawnTiltAngleChanged;

		public IDataInput<double> ManualOrDrawnTiltAngleInRadians { get; private set; }

		public IDataInput<double> TiltDirectionInRadians { get; private set; }

		/// <summary>
		/// Picks the tilt source for the combined angle. Ellipse and Manual take the manual angle.
		/// DrawnAround takes the drawn angle when the flag is set and otherwise the manual angle.
		/// The angle falls back to π/2 when the crown model or the chosen source is invalid; for
		/// example, DrawnAround with the flag set and an invalid drawn angle gives π/2.
		/// </summary>
		private void UpdateCombinedTiltAngleInRadians()
		{
			double tiltAngle = Math.PI / 2.0;
			if (CrownModel.IsValid)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Ellipse:
				case Evaluation.CrownModel.Manual:
					if (ManualTiltAngleInRadians.IsValid)
					{
						tiltAngle = ManualTiltAngleInRadians.Value;
					}
					break;
				case Evaluation.CrownModel.DrawnAround:
					if (DrawnModelUsesDrawnTiltAngle)
					{
						if (DrawnTiltAngleInRadians.IsValid)
						{
							tiltAngle = DrawnTiltAngleInRadians.Value;
						}
					}
					else if (ManualTiltAngleInRadians.IsValid)
					{
						tiltAngle = ManualTiltAngleInRadians.Value;
					}
					break;
				default:
					// A new enum member without a case here throws, with the crown model stored on
					// the exception.
					throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
				}
			}
			ManualOrDrawnTiltAngleInRadians.Value = tiltAngle;
		}

		/// <summary>
		/// Starts as EN1991. It is registered without auto-raise, so it is first raised in
		/// InitializeWindModel's late pass.
		/// </summary>
		public IDataInput<Evaluation.WindModel> WindModelToUse { get; private set; }

		private void InitializeWindModel(bool isLateInit)
		{
			if (!isLateInit)
			{
				DataInput<Evaluation.WindModel> dataInput = new DataInput<Evaluation.WindModel>();
				dataInput.Value = Evaluation.WindModel.EN1991;
				IDataInput<Evaluation.WindModel> item = dataInput;
				WindModelToUse = dataInput;
				RegisterDataFlowProperty(item, saveValue: true, autoRaiseChangedEvent: false);
				return;
			}
			WindModelToUse.Changed += OnWindModelChanged;
			WindModelToUse.RaiseChanged();
		}

		/// <summary>
		/// Returns a new, unconfigured model on every call, so each recalculation starts from
		/// scratch. It returns false with a null model when the selection is invalid, and throws
		/// for an enum value without a case.
		/// </summary>
		private bool GetWindModel(out IWindModel windModel)
		{
			if (!WindModelToUse.IsValid)
			{
				windModel = null;
				return false;
			}
			switch (WindModelToUse.Value)
			{
			case Evaluation.WindModel.Uniform:
				windModel = new UniformWindModel();
				break;
			case Evaluation.WindModel.EN1991:
				windModel = new EN1991WindModel();
				break;
			default:
				throw new Exception("Unknown wind model!").Store("windModel", WindModelToUse.Value);
			}
			return true;
		}

		/// <summary>
		/// Refreshes the centre-of-gravity height before recalculating, because for Ellipse that
		/// height depends on which wind model is selected.
		/// </summary>
		private void OnWindModelChanged(object sender, EventArgs e)
		{
			UpdateCrownCoGHeightInMeters();
			ReCalculateWindModel();
		}

		public IDataInput<CrownCalculatorParameters> CrownCalculatorParams { get; private set; }

		public IDataInput<double?> ManualCrownArea { get; private set; }

		public IDataInput<double?> ManualCrownTopHeight { get; private set; }

		public IDataInput<double?> ManualCrownCenterOfGravityHeight { get; private set; }

		public IDataInput<double?> ManualCrownBottomHeight { get; private set; }

		/// <summary>
		/// Early pass: creates the calculator parameters, starting with a parameterless
		/// CrownCalculatorParameters, and four nullable manual values. A manual value that is null
		/// or not positive is invalid. Late pass: subscribes and raises each input once.
		/// </summary>
		private void InitializeTreeCrownParameters(bool isLateInit)
		{
			if (!isLateInit)
			{
				DataInput<CrownCalculatorParameters> dataInput = new DataInput<CrownCalculatorParameters>();
				IDataInput<CrownCalculatorParameters> item = dataInput;
				CrownCalculatorParams = dataInput;
				RegisterDataFlowProperty(item, saveValue: true, autoRaiseChangedEvent: false);
				CrownCalculatorParams.Value = new CrownCalculatorParameters();
				DataInput<double?> dataInput2 = new DataInput<double?>();
				dataInput2.Validator = Validators.NotNullDouble.Positive;
				IDataInput<double?> item2 = dataInput2;
				ManualCrownArea = dataInput2;
				RegisterDataFlowProperty(item2, saveValue: true, autoRaiseChangedEvent: false);
				DataInput<double?> dataInput3 = new DataInput<double?>();
				dataInput3.Validator = Validators.NotNullDouble.Positive;
				IDataInput<double?> item3 = dataInput3;
				ManualCrownTopHeight = dataInput3;
				RegisterDataFlowProperty(item3, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<double?> dataInput4 = new DataInput<double?>();
				dataInput4.Validator = Validators.NotNullDouble.Positive;
				IDataInput<double?> item4 = dataInput4;
				ManualCrownCenterOfGravityHeight = dataInput4;
				RegisterDataFlowProperty(item4, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<double?> dataInput5 = new DataInput<double?>();
				dataInput5.Validator = Validators.NotNullDouble.Positive;
				IDataInput<double?> item5 = dataInput5;
				ManualCrownBottomHeight = dataInput5;
				RegisterDataFlowProperty(item5, saveValue: true, autoRaiseChangedEvent: true);
				return;
			}
			// Every calculator change goes through OnCrownModelChanged. When no full crown model
			// can be built, the area is announced once more, because the displayed area then comes
			// from the fallback paths of TotalCrownAreaInSquareMeters.
			CrownCalculatorParams.Changed += delegate(object s, EventArgs e)
			{
				OnTreeCrownParametersChanged(s, e);
				if (CreateCrownModel() == null)
				{
					RaiseTotalCrownAreaInSquareMetersChanged();
				}
			};
			CrownCalculatorParams.RaiseChanged();
			ManualCrownArea.Changed += OnTreeCrownParametersChanged;
			ManualCrownArea.RaiseChanged();
			ManualCrownTopHeight.Changed += OnTreeCrownParametersChanged;
			ManualCrownTopHeight.RaiseChanged();
			ManualCrownCenterOfGravityHeight.Changed += OnTreeCrownParametersChanged;
			ManualCrownCenterOfGravityHeight.RaiseChanged();
			ManualCrownBottomHeight.Changed += OnTreeCrownParametersChanged;
			ManualCrownBottomHeight.RaiseChanged();
		}

		/// <summary>
		/// Parameter changes are treated exactly like a crown model change.
		/// </summary>
		private void OnTreeCrownParametersChanged(object sender, EventArgs e)
		{
			OnCrownModelChanged(sender, e);
		}

		public IDataInput<Evaluation.CrownModel> CrownModel { get; private set; }

		/// <summary>
		/// Derived output written by UpdateTotalTreeHeightInMeters. It is not entered directly.
		/// </summary>
		public IDataInput<double> TotalTreeHeightInMeters { get; private set; }

		/// <summary>
		/// Derived output written by UpdateCrownCoGHeightInMeters. Under uniform wind with
		/// DrawnAround, SetCrownModel reads it back.
		/// </summary>
		public IDataInput<double> CrownCenterOfGravityHeightInMeters { get; private set; }

		private void InitializeTreeCrownModel(bool isLateInit)
		{
			if (!isLateInit)
			{
				DataInput<Evaluation.CrownModel> dataInput = new DataInput<Evaluation.CrownModel>();
				dataInput.Value = Evaluation.CrownModel.Ellipse;
				IDataInput<Evaluation.CrownModel> item = dataInput;
				CrownModel = dataInput;
				RegisterDataFlowProperty(item, saveValue: true, autoRaiseChangedEvent: false);
				DataInput<double> dataInput2 = new DataInput<double>();
				dataInput2.Validator = Validators.Double.Positive;
				IDataInput<double> item2 = dataInput2;
				TotalTreeHeightInMeters = dataInput2;
				RegisterDataFlowProperty(item2, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<double> dataInput3 = new DataInput<double>();
				dataInput3.Validator = Validators.Double.Positive;
				IDataInput<double> item3 = dataInput3;
				CrownCenterOfGravityHeightInMeters = dataInput3;
				RegisterDataFlowProperty(item3, saveValue: true, autoRaiseChangedEvent: true);
			}
			else
			{
				CrownModel.Changed += OnCrownModelChanged;
				CrownModel.RaiseChanged();
				TotalTreeHeightInMeters.Changed += OnCrownModelChanged;
				TotalTreeHeightInMeters.RaiseChanged();
				CrownCenterOfGravityHeightInMeters.Changed += OnCrownModelChanged;
				CrownCenterOfGravityHeightInMeters.RaiseChanged();
			}
		}

		/// <summary>
		/// Builds the crown model for the current pair of wind model and crown model.
		/// Uniform+Manual uses manual area and centre-of-gravity height. Uniform+Ellipse uses
		/// centre-of-gravity height and calculator parameters. EN1991+Ellipse uses bottom height
		/// and calculator parameters. DrawnAround returns the drawn calculator for either wind
		/// model. The result is null when an input is invalid, when a model setter throws
		/// ArgumentException, or for EN1991+Manual.
		/// </summary>
		private ICrownModel CreateCrownModel()
		{
			if (!WindModelToUse.IsValid || !CrownModel.IsValid)
			{
				return null;
			}
			if (WindModelToUse.Value == Evaluation.WindModel.Uniform)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Manual:
					if (!ManualCrownArea.IsValid || !ManualCrownCenterOfGravityHeight.IsValid)
					{
						return null;
					}
					try
					{
						ManualCrownModel manualCrownModel = new ManualCrownModel();
						manualCrownModel.CrownAreaInSquareMeters = ManualCrownArea.Value.Value;
						manualCrownModel.CrownCenterHeightInMeters = ManualCrownCenterOfGravityHeight.Value.Value;
						// An ArgumentException from a property setter is caught below, and null is
						// returned so the caller treats the crown as not configurable.
						return manualCrownModel;
					}
					catch (ArgumentException)
					{
						return null;
					}
				case Evaluation.CrownModel.Ellipse:
					if (!WindModelToUse.IsValid || !ManualCrownCenterOfGravityHeight.IsValid || !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value.NullReference())
					{
						return null;
					}
					try
					{
						UniformCalculatorCrownModel result = new UniformCalculatorCrownModel
						{
							CrownCenterHeightInMeters = ManualCrownCenterOfGravityHeight.Value.Value,
							CrownShape = CrownCalculatorParams.Value.Shape
						};
						// Only the Custom shape carries its own factor. Other shapes keep the
						// model's built-in factor.
						if (result.CrownShape == CalculatorCrownShape.Custom)
						{
							result.CustomFactor = CrownCalculatorParams.Value.CustomFactor;
						}
						result.HeightInMeters = CrownCalculatorParams.Value.Height;
						result.WidthInMeters = CrownCalculatorParams.Value.Width;
						return result;
					}
					catch (ArgumentException)
					{
						return null;
					}
				case Evaluation.CrownModel.DrawnAround:
					// The cast passes through null when no drawn calculator is set, so the
					// caller's null check covers this case as well.
					return (ICrownModel)DrawnAreaCalculator;
				default:
					throw new NotSupportedException().Store("crownModel", CrownModel.Value);
				}
			}
			if (WindModelToUse.Value == Evaluation.WindModel.EN1991)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Ellipse:
					// The Custom shape yields no EN1991 model and returns null.
					if (!CrownModel.IsValid || !ManualCrownBottomHeight.IsValid || !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value.NullReference() || CrownCalculatorParams.Value.Shape == Evaluation.CalculatorCrownShape.Custom)
					{
						return null;
					}
					try
					{
						EN1991CalculatorCrownModel en1991CrownModel = new EN1991CalculatorCrownModel();
						en1991CrownModel.CrownBottomHeightInMeters = ManualCrownBottomHeight.Value.Value;
						en1991CrownModel.CrownShape = CrownCalculatorParams.Value.Shape;
						en1991CrownModel.HeightInMeters = CrownCalculatorParams.Value.Height;
						en1991CrownModel.WidthInMeters = CrownCalculatorParams.Value.Width;
						return en1991CrownModel;
					}
					catch (ArgumentException)
					{
						return null;
					}
				case Evaluation.CrownModel.DrawnAround:
					return (ICrownModel)DrawnAreaCalculator;
				case Evaluation.CrownModel.Manual:
					// Manual has no EN1991 form. OnCrownModelChanged switches the wind model to
					// Uniform whenever Manual is selected.
					return null;
				default:
					throw new NotSupportedException().Store("crownModel", CrownModel.Value);
				}
			}
			throw new NotSupportedException().Store("windModel", WindModelToUse.Value);
		}

		/// <summary>
		/// Installs the crown on the wind model and returns false when it cannot. Non-drawn crowns
		/// are handed over as a whole. For uniform wind with DrawnAround, only the
		/// centre-of-gravity height and the total area are passed. For EN1991 with DrawnAround, the
		/// crown is set as the area calculator.
		/// </summary>
		private bool SetCrownModel(IWindModel windModel)
		{
			ICrownModel crownModel = CreateCrownModel();
			if (crownModel.NullReference())
			{
				return false;
			}
			if (windModel is UniformWindModel)
			{
				UniformWindModel uniformWindModel = (UniformWindModel)windModel;
				if (CrownModel.Value != Evaluation.CrownModel.DrawnAround)
				{
					uniformWindModel.SetCrownModel(crownModel);
				}
				else
				{
					// Recomputed here so the height read on the next line matches the current
					// drawn calculator.
					UpdateCrownCoGHeightInMeters();
					if (!CrownCenterOfGravityHeightInMeters.IsValid || !uniformWindModel.TrySetCrownCenterHeightInMeters(CrownCenterOfGravityHeightInMeters.Value))
					{
						return false;
					}
					// The uniform model receives only the total area of the drawn crown, not its
					// per-height distribution.
					if (!crownModel.TryGetTotalArea(out var area) || !uniformWindModel.TrySetCrownAreaInSquareMeters(area))
					{
						return false;
					}
				}
				return true;
			}
			if (windModel is EN1991WindModel)
			{
				EN1991WindModel en1991WindModel = (EN1991WindModel)windModel;
				if (CrownModel.Value != Evaluation.CrownModel.DrawnAround)
				{
					en1991WindModel.SetCrownModel(crownModel);
				}
				else
				{
					// EN1991 takes the whole drawn calculator, so that model can work with area by
					// height.
					en1991WindModel.CrownAreaCalculator = (IAreaCalculator)crownModel;
				}
				return true;
			}
			throw new ArgumentException().Store("windModelType", windModel.NullReference() ? null : windModel.GetType());
		}

		/// <summary>
		/// Tries sources in order: the full crown model's total area, then the calculator formula
		/// (Ellipse only), then the area-only drawn crown, and finally 0.0. It builds a new crown
		/// model on every read.
		/// </summary>
		public double TotalCrownAreaInSquareMeters
		{
			get
			{
				ICrownModel crownModel = CreateCrownModel();
				if (crownModel.NotNullReference() && crownModel.TryGetTotalArea(out var area))
				{
					return area;
				}
				double? crownAreaFromCalculator_InSquareMeters = GetCrownAreaFromCalculator_InSquareMeters();
				if (crownAreaFromCalculator_InSquareMeters.HasValue)
				{
					return crownAreaFromCalculator_InSquareMeters.Value;
				}
				ICrownModel drawnCrownAreaOnlyCalculator = DrawnCrownAreaOnlyCalculator;
				if (drawnCrownAreaOnlyCalculator != null && drawnCrownAreaOnlyCalculator.TryGetTotalArea(out var drawnArea))
				{
					return drawnArea;
				}
				return 0.0;
			}
		}

		/// <summary>
		/// Area is width × height × factor. A non-Custom shape takes its factor from
		/// UniformCalculatorCrownModel. Example: width 4, height 6 and Custom factor 0.5 give 12.
		/// The result is null unless Ellipse is selected and the parameters are valid and non-null.
		/// </summary>
		private double? GetCrownAreaFromCalculator_InSquareMeters()
		{
			if (!CrownModel.IsValid || CrownModel.Value != Evaluation.CrownModel.Ellipse || !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value == null)
			{
				return null;
			}
			CrownCalculatorParameters value = CrownCalculatorParams.Value;
			double customFactor = ((value.Shape == CalculatorCrownShape.Custom) ? value.CustomFactor : UniformCalculatorCrownModel.GetCustomFactor(value.Shape));
			return value.Width * value.Height * customFactor;
		}

		public event EventHandler TotalCrownAreaInSquareMetersChanged;

		private void RaiseTotalCrownAreaInSquareMetersChanged()
		{
			// The handler is copied into a local first, so an unsubscribe between the check and
			// the call cannot leave a null delegate.
			EventHandler totalCrownAreaInSquareMetersChanged = this.TotalCrownAreaInSquareMetersChanged;
			if (totalCrownAreaInSquareMetersChanged.NotNullReference())
			{
				totalCrownAreaInSquareMetersChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Manual uses the manual top height. Ellipse uses bottom height plus calculator height;
		/// for example, bottom 3 and height 6 give 9. DrawnAround uses the calculator's maximum
		/// height. Any missing input leaves 0.0.
		/// </summary>
		private void UpdateTotalTreeHeightInMeters()
		{
			double value = 0.0;
			if (CrownModel.IsValid)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Manual:
					if (ManualCrownTopHeight.IsValid)
					{
						value = ManualCrownTopHeight.Value.Value;
					}
					break;
				case Evaluation.CrownModel.Ellipse:
					if (CrownCalculatorParams.IsValid && ManualCrownBottomHeight.IsValid)
					{
						value = ManualCrownBottomHeight.Value.Value + CrownCalculatorParams.Value.Height;
					}
					break;
				case Evaluation.CrownModel.DrawnAround:
					if (DrawnAreaCalculator.NotNullReference())
					{
						value = DrawnAreaCalculator.MaxHeightInMeters;
					}
					break;
				default:
					throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
				}
			}
			TotalTreeHeightInMeters.Value = value;
		}

		/// <summary>
		/// Manual, and Ellipse under uniform wind, take the manual centre-of-gravity height.
		/// Ellipse under EN1991, and DrawnAround, let the crown's IAreaCalculator fill the value
		/// over its full height range through GetAreaBetween. The value starts at 0.0 and stays
		/// there when no crown model can be built.
		/// </summary>
		private void UpdateCrownCoGHeightInMeters()
		{
			double value = 0.0;
			if (CrownModel.IsValid)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Manual:
					if (ManualCrownCenterOfGravityHeight.IsValid)
					{
						value = ManualCrownCenterOfGravityHeight.Value.Value;
					}
					break;
				case Evaluation.CrownModel.Ellipse:
					if (WindModelToUse.IsValid)
					{
						if (WindModelToUse.Value == Evaluation.WindModel.Uniform)
						{
							if (ManualCrownCenterOfGravityHeight.IsValid)
							{
								value = ManualCrownCenterOfGravityHeight.Value.Value;
							}
						}
						else
						{
							ICrownModel crownModel = CreateCrownModel();
							if (crownModel.NotNullReference())
							{
								IAreaCalculator areaCalculator = (IAreaCalculator)crownModel;
								// The cast requires the EN1991 Ellipse crown model to implement
								// IAreaCalculator.
								areaCalculator.GetAreaBetween(areaCalculator.MinHeightInMeters, areaCalculator.MaxHeightInMeters, ref value);
							}
						}
					}
					break;
				case Evaluation.CrownModel.DrawnAround:
				{
					ICrownModel crownModel = CreateCrownModel();
					if (crownModel.NotNullReference())
					{
						IAreaCalculator areaCalculator = (IAreaCalculator)crownModel;
						areaCalculator.GetAreaBetween(areaCalculator.MinHeightInMeters, areaCalculator.MaxHeightInMeters, ref value);
					}
					break;
				}
				default:
					throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
				}
			}
			CrownCenterOfGravityHeightInMeters.Value = value;
		}

		/// <summary>
		/// Central handler for every crown input. Selecting Manual forces uniform wind, because
		/// CreateCrownModel has no EN1991 manual crown. Derived heights and tilt are updated before
		/// ReCalculateWindModel, which runs last.
		/// </summary>
		private void OnCrownModelChanged(object sender, EventArgs e)
		{
			if (CrownModel.Value == Evaluation.CrownModel.Manual)
			{
				WindModelToUse.Value = Evaluation.WindModel.Uniform;
			}
			RaiseTotalCrownAreaInSquareMetersChanged();
			UpdateTotalTreeHeightInMeters();
			UpdateCrownCoGHeightInMeters();
			UpdateCombinedTiltAngleInRadians();
			ReCalculateWindModel();
		}

		private double GetDefaultEN1991WindVelocity()
		{
			// Compares ordinally with the exact culture name. A null current language also gets
			// the other-countries default of 26.0.
			if (!string.Equals(CsvTranslations.CurrentLanguage?.Name, "hu-HU", StringComparison.Ordinal))
			{
				return DefaultEN1991WindVelocity_OtherCountries;
			}
			return DefaultEN1991WindVelocity_Hungary;
		}

		public Evaluation.ICrownModel DrawnCrownAreaOnlyCalculator
		{
			get
			{
				return _drawnCrownAreaOnlyCalculator;
			}
			set
			{
				// Assigning the same reference does nothing. The area event fires only when
				// DrawnAround is selected and no full crown model exists, because only then is
				// this calculator the area source.
				if (_drawnCrownAreaOnlyCalculator != value)
				{
					_drawnCrownAreaOnlyCalculator = value;
					if (CrownModel.IsValid && CrownModel.Value == Evaluation.CrownModel.DrawnAround && CreateCrownModel() == null)
					{
						RaiseTotalCrownAreaInSquareMetersChanged();
					}
				}
			}
		}

		public IAreaCalculator DrawnAreaCalculator
		{
			get
			{
				return _drawnAreaCalculator;
			}
			set
			{
				if (_drawnAreaCalculator != value)
				{
					_drawnAreaCalculator = value;
					// A new drawn calculator changes the height, centre of gravity and wind
					// results, so the full crown-change handler runs. For other crown models, only
					// the stored reference changes.
					if (CrownModel.IsValid && CrownModel.Value == Evaluation.CrownModel.DrawnAround)
					{
						OnCrownModelChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Null when no drawn calculator is set or when it does not implement
		/// ICrownBottomCalculator.
		/// </summary>
		public double? DrawnCrownBottomHeightInMeters => (DrawnAreaCalculator as ICrownBottomCalculator)?.CrownBottomHeightInMeters;

		/// <summary>
		/// A link rather than an input. It is not saved and is supplied from outside.
		/// </summary>
		public IDataLink<double> DragFactor { get; private set; }

		public IDataInput<double> UniformWindVelocity { get; private set; }

		public IDataInput<double> EN1991BaseWindVelocity { get; private set; }

		public IDataInput<double> DryAirTemperatureInCelsius { get; private set; }

		public IDataInput<TerrainCategory> TerrainCategory { get; private set; }

		/// <summary>
		/// Early pass: registers the drag factor link and the inputs with defaults of 33 for
		/// uniform velocity, a language-based value for EN1991 velocity, a fixed temperature and
		/// terrain City. Late pass: subscribes each to OnOtherParametersChanged and raises it once.
		/// </summary>
		private void InitializeOtherParameters(bool isLateInit)
		{
			if (!isLateInit)
			{
				DataLink<double> dataLink = new DataLink<double>();
				IDataLink<double> item = dataLink;
				DragFactor = dataLink;
				RegisterDataFlowProperty(item, saveValue: false, autoRaiseChangedEvent: true);
				DataInput<double> dataInput = new DataInput<double>();
				dataInput.Validator = Validators.Double.NonNegative;
				dataInput.Value = DefaultUniformWindVelocity;
				IDataInput<double> item2 = dataInput;
				UniformWindVelocity = dataInput;
				RegisterDataFlowProperty(item2, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<double> dataInput2 = new DataInput<double>();
				dataInput2.Validator = Validators.Double.NonNegative;
				dataInput2.Value = GetDefaultEN1991WindVelocity();
				IDataInput<double> item3 = dataInput2;
				EN1991BaseWindVelocity = dataInput2;
				RegisterDataFlowProperty(item3, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<double> dataInput3 = new DataInput<double>();
				dataInput3.Validator = Validators.Double.Regular;
				dataInput3.Value = 9.231957653157224;
				IDataInput<double> item4 = dataInput3;
				DryAirTemperatureInCelsius = dataInput3;
				RegisterDataFlowProperty(item4, saveValue: true, autoRaiseChangedEvent: true);
				DataInput<TerrainCategory> dataInput4 = new DataInput<TerrainCategory>();
				dataInput4.Value = Zennorio.F3DModel.Evaluation.EN1991.TerrainCategory.City;
				IDataInput<TerrainCategory> item5 = dataInput4;
				TerrainCategory = dataInput4;
				RegisterDataFlowProperty(item5, saveValue: true, autoRaiseChangedEvent: false);
			}
			else
			{
				DragFactor.Changed += OnOtherParametersChanged;
				DragFactor.RaiseChanged();
				UniformWindVelocity.Changed += OnOtherParametersChanged;
				UniformWindVelocity.RaiseChanged();
				EN1991BaseWindVelocity.Changed += OnOtherParametersChanged;
				EN1991BaseWindVelocity.RaiseChanged();
				DryAirTemperatureInCelsius.Changed += OnOtherParametersChanged;
				DryAirTemperatureInCelsius.RaiseChanged();
				TerrainCategory.Changed += OnOtherParametersChanged;
				TerrainCategory.RaiseChanged();
			}
		}

		/// <summary>
		/// Ellipse and Manual read the manual bottom height, and DrawnAround reads it from the
		/// drawn calculator. It returns false with NaN when the crown model or that value is
		/// unavailable.
		/// </summary>
		public bool TryGetCrownBottomHeight(out double crownBottomHeightInMeters)
		{
			if (CrownModel.IsValid)
			{
				switch (CrownModel.Value)
				{
				case Evaluation.CrownModel.Ellipse:
				case Evaluation.CrownModel.Manual:
					if (ManualCrownBottomHeight.IsValid)
					{
						crownBottomHeightInMeters = ManualCrownBottomHeight.Value.Value;
						return true;
					}
					break;
				case Evaluation.CrownModel.DrawnAround:
				{
					double? drawnCrownBottomHeightInMeters = DrawnCrownBottomHeightInMeters;
					if (drawnCrownBottomHeightInMeters.HasValue)
					{
						crownBottomHeightInMeters = drawnCrownBottomHeightInMeters.Value;
						return true;
					}
					break;
				}
				default:
					throw new Exception($"Unknown crown model: {CrownModel.Value}!").StoreFileLine();
				}
			}
			crownBottomHeightInMeters = double.NaN;
			return false;
		}

		/// <summary>
		/// Passes drag factor, velocity and trunk data to the wind model and returns false at the
		/// first missing or rejected value. Both branches need a crown bottom height and a trunk
		/// calculator from the parent. The parent is cast to TreeContent, so a parent of another
		/// type throws.
		/// </summary>
		private bool SetOtherParameters(IWindModel windModel)
		{
			if (!DragFactor.IsValid)
			{
				return false;
			}
			if (windModel is UniformWindModel)
			{
				if (!UniformWindVelocity.IsValid || !TryGetCrownBottomHeight(out var crownBottomHeightInMeters))
				{
					return false;
				}
				UniformWindModel uniformWindModel = (UniformWindModel)windModel;
				// The setters run in order and stop at the first one that rejects its value. The
				// partly configured model is then discarded by the caller.
				if (!uniformWindModel.TrySetDragFactor(DragFactor.Value) || !uniformWindModel.TrySetWindVelocityInMeterPerSeconds(UniformWindVelocity.Value))
				{
					return false;
				}
				// The parent builds the trunk area calculator from the crown bottom height, so
				// changing that height changes the trunk input.
				IAreaCalculator trunkAreaCalculator = ((TreeContent)base.Parent).GetTrunkAreaCalculator(crownBottomHeightInMeters);
				if (trunkAreaCalculator.NullReference())
				{
					return false;
				}
				uniformWindModel.TrunkAreaCalculator = trunkAreaCalculator;
				return true;
			}
			if (windModel is EN1991WindModel)
			{
				// EN1991 also needs terrain, temperature and base velocity, and refuses a Manual
				// crown.
				if (!TerrainCategory.IsValid || !DryAirTemperatureInCelsius.IsValid || !CrownModel.IsValid || !TryGetCrownBottomHeight(out var crownBottomHeightInMeters) || CrownModel.Value == Evaluation.CrownModel.Manual || !EN1991BaseWindVelocity.IsValid)
				{
					return false;
				}
				EN1991WindModel en1991WindModel = (EN1991WindModel)windModel;
				if (!en1991WindModel.TrySetBasicWindVelocityInMeterPerSeconds(EN1991BaseWindVelocity.Value) || !en1991WindModel.TrySetDragFactor(DragFactor.Value) || !en1991WindModel.TrySetDryAirTemperatureInCelsius(DryAirTemperatureInCelsius.Value) || !en1991WindModel.TrySetTerrain(TerrainCategory.Value))
				{
					return false;
				}
				IAreaCalculator trunkAreaCalculator = ((TreeContent)base.Parent).GetTrunkAreaCalculator(crownBottomHeightInMeters);
				if (trunkAreaCalculator.NullReference())
				{
					return false;
				}
				en1991WindModel.TrunkAreaCalculator = trunkAreaCalculator;
				return true;
			}
			throw new ArgumentException().Store("windModelType", windModel.NullReference() ? null : windModel.GetType());
		}

		private void OnOtherParametersChanged(object sender, EventArgs e)
		{
			ReCalculateWindModel();
		}

		/// <summary>
		/// Read-only views of the results. Only ReCalculateWindModel writes them.
		/// </summary>
		public IDataProvider<double> CalculatedWindForce => calculatedWindForce;

		public IDataProvider<double> CalculatedWindHeight => calculatedWindHeight;

		public IDataProvider<IMomentumProvider> MomentumProvider => momentum_prov;

		/// <summary>
		/// Early pass: creates momentum_prov holding this instance and the two results, which are
		/// not saved. Late pass: subscribes ProxyChanged to both results.
		/// </summary>
		private void InitializeWindModelResults(bool isLateInit)
		{
			if (!isLateInit)
			{
				momentum_prov = new ChangedPropagatorDataInput<IMomentumProvider>
				{
					Value = this
				};
				DataInput<double> dataInput = new DataInput<double>();
				dataInput.Validator = Validators.Double.Positive;
				IDataInput<double> item = dataInput;
				calculatedWindForce = dataInput;
				RegisterDataFlowProperty(item, saveValue: false, autoRaiseChangedEvent: true);
				DataInput<double> dataInput2 = new DataInput<double>();
				dataInput2.Validator = Validators.Double.Positive;
				IDataInput<double> item2 = dataInput2;
				calculatedWindHeight = dataInput2;
				RegisterDataFlowProperty(item2, saveValue: false, autoRaiseChangedEvent: true);
			}
			else
			{
				calculatedWindForce.Changed += momentum_prov.ProxyChanged;
				calculatedWindForce.RaiseChanged();
				calculatedWindHeight.Changed += momentum_prov.ProxyChanged;
				calculatedWindHeight.RaiseChanged();
			}
		}

		/// <summary>
		/// Runs the chain: choose wind model, install crown, install the other parameters.
		/// Short-circuiting stops at the first failure, and both results are then set to 0.0. On
		/// success, CalculateWindForce returns the force and its height.
		/// </summary>
		internal void ReCalculateWindModel()
		{
			IWindModel windModel;
			bool hasWindModel = GetWindModel(out windModel);
			bool hasCrownModel = hasWindModel && SetCrownModel(windModel);
			if (!(hasCrownModel && SetOtherParameters(windModel)))
			{
				calculatedWindForce.Value = 0.0;
				calculatedWindHeight.Value = 0.0;
				return;
			}
			windModel.CalculateWindForce(out var force, out var height);
			calculatedWindForce.Value = force;
			calculatedWindHeight.Value = height;
		}

		/// <summary>
		/// Uses the same setup chain as ReCalculateWindModel, but on a new wind model, and returns
		/// the momentum at layer_height. It returns NaN when the setup fails. Ensure throws for a
		/// negative height or a resolution of zero or less.
		/// </summary>
		double IMomentumProvider.GetMomentumForLayer(double layer_height, int resolution)
		{
			Ensure.That("layer_height", layer_height).NonNegative();
			Ensure.That("resolution", resolution).IsPositive();
			IWindModel windModel;
			bool hasWindModel = GetWindModel(out windModel);
			bool hasCrownModel = hasWindModel && SetCrownModel(windModel);
			if (hasCrownModel && SetOtherParameters(windModel))
			{
				return windModel.CalculateMomentum(layer_height);
			}
			return double.NaN;
		}

		/// <summary>
		/// Maps older shape codes: 0 to Manual, 1–3 to Ellipse with Cuboid, Ellipsoid or Cone, and
		/// 4 to DrawnAround. For codes 1–3, width, height and factor are kept and a new parameters
		/// object is assigned, so Changed fires. Any other code throws.
		/// </summary>
		private void SetLegacyShapeEnumeration(int value)
		{
			switch (value)
			{
			case 0:
				CrownModel.Value = Evaluation.CrownModel.Manual;
				return;
			case 1:
				CrownModel.Value = Evaluation.CrownModel.Ellipse;
				CrownCalculatorParams.Value = new CrownCalculatorParameters(CalculatorCrownShape.Cuboid, CrownCalculatorParams.Value.Width, CrownCalculatorParams.Value.Height, CrownCalculatorParams.Value.CustomFactor);
				return;
			case 2:
				CrownModel.Value = Evaluation.CrownModel.Ellipse;
				CrownCalculatorParams.Value = new CrownCalculatorParameters(CalculatorCrownShape.Ellipsoid, CrownCalculatorParams.Value.Width, CrownCalculatorParams.Value.Height, CrownCalculatorParams.Value.CustomFactor);
				return;
			case 3:
				CrownModel.Value = Evaluation.CrownModel.Ellipse;
				CrownCalculatorParams.Value = new CrownCalculatorParameters(CalculatorCrownShape.Cone, CrownCalculatorParams.Value.Width, CrownCalculatorParams.Value.Height, CrownCalculatorParams.Value.CustomFactor);
				return;
			case 4:
				CrownModel.Value = Evaluation.CrownModel.DrawnAround;
				return;
			}
			throw new ArgumentException("Unknown shape value!").Store("value", value);
		}

		/// <summary>
		/// Reads the older layout. TotalHeight defaults to 0. The centre-of-gravity height is the Z
		/// of the "Center" vector. "Area" and "WindVelocity" are read with GetValue, not
		/// TryGetValue. Every shape except DrawnAround is treated as Ellipse. Calculator data, when
		/// present, then replaces the parameters; when absent, they are set to null.
		/// </summary>
		private void LoadSettingsUpToVersion10(SettingObject setting)
		{
			SettingValue value;
			ManualCrownTopHeight.Value = ((double?)((!setting.TryGetValue("TotalHeight", out value)) ? 0.0 : value.ReadDouble()));
			ManualCrownCenterOfGravityHeight.Value = ((double?)Vector3D.FromSettingObject(setting.GetObject("Center")).Z);
			ManualCrownArea.Value = ((double?)setting.GetValue("Area").ReadDouble());
			LegacyCrownShape legacyCrownShape = (LegacyCrownShape)(setting.TryGetValue("Shape", out value) ? value.ReadInt32() : 0);
			if (legacyCrownShape != LegacyCrownShape.DrawnAround)
			{
				legacyCrownShape = LegacyCrownShape.Ellipse;
			}
			SetLegacyShapeEnumeration((int)legacyCrownShape);
			UniformWindVelocity.Value = setting.GetValue("WindVelocity").ReadDouble();
			TiltDirectionInRadians.Value = (setting.TryGetValue("TiltDir", out value) ? value.ReadDouble() : 0.0);
			ManualTiltAngleInRadians.Value = (setting.TryGetValue("TiltAngle", out value) ? value.ReadDouble() : 0.0);
			if (setting.ContainsKey("AreaCalculatorData"))
			{
				SettingObject calculatorData = setting.GetObject("AreaCalculatorData");
				CrownCalculatorParameters calculatorParameters = new CrownCalculatorParameters((CalculatorCrownShape)calculatorData.GetValue("Shape").ReadInt32(), calculatorData.GetValue("Width").ReadDouble(), calculatorData.GetValue("Height").ReadDouble(), calculatorData.GetValue("CustomFactor").ReadDouble());
				CrownCalculatorParams.Value = calculatorParameters;
			}
			else
			{
				CrownCalculatorParams.Value = null;
			}
		}

		/// <summary>
		/// The getter always writes WindModel2, so a saved state is read back through the current
		/// layout. Null manual values are written as 0, which ReadNullablePositiveDouble turns back
		/// into null. An invalid velocity, temperature or tilt angle is written as its default.
		/// </summary>
		public override ISettingNode SerializedState
		{
			get
			{
				SettingObject settingObject = new SettingObject();
				settingObject.AddValue("WindModel2").Write((int)WindModelToUse.Value);
				if (CrownCalculatorParams.IsValid && CrownCalculatorParams.Value.NotNullReference())
				{
					SettingObject settingObject2 = settingObject.AddObject("AreaCalculatorData");
					settingObject2.AddValue("Width").Write(CrownCalculatorParams.Value.Width);
					settingObject2.AddValue("Height").Write(CrownCalculatorParams.Value.Height);
					settingObject2.AddValue("Shape").Write((int)CrownCalculatorParams.Value.Shape);
					settingObject2.AddValue("CustomFactor").Write(CrownCalculatorParams.Value.CustomFactor);
				}
				settingObject.AddValue("ManualCrownArea").Write(ManualCrownArea.Value.GetValueOrDefault());
				settingObject.AddValue("TotalHeight").Write(ManualCrownTopHeight.Value.GetValueOrDefault());
				settingObject.AddValue("CrownCenterOfGravityHeight").Write(ManualCrownCenterOfGravityHeight.Value.GetValueOrDefault());
				settingObject.AddValue("ManualCrownBottomHeight").Write(ManualCrownBottomHeight.Value.GetValueOrDefault());
				settingObject.AddValue("CrownModel").Write((int)CrownModel.Value);
				settingObject.AddValue("WindVelocity").Write(UniformWindVelocity.IsValid ? UniformWindVelocity.Value : DefaultUniformWindVelocity);
				settingObject.AddValue("EN1991BaseWindVelocity").Write(EN1991BaseWindVelocity.IsValid ? EN1991BaseWindVelocity.Value : GetDefaultEN1991WindVelocity());
				settingObject.AddValue("DryAirTemperature").Write(DryAirTemperatureInCelsius.IsValid ? DryAirTemperatureInCelsius.Value : 9.231957653157224);
				settingObject.AddValue("TerrainCategory").Write(TerrainCategory.Value.Category);
				settingObject.AddValue("TiltDir").Write(TiltDirectionInRadians.Value);
				settingObject.AddValue("TiltAngle").Write(ManualTiltAngleInRadians.IsValid ? ManualTiltAngleInRadians.Value : 0.0);
				settingObject.AddValue("DrawnModelUsesDrawnTiltAngle").Write(DrawnModelUsesDrawnTiltAngle);
				return settingObject;
			}
			set
			{
				// Returns null for a missing key or a stored 0. Any other number, including a
				// negative one, is passed on and left to the input's Positive validator.
				double? ReadNullablePositiveDouble(SettingObject settingObject, string name)
				{
					if (!settingObject.TryGetValue(name, out var settingEntry))
					{
						return null;
					}
					double number = settingEntry.ReadDouble();
					if (number != 0.0)
					{
						return number;
					}
					return null;
				}

				// A null state leaves every input unchanged.
				if (value == null)
				{
					return;
				}
				// Ensure throws when the node is not an object, so the cast below cannot fail.
				Ensure.That("value_IssObject", value.IsObject).IsTrue();
				SettingObject setting = (SettingObject)value;
				// Any key that only the current layout writes selects that layout. Otherwise the
				// state is treated as the older format.
				if (setting.ContainsKey("WindModel2") || setting.ContainsKey("ManualCrownArea") || setting.ContainsKey("CrownCenterOfGravityHeight") || setting.ContainsKey("ManualCrownBottomHeight") || setting.ContainsKey("CrownModel") || setting.ContainsKey("DryAirTemperature") || setting.ContainsKey("TerrainCategory") || setting.ContainsKey("EN1991BaseWindVelocity"))
				{
					SettingValue entry;
					// A missing key falls back to Uniform. This is not the EN1991 default that new
					// content starts with.
					WindModelToUse.Value = (Evaluation.WindModel)(setting.TryGetValue("WindModel2", out entry) ? entry.ReadInt32() : (int)Evaluation.WindModel.Uniform);
					if (setting.ContainsKey("AreaCalculatorData"))
					{
						SettingObject calculatorData = setting.GetObject("AreaCalculatorData");
						CrownCalculatorParameters calculatorParameters = new CrownCalculatorParameters((CalculatorCrownShape)calculatorData.GetValue("Shape").ReadInt32(), calculatorData.GetValue("Width").ReadDouble(), calculatorData.GetValue("Height").ReadDouble(), calculatorData.GetValue("CustomFactor").ReadDouble());
						CrownCalculatorParams.Value = calculatorParameters;
					}
					else
					{
						CrownCalculatorParams.Value = null;
					}
					ManualCrownArea.Value = ReadNullablePositiveDouble(setting, "ManualCrownArea");
					ManualCrownTopHeight.Value = ReadNullablePositiveDouble(setting, "TotalHeight");
					ManualCrownCenterOfGravityHeight.Value = ReadNullablePositiveDouble(setting, "CrownCenterOfGravityHeight");
					ManualCrownBottomHeight.Value = ReadNullablePositiveDouble(setting, "ManualCrownBottomHeight");
					CrownModel.Value = (Evaluation.CrownModel)(setting.TryGetValue("CrownModel", out entry) ? entry.ReadInt32() : (int)Evaluation.CrownModel.Ellipse);
					UniformWindVelocity.Value = (setting.TryGetValue("WindVelocity", out entry) ? entry.ReadDouble() : 0.0);
					EN1991BaseWindVelocity.Value = (setting.TryGetValue("EN1991BaseWindVelocity", out entry) ? entry.ReadDouble() : 0.0);
					DryAirTemperatureInCelsius.Value = (setting.TryGetValue("DryAirTemperature", out entry) ? entry.ReadDouble() : 0.0);
					TerrainCategory.Value = (setting.TryGetValue("TerrainCategory", out entry) ? Zennorio.F3DModel.Evaluation.EN1991.TerrainCategory.FromCategory(entry.ReadInt32()) : Zennorio.F3DModel.Evaluation.EN1991.TerrainCategory.City);
					// Below 1 m/s counts as unset, which includes the 0 read for a missing key,
					// and the language default is used instead.
					if (EN1991BaseWindVelocity.Value < 1.0)
					{
						EN1991BaseWindVelocity.Value = GetDefaultEN1991WindVelocity();
					}
				}
				else
				{
					// Older states had only uniform wind, so the wind model is fixed to Uniform
					// and terrain to City. A drawn crown becomes Manual. Otherwise Ellipse is
					// chosen when the calculator width and height are positive, and Manual when
					// they are not.
					LoadSettingsUpToVersion10(setting);
					WindModelToUse.Value = Evaluation.WindModel.Uniform;
					TerrainCategory.Value = Zennorio.F3DModel.Evaluation.EN1991.TerrainCategory.City;
					if (CrownModel.Value == Evaluation.CrownModel.DrawnAround)
					{
						CrownModel.Value = Evaluation.CrownModel.Manual;
					}
					else if (CrownCalculatorParams.IsValid && CrownCalculatorParams.Value.NotNullReference() && CrownCalculatorParams.Value.Width > 0.0 && CrownCalculatorParams.Value.Height > 0.0)
					{
						CrownModel.Value = Evaluation.CrownModel.Ellipse;
					}
					else
					{
						CrownModel.Value = Evaluation.CrownModel.Manual;
					}
					if (ManualCrownTopHeight.IsValid && ManualCrownCenterOfGravityHeight.IsValid)
					{
						// Mirrors the top around the centre of gravity: bottom = CoG − (top −
						// CoG), clamped at 0. Example: top 10 and CoG 7 give 4, while top 10 and
						// CoG 4 give −2, which is clamped to 0.
						ManualCrownBottomHeight.Value = ((double?)Math.Max(0.0, ManualCrownCenterOfGravityHeight.Value.Value - (ManualCrownTopHeight.Value.Value - ManualCrownCenterOfGravityHeight.Value.Value)));
					}
				}
				// Tilt values are read the same way for both layouts, with 0 for missing keys.
				TiltDirectionInRadians.Value = (setting.TryGetValue("TiltDir", out var settingValue) ? settingValue.ReadDouble() : 0.0);
				ManualTiltAngleInRadians.Value = (setting.TryGetValue("TiltAngle", out settingValue) ? settingValue.ReadDouble() : 0.0);
				// A missing flag means true, which matches the field's initial value.
				DrawnModelUsesDrawnTiltAngle = (!setting.TryGetValue("DrawnModelUsesDrawnTiltAngle", out settingValue) || settingValue.ReadBoolean());
			}
		}

		/// <summary>
		/// Immutable. Any edit replaces the whole object, as SetLegacyShapeEnumeration does, so
		/// CrownCalculatorParams raises Changed. The parameterless constructor leaves the default
		/// shape and zero sizes, which give an area of 0 in
		/// GetCrownAreaFromCalculator_InSquareMeters.
		/// </summary>
		public class CrownCalculatorParameters
		{
			public CrownCalculatorParameters()
			{
			}

			public CrownCalculatorParameters(CalculatorCrownShape shape, double width, double height, double customFactor)
			{
				Shape = shape;
				Width = width;
				Height = height;
				CustomFactor = customFactor;
			}

			public CalculatorCrownShape Shape { get; }

			public double Width { get; }

			public double Height { get; }

			public double CustomFactor { get; }
		}
	}
}
