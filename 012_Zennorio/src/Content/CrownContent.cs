/*
 * Keeps the inputs that describe a tree crown, its tilt and the wind settings, and turns them into
 * a wind force, the height it acts at and per-layer momentum. Setup runs in two phases: the
 * constructor creates and registers every data input, and OnDataLinksConnected subscribes the
 * change handlers and raises each input once so derived values exist. Most input changes funnel
 * into OnCrownModelChanged or OnOtherParametersChanged, which end in ReCalculateWindModel. That
 * method builds a fresh wind model, fills it through GetWindModel, SetCrownModel and
 * SetOtherParameters, and writes the two result inputs. SerializedState writes the current format
 * and reads both it and an older flat format.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model.Math;
using Zennorio.F3DModel.Evaluation;
using Zennorio.DataFlow;
using Mechanical.Conditions;
using Mechanical.Core;
using EventHandler = System.EventHandler;
using ArgumentException = System.ArgumentException;
using EventArgs = System.EventArgs;
using TreeTiltDirection = Zennorio.Model.TreeTiltDirection;
using Uniform = Zennorio.F3DModel.Evaluation.Uniform;
using EN1991 = Zennorio.F3DModel.Evaluation.EN1991;

namespace Zennorio.Content
{
    using Evaluation = Zennorio.F3DModel.Evaluation;

    /// <summary>
    /// Crown content of a tree. It is also its own IMomentumProvider: the interface is implemented
    /// explicitly, and this instance is handed out through MomentumProvider.
    /// </summary>
    class CrownContent : Content, Model.IMomentumProvider
    {
        /// <summary>
        /// Starting value of UniformWindVelocity. SerializedState also writes it in place of an
        /// invalid velocity.
        /// </summary>
        private const double DefaultUniformWindVelocity = 33.0;

        /// <summary>
        /// EN1991 base wind velocity chosen by GetDefaultEN1991WindVelocity when the current
        /// language name is "hu-HU".
        /// </summary>
        public const double DefaultEN1991WindVelocity_Hungary = 23.6;
        /// <summary>
        /// EN1991 base wind velocity chosen for every other language, including when no current
        /// language is set.
        /// </summary>
        private const double DefaultEN1991WindVelocity_OtherCountries = 26.0;

        /// <summary>
        /// Starting value of DryAirTemperatureInCelsius. SerializedState also writes it in place of
        /// an invalid temperature.
        /// </summary>
        private const double DefaultDryAirTemperatureInCelsius = 9.231957653157224;

        /// <summary>
        /// Keys used in the serialized setting object. Saved data is looked up by these strings, so
        /// changing one makes older files lose that value. Shape and Calculator_Shape share the
        /// string "Shape" but never collide: Shape is read at the top level only by the legacy
        /// loader, while Calculator_Shape lives inside the nested CalculatorData object.
        /// </summary>
        private struct SettingNames
        {
            public const string Center = nameof(Center);
            /// <summary>
            /// The key string differs from the property name, and both the legacy loader and the
            /// current format read it under this key.
            /// </summary>
            public const string ManualCrownTopHeight = "TotalHeight";
            public const string Area = nameof(Area);
            public const string Shape = nameof(Shape);
            public const string CalculatorData = "AreaCalculatorData";
            public const string Calculator_Width = "Width";
            public const string Calculator_Height = "Height";
            public const string Calculator_Shape = "Shape";
            public const string Calculator_CustomFactor = "CustomFactor";
            public const string UniformWindVelocity = "WindVelocity";
            public const string ManualTiltAngle = "TiltAngle";
            public const string DrawnModelUsesDrawnTiltAngle = "DrawnModelUsesDrawnTiltAngle";
            public const string TiltDirection = "TiltDir";
            /// <summary>
            /// WindModel2 is one of several keys whose presence makes the SerializedState setter
            /// pick the current format instead of LoadSettingsUpToVersion10.
            /// </summary>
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
        /// First construction phase. The Initialize methods run with isLateInit false, so they only
        /// create and register inputs. The only handler attached here is the one for
        /// DrawnModelUsesDrawnTiltAngleChanged, so values assigned in this constructor trigger no
        /// recalculation.
        /// </summary>
        protected internal CrownContent(CrownContentType type)
            : base(type)
        {
            InitializeWindModelResults(false);
            //
            InitializeTreeCrownParameters(false);
            InitializeTreeCrownModel(false);
            InitializeWindModel(false);
            //
            ManualTiltAngleInRadians = new DataInput<double>() { Validator = Validators.Double.InRange(0.0, MathA.PI_2) };
            RegisterDataFlowProperty(ManualTiltAngleInRadians, true);
            ManualTiltAngleInRadians.Value = 0.0;
            // This is subscribed before ManualOrDrawnTiltAngleInRadians exists. Toggling the flag
            // only goes through the setter, so within the constructor the handler cannot run
            // early.
            DrawnModelUsesDrawnTiltAngleChanged += (s, e) => { UpdateCombinedTiltAngleInRadians(); };
            DrawnTiltAngleInRadians = new DataInput<double>() { Validator = Validators.Double.InRange(0.0, MathA.PI_2) };
            RegisterDataFlowProperty(DrawnTiltAngleInRadians, true);
            ManualOrDrawnTiltAngleInRadians = new DataInput<double>() { Validator = Validators.Double.InRange(0.0, MathA.PI_2) };
            RegisterDataFlowProperty(ManualOrDrawnTiltAngleInRadians, true);
            TiltDirectionInRadians = new DataInput<double>() { Validator = Validators.Double.InRange(0.0, MathA.PI2) };
            RegisterDataFlowProperty(TiltDirectionInRadians, true);
            // The initial tilt direction is North, passed through the azimuth, then old-degree,
            // then radian conversions. Loading a setting without a TiltDir key replaces it with
            // 0.0.
            TiltDirectionInRadians.Value = TreeTiltDirection.ConvertToRadians(TreeTiltDirection.ToOldDegrees(TreeTiltDirection.ToAzimuthDegrees(TreeTiltDirection.BasicOptions.North)));
            //
            InitializeOtherParameters(isLateInit: false);
        }

        /// <summary>
        /// Second phase. Each group subscribes its handlers and raises Changed once, so derived
        /// outputs are computed from the values loaded so far. The result inputs are wired first so
        /// that any later recalculation already reaches momentum_prov. Other parameters come last,
        /// so the final recalculation during setup sees every handler in place.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            InitializeWindModelResults(isLateInit: true);
            //
            InitializeTreeCrownParameters(isLateInit: true);
            InitializeTreeCrownModel(isLateInit: true);
            InitializeWindModel(isLateInit: true);
            //
            ManualTiltAngleInRadians.Changed += (s, e) => { UpdateCombinedTiltAngleInRadians(); };
            // The raise computes ManualOrDrawnTiltAngleInRadians once, even though the value
            // itself did not change.
            ManualTiltAngleInRadians.RaiseChanged();
            //
            DrawnTiltAngleInRadians.Changed += (s, e) => { UpdateCombinedTiltAngleInRadians(); };
            DrawnTiltAngleInRadians.RaiseChanged();
            //
            InitializeOtherParameters(isLateInit: true);
        }

        public IDataInput<double> ManualTiltAngleInRadians { get; private set; }
        public IDataInput<double> DrawnTiltAngleInRadians { get; private set; }

        /// <summary>
        /// Raises DrawnModelUsesDrawnTiltAngleChanged only on a real change, so assigning the same
        /// value twice does not recompute the tilt.
        /// </summary>
        public bool DrawnModelUsesDrawnTiltAngle
        {
            get { return drawnModelUsesDrawnTiltAngle; }
            set
            {
                if (drawnModelUsesDrawnTiltAngle != value)
                {
                    drawnModelUsesDrawnTiltAngle = value;
                    DrawnModelUsesDrawnTiltAngleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler DrawnModelUsesDrawnTiltAngleChanged;
        /// <summary>
        /// Defaults to true, which matches the setter's fallback when the key is missing.
        /// </summary>
        private bool drawnModelUsesDrawnTiltAngle = true;

        /// <summary>
        /// Written only by UpdateCombinedTiltAngleInRadians, although it is exposed as an input.
        /// </summary>
        public IDataInput<double> ManualOrDrawnTiltAngleInRadians { get; private set; }
        public IDataInput<double> TiltDirectionInRadians { get; private set; }

        /// <summary>
        /// Picks the effective tilt angle from the crown model. Manual and Calculator take the
        /// manual angle; Drawn takes the drawn angle when DrawnModelUsesDrawnTiltAngle is true,
        /// otherwise the manual one. An invalid CrownModel or an invalid chosen input leaves
        /// MathA.PI_2. Example: Drawn, flag false, manual angle 0.3 gives 0.3. An unhandled enum
        /// value throws NotImplementedException.
        /// </summary>
        private void UpdateCombinedTiltAngleInRadians()
        {
            // default is straight up (in radians)
            var angle = MathA.PI_2;
            if (CrownModel.IsValid)
            {
                switch (CrownModel.Value)
                {
                    case Evaluation.CrownModel.Manual:
                    case Evaluation.CrownModel.Calculator:
                        if (ManualTiltAngleInRadians.IsValid)
                        {
                            angle = ManualTiltAngleInRadians.Value;
                        }
                        break;
                    case Evaluation.CrownModel.Drawn:
                        if (DrawnModelUsesDrawnTiltAngle)
                        {
                            if (DrawnTiltAngleInRadians.IsValid)
                            {
                                angle = DrawnTiltAngleInRadians.Value;
                            }
                        }
                        else if (ManualTiltAngleInRadians.IsValid)
                        {
                            angle = ManualTiltAngleInRadians.Value;
                        }
                        break;
                    default:
                        throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
                }
            }
            // The result is assigned on every call, including the fallback, so the combined angle
            // never keeps a value from an earlier model.
            ManualOrDrawnTiltAngleInRadians.Value = angle;
        }

        /// <summary>
        /// Defaults to EN1991. OnCrownModelChanged forces Uniform whenever CrownModel is Manual.
        /// </summary>
        public IDataInput<Evaluation.WindModel> WindModelToUse { get; private set; }

        private void InitializeWindModel(bool isLateInit)
        {
            if (!isLateInit)
            {
                WindModelToUse = new DataInput<Evaluation.WindModel> { Value = Evaluation.WindModel.EN1991 };
                RegisterDataFlowProperty(WindModelToUse, true, false);
            }
            else
            {
                // After this subscription, every change of wind model refreshes the
                // centre-of-gravity height and recalculates the wind result.
                WindModelToUse.Changed += OnWindModelChanged;
                WindModelToUse.RaiseChanged();
            }
        }

        /// <summary>
        /// Creates a new wind model instance on each call, so every calculation starts with no
        /// state from an earlier one. It returns false with null when WindModelToUse is invalid,
        /// and throws for an enum value it does not handle.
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
                case Evaluation.WindModel.Uniform: windModel = new Uniform.UniformWindModel(); break;
                case Evaluation.WindModel.EN1991: windModel = new EN1991.EN1991WindModel(); break;
                default: throw new Exception("Unknown wind model!").Store("windModel", WindModelToUse.Value);
            }
            return true;
        }

        /// <summary>
        /// The CoG height is refreshed before recalculating because, for the Calculator crown, its
        /// source depends on the wind model. Uniform reads the manual input, while EN1991 reads the
        /// built calculator model.
        /// </summary>
        private void OnWindModelChanged(object sender, EventArgs e)
        {
            UpdateCrownCoGHeightInMeters();
            ReCalculateWindModel();
        }

        /// <summary>
        /// Nullable manual inputs validated with NotNullDouble.Positive. Every reader checks
        /// IsValid before taking .Value.Value.
        /// </summary>
        public IDataInput<CrownCalculatorParameters> CrownCalculatorParams { get; private set; }
        public IDataInput<double?> ManualCrownArea { get; private set; }
        public IDataInput<double?> ManualCrownTopHeight { get; private set; }
        public IDataInput<double?> ManualCrownCenterOfGravityHeight { get; private set; }
        public IDataInput<double?> ManualCrownBottomHeight { get; private set; }

        /// <summary>
        /// Same two-phase pattern as the other Initialize methods: create and register when
        /// isLateInit is false, subscribe and raise otherwise.
        /// </summary>
        private void InitializeTreeCrownParameters(bool isLateInit)
        {
            if (!isLateInit)
            {
                CrownCalculatorParams = new DataInput<CrownCalculatorParameters>();
                RegisterDataFlowProperty(CrownCalculatorParams, true, false);
                // Starts with an all-default CrownCalculatorParameters: the default enum shape and
                // zero width, height and factor.
                CrownCalculatorParams.Value = new CrownCalculatorParameters();
                //
                ManualCrownArea = new DataInput<double?>() { Validator = Validators.NotNullDouble.Positive };
                RegisterDataFlowProperty(ManualCrownArea, true, false);
                //
                ManualCrownTopHeight = new DataInput<double?>() { Validator = Validators.NotNullDouble.Positive };
                RegisterDataFlowProperty(ManualCrownTopHeight, isPersistant: true);
                //
                ManualCrownCenterOfGravityHeight = new DataInput<double?>() { Validator = Validators.NotNullDouble.Positive };
                RegisterDataFlowProperty(ManualCrownCenterOfGravityHeight, isPersistant: true);
                //
                ManualCrownBottomHeight = new DataInput<double?>() { Validator = Validators.NotNullDouble.Positive };
                RegisterDataFlowProperty(ManualCrownBottomHeight, isPersistant: true);
            }
            else
            {
                // The calculator handler runs the shared crown update and then raises the area
                // event a second time, but only when no crown model can be built. In that case
                // TotalCrownAreaInSquareMeters falls back to its own calculator formula or to the
                // drawn-only calculator.
                CrownCalculatorParams.Changed += (s, e) =>
                {
                    OnTreeCrownParametersChanged(s, e);
                    // This propagation is deliberately here,
                    // because value getters have to be evaluated first:
                    if (CreateCrownModel() == null)
                    {
                        RaiseTotalCrownAreaInSquareMetersChanged();
                    }
                };
                CrownCalculatorParams.RaiseChanged();
                // The remaining manual crown inputs share the same handler, so any one of them
                // triggers the full crown update.
                ManualCrownArea.Changed += OnTreeCrownParametersChanged;
                ManualCrownArea.RaiseChanged();
                ManualCrownTopHeight.Changed += OnTreeCrownParametersChanged;
                ManualCrownTopHeight.RaiseChanged();
                ManualCrownCenterOfGravityHeight.Changed += OnTreeCrownParametersChanged;
                ManualCrownCenterOfGravityHeight.RaiseChanged();
                ManualCrownBottomHeight.Changed += OnTreeCrownParametersChanged;
                ManualCrownBottomHeight.RaiseChanged();
            }
        }

        /// <summary>
        /// Forwards to OnCrownModelChanged so that parameter changes and model changes go through
        /// one update path.
        /// </summary>
        private void OnTreeCrownParametersChanged(object sender, EventArgs e)
        {
            OnCrownModelChanged(sender, e);
        }

        /// <summary>
        /// CrownModel defaults to Calculator. TotalTreeHeightInMeters and
        /// CrownCenterOfGravityHeightInMeters are derived values: UpdateTotalTreeHeightInMeters and
        /// UpdateCrownCoGHeightInMeters overwrite them.
        /// </summary>
        public IDataInput<Evaluation.CrownModel> CrownModel { get; private set; }
        public IDataInput<double> TotalTreeHeightInMeters { get; private set; }
        public IDataInput<double> CrownCenterOfGravityHeightInMeters { get; private set; }

        private void InitializeTreeCrownModel(bool isLateInit)
        {
            if(!isLateInit)
            {
                CrownModel = new DataInput<Evaluation.CrownModel> { Value = Evaluation.CrownModel.Calculator };
                RegisterDataFlowProperty(CrownModel, true, false);
                TotalTreeHeightInMeters = new DataInput<double>() { Validator = Validators.Double.Positive };
                RegisterDataFlowProperty(TotalTreeHeightInMeters, isPersistant: true);
                CrownCenterOfGravityHeightInMeters = new DataInput<double>() { Validator = Validators.Double.Positive };
                RegisterDataFlowProperty(CrownCenterOfGravityHeightInMeters, isPersistant: true);
            }
            else
            {
                // Changes to the derived heights are routed into OnCrownModelChanged as well, the
                // same as changes to CrownModel.
                CrownModel.Changed += OnCrownModelChanged;
                CrownModel.RaiseChanged();
                TotalTreeHeightInMeters.Changed += OnCrownModelChanged;
                TotalTreeHeightInMeters.RaiseChanged();
                CrownCenterOfGravityHeightInMeters.Changed += OnCrownModelChanged;
                CrownCenterOfGravityHeightInMeters.RaiseChanged();
            }
        }

        /// <summary>
        /// Builds the crown model for the current wind model and crown model pair. It returns null
        /// when a needed input is invalid or when a model's setters throw ArgumentException. Both
        /// Drawn branches return DrawnAreaCalculator itself, which may be null. EN1991 has no
        /// Manual case and throws NotSupportedException for it.
        /// </summary>
        private ICrownModel CreateCrownModel()
        {
            if (!WindModelToUse.IsValid || !CrownModel.IsValid)
            {
                return null;
            }
            switch (WindModelToUse.Value)
            {
                case Evaluation.WindModel.Uniform:
                    switch (CrownModel.Value)
                    {
                        case Evaluation.CrownModel.Manual:
                            // The Uniform manual model needs only the area and the
                            // centre-of-gravity height; the bottom and top heights are not used
                            // here.
                            if (!ManualCrownArea.IsValid || !ManualCrownCenterOfGravityHeight.IsValid) { return null; }
                            try
                            {
                                return new Uniform.ManualCrownModel()
                                {
                                    CrownAreaInSquareMeters = ManualCrownArea.Value.Value,
                                    CrownCenterHeightInMeters = ManualCrownCenterOfGravityHeight.Value.Value,
                                };
                            }
                            catch (ArgumentException)
                            {
                                // wrong parameters
                                return null;
                            }
                        // The Uniform calculator is built from the centre-of-gravity height and
                        // the calculator parameters. A null parameter object returns null rather
                        // than throwing.
                        case Evaluation.CrownModel.Calculator:
                            // First of all we need to know, which calculator is requested,
                            if(!WindModelToUse.IsValid || !ManualCrownCenterOfGravityHeight.IsValid || !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value.NullReference()) { return null; }
                            // Since it's uniform wind-model, it doesn't require crown bottom & top!
                            try
                            {
                                // CustomFactor is assigned only for the Custom shape. For other
                                // shapes the model keeps its own factor, which matches
                                // GetCustomFactor used by the area fallback.
                                var calc = new Uniform.UniformCalculatorCrownModel();
                                calc.CrownCenterHeightInMeters = ManualCrownCenterOfGravityHeight.Value.Value;
                                calc.CrownShape = CrownCalculatorParams.Value.Shape;
                                if(calc.CrownShape == Evaluation.CalculatorCrownShape.Custom)
                                {
                                    calc.CustomFactor = CrownCalculatorParams.Value.CustomFactor;
                                }
                                calc.HeightInMeters = CrownCalculatorParams.Value.Height;
                                calc.WidthInMeters = CrownCalculatorParams.Value.Width;
                                return calc;
                            }
                            catch (ArgumentException)
                            {
                                // wrong parameters
                                return null;
                            }
                        // A cast, not a conversion: an assigned DrawnAreaCalculator that does not
                        // implement ICrownModel throws InvalidCastException here.
                        case Evaluation.CrownModel.Drawn: return (ICrownModel)DrawnAreaCalculator;
                        default: throw new NotSupportedException().Store("crownModel", CrownModel.Value);
                    }
                case Evaluation.WindModel.EN1991:

                    switch (CrownModel.Value)
                    {
                        // The EN1991 calculator needs the bottom height instead of the
                        // centre-of-gravity height, and it refuses the Custom shape by returning
                        // null.
                        case Evaluation.CrownModel.Calculator:

                            // First of all we need to know, which calculator is requested,
                            // and that it's reachable and non-null-reference:
                            if (!CrownModel.IsValid || !ManualCrownBottomHeight.IsValid || !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value.NullReference() || CrownCalculatorParams.Value.Shape == Evaluation.CalculatorCrownShape.Custom) { return null; }

                            // The object initializer runs the property setters, so an
                            // ArgumentException from any of them is caught and yields null.
                            try
                            {
                                return new EN1991.EN1991CalculatorCrownModel
                                {
                                    CrownBottomHeightInMeters =
                                        ManualCrownBottomHeight.Value.Value,
                                    CrownShape = CrownCalculatorParams.Value.Shape,
                                    HeightInMeters = CrownCalculatorParams.Value.Height,
                                    WidthInMeters = CrownCalculatorParams.Value.Width,
                                };
                            }
                            catch (ArgumentException)
                            {
                                // wrong parameters
                                return null;
                            }
                        case Evaluation.CrownModel.Drawn: return (ICrownModel)DrawnAreaCalculator;
                        default: throw new NotSupportedException().Store("crownModel", CrownModel.Value);
                    }
                default: throw new NotSupportedException().Store("windModel", WindModelToUse.Value);
            }
        }

        /// <summary>
        /// Attaches the crown to the given wind model. It returns false when no crown model can be
        /// built or the Drawn values are rejected, and throws ArgumentException for an unknown
        /// model type. For Drawn, a Uniform model gets only a CoG height and a total area, while an
        /// EN1991 model gets the area calculator itself.
        /// </summary>
        private bool SetCrownModel(IWindModel windModel)
        {
            var crownModel = CreateCrownModel();
            // Stops before any wind-model setter runs, so a missing crown leaves the fresh model
            // untouched and the caller writes zero results.
            if (crownModel.NullReference()) { return false; }
            if (windModel is Uniform.UniformWindModel)
            {
                var wm = (Uniform.UniformWindModel)windModel;
                if (CrownModel.Value != Evaluation.CrownModel.Drawn)
                {
                    wm.SetCrownModel(crownModel);
                }
                else
                {
                    // Refreshes CrownCenterOfGravityHeightInMeters from the drawn calculator
                    // before reading it, because the Uniform model needs a single centre height.
                    UpdateCrownCoGHeightInMeters();
                    if (!CrownCenterOfGravityHeightInMeters.IsValid ||
                        !wm.TrySetCrownCenterHeightInMeters(CrownCenterOfGravityHeightInMeters.Value)) { return false; }
                    // The drawn area is collapsed into one total. A failure in TryGetTotalArea or
                    // in the setter ends the whole calculation.
                    if (!crownModel.TryGetTotalArea(out double total) ||
                        !wm.TrySetCrownAreaInSquareMeters(total)) { return false; }
                }
                return true;
            }
            else if (windModel is EN1991.EN1991WindModel)
            {
                var wm = (EN1991.EN1991WindModel)windModel;
                if (CrownModel.Value != Evaluation.CrownModel.Drawn)
                {
                    wm.SetCrownModel(crownModel);
                }
                else
                {
                    // The EN1991 model keeps the drawn area calculator and uses it directly,
                    // without collapsing it to a total.
                    wm.CrownAreaCalculator = (EN1991.IAreaCalculator)crownModel;
                }
                return true;
            }
            else { throw new ArgumentException().Store("windModelType", windModel.NullReference() ? (Type)null : windModel.GetType()); }
        }

        /// <summary>
        /// Returns positive crown area if successfully calculated,
        /// or zero
        /// if "DrawnAreaCalculator" and "DrawnCrownAreaOnlyCalculator" are null-references (or no value in "CrownModel" or the value returned by the value getters are invalid).
        /// </summary>
        public double TotalCrownAreaInSquareMeters
        {
            // Tries three sources in order and returns the first that yields a value. Example:
            // EN1991 with a Custom shape, width 4, height 5 and factor 0.5 — CreateCrownModel
            // returns null, so the calculator fallback gives 4 * 5 * 0.5 = 10.
            get
            {
                // Try from "CrownModel", it doesn't have to be valid:
                var cm = CreateCrownModel();
                // The model is built on demand and is not attached to any wind model, so reading
                // this property has no effect on the calculated results.
                if (cm.NotNullReference() && cm.TryGetTotalArea(out double t))
                {
                    return t;
                }

                // Not returned yet?
                // So check the simple crown calculator:
                {
                    // Second source: the plain width, height and factor product, available only
                    // for the Calculator crown model.
                    var x = GetCrownAreaFromCalculator_InSquareMeters();
                    if (x.HasValue)
                    {
                        return x.Value;
                    }
                }

                // Still not returned?
                // So check "DrawnCrownAreaOnlyCalculator". Can be null-reference:
                {
                    // Last source: the drawn-only calculator, which may be null. When all three
                    // sources fail the getter returns 0.0.
                    var calculator = DrawnCrownAreaOnlyCalculator;
                    if (calculator != null && calculator.TryGetTotalArea(out double total))
                    {
                        return total;
                    }
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Returns null unless CrownModel is Calculator and the parameters exist. Width and Height
        /// are used as stored, without any sign check.
        /// </summary>
        private double? GetCrownAreaFromCalculator_InSquareMeters()
        {
            if (!CrownModel.IsValid || CrownModel.Value != Evaluation.CrownModel.Calculator ||
                !CrownCalculatorParams.IsValid || CrownCalculatorParams.Value == null)
            {
                return null;
            }
            var calc = CrownCalculatorParams.Value;
            // Custom shapes use the stored CustomFactor; any other shape takes the static factor
            // from the Uniform calculator model.
            var f = calc.Shape == Evaluation.CalculatorCrownShape.Custom ? calc.CustomFactor : Uniform.UniformCalculatorCrownModel.GetCustomFactor(calc.Shape);
            return calc.Width * calc.Height * f;
        }

        public event EventHandler TotalCrownAreaInSquareMetersChanged;

        /// <summary>
        /// The handler is copied to a local first so that a subscriber removing itself between the
        /// check and the call cannot leave a null delegate.
        /// </summary>
        private void RaiseTotalCrownAreaInSquareMetersChanged()
        {
            var handler = TotalCrownAreaInSquareMetersChanged;
            if (handler.NotNullReference())
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Derives the total tree height from the chosen crown model and writes 0.0 when it cannot.
        /// An unhandled enum value throws NotImplementedException.
        /// </summary>
        private void UpdateTotalTreeHeightInMeters()
        {
            // Setting up the preferred model's total tree height value, if possible.
            // If "CrownModel" is invalid, set 0.0, and return:
            var val = 0.0;
            if (CrownModel.IsValid)
            {
                switch (CrownModel.Value)
                {
                    case Evaluation.CrownModel.Manual:
                        if (ManualCrownTopHeight.IsValid)
                        {
                            val = ManualCrownTopHeight.Value.Value;
                        }
                        break;
                    case Evaluation.CrownModel.Calculator:
                        if (CrownCalculatorParams.IsValid && ManualCrownBottomHeight.IsValid)
                        {
                            // The calculator crown sits on the bottom height, so the top is the
                            // bottom plus the calculator height. Example: bottom 3 and height 6
                            // give 9.
                            val = ManualCrownBottomHeight.Value.Value + CrownCalculatorParams.Value.Height;
                        }
                        break;
                    // A drawn crown reports its top as the calculator's MaxHeightInMeters.
                    case Evaluation.CrownModel.Drawn:
                        if (DrawnAreaCalculator.NotNullReference())
                        {
                            val = DrawnAreaCalculator.MaxHeightInMeters;
                        }
                        break;
                    default: throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
                }
            }
            // The height is written even when 0.0, so a model switch never leaves an old height
            // behind.
            TotalTreeHeightInMeters.Value = val;
        }

        /// <summary>
        /// Derives the crown centre-of-gravity height and writes 0.0 when it cannot. Manual, and
        /// Calculator under Uniform, copy the manual input. Calculator under EN1991 and Drawn take
        /// the out value of GetAreaBetween over the model's full MinHeightInMeters to
        /// MaxHeightInMeters range.
        /// </summary>
        private void UpdateCrownCoGHeightInMeters()
        {
            var val = 0.0;
            if (CrownModel.IsValid)
            {
                switch (CrownModel.Value)
                {
                    case Evaluation.CrownModel.Manual:
                        if (ManualCrownCenterOfGravityHeight.IsValid)
                        {
                            val = ManualCrownCenterOfGravityHeight.Value.Value;
                        }
                        break;
                    case Evaluation.CrownModel.Calculator:
                        // With an invalid wind model the Calculator case keeps 0.0.
                        if (WindModelToUse.IsValid)
                        {
                            switch (WindModelToUse.Value)
                            {
                                case Evaluation.WindModel.Uniform:
                                    if(ManualCrownCenterOfGravityHeight.IsValid)
                                    {
                                        val = ManualCrownCenterOfGravityHeight.Value.Value;
                                    }
                                    break;
                                case Evaluation.WindModel.EN1991:
                                    // Here CreateCrownModel returns either null or an EN1991
                                    // calculator model, which is then cast to IAreaCalculator.
                                    var cm = CreateCrownModel();
                                    if (cm.NotNullReference())
                                    {
                                        var cma = (EN1991.IAreaCalculator)cm;
                                        // Only the out parameter is kept; the method's return
                                        // value is discarded.
                                        cma.GetAreaBetween(cma.MinHeightInMeters, cma.MaxHeightInMeters, out val);
                                    }
                                    break;
                            }
                        }
                        break;
                    case Evaluation.CrownModel.Drawn:
                        {
                            var cm = CreateCrownModel();
                            if (cm.NotNullReference())
                            {
                                var cma = (EN1991.IAreaCalculator)cm;
                                cma.GetAreaBetween(cma.MinHeightInMeters, cma.MaxHeightInMeters, out val);
                            }
                        }
                        break;
                    default: throw new NotImplementedException("Unknown crown model!").Store("crownModel", CrownModel);
                }
            }
            // Like the tree height, it is written on every call, with 0.0 when no source applies.
            CrownCenterOfGravityHeightInMeters.Value = val;
        }

        /// <summary>
        /// Central update for any crown-related change. CrownModel.Value is read without an IsValid
        /// check.
        /// </summary>
        private void OnCrownModelChanged(object sender, EventArgs e)
        {
            // Manual is paired with the Uniform wind model because CreateCrownModel has no EN1991
            // Manual case and SetOtherParameters rejects Manual under EN1991. The assignment may
            // itself trigger OnWindModelChanged.
            if (CrownModel.Value == Evaluation.CrownModel.Manual)
            {
                WindModelToUse.Value = Evaluation.WindModel.Uniform;
            }
            // This propagation is deliberately here,
            // because value getters have to be evaluated first:
            RaiseTotalCrownAreaInSquareMetersChanged();
            // The derived heights and the tilt are refreshed before ReCalculateWindModel reads
            // them.
            UpdateTotalTreeHeightInMeters();
            UpdateCrownCoGHeightInMeters();
            UpdateCombinedTiltAngleInRadians();
            ReCalculateWindModel();
        }

        /// <summary>
        /// Language-dependent default for the EN1991 base velocity. A null current language makes
        /// the null-conditional yield null, which does not equal "hu-HU" under the ordinal
        /// comparison.
        /// </summary>
        private double GetDefaultEN1991WindVelocity()
        {
            return string.Equals(CsvTranslations.CurrentLanguage?.Name, "hu-HU", StringComparison.Ordinal) ?
                DefaultEN1991WindVelocity_Hungary :
                DefaultEN1991WindVelocity_OtherCountries;
        }

        /// <summary>
        /// Used only as the last fallback of TotalCrownAreaInSquareMeters. Setting it never
        /// recalculates the wind result.
        /// </summary>
        public ICrownModel DrawnCrownAreaOnlyCalculator
        {
            get { return _drawnCrownAreaOnlyCalculator; }
            set
            {
                // Comparison is by reference, so assigning the same instance again does nothing.
                if (_drawnCrownAreaOnlyCalculator == value) { return; }
                _drawnCrownAreaOnlyCalculator = value;
                // The area event is raised only when this calculator is what the getter would
                // actually report: a Drawn crown with no buildable crown model.
                if (CrownModel.IsValid && CrownModel.Value == Evaluation.CrownModel.Drawn &&
                    CreateCrownModel().NullReference())
                {
                    // This propagation is deliberately here,
                    // because value getters have to be evaluated first:
                    RaiseTotalCrownAreaInSquareMetersChanged();
                }
            }
        }
        private ICrownModel _drawnCrownAreaOnlyCalculator;

        /// <summary>
        /// Area calculator for the Drawn crown. CreateCrownModel returns it, and the EN1991 wind
        /// model receives it directly.
        /// </summary>
        public EN1991.IAreaCalculator DrawnAreaCalculator
        {
            get { return _drawnAreaCalculator; }
            set
            {
                if (_drawnAreaCalculator == value)
                {
                    return;
                }
                _drawnAreaCalculator = value;
                // Only a Drawn crown depends on it, so only then are the heights, the tilt and the
                // wind result recomputed.
                if (CrownModel.IsValid && CrownModel.Value == Evaluation.CrownModel.Drawn)
                {
                    OnCrownModelChanged(this, EventArgs.Empty);
                }
            }
        }
        private EN1991.IAreaCalculator _drawnAreaCalculator;

        /// <summary>
        /// Null when no drawn calculator is set or when it does not implement
        /// ICrownBottomCalculator.
        /// </summary>
        public double? DrawnCrownBottomHeightInMeters =>
            (DrawnAreaCalculator as EN1991.ICrownBottomCalculator)?.CrownBottomHeightInMeters;

        /// <summary>
        /// DragFactor is a data link rather than an input, and it is not persisted. While it is
        /// invalid, SetOtherParameters fails and both results stay 0.
        /// </summary>
        public IDataLink<double> DragFactor { get; private set; }
        public IDataInput<double> UniformWindVelocity { get; private set; }
        public IDataInput<double> EN1991BaseWindVelocity { get; private set; }
        public IDataInput<double> DryAirTemperatureInCelsius { get; private set; }
        public IDataInput<EN1991.TerrainCategory> TerrainCategory { get; private set; }

        private void InitializeOtherParameters(bool isLateInit)
        {
            if (!isLateInit)
            {
                DragFactor = new DataLink<double>();
                RegisterDataFlowProperty(DragFactor, isPersistant: false);
                // Velocities only need to be non-negative, so a loaded 0 for the uniform velocity
                // is kept.
                UniformWindVelocity = new DataInput<double>() { Validator = Validators.Double.NonNegative, Value = DefaultUniformWindVelocity };
                RegisterDataFlowProperty(UniformWindVelocity, isPersistant: true);
                // The default depends on the current language when the constructor runs.
                EN1991BaseWindVelocity = new DataInput<double>() { Validator = Validators.Double.NonNegative, Value = GetDefaultEN1991WindVelocity() };
                RegisterDataFlowProperty(EN1991BaseWindVelocity, isPersistant: true);
                // Starts at the shared default constant, which SerializedState also writes in
                // place of an invalid temperature.
                DryAirTemperatureInCelsius = new DataInput<double> { Validator = Validators.Double.Regular, Value = DefaultDryAirTemperatureInCelsius };
                RegisterDataFlowProperty(DryAirTemperatureInCelsius, isPersistant: true);
                TerrainCategory = new DataInput<EN1991.TerrainCategory>() { Value = EN1991.TerrainCategory.City };
                RegisterDataFlowProperty(TerrainCategory, true, false);
            }
            else
            {
                // Every one of these inputs only triggers a wind recalculation; none of them
                // affects the crown heights or the tilt.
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
        /// Returns the crown bottom for the active crown model, or NaN and false. Manual and
        /// Calculator read ManualCrownBottomHeight, so even a Manual crown under Uniform needs a
        /// valid bottom height for any wind result. Drawn asks DrawnCrownBottomHeightInMeters. An
        /// unknown value throws.
        /// </summary>
        public bool TryGetCrownBottomHeight(out double crownBottomHeightInMeters)
        {
            if (CrownModel.IsValid)
            {
                switch (CrownModel.Value)
                {
                    //Evaluation.CrownModel.Manual and Evaluation.CrownModel.Calculator produce the same output
                    case Evaluation.CrownModel.Manual:
                    case Evaluation.CrownModel.Calculator:
                        if (ManualCrownBottomHeight.IsValid)
                        {
                            crownBottomHeightInMeters = ManualCrownBottomHeight.Value.Value;
                            return true;
                        }
                        break;
                    // The type pattern fails on null, so a missing or non-bottom-aware drawn
                    // calculator falls through to false.
                    case Evaluation.CrownModel.Drawn:
                        if (DrawnCrownBottomHeightInMeters is double crownBottom)
                        {
                            crownBottomHeightInMeters = crownBottom;
                            return true;
                        }
                        break;
                    default: throw new Exception($"Unknown crown model: {CrownModel.Value}!").StoreFileLine();
                }
            }
            crownBottomHeightInMeters = double.NaN;
            return false;
        }

        /// <summary>
        /// Fills the non-crown inputs of the wind model and attaches the trunk. It returns false on
        /// the first invalid input or rejected setter, and throws ArgumentException for an unknown
        /// model type.
        /// </summary>
        private bool SetOtherParameters(IWindModel windModel)
        {
            if (!DragFactor.IsValid)
            {
                return false;
            }
            if (windModel is Uniform.UniformWindModel)
            {
                double crownBottom;
                // Even the Uniform model needs the crown bottom, because the trunk area calculator
                // is requested up to that height.
                if (!UniformWindVelocity.IsValid || !TryGetCrownBottomHeight(out crownBottom))
                {
                    return false;
                }
                var wm = (Uniform.UniformWindModel)windModel;
                // The Try setters may reject values that the input validators accepted, and such a
                // rejection ends the calculation.
                if (!wm.TrySetDragFactor(DragFactor.Value) || !wm.TrySetWindVelocityInMeterPerSeconds(UniformWindVelocity.Value))
                {
                    return false;
                }
                // Trunk area:
                var trunkAeraCalculator = ((TreeContent)Parent).GetTrunkAreaCalculator(crownBottom);
                // Parent is cast to TreeContent, which throws if the parent has another type. A
                // null trunk calculator aborts the calculation.
                if (trunkAeraCalculator.NullReference())
                {
                    return false;
                }
                wm.TrunkAreaCalculator = trunkAeraCalculator;
                return true;
            }
            else if (windModel is EN1991.EN1991WindModel)
            {
                double crownBottom;
                // EN1991 needs terrain, temperature, base velocity and the crown bottom, and it
                // refuses a Manual crown model.
                if (!TerrainCategory.IsValid || !DryAirTemperatureInCelsius.IsValid ||
                    !CrownModel.IsValid || !TryGetCrownBottomHeight(out crownBottom) ||
                    CrownModel.Value == Evaluation.CrownModel.Manual || !EN1991BaseWindVelocity.IsValid)
                {
                    return false;
                }
                var wm = (EN1991.EN1991WindModel)windModel;
                // The Try setters are checked in this order; the first rejection ends the
                // calculation.
                if (!wm.TrySetBasicWindVelocityInMeterPerSeconds(EN1991BaseWindVelocity.Value) ||
                    !wm.TrySetDragFactor(DragFactor.Value) ||
                    !wm.TrySetDryAirTemperatureInCelsius(DryAirTemperatureInCelsius.Value) ||
                    !wm.TrySetTerrain(TerrainCategory.Value))
                {
                    return false;
                }
                // Trunk area:
                var trunkAreaCalculator = ((TreeContent)Parent).GetTrunkAreaCalculator(crownBottom);
                // As in the Uniform branch, the trunk is attached only when the parent returns a
                // calculator for this crown bottom.
                if (trunkAreaCalculator.NullReference())
                {
                    return false;
                }
                wm.TrunkAreaCalculator = trunkAreaCalculator;
                return true;
            }
            else { throw new ArgumentException().Store("windModelType", windModel.NullReference() ? (Type)null : windModel.GetType()); }
        }

        private void OnOtherParametersChanged(object sender, EventArgs e)
        {
            ReCalculateWindModel();
        }

        /// <summary>
        /// Outputs written only by ReCalculateWindModel. MomentumProvider always holds this
        /// instance; only its Changed notifications vary.
        /// </summary>
        public IDataProvider<double> CalculatedWindForce => calculatedWindForce;
        public IDataProvider<double> CalculatedWindHeight => calculatedWindHeight;
        public IDataProvider<Model.IMomentumProvider> MomentumProvider => momentum_prov;
        private DataInput<double> calculatedWindForce;
        private DataInput<double> calculatedWindHeight;
        private ChangedPropagatorDataInput<Model.IMomentumProvider> momentum_prov;

        private void InitializeWindModelResults(bool isLateInit)
        {
            if (!isLateInit)
            {
                // momentum_prov is not registered as a data-flow property; it only republishes
                // changes of the two results.
                momentum_prov = new ChangedPropagatorDataInput<Model.IMomentumProvider>()
                {
                    Value = this
                };
                // The result inputs are not persisted, so they are rebuilt by the recalculation at
                // setup.
                calculatedWindForce = new DataInput<double>() { Validator = Validators.Double.Positive };
                RegisterDataFlowProperty(calculatedWindForce, isPersistant: false);
                calculatedWindHeight = new DataInput<double>() { Validator = Validators.Double.Positive };
                RegisterDataFlowProperty(calculatedWindHeight, isPersistant: false);
            }
            else
            {
                // Every change of force or height is proxied, so consumers of MomentumProvider
                // know that GetMomentumForLayer may now return something new.
                calculatedWindForce.Changed += momentum_prov.ProxyChanged;
                calculatedWindForce.RaiseChanged();
                calculatedWindHeight.Changed += momentum_prov.ProxyChanged;
                calculatedWindHeight.RaiseChanged();
            }
        }

        /// <summary>
        /// Calculates a wind-model depending on <see cref="WindModelToUse"/>,
        /// and it sets <see cref="CalculatedWindForce"/> and <see cref="CalculatedWindHeight"/>.
        /// This method should be called once if any value of <see cref="CalculatedWindForce"/> or
        /// <see cref="CalculatedWindHeight"/> is required.
        /// </summary>
        internal void ReCalculateWindModel()
        {
            // Each call builds a new model. The short-circuit order matters: crown and other
            // parameters are applied only to a model that exists.
            IWindModel windModel;
            if (GetWindModel(out windModel) && SetCrownModel(windModel) && SetOtherParameters(windModel))
            {
                double wind, height;
                windModel.CalculateWindForce(out wind, out height);
                calculatedWindForce.Value = wind;
                calculatedWindHeight.Value = height;
            }
            else
            {
                // Any failing step writes 0 to both results instead of keeping values from a
                // previous run.
                calculatedWindForce.Value = 0;
                calculatedWindHeight.Value = 0;
            }
        }

        #region IMomentumProvider

        /// <summary>
        /// Builds a separate wind model with the same three steps as ReCalculateWindModel and
        /// returns its momentum for the layer. It reports NaN instead of 0 on failure, and it
        /// leaves the calculated results untouched.
        /// </summary>
        double Model.IMomentumProvider.GetMomentumForLayer(double layer_height, int resolution)
        {
            // A negative layer height or a non-positive resolution throws before any model is
            // built.
            Ensure.That(nameof(layer_height), layer_height).NonNegative();
            Ensure.That(nameof(resolution), resolution).IsPositive();
            {
                IWindModel windModel;
                if (GetWindModel(out windModel) && SetCrownModel(windModel) && SetOtherParameters(windModel))
                {
                    return windModel.CalculateMomentum(layer_height);
                }
                else
                {
                    return double.NaN;
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps the legacy shape integer: 0 gives Manual, 1 to 3 give the Calculator with Ellipse,
        /// Triangle or Rectangle, and 4 gives Drawn. The calculator parameters are immutable, so a
        /// new instance copies the existing width, height and factor. Any other value throws
        /// ArgumentException.
        /// </summary>
        private void SetLegacyShapeEnumeration(int value)
        {
            switch (value)
            {
                case 0: CrownModel.Value = Evaluation.CrownModel.Manual; break;
                case 1:
                    CrownModel.Value = Evaluation.CrownModel.Calculator;
                    CrownCalculatorParams.Value = new CrownCalculatorParameters(
                        shape: Evaluation.CalculatorCrownShape.Ellipse,
                        width: CrownCalculatorParams.Value.Width,
                        height: CrownCalculatorParams.Value.Height,
                        customFactor: CrownCalculatorParams.Value.CustomFactor);
                    break;
                case 2:
                    CrownModel.Value = Evaluation.CrownModel.Calculator;
                    CrownCalculatorParams.Value = new CrownCalculatorParameters(
                        shape: Evaluation.CalculatorCrownShape.Triangle,
                        width: CrownCalculatorParams.Value.Width,
                        height: CrownCalculatorParams.Value.Height,
                        customFactor: CrownCalculatorParams.Value.CustomFactor);
                    break;
                case 3:
                    CrownModel.Value = Evaluation.CrownModel.Calculator;
                    CrownCalculatorParams.Value = new CrownCalculatorParameters(
                        shape: Evaluation.CalculatorCrownShape.Rectangle,
                        width: CrownCalculatorParams.Value.Width,
                        height: CrownCalculatorParams.Value.Height,
                        customFactor: CrownCalculatorParams.Value.CustomFactor);
                    break;
                case 4: CrownModel.Value = Evaluation.CrownModel.Drawn; break;
                default: throw new ArgumentException("Unknown shape value!").Store("value", value);
            }
        }

        /// <summary>
        /// Reads the older flat format. The SerializedState setter then overrides CrownModel,
        /// WindModelToUse and TerrainCategory.
        /// </summary>
        private void LoadSettingsUpToVersion10(SettingObject setting)
        {
            SettingValue t;
            // A missing top height becomes 0.0.
            ManualCrownTopHeight.Value = (setting.TryGetValue(SettingNames.ManualCrownTopHeight, out t) ? t.ReadDouble() : 0.0);

            // The centre-of-gravity height is taken as the Z component of the stored Center
            // vector.
            ManualCrownCenterOfGravityHeight.Value = Vector3D.FromSettingObject(setting.GetObject(SettingNames.Center)).Z;
            ManualCrownArea.Value = setting.GetValue(SettingNames.Area).ReadDouble();
            // A missing Shape key reads as 0.
            var shape = (Model.LegacyCrownShape)(setting.TryGetValue(SettingNames.Shape, out t) ? t.ReadInt32() : 0);
            // Every legacy shape except DrawnAround collapses to Ellipse before its integer value
            // is passed to SetLegacyShapeEnumeration.
            if (shape != Model.LegacyCrownShape.DrawnAround)
            {
                shape = Model.LegacyCrownShape.Ellipse;
            }
            SetLegacyShapeEnumeration((int)shape);
            UniformWindVelocity.Value = setting.GetValue(SettingNames.UniformWindVelocity).ReadDouble();
            TiltDirectionInRadians.Value = setting.TryGetValue(SettingNames.TiltDirection, out t) ? t.ReadDouble() : 0.0;
            ManualTiltAngleInRadians.Value = setting.TryGetValue(SettingNames.ManualTiltAngle, out t) ? t.ReadDouble() : 0.0;
            // Stored calculator data replaces the parameters. Without it they become null, which
            // every reader checks before use.
            if (setting.ContainsKey(SettingNames.CalculatorData))
            {
                var calc = setting.GetObject(SettingNames.CalculatorData);
                var parameters = new CrownCalculatorParameters(
                    (Evaluation.CalculatorCrownShape)calc.GetValue(SettingNames.Calculator_Shape).ReadInt32(),
                    calc.GetValue(SettingNames.Calculator_Width).ReadDouble(),
                    calc.GetValue(SettingNames.Calculator_Height).ReadDouble(),
                    calc.GetValue(SettingNames.Calculator_CustomFactor).ReadDouble());
                CrownCalculatorParams.Value = parameters;
            }
            else
            {
                CrownCalculatorParams.Value = null;
            }
        }

        /// <summary>
        /// The getter writes all keys of the current format. The setter accepts both that format
        /// and the legacy one.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                var setting = new SettingObject();

                setting.AddValue(SettingNames.WindModel2).Write((int)WindModelToUse.Value);
                // CalculatorData is written only for valid, non-null parameters. When it is
                // absent, loading sets the parameters to null.
                if (CrownCalculatorParams.IsValid && CrownCalculatorParams.Value.NotNullReference())
                {
                    var data = setting.AddObject(SettingNames.CalculatorData);
                    data.AddValue(SettingNames.Calculator_Width).Write(CrownCalculatorParams.Value.Width);
                    data.AddValue(SettingNames.Calculator_Height).Write(CrownCalculatorParams.Value.Height);
                    data.AddValue(SettingNames.Calculator_Shape).Write((int)CrownCalculatorParams.Value.Shape);
                    data.AddValue(SettingNames.Calculator_CustomFactor).Write(CrownCalculatorParams.Value.CustomFactor);
                }

                // A null manual value is written as 0, and ReadNullablePositiveDouble turns 0 back
                // into null, so unset values round-trip.
                setting.AddValue(SettingNames.ManualCrownArea).Write(ManualCrownArea.Value.GetValueOrDefault());
                setting.AddValue(SettingNames.ManualCrownTopHeight).Write(ManualCrownTopHeight.Value.GetValueOrDefault());
                setting.AddValue(SettingNames.ManualCrownCenterOfGravityHeight).Write(ManualCrownCenterOfGravityHeight.Value.GetValueOrDefault());
                setting.AddValue(SettingNames.ManualCrownBottomHeight).Write(ManualCrownBottomHeight.Value.GetValueOrDefault());
                setting.AddValue(SettingNames.CrownModel).Write((int)CrownModel.Value);
                // Invalid velocities and temperatures are saved as their defaults rather than as
                // the rejected values.
                setting.AddValue(SettingNames.UniformWindVelocity).Write(UniformWindVelocity.IsValid ? UniformWindVelocity.Value : DefaultUniformWindVelocity);
                setting.AddValue(SettingNames.EN1991BaseWindVelocity).Write(EN1991BaseWindVelocity.IsValid ? EN1991BaseWindVelocity.Value : GetDefaultEN1991WindVelocity());
                setting.AddValue(SettingNames.DryAirTemperature).Write(DryAirTemperatureInCelsius.IsValid ? DryAirTemperatureInCelsius.Value : DefaultDryAirTemperatureInCelsius);
                // The terrain is stored as its Category integer and read back through
                // TerrainCategory.FromCategory.
                setting.AddValue(SettingNames.TerrainCategory).Write(TerrainCategory.Value.Category);
                setting.AddValue(SettingNames.TiltDirection).Write(TiltDirectionInRadians.Value);
                setting.AddValue(SettingNames.ManualTiltAngle).Write(ManualTiltAngleInRadians.IsValid ? ManualTiltAngleInRadians.Value : 0.0);
                setting.AddValue(SettingNames.DrawnModelUsesDrawnTiltAngle).Write(DrawnModelUsesDrawnTiltAngle);

                return setting;
            }
            set
            {
                // A missing key or a stored 0 gives null. Example: 0 gives null and 4.5 gives 4.5;
                // a negative value stays non-null and is left to the validator.
                double? ReadNullablePositiveDouble(SettingObject setting, string name)
                {
                    if (!setting.TryGetValue(name, out SettingValue v))
                    {
                        return null;
                    }
                    var d = v.ReadDouble();
                    return d != 0 ? (double?)d : null;
                }

                // A null node leaves every input unchanged. A non-object node fails the Ensure
                // check.
                if (value.NotNullReference())
                {
                    Ensure.That("value_IssObject", value.IsObject).IsTrue();
                    var setting = (SettingObject)value;

                    SettingValue v;
                    // Any key of the current format selects the current reader; a setting with
                    // none of them is treated as legacy.
                    if (setting.ContainsKey(SettingNames.WindModel2) ||
                        setting.ContainsKey(SettingNames.ManualCrownArea) || setting.ContainsKey(SettingNames.ManualCrownCenterOfGravityHeight) ||
                        setting.ContainsKey(SettingNames.ManualCrownBottomHeight) ||
                        setting.ContainsKey(SettingNames.CrownModel) || setting.ContainsKey(SettingNames.DryAirTemperature) ||
                        setting.ContainsKey(SettingNames.TerrainCategory) || setting.ContainsKey(SettingNames.EN1991BaseWindVelocity))
                    {
                        // This must set instead of the "LoadFromSettings" before version 10 (exclusive):
                        WindModelToUse.Value = (Evaluation.WindModel)(setting.TryGetValue(SettingNames.WindModel2, out v) ? v.ReadInt32() : 0);
                        // This reads the same CalculatorData layout as LoadSettingsUpToVersion10,
                        // with the same null result when the object is absent.
                        if (setting.ContainsKey(SettingNames.CalculatorData))
                        {
                            var calc = setting.GetObject(SettingNames.CalculatorData);
                            var parameters = new CrownCalculatorParameters(
                                (Evaluation.CalculatorCrownShape)calc.GetValue(SettingNames.Calculator_Shape).ReadInt32(),
                                calc.GetValue(SettingNames.Calculator_Width).ReadDouble(),
                                calc.GetValue(SettingNames.Calculator_Height).ReadDouble(),
                                calc.GetValue(SettingNames.Calculator_CustomFactor).ReadDouble());
                            CrownCalculatorParams.Value = parameters;
                        }
                        else
                        {
                            CrownCalculatorParams.Value = null;
                        }
                        ManualCrownArea.Value = ReadNullablePositiveDouble(setting, SettingNames.ManualCrownArea);
                        ManualCrownTopHeight.Value = ReadNullablePositiveDouble(setting, SettingNames.ManualCrownTopHeight);
                        ManualCrownCenterOfGravityHeight.Value = ReadNullablePositiveDouble(setting, SettingNames.ManualCrownCenterOfGravityHeight);
                        ManualCrownBottomHeight.Value = ReadNullablePositiveDouble(setting, SettingNames.ManualCrownBottomHeight);
                        // A missing CrownModel key gives the integer 2 cast to the enum.
                        CrownModel.Value = (Evaluation.CrownModel)(setting.TryGetValue(SettingNames.CrownModel, out v) ? v.ReadInt32() : 2);
                        // Missing velocity and temperature keys give 0. The base velocity is
                        // corrected below, but the uniform velocity and the temperature keep 0.
                        UniformWindVelocity.Value = setting.TryGetValue(SettingNames.UniformWindVelocity, out v) ? v.ReadDouble() : 0;
                        EN1991BaseWindVelocity.Value = setting.TryGetValue(SettingNames.EN1991BaseWindVelocity, out v) ? v.ReadDouble() : 0;
                        DryAirTemperatureInCelsius.Value = setting.TryGetValue(SettingNames.DryAirTemperature, out v) ? v.ReadDouble() : 0;
                        // A missing terrain key gives City, the same as the constructor's default.
                        TerrainCategory.Value = setting.TryGetValue(SettingNames.TerrainCategory, out v) ? EN1991.TerrainCategory.FromCategory(v.ReadInt32()) : EN1991.TerrainCategory.City;
                        // A base velocity below 1.0, including a missing key, is replaced by the
                        // language default.
                        if (EN1991BaseWindVelocity.Value < 1.0)
                        {
                            EN1991BaseWindVelocity.Value = GetDefaultEN1991WindVelocity();
                        }
                    }
                    else
                    {
                        // This must set instead of the "LoadFromSettings" before and including version 10:
                        LoadSettingsUpToVersion10(setting);
                        // Legacy data carries only uniform-wind values, so the Uniform model and
                        // City terrain are set explicitly.
                        WindModelToUse.Value = Evaluation.WindModel.Uniform;
                        TerrainCategory.Value = EN1991.TerrainCategory.City;
                        // If there were drawn model, set to "Manual":
                        if (CrownModel.Value == Evaluation.CrownModel.Drawn)
                        {
                            // A legacy drawn crown becomes Manual.
                            CrownModel.Value = Evaluation.CrownModel.Manual;
                        }
                        // If there were non-zero sizes for the "Calculator",
                        // set "CrownModel" to "Calculator":
                        else if (CrownCalculatorParams.IsValid && CrownCalculatorParams.Value.NotNullReference() && CrownCalculatorParams.Value.Width > 0 && CrownCalculatorParams.Value.Height > 0)
                        {
                            // Legacy calculator data counts only when both width and height are
                            // positive; otherwise the crown is treated as Manual.
                            CrownModel.Value = Evaluation.CrownModel.Calculator;
                        }
                        else
                        {
                            CrownModel.Value = Evaluation.CrownModel.Manual;
                        }
                        // The legacy format has no bottom height, so one is derived by mirroring
                        // the top about the centre of gravity.
                        if (ManualCrownTopHeight.IsValid && ManualCrownCenterOfGravityHeight.IsValid)
                        {
                            // Example: top 10 and centre 7 give 7 - 3 = 4; top 20 and centre 6
                            // give -8, which is clamped to 0.
                            ManualCrownBottomHeight.Value = (double?)System.Math.Max(0, ManualCrownCenterOfGravityHeight.Value.Value -
                                (ManualCrownTopHeight.Value.Value - ManualCrownCenterOfGravityHeight.Value.Value));
                        }
                    }

                    // This is in both cases:
                    TiltDirectionInRadians.Value = setting.TryGetValue(SettingNames.TiltDirection, out v) ? v.ReadDouble() : 0.0;
                    // For both formats, a missing tilt direction or angle becomes 0.0, not the
                    // constructor's North, and the drawn-tilt flag defaults to true.
                    ManualTiltAngleInRadians.Value = setting.TryGetValue(SettingNames.ManualTiltAngle, out v) ? v.ReadDouble() : 0.0;
                    DrawnModelUsesDrawnTiltAngle = setting.TryGetValue(SettingNames.DrawnModelUsesDrawnTiltAngle, out v) ? v.ReadBoolean() : true;
                }
            }
        }

        /// <summary>
        /// Immutable calculator settings: to change any value, replace the whole instance, as
        /// SetLegacyShapeEnumeration does, so that Changed fires.
        /// </summary>
        public class CrownCalculatorParameters
        {
            /// <summary>
            /// Leaves the default enum shape and zero width, height and factor.
            /// </summary>
            public CrownCalculatorParameters() { }
            public CrownCalculatorParameters(Evaluation.CalculatorCrownShape shape, double width, double height, double customFactor) { Shape = shape; Width = width; Height = height; CustomFactor = customFactor; }
            public Evaluation.CalculatorCrownShape Shape { get; }
            public double Width { get; }
            public double Height { get; }
            public double CustomFactor { get; }
        }
    }
}
