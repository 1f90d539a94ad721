/*
 * Keeps the panel's crown-height, crown-area and trunk-tilt controls consistent and exposes them
 * as metric properties and events. The three manual crown heights (top, center, bottom) validate
 * one another so that top ≥ center ≥ bottom, and each rule only counts a neighbour that is
 * editable, parsed and inside its bounds. A text change in any height revalidates the other two
 * and refreshes a warning label that lists every broken pair; a counter shared by the three
 * handlers stops this cascade from re-entering itself. Which heights take part depends on the
 * selected wind and crown models, read through the CanManuallyEdit properties. Tilt angle and tilt
 * direction are kept in step across numerics, a checkbox and a combo box whose Manual item can
 * show the current azimuth.
 */
using Zennorio.WinForms.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zennorio.Model.Units.Angle;
using Zennorio.Model.Units.Area;
using Zennorio.Model.Units;
using Zennorio.Model.Units.Force;
using Zennorio.Model.Units.Length;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.F3DModel.Evaluation;

namespace Zennorio.Gui
{
    public partial class EvaluationPanel : UserControl, IActivateable, ITranslatable
    {

        /// <summary>
        /// Attaches or detaches validator and text-change handler per height field, based on the
        /// current wind and crown models. A field that cannot be edited gets a null validator and
        /// no handler, so it adds no rule and triggers no cross-check.
        /// </summary>
        private void SetManualCrownHeightValidation()
        {
            // Removing before adding keeps at most one subscription when this runs repeatedly;
            // removing a handler that is not attached is a no-op in C#.
            ManualCrownTopHeight_UnitNumeric.TextChanged -= ManualCrownTopHeight_UnitNumeric_TextChanged;
            if (CanManuallyEditCrownTopHeight)
            {
                ManualCrownTopHeight_UnitNumeric.SetValidator(ManualCrownTopHeight_IsValueValid);
                ManualCrownTopHeight_UnitNumeric.TextChanged += ManualCrownTopHeight_UnitNumeric_TextChanged;
            }
            else
            {
                ManualCrownTopHeight_UnitNumeric.SetValidator(null);
            }

            ManualCrownCenterHeight_UnitNumeric.TextChanged -= ManualCrownCenterHeight_UnitNumeric_TextChanged;
            if (CanManuallyEditCrownCenterHeight)
            {
                ManualCrownCenterHeight_UnitNumeric.SetValidator(ManualCrownCenterHeight_IsValueValid);
                ManualCrownCenterHeight_UnitNumeric.TextChanged += ManualCrownCenterHeight_UnitNumeric_TextChanged;
            }
            else
            {
                ManualCrownCenterHeight_UnitNumeric.SetValidator(null);
            }

            ManualCrownBottomHeight_UnitNumeric.TextChanged -= ManualCrownBottomHeight_UnitNumeric_TextChanged;
            if (CanManuallyEditCrownBottomHeight)
            {
                ManualCrownBottomHeight_UnitNumeric.SetValidator(ManualCrownBottomHeight_IsValueValid);
                ManualCrownBottomHeight_UnitNumeric.TextChanged += ManualCrownBottomHeight_UnitNumeric_TextChanged;
            }
            else
            {
                ManualCrownBottomHeight_UnitNumeric.SetValidator(null);
            }

            // Update warning label to ensure that it doesn't show a warning for a change that is no longer accepted.
            WinFormsUtils.TryBeginInvoke(this, () => UpdateCrownHeightWarningLabel(), false);
        }

