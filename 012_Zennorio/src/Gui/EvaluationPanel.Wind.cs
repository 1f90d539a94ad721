/*
 * Drives the wind part of the evaluation panel. A wind model change shows either the uniform wind
 * velocity input or the EN1991 set of terrain category, base wind velocity and dry air
 * temperature. A warning label beside the base velocity depends on the model, the language and the
 * value. Wind model index changes reach windModelChangedHandlers only outside the initial wind
 * model load. The velocity and temperature properties expose metric values while the numerics
 * store SI values, and their setters write only changes above 0.005, so tiny round-trip
 * differences raise no ValueChanged event.
 */
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Model.Units;
using System;
using System.Linq;
using System.Windows.Forms;
using Velocity = Zennorio.Model.Units.Velocity;
using Temperature = Zennorio.Model.Units.Temperature;

namespace Zennorio.Gui
{
    partial class EvaluationPanel
    {
        #region Visibility Control
        // handles control visibility when wind model is changed
        private void UpdateWindModel_VisibleControls()
        {
            // Same deferral as the crown visibility update: while the panel is not active, only
            // updateWindModelControlVisibilityOnBeingShown is set.
            if (!IsActive)
            {
                updateWindModelControlVisibilityOnBeingShown = true;
                return;
            }

            SuspendAndHideTreeControls();
            try
            {
                // The uniform input and the EN1991 inputs are mutually exclusive, and each input
                // is enabled only while it is shown.
                var uniformModel = SelectedWindModel == WindModel.Uniform;

                TerrainCategory_ComboBox.SetEnabled(!uniformModel);
                TerrainCategory_Label.SetVisible(!uniformModel);
                TerrainCategory_ComboBox.SetVisible(!uniformModel);
                ContextHelp_TerrainCategory.ShouldBeVisible = !uniformModel;

                UniformWindVelocity_Label.SetVisible(uniformModel);
                UniformWindVelocity_UnitNumeric.SetEnabled(uniformModel);
                UniformWindVelocity_UnitNumeric.SetVisible(uniformModel);
                ContextHelp_UniformWindVelocity.ShouldBeVisible = uniformModel;

                EN1991BaseWindVelocity_Label.SetVisible(!uniformModel);
                // The warning label depends on the wind model, so it is recomputed together with
                // the visibility switch.
                UpdateEN1991BaseWindWarningLabel();
                EN1991BaseWindVelocity_UnitNumeric.SetEnabled(!uniformModel);
                EN1991BaseWindVelocity_UnitNumeric.SetVisible(!uniformModel);
                ContextHelp_EN1991BaseWindVelocity.ShouldBeVisible = !uniformModel;

                DryAirTemperature_UnitNumeric.SetEnabled(!uniformModel);
                DryAirTemperature_Label.SetVisible(!uniformModel);
                DryAirTemperature_UnitNumeric.SetVisible(!uniformModel);
                ContextHelp_DryAirTemperature.ShouldBeVisible = !uniformModel;
            }
            finally
            {
                ResumeAndShowTreeControls(performLayout: true);
            }
        }

        /// <summary>
        /// Shows the warning only for a non-uniform wind model, a translator language named hu-HU
        /// and a base velocity other than 23.6.
        /// </summary>
        private void UpdateEN1991BaseWindWarningLabel()
        {
            var uniformModel = SelectedWindModel == WindModel.Uniform;
            // A missing translator or language compares as null and counts as not matching.
            var hungarianLanguage = string.Equals(translator?.Language?.Name, "hu-HU", StringComparison.Ordinal);
            // The SI value, with null taken as 0, is rounded to two decimals before the exact
            // comparison. So 23.604 rounds to 23.6 and hides the warning, while 23.61 shows it.
            var baseWind = Math.Round(EN1991BaseWindVelocity_UnitNumeric.NullableValueInSI.GetValueOrDefault(), 2);
            var warningVisible = !uniformModel && hungarianLanguage && baseWind != 23.6;
            EN1991BaseWindVelocity_Warning_Label.SetVisible(warningVisible);
        }

        #endregion

        #region Terrain Category

        private void LoadTerrainCategoryItems()
        {
            TerrainCategory_ComboBox.BeginUpdate();
            // The index is read before Clear, which resets it to -1.
            var selectedIndex = TerrainCategory_ComboBox.SelectedIndex;
            TerrainCategory_ComboBox.Items.Clear();

            terrainCategoryValues = TerrainCategory.GetAll();
            terrainCategoryNames = terrainCategoryValues
                .Select(tc => evalTranslations.ToTerrainCategory(tc))
                .ToArray();

            TerrainCategory_ComboBox.Items.AddRange(terrainCategoryNames);

            // The previous category is kept; the first is selected only when nothing was selected
            // yet. An empty category list would throw here.
            TerrainCategory_ComboBox.SelectedIndex = Math.Max(selectedIndex, 0);

            TerrainCategory_ComboBox.EndUpdate();
        }

        internal TerrainCategory SelectedTerrainCategory
        {
            get => terrainCategoryValues[TerrainCategory_ComboBox.SelectedIndex];
            // The setter uses the category's Category number as the combo index. It matches the
            // getter only when GetAll lists each category at the position equal to its Category.
            set => TerrainCategory_ComboBox.SelectedIndex = value.Category;
        }

        internal event EventHandler SelectedTerrainCategoryChanged
        {
            add => TerrainCategory_ComboBox.SelectedIndexChanged += value;
            remove => TerrainCategory_ComboBox.SelectedIndexChanged -= value;
        }

