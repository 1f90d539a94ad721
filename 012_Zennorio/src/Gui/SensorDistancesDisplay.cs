/*
 * Shows a flow of name/value label pairs, one per entry in Distances, with each value converted
 * from centimetres to the unit chosen by UnitGroup and UnitService and printed to one decimal
 * place. Sixty-four pairs are built once in the constructor and reused. UpdateLabels rewrites
 * their text and attaches or detaches them so the number shown matches the list. Setting
 * Distances, UnitGroup or UnitService calls UpdateLabels, and nothing is shown until all three are
 * set and the list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static Zennorio.Model.OuterExtSensorPositions;
using Zennorio.Model.Units;
using Length = Zennorio.Model.Units.Length;

namespace Zennorio.Gui
{
    public class SensorDistancesDisplay : FlowLayoutPanel
    {
        /// <summary>
        /// Fixed pool of 64 pairs, indexed by position in Distances; the pair at index i always
        /// shows entry i, so at most 64 distances can be displayed.
        /// </summary>
        private readonly List<LabelPair> labels;
        private IList<LayoutValue<double>> distances;

        /// <summary>
        /// The unit group used for rendering.
        /// </summary>
        private IUnitMagnitudeGroup unitGroup = Length.CentimetreInchGroup.Default;
        /// <summary>
        /// The unit service to determine the unit to display
        /// </summary>
        private IUnitsService unitsService;

        private System.ComponentModel.IContainer components;

        public SensorDistancesDisplay()
        {
            InitializeComponent();
            Padding = new Padding(0);
            labels = new List<LabelPair>();
            // The pairs take the panel's Font as it is at construction, so a later Font change
            // does not reach them.
            for (int i = 0; i != 64; ++i)
            {
                var labelPair = new LabelPair(Font, i);
                labels.Add(labelPair);
            }
        }

        /// <summary>
        /// Gets or sets the unit system group used to convert distances readings to.
        /// </summary>
        public IUnitMagnitudeGroup UnitGroup
        {
            get { return unitGroup; }
            set
            {
                unitGroup = value;
                UpdateLabels();
            }
        }

        /// <summary>
        /// Gets or sets the unit service.
        /// </summary>
        public IUnitsService UnitService
        {
            get { return unitsService; }
            set
            {
                unitsService = value;
                UpdateLabels();
            }
        }

        /// <summary>
        /// Converts the display unit from cm.
        /// This method takes the value in Centimeters, converts it to the current display units
        /// selected.
        /// </summary>
        /// <param name="dCm">Distance in Centimeters.</param>
        /// <returns>A double with the value converted to the selected display Unit.</returns>
        private double ToDisplayUnitFromCm(double dCm)
        {
            // First normalises the centimetre reading to SI with the fixed centimetre/inch group,
            // then converts it into the current group's unit for the service's measurement system;
            // unitsService must be non-null, which UpdateLabels checks before calling this.
            double dMetre = Length.CentimetreInchGroup.Default.ConvertToSI(MeasurementSystem.Metric,
                                                                           dCm);
            return unitGroup.ConvertToUnit(unitsService.MeasurementSystem, dMetre);
        }

        /// <summary>
        /// Gets or sets a list of <see cref="Zennorio.Model.OuterExtSensorPositions.LayoutValue"/> containing all the longitudinal distances.
        /// </summary>
        public IList<LayoutValue<double>> Distances
        {
            get { return distances; }
            set
            {
                // Only a different list reference triggers a refresh; after changing the same list
                // in place, call UpdateLabels directly.
                if (distances != value)
                {
                    distances = value;
                    UpdateLabels();
                }
            }
        }


        public void UpdateLabels()
        {
            // With no data or no unit setup, every pair is detached so the panel is left empty
            // rather than showing stale values.
            if ((distances?.Count ?? 0) == 0 || unitGroup == null || unitsService == null)
            {
                foreach (var labelPair in labels)
                    labelPair.Parent = null;
                return;
            }

            // Layout is suspended so the text changes and the attaches below cause a single
            // relayout at ResumeLayout.
            SuspendLayout();

            // update all existing labels
            for (int i = 0; i != distances.Count; ++i)
            {
                var label = labels[i];
                // Example: if the conversion yields 12.34, the "0.0" format shows "12.3".
                label.NameText = distances[i].Text;

                var dValue = ToDisplayUnitFromCm(distances[i].Value);
                label.ValueText = dValue.ToString("0.0");
            }

            // add new labels/parents
            while (Controls.Count < distances.Count)
            {
                // Controls.Count doubles as the next pool index, which assumes the panel holds
                // only pair tables added here; with 3 attached and 5 distances, pairs 3 and 4 are
                // attached in that order.
                int controlIndex = Controls.Count;
                labels[controlIndex].Parent = this;
            }

            // remove surplus labels/parents
            while (Controls.Count > distances.Count)
            {
                // Pairs are detached from the end, so the first distances.Count pairs stay
                // attached in index order.
                int controlIndex = Controls.Count - 1;
                labels[controlIndex].Parent = null;
            }

            ResumeLayout();
        }

        #region IDisposable
        private void ReleaseLabels()
        {
            foreach (var label in labels)
            {
                // Each pair is detached before disposal so no disposed table stays in a Controls
                // collection.
                label.Parent = null;
                label.Dispose();
            }

            labels.Clear();
        }

        #region Windows Forms Designer interface

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.FlowLayoutPanel"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The pool pairs are not in components, and detached ones are not in Controls
                // either, so they are released here explicitly.
                ReleaseLabels();

                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "SensorDistancesDisplay";
            Size = new Size(403, 106);
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Owns a two-column table holding a bold name label and a value label, and moves that
        /// table in and out of a parent control as one unit.
        /// </summary>
        private class LabelPair
        {
            private readonly Label nameLabel;
            private readonly Label valueLabel;
            private readonly TableLayoutPanel pairPanel;

            private Control parent;

            internal LabelPair(Font defaultFont, int index)
            {
                // The name is drawn bold and two size units smaller than the default font, with
                // left padding and margin to separate it from the preceding pair.
                nameLabel = new Label()
                {
                    Name = $"SensorName{index}_Label",
                    AutoSize = true,

                    Font = new Font(defaultFont.FontFamily, defaultFont.Size - 2, FontStyle.Bold),
                    Padding = new Padding(6, 0, 2, 0),
                    Margin = new Padding(6, 0, 2, 0)
                };

                valueLabel = new Label()
                {
                    Name = $"Distance{index}_Label",
                    AutoSize = true,

                    Font = defaultFont,

                    Padding = new Padding(0),
                    Margin = new Padding(0),
                };

                pairPanel = new TableLayoutPanel()
                {
                    Name = $"Panel{index}",
                    AutoSize = true,
                    Padding = new Padding(0),
                    Margin = new Padding(0)
                };

                pairPanel.SuspendLayout();

                pairPanel.ColumnCount = 2;
                pairPanel.RowCount = 1;

                // Both columns auto-size so each pair's width follows its current texts.
                pairPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                pairPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

                pairPanel.Controls.Add(nameLabel);
                pairPanel.SetColumn(nameLabel, 0);

                pairPanel.Controls.Add(valueLabel);
                pairPanel.SetColumn(valueLabel, 1);

                pairPanel.ResumeLayout();
            }

            internal string NameText
            {
                get { return nameLabel.Text; }
                set { nameLabel.Text = value; }
            }

            internal string ValueText
            {
                get { return valueLabel.Text; }
                set { valueLabel.Text = value; }
            }

            internal Control Parent
            {
                get { return parent; }
                set
                {
                    // Assigning the current parent does nothing, so repeated attaches from
                    // UpdateLabels never add the table twice.
                    if (parent == value)
                        return;

                    parent?.Controls.Remove(pairPanel);
                    parent = value;
                    parent?.Controls.Add(pairPanel);
                }
            }

            /// <summary>
            /// Disposes the owned controls; ReleaseLabels detaches the pair first.
            /// </summary>
            internal void Dispose()
            {
                pairPanel.Dispose();
                valueLabel.Dispose();
                nameLabel.Dispose();
            }
        }
        #endregion
    }
}