        /// <summary>
        /// Top must be at or above each neighbour that counts. Example: center 8 and bottom 3 both
        /// valid gives top 7 invalid and top 8 valid, since equality passes. With an empty center
        /// field only bottom is checked. The NaN defaults are never compared, because a false
        /// has-flag short-circuits its clause.
        /// </summary>
        private bool ManualCrownTopHeight_IsValueValid(double topHeight)
        {
            bool hasCenterHeight = CanManuallyEditCrownCenterHeight && ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownCenterHeight_UnitNumeric);
            double centerHeight = ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool hasBottomHeight = CanManuallyEditCrownBottomHeight && ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownBottomHeight_UnitNumeric);
            double bottomHeight = ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);

            return (!hasCenterHeight || topHeight >= centerHeight) && (!hasBottomHeight || topHeight >= bottomHeight);
        }

        /// <summary>
        /// Center must be at or below the top and at or above the bottom. The top is the manual top
        /// when it counts; otherwise the read-only calculated top is used when the calculator crown
        /// model is selected with the wind model that allows manual center heights. The two sources
        /// cannot both apply, because a manual top requires the manual crown model.
        /// </summary>
        private bool ManualCrownCenterHeight_IsValueValid(double centerHeight)
        {
            bool hasManualTopHeight = CanManuallyEditCrownTopHeight && ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownTopHeight_UnitNumeric);
            double manualTopHeight = ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool useCalculatedTopHeight = SelectedWindModel == F3DWindModel.WindProtectionFactorV2_Lauri && SelectedCrownModel == CrownModel.Calculator;
            double calculatedTopHeight = ReadOnlyCrownTopHeight_UnitNumeric.NullableValueInSI.GetValueOrDefault(double.NaN);
            bool hasValidTopHeight = hasManualTopHeight || useCalculatedTopHeight;
            double topHeight = hasManualTopHeight ? manualTopHeight : useCalculatedTopHeight ? calculatedTopHeight : double.NaN;

            bool hasBottomHeight = CanManuallyEditCrownBottomHeight && ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownBottomHeight_UnitNumeric);
            double bottomHeight = ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);

            return (!hasValidTopHeight || centerHeight <= topHeight) && (!hasBottomHeight || centerHeight >= bottomHeight);
        }

        /// <summary>
        /// Bottom is compared only with the manual top and the center, never with the calculated
        /// top. Example: top 10 and center 6 gives bottom 6 valid and bottom 7 invalid.
        /// </summary>
        private bool ManualCrownBottomHeight_IsValueValid(double bottomHeight)
        {
            bool hasManualTopHeight = CanManuallyEditCrownTopHeight && ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownTopHeight_UnitNumeric);
            double manualTopHeight = ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool hasCenterHeight = CanManuallyEditCrownCenterHeight && ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownCenterHeight_UnitNumeric);
            double centerHeight = ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);

            return (!hasManualTopHeight || bottomHeight <= manualTopHeight) && (!hasCenterHeight || bottomHeight <= centerHeight);
        }

        /// <summary>
        /// Precondition: ParsedValueInSI has a value. Every caller tests HasValue first in the same
        /// &amp;&amp; chain, so .Value does not throw here. Both bounds are inclusive.
        /// </summary>
        private static bool ParsedValueIsInBounds(MeasurementUnitNumeric.NoPanel measurementNumeric)
        {
            double value = measurementNumeric.ParsedValueInSI.Value;
            return value <= measurementNumeric.MaximumInSI && value >= measurementNumeric.MinimumInSI;
        }

        /// <summary>
        /// All three height handlers share crownHeightTextChangedCount. If revalidating a neighbour
        /// leads back into one of them, the nested call sees a count above 1 and returns at once.
        /// Every increment is matched by the decrement in finally, including the early return, so
        /// the count goes back to zero.
        /// </summary>
        private void ManualCrownTopHeight_UnitNumeric_TextChanged(object sender, MeasurementUnitNumeric.NoPanel.TextChangedEventArgs e)
        {
            int interlockedResult = Interlocked.Increment(ref crownHeightTextChangedCount);
            try
            {
                // Prevents re-entrance.
                if (interlockedResult > 1)
                    return;

                // The center and bottom rules both read the top, so they are rechecked against the
                // new top value.
                ManualCrownCenterHeight_UnitNumeric.ReValidate();
                ManualCrownBottomHeight_UnitNumeric.ReValidate();
                UpdateCrownHeightWarningLabel();
            }
            finally
            {
                Interlocked.Decrement(ref crownHeightTextChangedCount);
            }
        }

        /// <summary>
        /// Same guard as the top handler; the top and bottom rules both read the center.
        /// </summary>
        private void ManualCrownCenterHeight_UnitNumeric_TextChanged(object sender, MeasurementUnitNumeric.NoPanel.TextChangedEventArgs e)
        {
            int interlockedResult = Interlocked.Increment(ref crownHeightTextChangedCount);
            try
            {
                // Prevents re-entrance.
                if (interlockedResult > 1)
                    return;

                // Rechecks the top and bottom fields against the new center value.
                ManualCrownTopHeight_UnitNumeric.ReValidate();
                ManualCrownBottomHeight_UnitNumeric.ReValidate();
                UpdateCrownHeightWarningLabel();
            }
            finally
            {
                Interlocked.Decrement(ref crownHeightTextChangedCount);
            }
        }

        /// <summary>
        /// Same guard as the top handler; the top and center rules both read the bottom.
        /// </summary>
        private void ManualCrownBottomHeight_UnitNumeric_TextChanged(object sender, MeasurementUnitNumeric.NoPanel.TextChangedEventArgs e)
        {
            int interlockedResult = Interlocked.Increment(ref crownHeightTextChangedCount);
            try
            {
                // Prevents re-entrance.
                if (interlockedResult > 1)
                    return;

                // Rechecks the top and center fields against the new bottom value.
                ManualCrownTopHeight_UnitNumeric.ReValidate();
                ManualCrownCenterHeight_UnitNumeric.ReValidate();
                UpdateCrownHeightWarningLabel();
            }
            finally
            {
                Interlocked.Decrement(ref crownHeightTextChangedCount);
            }
        }

        /// <summary>
        /// Repeats the validators' pairwise checks and writes each failed pair into the label as "A
        /// &lt; B", joined by ", ". The label is shown only when at least one pair fails. Example:
        /// top 5, center 6, bottom 7 all valid gives "Top &lt; Center, Top &lt; Bottom, Center &lt;
        /// Bottom".
        /// </summary>
        private void UpdateCrownHeightWarningLabel()
        {
            bool hasManualTopHeight = CanManuallyEditCrownTopHeight && ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownTopHeight_UnitNumeric);
            double manualTopHeight = ManualCrownTopHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool understoryWindModel = SelectedWindModel == F3DWindModel.WindProtectionFactorV2_Lauri;
            bool useCalculatedTopHeight = understoryWindModel && SelectedCrownModel == CrownModel.Calculator;
            double calculatedTopHeight = ReadOnlyCrownTopHeight_UnitNumeric.NullableValueInSI.GetValueOrDefault(double.NaN);
            bool hasCenterHeight = CanManuallyEditCrownCenterHeight && ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownCenterHeight_UnitNumeric);
            double centerHeight = ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool hasBottomHeight = CanManuallyEditCrownBottomHeight && ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.HasValue && ParsedValueIsInBounds(ManualCrownBottomHeight_UnitNumeric);
            double bottomHeight = ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI.GetValueOrDefault(double.NaN);
            bool validCenterHeight;
            // The center is checked against the manual top if present, else against the calculated
            // top in calculator mode; with neither, or no valid center, the check passes.
            if (hasManualTopHeight && hasCenterHeight)
            {
                validCenterHeight = manualTopHeight >= centerHeight;
            }
            else if (useCalculatedTopHeight && hasCenterHeight)
            {
                validCenterHeight = calculatedTopHeight >= centerHeight;
            }
            else
            {
                validCenterHeight = true;
            }
            // Like the bottom validator, the bottom is checked only against a manual top, not a
            // calculated one.
            bool validBottomHeight = !hasManualTopHeight || !hasBottomHeight || manualTopHeight >= bottomHeight;
            bool validBottomCenterHeight = !hasCenterHeight || !hasBottomHeight || bottomHeight <= centerHeight;

            bool visible = !validCenterHeight || !validBottomHeight || !validBottomCenterHeight;
            string warningText = string.Empty;

            // Local function that adds the ", " separator before every entry except the first.
            void Append(string str)
            {
                if (!string.IsNullOrEmpty(warningText))
                    warningText += ", ";
                warningText += str;
            }

            // Translated labels lose their colon and outer spaces. Inner spaces become
            // non-breaking spaces, so the label can only wrap at the ", " separators.
            string topHeightText = translator.Get("EvaluationPanel", "TopHeight_Label", true).Replace(":", "").Trim().Replace(' ', '\u00A0');
            string centerHeightText = translator.Get("EvaluationPanel", "CenterHeight_Label", true).Replace(":", "").Trim().Replace(' ', '\u00A0');
            string bottomHeightText = translator.Get("EvaluationPanel", "BottomHeight_Label", true).Replace(":", "").Trim().Replace(' ', '\u00A0');

            if (!validCenterHeight)
                Append($"{topHeightText}{'\u00A0'}<{'\u00A0'}{centerHeightText}");

            if (!validBottomHeight)
                Append($"{topHeightText}{'\u00A0'}<{'\u00A0'}{bottomHeightText}");

            if (!validBottomCenterHeight)
                Append($"{centerHeightText}{'\u00A0'}<{'\u00A0'}{bottomHeightText}");

            // Label properties are written only when they differ, so repeated updates leave the
            // label untouched.
            if (!string.Equals(CrownHeightWarning_Label.Text, warningText, StringComparison.Ordinal))
                CrownHeightWarning_Label.Text = warningText;

            if (CrownHeightWarning_Label.Visible != visible)
                CrownHeightWarning_Label.Visible = visible;
        }

        /// <summary>
        /// The getter returns the parsed text value when valid, else the last value stored, else
        /// null (see GetManualUnitNumeric_ValidValueInSI), converted from SI to the metric unit of
        /// the area group. The setter converts back and writes NullableValueInSI, while the height
        /// properties write ParsedValueInSI.
        /// </summary>
        internal double? ManualCrownAreaInSquareMeters
        {
            get
            {
                double? valueInSquareMetres = GetManualUnitNumeric_ValidValueInSI(ManualCrownArea_UnitNumeric);
                return ConvertToUnit(SquareMetre_SquareFootGroup.Default, MeasurementSystem.Metric, valueInSquareMetres);
            }
            set
            {
                double? newValueInSquareMetres = ConvertToSI(SquareMetre_SquareFootGroup.Default, MeasurementSystem.Metric, value);
                ManualCrownArea_UnitNumeric.NullableValueInSI = newValueInSquareMetres;
            }
        }

        /// <summary>
        /// Subscriptions go straight to the control's NullableValueChanged, so the panel keeps no
        /// handler list of its own for this event.
        /// </summary>
        internal event EventHandler ManualCrownAreaInSquareMetersChanged
        {
            add { ManualCrownArea_UnitNumeric.NullableValueChanged += value; }
            remove { ManualCrownArea_UnitNumeric.NullableValueChanged -= value; }
        }

        /// <summary>
        /// Unlike the manual area, the read-only display value is a plain double and has no null
        /// state.
        /// </summary>
        internal double CrownAreaDisplayInSquareMeters
        {
            get
            {
                double valueInSquareMetres = ReadOnlyCrownArea_UnitNumeric.ValueInSI;
                return SquareMetre_SquareFootGroup.Default.ConvertToUnit(MeasurementSystem.Metric, valueInSquareMetres);
            }

            set
            {
                double valueInSquareMetres = SquareMetre_SquareFootGroup.Default.ConvertToSI(MeasurementSystem.Metric, value);
                ReadOnlyCrownArea_UnitNumeric.ValueInSI = valueInSquareMetres;
            }
        }
        /// <summary>
        /// The setter returns early when nothing changes; otherwise it restyles the calculator
        /// button.
        /// </summary>
        internal bool HasValidCrownCalculatorParams
        {
            get { return _hasValidCrownCalculatorParams; }
            set
            {
                if (_hasValidCrownCalculatorParams == value)
                    return;
                _hasValidCrownCalculatorParams = value;
                UpdateCalculatorButtonBackground();
            }
        }

        /// <summary>
        /// Runs only while the calculator crown model is selected; in other models the button keeps
        /// whatever styling it had last. Valid parameters give a standard button sized and padded
        /// like the draw button, with the icon as its image. Invalid parameters give a fixed 20×21
        /// salmon popup button with no padding and the icon as a centered background. Layout is
        /// suspended so these property changes are applied together, and ResumeLayout sits in
        /// finally so it also runs if a setter throws.
        /// </summary>
        private void UpdateCalculatorButtonBackground()
        {
            if (SelectedCrownModel != CrownModel.Calculator)
                return;

            CalculatorCrownArea_Button.SuspendLayout();
            try
            {
                bool doBackgroundImage = HasValidCrownCalculatorParams;
                CalculatorCrownArea_Button.BackColor = doBackgroundImage ? SystemColors.Control : Color.Salmon;
                CalculatorCrownArea_Button.FlatStyle = doBackgroundImage ? FlatStyle.Standard : FlatStyle.Popup;
                var size = DrawCrownArea_LeftSide_Button.Size;
                CalculatorCrownArea_Button.Size = doBackgroundImage ? size : new Size(20, 21);
                var padding = DrawCrownArea_LeftSide_Button.Padding;
                CalculatorCrownArea_Button.Padding = doBackgroundImage ? padding : new Padding(0);
                CalculatorCrownArea_Button.AutoSize = doBackgroundImage;
                CalculatorCrownArea_Button.Image = doBackgroundImage ? calculatorImage : null;
                CalculatorCrownArea_Button.BackgroundImage = doBackgroundImage ? null : calculatorImage;
                CalculatorCrownArea_Button.BackgroundImageLayout = ImageLayout.Center;
                this.Focus();
            }
            finally
            {
                CalculatorCrownArea_Button.ResumeLayout();
            }
        }

        /// <summary>
        /// Prefers the current text when it parses as valid. While the text is invalid it falls
        /// back to ValueInSI, but only if a value was ever set. A field that was never set yields
        /// null.
        /// </summary>
        private static double? GetManualUnitNumeric_ValidValueInSI(MeasurementUnitNumeric.NoPanel unitNumeric)
        {
            if (unitNumeric.HasValidValue)
                return unitNumeric.ParsedValueInSI;

            if (unitNumeric.ValueSetAtLeastOnce)
                return unitNumeric.ValueInSI;

            return null;
        }

        /// <summary>
        /// Setting writes ParsedValueInSI on the top field. The getter follows the same fallback as
        /// the area property.
        /// </summary>
        internal double? ManualCrownTopHeightInMeters
        {
            get
            {
                double? valueInMeters = GetManualUnitNumeric_ValidValueInSI(ManualCrownTopHeight_UnitNumeric);
                return ConvertToUnit(MetreFootGroup.Default, MeasurementSystem.Metric, valueInMeters);
            }
            set
            {
                double? newValueInMeters = ConvertToSI(MetreFootGroup.Default, MeasurementSystem.Metric, value);
                ManualCrownTopHeight_UnitNumeric.ParsedValueInSI = newValueInMeters;
            }
        }

        /// <summary>
        /// Forwards to BasicTextChanged, so subscribers hear about text edits on the top field, not
        /// just committed value changes.
        /// </summary>
        internal event EventHandler ManualCrownTopHeightInMetersChanged
        {
            add
            {
                ManualCrownTopHeight_UnitNumeric.BasicTextChanged += value;
            }

            remove
            {
                ManualCrownTopHeight_UnitNumeric.BasicTextChanged -= value;
            }
        }

        /// <summary>
        /// In calculator mode with the wind model that allows a manual center, the center validator
        /// reads this calculated top. A new value therefore has to recheck the center and the
        /// warning here, because no text event fires for it.
        /// </summary>
        internal double CrownTopHeightDisplayInMeters
        {
            get
            {
                double valueInMeters = ReadOnlyCrownTopHeight_UnitNumeric.ValueInSI;
                return MetreFootGroup.Default.ConvertToUnit(MeasurementSystem.Metric, valueInMeters);
            }
            set
            {
                double valueInMeters = MetreFootGroup.Default.ConvertToSI(MeasurementSystem.Metric, value);
                ReadOnlyCrownTopHeight_UnitNumeric.ValueInSI = valueInMeters;

                if (SelectedWindModel == F3DWindModel.WindProtectionFactorV2_Lauri &&
                    SelectedCrownModel == CrownModel.Calculator)
                {
                    ManualCrownCenterHeight_UnitNumeric.ReValidate();
                    UpdateCrownHeightWarningLabel();
                }
            }
        }

        /// <summary>
        /// Manual center height in metres, with the same fallback and conversion as the top height.
        /// </summary>
        internal double? ManualCrownCenterOfGravityHeightInMeters
        {
            get
            {
                double? valueInMeters = GetManualUnitNumeric_ValidValueInSI(ManualCrownCenterHeight_UnitNumeric);
                return ConvertToUnit(MetreFootGroup.Default, MeasurementSystem.Metric, valueInMeters);
            }
            set
            {
                double? newValueInMeters = ConvertToSI(MetreFootGroup.Default, MeasurementSystem.Metric, value);
                ManualCrownCenterHeight_UnitNumeric.ParsedValueInSI = newValueInMeters;
            }
        }

        /// <summary>
        /// Forwards to the center field's BasicTextChanged.
        /// </summary>
        internal event EventHandler ManualCrownCenterOfGravityHeightInMetersChanged
        {
            add
            {
                ManualCrownCenterHeight_UnitNumeric.BasicTextChanged += value;
            }

            remove
            {
                ManualCrownCenterHeight_UnitNumeric.BasicTextChanged -= value;
            }
        }

        /// <summary>
        /// Read-only center height, converted between SI and metres.
        /// </summary>
        internal double CrownCenterOfGravityHeightDisplayInMeters
        {
            get
            {
                double valueInMeters = ReadOnlyCrownCenterHeight_UnitNumeric.ValueInSI;
                return MetreFootGroup.Default.ConvertToUnit(MeasurementSystem.Metric, valueInMeters);
            }

            set
            {
                double valueInMeters = MetreFootGroup.Default.ConvertToSI(MeasurementSystem.Metric, value);
                ReadOnlyCrownCenterHeight_UnitNumeric.ValueInSI = valueInMeters;
            }
        }

        /// <summary>
        /// Manual bottom height in metres, with the same fallback and conversion as the top height.
        /// </summary>
        internal double? ManualCrownBottomHeightInMeters
        {
            get
            {
                double? valueInMeters = GetManualUnitNumeric_ValidValueInSI(ManualCrownBottomHeight_UnitNumeric);
                return ConvertToUnit(MetreFootGroup.Default, MeasurementSystem.Metric, valueInMeters);
            }
            set
            {
                double? newValueInMeters = ConvertToSI(MetreFootGroup.Default, MeasurementSystem.Metric, value);
                ManualCrownBottomHeight_UnitNumeric.ParsedValueInSI = newValueInMeters;
            }
        }

        /// <summary>
        /// Forwards to the bottom field's BasicTextChanged.
        /// </summary>
        internal event EventHandler ManualCrownBottomHeightInMetersChanged
        {
            add
            {
                ManualCrownBottomHeight_UnitNumeric.BasicTextChanged += value;
            }

            remove
            {
                ManualCrownBottomHeight_UnitNumeric.BasicTextChanged -= value;
            }
        }

        /// <summary>
        /// Read-only bottom height, converted between SI and metres.
        /// </summary>
        internal double CrownBottomHeightDisplayInMeters
        {
            get
            {
                double valueInMeters = ReadOnlyCrownBottomHeight_UnitNumeric.ValueInSI;
                return MetreFootGroup.Default.ConvertToUnit(MeasurementSystem.Metric, valueInMeters);
            }
            set
            {
                double valueInMeters = MetreFootGroup.Default.ConvertToSI(MeasurementSystem.Metric, value);
                ReadOnlyCrownBottomHeight_UnitNumeric.ValueInSI = valueInMeters;
            }
        }

        /// <summary>
        /// Top is editable only under that wind model with the manual crown model. Center is
        /// editable under the same wind model whenever the crown is not drawn. Bottom is editable
        /// under any wind model whenever the crown is not drawn. So in calculator mode center and
        /// bottom are editable while the top comes from the read-only calculated value.
        /// </summary>
        private bool CanManuallyEditCrownTopHeight
        {
            get { return SelectedWindModel == F3DWindModel.WindProtectionFactorV2_Lauri && SelectedCrownModel == CrownModel.Manual; }
        }

        private bool CanManuallyEditCrownCenterHeight
        {
            get { return SelectedWindModel == F3DWindModel.WindProtectionFactorV2_Lauri && SelectedCrownModel != CrownModel.Drawn; }
        }

        private bool CanManuallyEditCrownBottomHeight
        {
            get { return SelectedCrownModel != CrownModel.Drawn; }
        }

        /// <summary>
        /// Subscribers are attached directly to the calculator button's Click.
        /// </summary>
        public event EventHandler CalculatorCrownModelViewRequested
        {
            add { CalculatorCrownArea_Button.Click += value; }
            remove { CalculatorCrownArea_Button.Click -= value; }
        }

        /// <summary>
        /// For each manual crown field whose text is invalid but which has held a value, ValueInSI
        /// is assigned its own stored value, pushing it back through the control's setter. Fields
        /// that were never set are skipped.
        /// </summary>
        private void RestoreLastValidValueForManualCrownUnitNumerics_IfInvalid()
        {
            if (!ManualCrownArea_UnitNumeric.HasValidValue && ManualCrownArea_UnitNumeric.ValueSetAtLeastOnce)
                ManualCrownArea_UnitNumeric.ValueInSI = ManualCrownArea_UnitNumeric.ValueInSI;

            if (!ManualCrownTopHeight_UnitNumeric.HasValidValue && ManualCrownTopHeight_UnitNumeric.ValueSetAtLeastOnce)
                ManualCrownTopHeight_UnitNumeric.ValueInSI = ManualCrownTopHeight_UnitNumeric.ValueInSI;

            if (!ManualCrownCenterHeight_UnitNumeric.HasValidValue && ManualCrownCenterHeight_UnitNumeric.ValueSetAtLeastOnce)
                ManualCrownCenterHeight_UnitNumeric.ValueInSI = ManualCrownCenterHeight_UnitNumeric.ValueInSI;

            if (!ManualCrownBottomHeight_UnitNumeric.HasValidValue && ManualCrownBottomHeight_UnitNumeric.ValueSetAtLeastOnce)
                ManualCrownBottomHeight_UnitNumeric.ValueInSI = ManualCrownBottomHeight_UnitNumeric.ValueInSI;
        }

        /// <summary>
        /// Places and sizes both tilt numerics. The manual angle is capped at 90 in SI, and the
        /// group set in SetupTrunkUnits is degrees-only. The read-only angle has no buttons,
        /// non-editable text and a 0.1 step.
        /// </summary>
        private void InitTrunkNumerics()
        {
            ManualTiltAngle_UnitNumeric.AddNextTo(ManualTiltAngle_Label, 1, 1);
            ManualTiltAngle_UnitNumeric.MaximumInSI = 90d;
            ManualTiltAngle_UnitNumeric.SetMargin(UnitNumericMargin, 6);
            ManualTiltAngle_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0, 0);

            ReadOnlyTiltAngle_UnitNumeric.AddTo(tiltAngleDisplayTableLayoutPanel, 0, 0, 1, 1, 1);
            ReadOnlyTiltAngle_UnitNumeric.IncrementInSI = 0.1;
            ReadOnlyTiltAngle_UnitNumeric.SetMargin(UnitNumericMargin, 6);
            ReadOnlyTiltAngle_UnitNumeric.IsTextReadOnly = true;
            ReadOnlyTiltAngle_UnitNumeric.ShowButtons = false;
            ReadOnlyTiltAngle_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0, 0);
        }

        /// <summary>
        /// Option values come from the enum's declared order and names are translated in that same
        /// order. Index i in both arrays therefore refers to the same option, which
        /// SelectedTiltDirectionOption relies on. Items are built before the selection is set.
        /// </summary>
        private void LoadTiltDirectionItems()
        {
            var allOptionValues = (Model.TreeTiltDirection.BasicOptions[])Enum.GetValues(typeof(Model.TreeTiltDirection.BasicOptions));
            tiltDirectionOptionValues = allOptionValues;
            tiltDirectionOptionNames = allOptionValues.Select(v => Model.TreeTiltDirection.Translate(v, translator)).ToArray();

            UpdateTiltDirectionComboBoxItems();
            UpdateTiltDirectionComboBoxSelection();
        }

        /// <summary>
        /// Rebuilds the combo box items. When Manual is selected, the last name is replaced by that
        /// name with the current rounded direction appended in whole degrees, e.g. "&lt;Manual
        /// name&gt; (&lt;n&gt;°)".
        /// </summary>
        private void UpdateTiltDirectionComboBoxItems()
        {
            int selectedIndex = TiltDirection_ComboBox.SelectedIndex;

            // SelectedTiltDirectionOption indexes an array with SelectedIndex, so the >= 0 test
            // keeps it from being read with -1.
            bool wasManual = selectedIndex >= 0 && SelectedTiltDirectionOption == Model.TreeTiltDirection.BasicOptions.Manual;

            TiltDirection_ComboBox.BeginUpdate();
            // The selection handler is detached so that clearing, refilling and restoring the
            // index do not raise it.
            TiltDirection_ComboBox.SelectedIndexChanged -= TiltDirection_ComboBox_SelectedIndexChanged;
            try
            {
                TiltDirection_ComboBox.Items.Clear();

                if (wasManual)
                {
                    double currentTiltDirection = Model.TreeTiltDirection.Round(currentTiltDirectionInAzimuthDegrees);
                    int manualIndex = Array.IndexOf(tiltDirectionOptionValues, Model.TreeTiltDirection.BasicOptions.Manual);
                    string currentManualText = string.Format(WinFormsUtils.NumberCulture, "{0} ({1:F0}°)", tiltDirectionOptionNames[manualIndex], currentTiltDirection);

                    // Take drops the final name, so the option order must keep Manual as the last
                    // enum value for the replacement to land on the Manual entry.
                    TiltDirection_ComboBox.Items.AddRange(Enumerable.Concat(Enumerable.Take(tiltDirectionOptionNames, tiltDirectionOptionNames.Length - 1), new[] { currentManualText }).ToArray());
                }
                else
                {
                    TiltDirection_ComboBox.Items.AddRange(tiltDirectionOptionNames);
                }
            }
            finally
            {
                // The old index is restored when it still fits, including -1 for no selection,
                // before the handler is reattached.
                if (selectedIndex < TiltDirection_ComboBox.Items.Count)
                    TiltDirection_ComboBox.SelectedIndex = selectedIndex;
                TiltDirection_ComboBox.SelectedIndexChanged += TiltDirection_ComboBox_SelectedIndexChanged;
                TiltDirection_ComboBox.EndUpdate();
            }
        }

        /// <summary>
        /// Both tilt numerics share the panel's units service and the degrees-only unit group.
        /// </summary>
        private void SetupTrunkUnits()
        {
            ManualTiltAngle_UnitNumeric.UnitsService = unitsService;
            ManualTiltAngle_UnitNumeric.UnitGroup = StrictlyDegreesGroup.Default;

            ReadOnlyTiltAngle_UnitNumeric.UnitsService = unitsService;
            ReadOnlyTiltAngle_UnitNumeric.UnitGroup = StrictlyDegreesGroup.Default;
        }

        /// <summary>
        /// The setter returns early when the checkbox already matches; otherwise it updates the
        /// checkbox and the visible crown-model controls.
        /// </summary>
        internal bool DrawnModelUsesDrawnTiltAngle
        {
            get => DrawTiltAngle_CheckBox.Checked;
            set
            {
                if (DrawTiltAngle_CheckBox.Checked == value)
                    return;
                DrawTiltAngle_CheckBox.Checked = value;
                UpdateCrownModel_VisibleControls();
            }
        }

        /// <summary>
        /// Backed by a private delegate field that DrawTiltAngle_CheckBox_CheckedChanged invokes.
        /// </summary>
        internal event EventHandler DrawnModelUsesDrawnTiltAngleChanged
        {
            add { drawnModelUsesDrawnTiltAngleChangedHandlers += value; }
            remove { drawnModelUsesDrawnTiltAngleChangedHandlers -= value; }
        }

        /// <summary>
        /// Notifies subscribers first, then refreshes which crown-model controls are visible.
        /// </summary>
        private void DrawTiltAngle_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            drawnModelUsesDrawnTiltAngleChangedHandlers?.Invoke(this, EventArgs.Empty);
            UpdateCrownModel_VisibleControls();
        }



        /// <summary>
        /// The getter converts the control's SI value to degrees. The setter writes to the control,
        /// and so can trigger its ValueChanged, only when HasValueChanged reports a difference from
        /// the current value with tolerance 0.1.
        /// </summary>
        internal double ManualTiltAngleInDegrees
        {
            get
            {
                double valueInSI = ManualTiltAngle_UnitNumeric.ValueInSI;
                return StrictlyDegreesGroup.Default.ConvertToUnit(MeasurementSystem.Metric, valueInSI);
            }

            set
            {
                double old = ManualTiltAngleInDegrees;
                double newValue = value;
                // Avoid rounding errors when doing SI -> old -> SI conversions.
                if (HasValueChanged(old, newValue, 0.1))
                {
                    double valueInSI = StrictlyDegreesGroup.Default.ConvertToSI(MeasurementSystem.Metric, newValue);
                    ManualTiltAngle_UnitNumeric.ValueInSI = valueInSI;
                }
            }
        }

        internal event EventHandler ManualTiltAngleInDegreesChanged
        {
            add { ManualTiltAngle_UnitNumeric.ValueChanged += value; }
            remove { ManualTiltAngle_UnitNumeric.ValueChanged -= value; }
        }

        /// <summary>
        /// Stored in its own field and compared exactly. On change the degrees value goes unchanged
        /// into the read-only numeric's ValueInSI, and then DrawnTiltAngleInDegreesChanged is
        /// raised.
        /// </summary>
        internal double DrawnTiltAngleInDegrees
        {
            get { return drawnTiltAngleInDegrees; }
            set
            {
                if (drawnTiltAngleInDegrees != value)
                {
                    drawnTiltAngleInDegrees = value;
                    ReadOnlyTiltAngle_UnitNumeric.ValueInSI = value;
                    DrawnTiltAngleInDegreesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        internal event EventHandler DrawnTiltAngleInDegreesChanged;

        /// <summary>
        /// The getter maps the combo box index to an enum value and requires a selection. The
        /// setter looks up the value's index, does nothing if it is already selected, and otherwise
        /// selects it and raises the tilt-direction event. A value not in the array gives index -1,
        /// which clears the selection.
        /// </summary>
        private Model.TreeTiltDirection.BasicOptions SelectedTiltDirectionOption
        {
            get => tiltDirectionOptionValues[TiltDirection_ComboBox.SelectedIndex];
            set
            {
                int oldIndex = TiltDirection_ComboBox.SelectedIndex;
                int newIndex = Array.IndexOf(tiltDirectionOptionValues, value);
                if (oldIndex == newIndex)
                    return;
                TiltDirection_ComboBox.SelectedIndex = newIndex;
                tiltDirectionChangedHandlers?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The direction is stored as azimuth degrees and converted to and from the old-degree
        /// convention at this boundary. An exact comparison after conversion decides whether the
        /// combo box is updated and the event raised.
        /// </summary>
        internal double TiltDirectionInOldDegrees
        {
            get { return Model.TreeTiltDirection.ToOldDegrees(currentTiltDirectionInAzimuthDegrees); }
            set
            {
                double oldValue = value;
                double newValue = Model.TreeTiltDirection.ToAzimuthDegrees(oldValue);
                if (currentTiltDirectionInAzimuthDegrees != newValue)
                {
                    currentTiltDirectionInAzimuthDegrees = newValue;
                    UpdateTiltDirectionComboBoxSelection();
                    tiltDirectionChangedHandlers?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Rounds the stored azimuth and maps it to its option. This goes through the
        /// SelectedTiltDirectionOption setter, so the event is raised only if the selected index
        /// changes.
        /// </summary>
        private void UpdateTiltDirectionComboBoxSelection()
        {
            SelectedTiltDirectionOption = Model.TreeTiltDirection.GetOption(Model.TreeTiltDirection.Round(currentTiltDirectionInAzimuthDegrees));
        }

        /// <summary>
        /// Shares tiltDirectionChangedHandlers with the SelectedTiltDirectionOption setter, so
        /// selection changes made through that setter also reach these subscribers.
        /// </summary>
        internal event EventHandler TiltDirectionInOldDegreesChanged
        {
            add { tiltDirectionChangedHandlers += value; }
            remove { tiltDirectionChangedHandlers -= value; }
        }
    }
}