        #endregion

        #region Setup Measurement Units

        private void SetupWindUnits()
        {
            // Index changes during the initial wind model load are swallowed; later ones are
            // passed to windModelChangedHandlers with the combo as sender.
            WindModel_ComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (!IsLoadingInitialWindModel)
                {
                    windModelChangedHandlers?.Invoke(WindModel_ComboBox, EventArgs.Empty);
                }
            };

            // to ensure the correct order of wind and crown model changed event handlers
            SelectedWindModelChanged += (s, e) => UpdateWindModel_VisibleControls();

            UniformWindVelocity_UnitNumeric.UnitsService = unitsService;
            UniformWindVelocity_UnitNumeric.UnitGroup = Velocity.MpsMphGroup.Default;

            EN1991BaseWindVelocity_UnitNumeric.UnitsService = unitsService;
            EN1991BaseWindVelocity_UnitNumeric.UnitGroup = Velocity.MpsMphGroup.Default;

            DryAirTemperature_UnitNumeric.UnitsService = unitsService;
            DryAirTemperature_UnitNumeric.UnitGroup = Temperature.FahrenheitCelsiusGroup.Default;
        }

        #endregion

        #region Wind Velocity Values

        internal double UniformWindVelocityInMps
        {
            // Reads the SI value and converts it to the group's metric unit; the setter converts
            // back before writing.
            get => Velocity.MpsMphGroup.Default.ConvertToUnit(MeasurementSystem.Metric, UniformWindVelocity_UnitNumeric.ValueInSI);
            set
            {
                var newValue = value;
                var oldValue = UniformWindVelocityInMps;
                // With the 0.005 threshold, an old value of 20.000 and a new value of 20.004 leave
                // the control untouched. A new value of 20.006 writes it and raises ValueChanged.
                if (HasValueChanged(oldValue, newValue, 0.005))
                {
                    var normalized = Velocity.MpsMphGroup.Default.ConvertToSI(MeasurementSystem.Metric, newValue);
                    UniformWindVelocity_UnitNumeric.ValueInSI = normalized;
                }
            }
        }

        /// <summary>
        /// Null on exactly one side counts as a change, and two nulls never do. Two values count
        /// only when they differ by more than the threshold: null to 0 is a change, while 5.000 to
        /// 5.005 is not.
        /// </summary>
        internal static bool HasValueChanged(double? oldValue, double? newValue, double threshold) =>
            newValue.HasValue != oldValue.HasValue || (newValue.HasValue && oldValue.HasValue && Math.Abs(oldValue.Value - newValue.Value) > threshold);

        /// <summary>
        /// Subscribers attach to the numeric's ValueChanged, so they see every value change,
        /// including writes made by the setter.
        /// </summary>
        internal event EventHandler UniformWindVelocityInMpsChanged
        {
            add => UniformWindVelocity_UnitNumeric.ValueChanged += value;
            remove => UniformWindVelocity_UnitNumeric.ValueChanged -= value;
        }

        internal double EN1991BaseWindVelocityInMps
        {
            get
            {
                var siValue = EN1991BaseWindVelocity_UnitNumeric.ValueInSI;
                return Velocity.MpsMphGroup.Default.ConvertToUnit(MeasurementSystem.Metric, siValue);
            }
            set
            {
                var oldValue = EN1991BaseWindVelocityInMps;
                var newValue = value;
                if (HasValueChanged(oldValue, newValue, 0.005))
                {
                    var normalized = Velocity.MpsMphGroup.Default.ConvertToSI(MeasurementSystem.Metric, newValue);
                    EN1991BaseWindVelocity_UnitNumeric.ValueInSI = normalized;
                }
            }
        }

        internal event EventHandler EN1991BaseWindVelocityInMpsChanged
        {
            add => EN1991BaseWindVelocity_UnitNumeric.ValueChanged += value;
            remove => EN1991BaseWindVelocity_UnitNumeric.ValueChanged -= value;
        }

        /// <summary>
        /// Keeps the warning label in step with the base velocity whenever its value changes.
        /// </summary>
        private void EN1991BaseWindVelocity_UnitNumeric_NullableValueChanged(object sender, EventArgs e)
        {
            UpdateEN1991BaseWindWarningLabel();
        }

        /// <summary>
        /// Same pattern as the velocity properties: metric reads and writes around SI storage, with
        /// the 0.005 change threshold.
        /// </summary>
        internal double DryAirTemperatureInCelsius
        {
            get
            {
                var siValue = DryAirTemperature_UnitNumeric.ValueInSI;
                return Temperature.FahrenheitCelsiusGroup.Default.ConvertToUnit(MeasurementSystem.Metric, siValue);
            }
            set
            {
                var oldValue = DryAirTemperatureInCelsius;
                var newValue = value;
                if (HasValueChanged(oldValue, newValue, 0.005))
                {
                    var normalized = Temperature.FahrenheitCelsiusGroup.Default.ConvertToSI(MeasurementSystem.Metric, newValue);
                    DryAirTemperature_UnitNumeric.ValueInSI = normalized;
                }
            }
        }

        internal event EventHandler DryAirTemperatureInCelsiusChanged
        {
            add => DryAirTemperature_UnitNumeric.ValueChanged += value;
            remove => DryAirTemperature_UnitNumeric.ValueChanged -= value;
        }

        #endregion
    }
}
