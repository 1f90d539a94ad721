/*
 * Edits a project's options: three measurement limits plus a sensor type that is either one of
 * three presets or a custom set of T0 bounds and maximum velocity. The constructor wires
 * validators and forwards every value change as HasInvalidDataChanged, so a host can watch
 * HasInvalidData. Setup (or SetupTranslation and SetupMeasurementSystem) must run before values
 * are shown, because the read-only labels are formatted with the translator's language and the
 * units service. The Options property is the data path: its setter fills the inputs and selects a
 * radio button, and its getter reads them back into a new ProjectOptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Zennorio.F3DModel;
using Zennorio.Model.Units;
using Zennorio.Model.Units.Velocity;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
    internal partial class ProjectOptionsControl : UserControl
    {
        /// <summary>
        /// Gap passed to the velocity input's SetLayout, between its numeric field and its unit
        /// label.
        /// </summary>
        private const int NumericUpDown_UnitLabel_Spacing = 6;
        /// <summary>
        /// Every unit label gets this fixed width, so numeric fields in different rows end at the
        /// same x position.
        /// </summary>
        private const int UnitLabelWidth = 30;

        /// <summary>
        /// Null until SetupTranslation runs; ReleaseTranslations uses it as the flag that there is
        /// something to release.
        /// </summary>
        private ITranslator translator;
        /// <summary>
        /// Holds the translated control entries; cleared and dropped in ReleaseTranslations.
        /// </summary>
        private EntryGroup entries;

        /// <summary>
        /// Set by SetupMeasurementSystem; needed to print the preset velocity in the measurement
        /// system's unit.
        /// </summary>
        private IUnitsService unitsService;

        /// <summary>
        /// Creates the control
        /// </summary>
        public ProjectOptionsControl()
        {
            // Must run first, because every control wired below is created there.
            InitializeComponent();

            // forward events from numericUpDowns
            this.AutoFilterLimit_NumericUpDown.ValueChanged +=
                delegate { this.HasInvalidDataChanged?.Invoke(); };

            this.MinGoodRowCount_NumericUpDown.ValueChanged +=
                delegate { this.HasInvalidDataChanged?.Invoke(); };

            this.RelTimeError_NumericUpDown.ValueChanged +=
                delegate { this.HasInvalidDataChanged?.Invoke(); };


            // handling of min and max T0 dependences
            this.MinT0_NumericUpDown.ValueValidator = (value) =>
            {
                // A value SensorParameters rejects on its own fails at once; the pair check
                // against MaxT0 runs only when MaxT0 holds a value, so an empty MaxT0 never blocks
                // MinT0.
                if (SensorParameters.IsInvalidMinT0((int)value))
                    return false;

                var maxT0 = this.MaxT0_NumericUpDown.Value;
                if (maxT0.HasValue)
                {
                    if (SensorParameters.IsInvalidMinMaxT0((int)value, (int)maxT0.Value))
                        return false;
                }

                return true;
            };

            // MaxT0's validator reads MinT0, so changing MinT0 can make MaxT0's current text valid
            // or invalid; asking MaxT0 to check its text again keeps both fields consistent.
            this.MinT0_NumericUpDown.ValueChanged += delegate
            {
                this.MaxT0_NumericUpDown.ValidateCurrentText();
                this.HasInvalidDataChanged?.Invoke();
            };

            // Mirror of MinT0's validator: own range first, then the pair check only when MinT0
            // has a value.
            this.MaxT0_NumericUpDown.ValueValidator = (value) =>
            {
                if (SensorParameters.IsInvalidMaxT0((int)value))
                    return false;

                var minT0 = this.MinT0_NumericUpDown.Value;
                if (minT0.HasValue)
                {
                    if (SensorParameters.IsInvalidMinMaxT0((int)minT0.Value, (int)value))
                        return false;
                }

                return true;
            };

            // Same cross-check in the other direction, since MinT0's validator reads MaxT0.
            this.MaxT0_NumericUpDown.ValueChanged += delegate
            {
                this.MinT0_NumericUpDown.ValidateCurrentText();
                this.HasInvalidDataChanged?.Invoke();
            };


            // handling custom sensor parameters set
            this.Custom_RadioButton.CheckedChanged += delegate { this.HasInvalidDataChanged?.Invoke(); };


            // velocities
            this.MaxVelocity_MeasurementUnitNumeric.NullableValueChanged += delegate { this.HasInvalidDataChanged?.Invoke(); };


            // add events for radio buttons
            this.AddRadioButtonEvents();

            // layout - should be called when all children are loaded
            this.UpdateLayout();
        }

        /// <summary>
        /// Setup the control
        /// </summary>
        /// <param name="registry">object construction registry</param>
        /// <exception cref="ArgumentNullException">receiving object must not be null</exception>
        public void Setup(IRegistry registry)
        {
            // Both services come from the registry; translation is set up first.
            this.SetupTranslation(registry.GetPrefered<ITranslator>());
            this.SetupMeasurementSystem(registry.GetPrefered<IUnitsService>());
        }

        #region Translation
        /// <summary>
        /// Setup the translation of the control.
        /// </summary>
        /// <param name="translator">translator for widget texts</param>
        /// <exception cref="ArgumentNullException">receiving object must not be null</exception>
        public void SetupTranslation(ITranslator translator)
        {
            this.translator = translator ?? throw new ArgumentNullException(nameof(translator));
            // All keys of this control are looked up in the "ProjectOptionsWindow" catalog.
            this.entries = new EntryGroup(translator.GetCatalog("ProjectOptionsWindow"));

            this.entries.Add(new ControlEntry(this.MeasurementParameters_GroupBox));
            this.entries.Add(new ControlEntry(this.MinGoodRowCount_Label));
            this.entries.Add(this.MinGoodRowCount_ContextHelp.GetTranslationEntries());
            // The key differs from the control name; GetChangedParametersList uses the same key
            // for this label.
            this.entries.Add(new ControlEntry(this.RelTimeError_Label, "RelTimeErrorThreshold_Label"));
            this.entries.Add(new ControlEntry(this.SensorType_GroupBox));
            this.entries.Add(new ControlEntry(this.Normal_RadioButton));
            this.entries.Add(new ControlEntry(this.Long_RadioButton));
            this.entries.Add(new ControlEntry(this.Concrete_RadioButton));
            this.entries.Add(new ControlEntry(this.Custom_RadioButton));
            this.entries.Add(new ControlEntry(this.MinT0_Label, "T0Min_Label"));
            this.entries.Add(this.MinT0_ContextHelp.GetTranslationEntries());
            this.entries.Add(new ControlEntry(this.MaxT0_Label, "T0Max_Label"));
            this.entries.Add(this.MaxT0_ContextHelp.GetTranslationEntries());
            this.entries.Add(new ControlEntry(this.MaxVelocity_Label));

            // help infos
            var title = this.translator?.Get("ProjectOptionsWindow", "AutoFilterLimit_Label");
            // A colon is appended only when a title came back; a null or empty lookup leaves the
            // label empty rather than showing a lone ":".
            this.AutoFilterLimit_Label.Text = string.IsNullOrEmpty(title) ? string.Empty : title + ":";
            this.AutoFilterLimit_ContextHelp.HelpTitle = title ?? string.Empty;
            this.AutoFilterLimit_ContextHelp.HelpText = this.translator?.Get("ProjectOptionsWindow", "AutoFilterLimit_ContextHelp_Text") ?? string.Empty;

            this.RelTimeError_ContextHelp.HelpTitle = this.translator?.Get("ProjectOptionsWindow", "RelTimeError_ContextHelp_Title") ?? string.Empty;
            var text = this.translator?.Get("ProjectOptionsWindow", "RelTimeError_ContextHelp_Text");
            var generalEditorBox = this.translator?.Get("TimePanel", "GeneralEditorBox");
            // Built by concatenation with no fallback, so a missing text or box name leaves its
            // part empty around the parentheses.
            this.RelTimeError_ContextHelp.HelpText = text + " (" + generalEditorBox + ").";

            this.MaxVelocity_ContextHelp.HelpTitle = this.translator?.Get("ProjectOptionsWindow", "MaxVelocity_Label") ?? string.Empty;
            this.MaxVelocity_ContextHelp.HelpText = this.translator?.Get("ProjectOptionsWindow", "MaxVelocity_ContextHelp_Text") ?? string.Empty;
        }

        /// <summary>
        /// Called from Dispose; the translator check makes a control that was never set up, or is
        /// disposed twice, skip the clearing.
        /// </summary>
        private void ReleaseTranslations()
        {
            if (this.translator != null)
            {
                this.translator = null;
                this.entries.Clear();
                this.entries = null;
            }
        }

        /// <summary>
        /// Gets list of changed parameters.
        /// </summary>
        /// <param name="service">units service</param>
        /// <param name="translator">translator for texts</param>
        /// <param name="parameters">parameters</param>
        /// <returns>list of changes</returns>
        /// <exception cref="ArgumentNullException">receiving object must not be null</exception>
        public static string GetChangedParametersList(IUnitsService service, ITranslator translator, ProjectOptions parameters)
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service));
            if (translator == null)
                throw new ArgumentNullException(nameof(translator));
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            var sb = new StringBuilder();
            sb.Append(translator.Get("ProjectOptionsWindow", "SensorType_GroupBox") + ": ");
            // Compared against the three presets in turn; any sensor set equal to none of them is
            // reported as custom.
            if (parameters.Sensors == SensorParameters.Normal)
            {
                sb.Append(translator.Get("ProjectOptionsWindow", "Normal_RadioButton"));
            }
            else if (parameters.Sensors == SensorParameters.Long)
            {
                sb.Append(translator.Get("ProjectOptionsWindow", "Long_RadioButton"));
            }
            else if (parameters.Sensors == SensorParameters.Concrete)
            {
                sb.Append(translator.Get("ProjectOptionsWindow", "Concrete_RadioButton"));
            }
            else
            {
                sb.Append(translator.Get("ProjectOptionsWindow", "Custom_RadioButton"));
                sb.Append(" (");

                var items = new List<string>();
                // Only fields that differ from Normal's are listed, so a custom set equal to
                // Normal in all three fields prints "(...)" with nothing inside.
                if (parameters.Sensors.MinT0 != SensorParameters.Normal.MinT0)
                {
                    items.Add(translator.Get("ProjectOptionsWindow", "T0Min_Label") + " " + PrintMinMaxT0ForGui(translator, parameters.Sensors.MinT0));
                }
                if (parameters.Sensors.MaxT0 != SensorParameters.Normal.MaxT0)
                {
                    items.Add(translator.Get("ProjectOptionsWindow", "T0Max_Label") + " " + PrintMinMaxT0ForGui(translator, parameters.Sensors.MaxT0));
                }
                if (parameters.Sensors.MaxVelocityMps != SensorParameters.Normal.MaxVelocityMps)
                {
                    items.Add(translator.Get("ProjectOptionsWindow", "MaxVelocity_Label") + ": " + PrintMaxVelocityForGui(service, translator, parameters.Sensors.MaxVelocityMps));
                }

                sb.Append(string.Join("; ", items));
                sb.Append(")");
            }


            var otherItems = new List<string>();
            // 20, 3 and 5 are the baselines compared here; the filter limit is printed with the
            // same " μs" formatter as T0.
            if (parameters.AutoFilterLimit != 20)
            {
                otherItems.Add(translator.Get("ProjectOptionsWindow", "AutoFilterLimit_Label") + " " + PrintMinMaxT0ForGui(translator, parameters.AutoFilterLimit));
            }
            if (parameters.MinGoodRowCount != 3)
            {
                otherItems.Add(translator.Get("ProjectOptionsWindow", "MinGoodRowCount_Label") + " " + parameters.MinGoodRowCount.ToString(translator.Language));
            }
            if (parameters.RelTimeErrorThreshold != 5)
            {
                // The threshold is a whole number of percent, shown with " %".
                otherItems.Add(translator.Get("ProjectOptionsWindow", "RelTimeErrorThreshold_Label") + " " + parameters.RelTimeErrorThreshold.ToString(translator.Language) + " %");
            }
            var otherItemsText = string.Join("; ", otherItems);
            // The separator is added only when at least one non-default item exists, so a
            // default-only result ends right after the sensor part.
            if (!string.IsNullOrEmpty(otherItemsText))
            {
                sb.Append("; ");
                sb.Append(otherItemsText);
            }

            return sb.ToString();
        }

        #endregion

        #region Measurement system
        /// <summary>
        /// Setup the measurement system for this control.
        /// </summary>
        /// <param name="service">new measurement system</param>
        /// <exception cref="ArgumentNullException">receiving object must not be null</exception>
        public void SetupMeasurementSystem(IUnitsService service)
        {
            // The service is kept for printing read-only velocities, and handed to the velocity
            // input.
            this.unitsService = service ?? throw new ArgumentNullException(nameof(service));

            this.MaxVelocity_MeasurementUnitNumeric.UnitsService = this.unitsService;
            // The input and the printed labels share one unit group, so both show the same unit.
            this.MaxVelocity_MeasurementUnitNumeric.UnitGroup = MaxVelocityUnitGroup;
        }

        /// <summary>
        /// Velocities are stored in m/s; this group converts them to the unit of the current
        /// measurement system.
        /// </summary>
        private static readonly IUnitMagnitudeGroup MaxVelocityUnitGroup = MpsMphGroup.Default;

        private static string PrintMaxVelocityForGui(IUnitsService service, ITranslator translator, int velocityInMps)
        {
            // Converts from m/s and rounds to a whole number; Math.Round's default rounds halves
            // to even, so 2.5 becomes 2 and 3.5 becomes 4.
            var velocityInUnits = MaxVelocityUnitGroup.ConvertToUnit(service.MeasurementSystem, velocityInMps);
            var symbol = service.GetSymbol(MaxVelocityUnitGroup, translator.Language);
            return ((int)Math.Round(velocityInUnits)).ToString(translator.Language) + " " + symbol;
        }

        private static string PrintMinMaxT0ForGui(ITranslator translator, int value)
        {
            // The number uses the translator's culture; the " μs" suffix is fixed text.
            return value.ToString(translator.Language) + " μs";
        }
        #endregion

        #region Sensor type

        /// <summary>
        /// Getter: a preset from the checked radio button, or, when Custom is checked (null), a new
        /// set read from the editable inputs.
        /// </summary>
        private SensorParameters SensorType
        {
            get
            {
                return this.GetSensorParametersFromRadioButtons() ?? this.GetCustomSensorParameters();
            }
            set
            {
                if (value is null)
                    throw new ArgumentNullException(nameof(value));

                // Order matters: the radio button is checked with its events detached, then the
                // view mode is set, and only then are values written, because SetSensorParameters
                // branches on the mode just set.
                this.CheckRadioButton(value);
                var isReadOnly = !this.Custom_RadioButton.Checked;
                this.SetSensorParametersReadOnly(isReadOnly);
                this.SetSensorParameters(value);
            }
        }

        #region Radio buttons
        /// <summary>
        /// Returns null only for Custom; with no button checked it throws.
        /// </summary>
        private SensorParameters GetSensorParametersFromRadioButtons()
        {
            if (this.Normal_RadioButton.Checked)
            {
                return SensorParameters.Normal;
            }
            else if (this.Long_RadioButton.Checked)
            {
                return SensorParameters.Long;
            }
            else if (this.Concrete_RadioButton.Checked)
            {
                return SensorParameters.Concrete;
            }
            else if (this.Custom_RadioButton.Checked)
            {
                return null;
            }
            else
            {
                throw new InvalidOperationException("No sensor type selected!");
            }
        }

        private void CheckRadioButton(SensorParameters sensor)
        {
            if (sensor is null)
                throw new ArgumentNullException(nameof(sensor));

            // Detached so that setting Checked does not run RadioButton_CheckedChanged, which
            // would overwrite the fields with preset or Normal values.
            this.RemoveRadioButtonEvents();
            if (sensor == SensorParameters.Normal)
            {
                this.Normal_RadioButton.Checked = true;
            }
            else if (sensor == SensorParameters.Long)
            {
                this.Long_RadioButton.Checked = true;
            }
            else if (sensor == SensorParameters.Concrete)
            {
                this.Concrete_RadioButton.Checked = true;
            }
            else
            {
                // Anything that is not one of the three presets selects Custom.
                this.Custom_RadioButton.Checked = true;
            }
            this.AddRadioButtonEvents();
        }

        /// <summary>
        /// Paired with RemoveRadioButtonEvents; each add must be matched by one remove, or the
        /// handler would run more than once.
        /// </summary>
        private void AddRadioButtonEvents()
        {
            this.Normal_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
            this.Long_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
            this.Concrete_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
            this.Custom_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
        }

        private void RemoveRadioButtonEvents()
        {
            this.Normal_RadioButton.CheckedChanged -= this.RadioButton_CheckedChanged;
            this.Long_RadioButton.CheckedChanged -= this.RadioButton_CheckedChanged;
            this.Concrete_RadioButton.CheckedChanged -= this.RadioButton_CheckedChanged;
            this.Custom_RadioButton.CheckedChanged -= this.RadioButton_CheckedChanged;
        }

        /// <summary>
        /// A switch raises CheckedChanged twice, once for the button losing its check and once for
        /// the one gaining it; only the second is handled.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = (RadioButton)sender;
            if (!radioButton.Checked)
                return;   // changing from checked to unchecked state - ignore event

            var sensorParams = this.GetSensorParametersFromRadioButtons();
            // The local is true for Custom; it is negated below, so Custom gets editable inputs
            // pre-filled with Normal's values, and a preset gets read-only labels with its own
            // values.
            var isReadOnly = (sensorParams is null);
            sensorParams = sensorParams ?? SensorParameters.Normal;

            this.SetSensorParametersReadOnly(!isReadOnly);
            this.SetSensorParameters(sensorParams);
        }
        #endregion

        #region RO/RW Views
        /// <summary>
        /// Read by SetSensorParameters and GetCustomSensorParameters to decide between labels and
        /// inputs.
        /// </summary>
        private bool AreSensorParametersReadOnly { get; set; }

        /// <summary>
        /// Shows either the value labels (read-only) or the inputs (editable), and gives the
        /// visible column the percent width while the other column auto-sizes.
        /// </summary>
        private void SetSensorParametersReadOnly(bool isReadOnly)
        {
            // Layout is suspended so the visibility and column changes are applied in one pass at
            // ResumeLayout.
            this.SensorType_TableLayoutPanel.SuspendLayout();

            this.MinT0Value_Label.Visible = isReadOnly;
            this.MaxT0Value_Label.Visible = isReadOnly;
            this.MaxVelocityValue_Label.Visible = isReadOnly;
            this.MinT0_TableLayoutPanel.Visible = !isReadOnly;
            this.MaxT0_TableLayoutPanel.Visible = !isReadOnly;
            this.MaxVelocity_MeasurementUnitNumeric.Visible = !isReadOnly;

            var ro1 = this.SensorType_TableLayoutPanel.ColumnStyles[1];
            ro1.SizeType = isReadOnly ? SizeType.Percent : SizeType.AutoSize;
            ro1.Width = isReadOnly ? 100 : 0;

            var ro2 = this.SensorType_TableLayoutPanel.ColumnStyles[2];
            ro2.SizeType = isReadOnly ? SizeType.AutoSize : SizeType.Percent;
            ro2.Width = isReadOnly ? 0 : 100;

            this.SensorType_TableLayoutPanel.ResumeLayout();

            // Stored last, after the view has switched.
            this.AreSensorParametersReadOnly = isReadOnly;
        }

        private void SetSensorParameters(SensorParameters parameters)
        {
            if (parameters is null)
                throw new ArgumentNullException(nameof(parameters));

            if (this.AreSensorParametersReadOnly)
            {
                // These calls use translator and unitsService, so they need Setup to have run
                // first.
                this.MinT0Value_Label.Text = PrintMinMaxT0ForGui(this.translator, parameters.MinT0);
                this.MaxT0Value_Label.Text = PrintMinMaxT0ForGui(this.translator, parameters.MaxT0);
                this.MaxVelocityValue_Label.Text = PrintMaxVelocityForGui(this.unitsService, this.translator, parameters.MaxVelocityMps);
            }
            else
            {
                this.MinT0_NumericUpDown.Value = parameters.MinT0;
                this.MaxT0_NumericUpDown.Value = parameters.MaxT0;
                this.MaxVelocity_MeasurementUnitNumeric.ValueInSI = parameters.MaxVelocityMps;
            }
        }

        /// <summary>
        /// Valid only in editable mode; reading an empty input through Value.Value throws, so
        /// HasInvalidData should be false first. The velocity is rounded to whole m/s.
        /// </summary>
        private SensorParameters GetCustomSensorParameters()
        {
            if (this.AreSensorParametersReadOnly)
                throw new InvalidOperationException("Parameters not editable!");

            return new SensorParameters(
                (int)this.MinT0_NumericUpDown.Value.Value,
                (int)this.MaxT0_NumericUpDown.Value.Value,
                (int)Math.Round(this.MaxVelocity_MeasurementUnitNumeric.ValueInSI)
            );
        }
        #endregion
        #endregion

        #region Utils
        /// <summary>
        /// True if any of the three measurement inputs is empty; the T0 and velocity inputs count
        /// only when Custom is checked, since they are hidden for presets.
        /// </summary>
        public bool HasInvalidData
        {
            get
            {
                if (!this.AutoFilterLimit_NumericUpDown.Value.HasValue || !this.MinGoodRowCount_NumericUpDown.Value.HasValue ||
                    !this.RelTimeError_NumericUpDown.Value.HasValue)
                {
                    return true;
                }

                if (this.Custom_RadioButton.Checked)
                {
                    if (!this.MinT0_NumericUpDown.Value.HasValue || !this.MaxT0_NumericUpDown.Value.HasValue)
                    {
                        return true;
                    }

                    if (!this.MaxVelocity_MeasurementUnitNumeric.HasValidValue)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Raised on each input change and when the Custom button toggles; handlers should read
        /// HasInvalidData again.
        /// </summary>
        public event Action HasInvalidDataChanged;
        #endregion

        #region Options
        /// <summary>
        /// Measurement parameters
        /// </summary>
        public ProjectOptions Options
        {
            // Requires HasInvalidData to be false; an empty input makes Value.Value throw here.
            get
            {
                var sensors = this.SensorType;
                var autoFilterLimit = (int)this.AutoFilterLimit_NumericUpDown.Value.Value;
                var minGoodRowCount = (int)this.MinGoodRowCount_NumericUpDown.Value.Value;
                var relTimeErrorThreshold = (int)this.RelTimeError_NumericUpDown.Value.Value;

                return new ProjectOptions(sensors, autoFilterLimit, minGoodRowCount, relTimeErrorThreshold);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // The three plain values are written first; the sensor type last, since its setter
                // switches the view and writes the sensor inputs.
                this.AutoFilterLimit_NumericUpDown.Value = value.AutoFilterLimit;
                this.MinGoodRowCount_NumericUpDown.Value = value.MinGoodRowCount;
                this.RelTimeError_NumericUpDown.Value = value.RelTimeErrorThreshold;
                this.SensorType = value.Sensors;
            }
        }
        #endregion

        #region Layout
        /// <summary>
        /// Called once from the constructor after all children exist.
        /// </summary>
        private void UpdateLayout()
        {
            // set to fixed size to display it correctly on each OS
            SetWidth(this.AutoFilterLimit_Unit_Label, UnitLabelWidth);
            SetMargin(this.AutoFilterLimit_Unit_Label, left: 3, right: 0);
            SetMargin(this.AutoFilterLimit_NumericUpDown, right: 3);
            // 36 equals the neighbouring rows' 3 px field margin plus 3 px unit-label margin plus
            // 30 px label width, so this field, which has no unit label, ends where the others do.
            SetMargin(this.MinGoodRowCount_NumericUpDown, right: 36);

            // set to fixed size to fit with numericUpDown for T0
            SetWidth(this.RelTimeError_Unit_Label, UnitLabelWidth);
            SetMargin(this.RelTimeError_Unit_Label, left: 3, right: 0);
            SetMargin(this.RelTimeError_NumericUpDown, right: 3);

            // set to fixed size to display it correctly on each OS
            SetWidth(this.MinT0_Unit_Label, UnitLabelWidth);
            SetMargin(this.MinT0_Unit_Label, left: 3, right: 0);
            SetMargin(this.MinT0_NumericUpDown, right: 3);

            // set to fixed size to fit with numericUpDown for T0
            SetWidth(this.MaxT0_Unit_Label, UnitLabelWidth);
            SetMargin(this.MaxT0_Unit_Label, left: 3, right: 0);
            SetMargin(this.MaxT0_NumericUpDown, right: 3);

            // fit control
            this.MaxVelocity_MeasurementUnitNumeric.SetLayout(UnitLabelWidth, NumericUpDown_UnitLabel_Spacing);
        }

        private static void SetWidth(Control ctrl, int width)
        {
            // AutoSize is switched off, since an auto-sized label would ignore the width set next.
            ctrl.AutoSize = false;
            ctrl.Width = width;
        }

        private static void SetMargin(Control ctrl, int? left = null, int? right = null)
        {
            ctrl.Margin = With(ctrl.Margin, left: left, right: right);
        }

        /// <summary>
        /// Replaces only the sides that are given. Example: a margin of (3, 7, 3, 0) with left 3
        /// and right 0 becomes (3, 7, 0, 0).
        /// </summary>
        private static Padding With(in Padding padding, int? left = null, int? right = null)
        {
            var leftValue = left.HasValue ? left.Value : padding.Left;
            var rightValue = right.HasValue ? right.Value : padding.Right;
            return new Padding(leftValue, padding.Top, rightValue, padding.Bottom);
        }
        #endregion
    }
}
