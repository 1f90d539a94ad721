/*
 * Drives the crown part of the evaluation panel: unit numeric inputs for crown area and for top,
 * centre and bottom heights, the crown model combo box, and which manual inputs, read-only
 * displays and calculator or draw buttons are shown. A wind model change reloads the crown model
 * list. The current crown model is kept if it is in the new wind model's flag group. Every crown
 * model index change reruns the visibility switch, the height validation and the calculator button
 * update. Visibility work is deferred through a flag while the panel is not active, and otherwise
 * runs between SuspendAndHideTreeControls and ResumeAndShowTreeControls.
 */
using Zennorio.F3DModel.Evaluation;
using Zennorio.Model.Units;
using Area = Zennorio.Model.Units.Area;
using Length = Zennorio.Model.Units.Length;
using System;
using System.Linq;

namespace Zennorio.Gui
{
    partial class EvaluationPanel
    {
        #region Setup Measurement Units

        /// <summary>
        /// Places each input beside its label and sets its precision and step. Limits are set in SI
        /// units, so the 0.1 minimum means 0.1 m² or 0.1 m even when feet are displayed. Editable
        /// inputs get a 0.1 minimum, and area also gets a 10000 maximum. The read-only displays
        /// only show results, so they hide the buttons and block typing. Of them, only the area
        /// display has a limit, its maximum.
        /// </summary>
        private void InitCrownNumerics()
        {
            ManualCrownArea_UnitNumeric.AddNextTo(ManualCrownArea_Label);
            ManualCrownArea_UnitNumeric.DecimalPlaces = 1;
            ManualCrownArea_UnitNumeric.IncrementInSI = 0.1;
            ManualCrownArea_UnitNumeric.MaximumInSI = 10000;
            ManualCrownArea_UnitNumeric.MinimumInSI = 0.1;
            ManualCrownArea_UnitNumeric.SetMargin(UnitNumericMargin);
            ManualCrownArea_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);

            ReadOnlyCrownArea_UnitNumeric.AddNextTo(CrownAreaDisplay_Label);
            ReadOnlyCrownArea_UnitNumeric.DecimalPlaces = 1;
            ReadOnlyCrownArea_UnitNumeric.IncrementInSI = 0.1;
            ReadOnlyCrownArea_UnitNumeric.MaximumInSI = 10000;
            ReadOnlyCrownArea_UnitNumeric.SetMargin(UnitNumericMargin);
            ReadOnlyCrownArea_UnitNumeric.IsTextReadOnly = true;
            ReadOnlyCrownArea_UnitNumeric.ShowButtons = false;
            ReadOnlyCrownArea_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);

            // The three manual height inputs also turn off OverwriteTextBoxOnFocusLoss, which the
            // manual area input leaves at its default.
            ManualCrownTopHeight_UnitNumeric.AddNextTo(ManualCrownTopHeight_Label);
            ManualCrownTopHeight_UnitNumeric.DecimalPlaces = 1;
            ManualCrownTopHeight_UnitNumeric.IncrementInSI = 0.1;
            ManualCrownTopHeight_UnitNumeric.MinimumInSI = 0.1;
            ManualCrownTopHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ManualCrownTopHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);
            ManualCrownTopHeight_UnitNumeric.OverwriteTextBoxOnFocusLoss = false;

            ReadOnlyCrownTopHeight_UnitNumeric.AddNextTo(CrownTopHeightDisplay_Label);
            ReadOnlyCrownTopHeight_UnitNumeric.DecimalPlaces = 1;
            ReadOnlyCrownTopHeight_UnitNumeric.IncrementInSI = 0.1;
            ReadOnlyCrownTopHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ReadOnlyCrownTopHeight_UnitNumeric.IsTextReadOnly = true;
            ReadOnlyCrownTopHeight_UnitNumeric.ShowButtons = false;
            ReadOnlyCrownTopHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);

            ManualCrownCenterHeight_UnitNumeric.AddNextTo(ManualCrownCenterHeight_Label);
            ManualCrownCenterHeight_UnitNumeric.DecimalPlaces = 1;
            ManualCrownCenterHeight_UnitNumeric.IncrementInSI = 0.1;
            ManualCrownCenterHeight_UnitNumeric.MinimumInSI = 0.1;
            ManualCrownCenterHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ManualCrownCenterHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);
            ManualCrownCenterHeight_UnitNumeric.OverwriteTextBoxOnFocusLoss = false;

            ReadOnlyCrownCenterHeight_UnitNumeric.AddNextTo(CrownCenterHeightDisplay_Label);
            ReadOnlyCrownCenterHeight_UnitNumeric.DecimalPlaces = 1;
            ReadOnlyCrownCenterHeight_UnitNumeric.IncrementInSI = 0.1;
            ReadOnlyCrownCenterHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ReadOnlyCrownCenterHeight_UnitNumeric.IsTextReadOnly = true;
            ReadOnlyCrownCenterHeight_UnitNumeric.ShowButtons = false;
            ReadOnlyCrownCenterHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);

            ManualCrownBottomHeight_UnitNumeric.AddNextTo(ManualCrownBottomHeight_Label);
            ManualCrownBottomHeight_UnitNumeric.DecimalPlaces = 1;
            ManualCrownBottomHeight_UnitNumeric.IncrementInSI = 0.1;
            ManualCrownBottomHeight_UnitNumeric.MinimumInSI = 0.1;
            ManualCrownBottomHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ManualCrownBottomHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);
            ManualCrownBottomHeight_UnitNumeric.OverwriteTextBoxOnFocusLoss = false;

            ReadOnlyCrownBottomHeight_UnitNumeric.AddNextTo(CrownBottomHeightDisplay_Label);
            ReadOnlyCrownBottomHeight_UnitNumeric.DecimalPlaces = 1;
            ReadOnlyCrownBottomHeight_UnitNumeric.IncrementInSI = 0.1;
            ReadOnlyCrownBottomHeight_UnitNumeric.SetMargin(UnitNumericMargin);
            ReadOnlyCrownBottomHeight_UnitNumeric.IsTextReadOnly = true;
            ReadOnlyCrownBottomHeight_UnitNumeric.ShowButtons = false;
            ReadOnlyCrownBottomHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth);
        }

        #endregion

        #region Crown Model Setup

        /// <summary>
        /// Rebuilds the crown model list for the current wind model. A uniform wind model offers
        /// the members of UniformCrownModels, and any other wind model offers those of
        /// EN1991CrownModels. With no wind model selected yet, Uniform is assumed.
        /// </summary>
        private void LoadCrownModelItems()
        {
            SuspendAndHideTreeControls();
            try
            {
                var windModel = WindModel_ComboBox.SelectedIndex == -1
                    ? WindModel.Uniform
                    : SelectedWindModel;

                // The current choice is read before the list is cleared, because Clear resets
                // SelectedIndex to -1 and the getter would then fail.
                var previousCrownModel = CrownModel_ComboBox.SelectedIndex == -1
                    ? (CrownModel?)null
                    : SelectedCrownModel;

                CrownModel_ComboBox.BeginUpdate();
                CrownModel_ComboBox.Items.Clear();

                CrownModel windModelFlags = windModel == WindModel.Uniform
                    ? CrownModel.UniformCrownModels
                    : CrownModel.EN1991CrownModels;

                // Keeps each enum value contained in the group flag and drops the two group values
                // themselves, so only single models are listed. crownModelValues and
                // crownModelNames stay index-aligned with the combo items, and SelectedCrownModel
                // relies on that.
                var values = (CrownModel[])Enum.GetValues(typeof(CrownModel));
                var filteredValues = values.Where(
                    v => windModelFlags.HasFlag(v) && v != CrownModel.UniformCrownModels && v != CrownModel.EN1991CrownModels
                ).ToArray();

                crownModelValues = filteredValues;
                crownModelNames = filteredValues
                    .Select(v => evalTranslations.ToCrownModel(v))
                    .ToArray();

                CrownModel_ComboBox.Items.AddRange(crownModelNames);

                // After Clear nothing is selected, so the first entry is selected here. This
                // raises SelectedIndexChanged, and so the SelectedCrownModelChanged handlers,
                // before the preferred model is restored below.
                if (CrownModel_ComboBox.SelectedIndex == -1)
                    CrownModel_ComboBox.SelectedIndex = 0;

                CrownModel_ComboBox.EndUpdate();

                // The earlier crown model survives a wind model switch only if it belongs to the
                // new group; otherwise the first listed model is chosen. Both paths go through the
                // setter, which does nothing when the index is already right.
                if (previousCrownModel.HasValue && windModelFlags.HasFlag(previousCrownModel.Value))
                {
                    SelectedCrownModel = previousCrownModel.Value;
                }
                else
                {
                    SelectedCrownModel = crownModelValues[0];
                }

                CrownAreaDisplayInSquareMeters = CrownAreaDisplayInSquareMeters;    // refresh visualization of results
                CrownTopHeightDisplayInMeters = CrownTopHeightDisplayInMeters;    // refresh visualization of results
            }
            finally
            {
                // performLayout is false here, unlike the visibility updates. The visibility refresh
                // comes from the crown model change itself.
                ResumeAndShowTreeControls(performLayout: false);
            }
        }

        /// <summary>
        /// Maps between the combo index and crownModelValues. The getter throws while nothing is
        /// selected, because index -1 is out of range.
        /// </summary>
        internal CrownModel SelectedCrownModel
        {
            get => crownModelValues[CrownModel_ComboBox.SelectedIndex];
            set
            {
                // A model not in the current list gives index -1 and clears the selection. Only a
                // real index change writes the combo, which raises SelectedIndexChanged, and then
                // refreshes visibility directly as well.
                var newIndex = Array.IndexOf(crownModelValues, value);
                if (CrownModel_ComboBox.SelectedIndex != newIndex)
                {
                    CrownModel_ComboBox.SelectedIndex = newIndex;
                    UpdateCrownModel_VisibleControls();
                }
            }
        }

        /// <summary>
        /// Subscribers attach straight to the combo's SelectedIndexChanged, so they also run for
        /// programmatic changes such as the reload in LoadCrownModelItems.
        /// </summary>
        internal event EventHandler SelectedCrownModelChanged
        {
            add => CrownModel_ComboBox.SelectedIndexChanged += value;
            remove => CrownModel_ComboBox.SelectedIndexChanged -= value;
        }

        #endregion

        #region Visibility Control

        // handles control visibility when crown model is changed
        private void UpdateCrownModel_VisibleControls()
        {
            // for reusability only
            void setCalculatorCrownAreaButtonVisible(bool isVisible)
            {
                CalculatorCrownArea_Button.SetVisible(isVisible);
            }

            // for reusability only
            void setDrawnCrownAreaButtonVisible(bool isVisible)
            {
                DrawCrownArea_LeftSide_Button.SetVisible(isVisible);
            }

            // for reusability only
            void setDrawnRefLengthButtonVisible(bool isVisible)
            {
                DrawRefLength_LeftSide_Button.SetVisible(isVisible);
            }

            // for reusability only
            void setManualCrownAreaVisible(bool isVisible)
            {
                // The manual area input and the read-only area display with its three buttons are
                // mutually exclusive. Passing true hides all three buttons and passing false shows
                // all three, so a caller that wants only some of the buttons must call the button
                // helpers after this one.
                ManualCrownArea_UnitNumeric.SetEnabled(isVisible);
                ManualCrownArea_Label.SetVisible(isVisible);
                ManualCrownArea_UnitNumeric.SetVisible(isVisible);
                ContextHelp_ManualCrownArea.ShouldBeVisible = isVisible;

                setCalculatorCrownAreaButtonVisible(!isVisible);
                setDrawnCrownAreaButtonVisible(!isVisible);
                setDrawnRefLengthButtonVisible(!isVisible);

                CrownAreaDisplay_Label.SetVisible(!isVisible);
                ReadOnlyCrownArea_UnitNumeric.SetVisible(!isVisible);
                ContextHelp_CrownAreaDisplay.ShouldBeVisible = !isVisible;
            }

            // for reusability only
            void setManualCrownTopHeightVisible(bool isVisible)
            {
                // Same swap for top height between manual input and read-only display, but without
                // touching any button.
                ManualCrownTopHeight_UnitNumeric.SetEnabled(isVisible);
                ManualCrownTopHeight_Label.SetVisible(isVisible);
                ManualCrownTopHeight_UnitNumeric.SetVisible(isVisible);
                ContextHelp_ManualCrownTopHeight.ShouldBeVisible = isVisible;

                CrownTopHeightDisplay_Label.SetVisible(!isVisible);
                ReadOnlyCrownTopHeight_UnitNumeric.SetVisible(!isVisible);
                ContextHelp_CrownTopHeightDisplay.ShouldBeVisible = !isVisible;
            }

            // Swaps the centre height between manual input and read-only display; unlike the other
            // helpers it sets no context help.
            void setManualCrownCoGHeightVisible(bool isVisible)
            {
                ManualCrownCenterHeight_UnitNumeric.SetEnabled(isVisible);
                ManualCrownCenterHeight_Label.SetVisible(isVisible);
                ManualCrownCenterHeight_UnitNumeric.SetVisible(isVisible);

                CrownCenterHeightDisplay_Label.SetVisible(!isVisible);
                ReadOnlyCrownCenterHeight_UnitNumeric.SetVisible(!isVisible);
            }

            // Only toggles the manual bottom height input. The read-only bottom display has its
            // own helper, so each case sets both.
            void setManualCrownBottomHeightVisible(bool isVisible)
            {
                ManualCrownBottomHeight_UnitNumeric.SetEnabled(isVisible);
                ManualCrownBottomHeight_Label.SetVisible(isVisible);
                ManualCrownBottomHeight_UnitNumeric.SetVisible(isVisible);
                ContextHelp_ManualCrownBottomHeight.ShouldBeVisible = isVisible;
            }

            void setCrownBottomHeightDisplayVisible(bool isVisible)
            {
                CrownBottomHeightDisplay_Label.SetVisible(isVisible);
                ReadOnlyCrownBottomHeight_UnitNumeric.SetVisible(isVisible);
                ContextHelp_CrownBottomHeightDisplay.ShouldBeVisible = isVisible;
            }

            // The draw tilt check box is set independently of the rest. The manual tilt input is
            // always the opposite of the read-only tilt display and the tilt draw button.
            void setManualTiltAngleVisible(bool isVisible, bool checkBoxVisible)
            {
                DrawTiltAngle_CheckBox.SetVisible(checkBoxVisible);
                ContextHelp_DrawTiltAngle_CheckBox.SetVisible(checkBoxVisible);

                ManualTiltAngle_Label.SetVisible(isVisible);
                ManualTiltAngle_UnitNumeric.SetEnabled(isVisible);
                ManualTiltAngle_UnitNumeric.SetVisible(isVisible);
                ContextHelp_ManualTiltAngle.ShouldBeVisible = isVisible;

                TiltAngleDisplay_Label.SetVisible(!isVisible);
                ReadOnlyTiltAngle_UnitNumeric.SetVisible(!isVisible);
                ContextHelp_TiltAngleDisplay.ShouldBeVisible = !isVisible;

                DrawTiltAngle_LeftSide_Button.SetVisible(!isVisible);
            }

            // While the panel is not active, the update is only recorded in
            // updateCrownModelControlVisibilityOnBeingShown and nothing changes on screen.
            if (!IsActive)
            {
                updateCrownModelControlVisibilityOnBeingShown = true;
                return;
            }

            // The finally block resumes and lays out the tree controls even if the switch throws.
            SuspendAndHideTreeControls();
            try
            {
                var crownModel = SelectedCrownModel;
                switch (crownModel)
                {
                    // Manual: every value is typed in, so all manual inputs show and no draw or
                    // calculator button is offered.
                    case CrownModel.Manual:
                        setManualCrownAreaVisible(isVisible: true);
                        setCalculatorCrownAreaButtonVisible(isVisible: false);
                        setDrawnCrownAreaButtonVisible(isVisible: false);
                        setDrawnRefLengthButtonVisible(isVisible: false);
                        setManualCrownTopHeightVisible(isVisible: true);
                        setManualCrownCoGHeightVisible(isVisible: true);
                        setManualCrownBottomHeightVisible(isVisible: true);
                        setCrownBottomHeightDisplayVisible(isVisible: false);
                        setManualTiltAngleVisible(isVisible: true, checkBoxVisible: false);
                        break;

                    // Calculator: the area comes from the calculator button.
                    // setManualCrownAreaVisible(false) shows all three buttons, so the button
                    // helpers run after it to hide the two draw buttons again. The centre height
                    // is typed in only for a uniform wind model and is displayed otherwise.
                    case CrownModel.Calculator:
                        setManualCrownAreaVisible(isVisible: false);
                        setCalculatorCrownAreaButtonVisible(isVisible: true);
                        setDrawnCrownAreaButtonVisible(isVisible: false);
                        setDrawnRefLengthButtonVisible(isVisible: false);
                        setManualCrownTopHeightVisible(isVisible: false);
                        setManualCrownCoGHeightVisible(SelectedWindModel == WindModel.Uniform);
                        setManualCrownBottomHeightVisible(isVisible: true);
                        setCrownBottomHeightDisplayVisible(isVisible: false);
                        setManualTiltAngleVisible(isVisible: true, checkBoxVisible: false);
                        break;

                    // Drawn: area and reference length come from draw buttons and the heights are
                    // displayed. The manual tilt input shows only when
                    // DrawnModelUsesDrawnTiltAngle is false; otherwise the drawn tilt is displayed
                    // with its draw button.
                    case CrownModel.Drawn:
                        setManualCrownAreaVisible(isVisible: false);
                        setCalculatorCrownAreaButtonVisible(isVisible: false);
                        setDrawnCrownAreaButtonVisible(isVisible: true);
                        setDrawnRefLengthButtonVisible(isVisible: true);
                        setManualCrownTopHeightVisible(isVisible: false);
                        setManualCrownCoGHeightVisible(isVisible: false);
                        setManualCrownBottomHeightVisible(isVisible: false);
                        setCrownBottomHeightDisplayVisible(isVisible: true);
                        setManualTiltAngleVisible(isVisible: !DrawnModelUsesDrawnTiltAngle, checkBoxVisible: true);
                        break;

                    // Any CrownModel value without a case here, including a group flag value,
                    // throws; the finally block still restores the tree controls.
                    default:
                        throw new NotImplementedException("Unknown crown model!");
                }

            }
            finally
            {
                ResumeAndShowTreeControls(performLayout: true);
            }
        }

        /// <summary>
        /// Wires the crown reactions to wind and crown model changes, and binds every crown numeric
        /// to the units service with an area or length unit group.
        /// </summary>
        private void SetupCrownUnits()
        {
            // to ensure the correct order of wind and crown model changed event handlers
            SelectedWindModelChanged += (s, e) =>
            {
                // A wind model change first rebuilds the crown list, which may itself change the
                // crown model and run the crown handler below, and only then recalculates the
                // height validation.
                LoadCrownModelItems();
                SetManualCrownHeightValidation();
            };
            SelectedCrownModelChanged += (s, e) =>
            {
                // Runs on every crown index change, including the ones made while
                // LoadCrownModelItems refills the list.
                UpdateCrownModel_VisibleControls();
                SetManualCrownHeightValidation();
                UpdateCalculatorButtonBackground();
            };

            // Area inputs use the square metre/square foot group and all height inputs use the
            // metre/foot group, so the displayed unit follows the units service while values are
            // set and read in SI.
            ManualCrownArea_UnitNumeric.UnitsService = unitsService;
            ManualCrownArea_UnitNumeric.UnitGroup = Area.SquareMetre_SquareFootGroup.Default;

            ReadOnlyCrownArea_UnitNumeric.UnitsService = unitsService;
            ReadOnlyCrownArea_UnitNumeric.UnitGroup = Area.SquareMetre_SquareFootGroup.Default;

            ManualCrownTopHeight_UnitNumeric.UnitsService = unitsService;
            ManualCrownTopHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;

            ReadOnlyCrownTopHeight_UnitNumeric.UnitsService = unitsService;
            ReadOnlyCrownTopHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;

            ManualCrownCenterHeight_UnitNumeric.UnitsService = unitsService;
            ManualCrownCenterHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;

            ReadOnlyCrownCenterHeight_UnitNumeric.UnitsService = unitsService;
            ReadOnlyCrownCenterHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;

            ManualCrownBottomHeight_UnitNumeric.UnitsService = unitsService;
            ManualCrownBottomHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;

            ReadOnlyCrownBottomHeight_UnitNumeric.UnitsService = unitsService;
            ReadOnlyCrownBottomHeight_UnitNumeric.UnitGroup = Length.MetreFootGroup.Default;
        }

        #endregion
    }
}
