/*
 * Shows a value stored in SI units as a number label next to a unit label, converting it to the
 * measurement system of an injected units service. MeasurementUnitLabel is a UserControl that lays
 * the two labels out in a one-row table and forwards most of its properties to a nested NoPanel.
 * NoPanel holds the value, the formatting settings and the conversion objects, and rewrites both
 * label texts whenever one of them changes. Conversion happens only once both UnitsService and
 * UnitGroup are assigned; until then the labels show FixedValue or the raw SI number, and
 * FixedUnit. NoPanel subscribes to the service's measurement-system event and unsubscribes when
 * disposed, which the control does from its own Dispose.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Units;
using Zennorio.WinForms.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    /// <summary>
    /// A <see cref="Label"/> that displays a number converted to it's corresponding <see cref="IUnitsService.MeasurementSystem"/> value.
    /// </summary>
    internal class MeasurementUnitLabel : UserControl
    {    
        /// <summary>
        /// Wraps numberLabel and unitLabel; the control's data and appearance properties read and
        /// write through it, so it must exist before any of those setters run.
        /// </summary>
        private readonly NoPanel noPanel;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label unitLabel;
        private Label numberLabel;

        public MeasurementUnitLabel()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the two labels that NoPanel wraps;
            // FromExisting throws if either of them is null.
            noPanel = NoPanel.FromExisting(numberLabel, unitLabel);
            // Runs after noPanel exists because the AutoSize override writes through it, setting
            // auto-size on both labels, this control and the table together.
            AutoSize = true;
        }

        /// <summary>
        /// Called from Dispose(bool) before the designer container and the base control are
        /// disposed; it disposes the labels and detaches from the service event whatever the value
        /// of bDisposing.
        /// </summary>
        private void OnDispose(bool bDisposing)
        {
            noPanel.Dispose();
        } 
                
        #region Appearance

        /// <summary>
        /// The getter reports the number label's setting, while the setter pushes the same value to
        /// both labels, this control and the table so they grow and shrink together.
        /// </summary>
        [DefaultValue(true)]
        public override bool AutoSize
        {
            get
            {
                return noPanel.AutoSize;
            }
            set
            {
                noPanel.AutoSize = value;
                base.AutoSize = value;
                tableLayoutPanel.AutoSize = value;
            }
        }

        /// <summary>
        /// The setter constrains only the unit label: Size.Empty clears its limit, and any other
        /// value is replaced by a width taken from the table's current first column.
        /// </summary>
        public override Size MaximumSize
        {
            get { return base.MaximumSize; }
            set
            {
                if (value == Size.Empty)
                {
                    noPanel.UnitLabel.MaximumSize = value;
                    return;
                }

                // For example, a first column 120 pixels wide with a left table padding of 3
                // limits the unit label to 117 pixels, and a height of 0 leaves its height
                // unlimited; the width depends on the last layout pass.
                int numW = tableLayoutPanel.GetColumnWidths()[0] - tableLayoutPanel.Padding.Left;
                noPanel.UnitLabel.MaximumSize = new Size(numW, 0);
            }
        }

        /// <summary>
        /// Changing it reformats the number at once: 0 shows whole numbers, and n shows up to n
        /// decimals with trailing zeros dropped.
        /// </summary>
        [Browsable(true)]
        [Category("Data")]
        [Description("The number of decimal places being displayed.")]
        [DefaultValue(0)]
        public int DecimalPlaces
        {
            get { return noPanel.DecimalPlaces; }
            set { noPanel.DecimalPlaces = value; }
        }

        /// <summary>
        /// Always stored in SI; the displayed number is converted only when both UnitsService and
        /// UnitGroup are set.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The value assigned in SI units.")]
        [DefaultValue(0.0d)]
        public double ValueInSI
        {
            get { return noPanel.ValueInSI; }
            set { noPanel.ValueInSI = value; }
        }

        /// <summary>
        /// Resizes the number label, then makes sure the control is at least one pixel taller than
        /// the requested height.
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The height and width of the NumericUpDown control.")]
        public Size NumericSize
        {
            get { return noPanel.NumericSize; }
            set
            {
                noPanel.NumericSize = value;
                // Example: a control 21 high given height 21 grows to 22, while one given height
                // 18 keeps 21.
                if (Size.Height > value.Height) return;
                Size = new Size(Size.Width, value.Height + 1);
            }
        }

        /// <summary>
        /// Besides hiding the unit label through NoPanel, the setter removes or restores the
        /// table's second column so that a hidden unit leaves no empty cell.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Indicates whether the unit of measurement is shown.")]
        [DefaultValue(true)]
        public bool ShowUnit
        {
            get { return noPanel.ShowUnit; }
            set
            {
                noPanel.ShowUnit = value;

                // The column style and the unit cell are added or removed together with the column
                // count: added only while the second column style is missing, removed only while
                // it exists.
                if (value && tableLayoutPanel.ColumnStyles.Count < 2)
                {
                    tableLayoutPanel.ColumnCount = 2;
                    tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    tableLayoutPanel.Controls.Add(unitLabel, 1, 0);
                }
                else if (!value && tableLayoutPanel.ColumnStyles.Count > 1)
                {
                    tableLayoutPanel.Controls.Remove(unitLabel);
                    tableLayoutPanel.ColumnStyles.RemoveAt(1);
                    tableLayoutPanel.ColumnCount = 1;
                }
            }
        }

        /// <summary>
        /// Hidden from the designer and assigned from code; the conversion starts only once
        /// UnitsService is also present.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public IUnitMagnitudeGroup UnitGroup
        {
            get { return noPanel.UnitGroup; }
            set { noPanel.UnitGroup = value; }
        }

        /// <summary>
        /// Assigning it subscribes the wrapped NoPanel to the service's measurement-system changes,
        /// so the displayed text follows later switches without further calls.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public IUnitsService UnitsService
        {
            get { return noPanel.UnitsService; }
            set { noPanel.UnitsService = value; }
        }

        /// <summary>
        /// Read only when no UnitsService is set or when its symbol lookup gives null.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The unit displayed when UnitsService and UnitGroup are not available.")]
        [DefaultValue(null)]
        public string FixedUnit
        {
            get { return noPanel.FixedUnit; }
            set { noPanel.FixedUnit = value; }
        }

        /// <summary>
        /// Shown instead of the SI number only when conversion is unavailable and the text is not
        /// null or whitespace.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The number displayed when UnitsService and UnitGroup are not available.")]
        [DefaultValue(null)]
        public string FixedValue
        {
            get { return noPanel.FixedValue; }
            set { noPanel.FixedValue = value; }
        }

        /// <summary>
        /// True when either label or the control itself has focus.
        /// </summary>
        public override bool Focused => noPanel.Focused || base.Focused;

        /// <summary>
        /// Layout is suspended while the unit width and margins change, then resumed with false so
        /// that no layout pass is forced here; the try/finally keeps the control from staying
        /// suspended if NoPanel throws.
        /// </summary>
        public void SetLayout(int? unitWidth = null, int spacing = 6)
        {
            SuspendLayout();

            try
            {
                noPanel.SetLayout(unitWidth, spacing);
            }
            finally
            {
                ResumeLayout(false);
            }
        }

        #endregion

        /// <summary>
        /// After repainting, reruns the conversion so that both texts match the service's current
        /// measurement system; without both UnitsService and UnitGroup the text is left as it is.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            noPanel.RaiseMeasurementSystemChanged();
        }

        /// <inheritdoc cref="Control.Dispose(bool)" />
        protected override void Dispose(bool disposing)
        {
            // NoPanel goes first, so the labels are disposed and the event handler is removed
            // before the designer container and the base control are torn down.
            OnDispose(disposing);
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.numberLabel = new Label();
            this.unitLabel = new Label();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.numberLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.unitLabel, 1, 0);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(155, 21);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // numberLabel
            // 
            this.numberLabel.Anchor = AnchorStyles.Right;
            this.numberLabel.AutoSize = true;
            this.numberLabel.Location = new System.Drawing.Point(81, 4);
            this.numberLabel.Margin = new Padding(3, 0, 0, 0);
            this.numberLabel.Name = "numberLabel";
            this.numberLabel.Size = new System.Drawing.Size(42, 13);
            this.numberLabel.TabIndex = 3;
            this.numberLabel.Text = "number";
            this.numberLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // unitLabel
            // 
            this.unitLabel.Anchor = AnchorStyles.Left;
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new System.Drawing.Point(126, 4);
            this.unitLabel.Margin = new Padding(3, 0, 0, 0);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Size = new System.Drawing.Size(29, 13);
            this.unitLabel.TabIndex = 2;
            this.unitLabel.Text = "units";
            this.unitLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MeasurementUnitLabel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "MeasurementUnitLabel";
            this.Size = new System.Drawing.Size(155, 21);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the value, formatting and conversion state for a pair of labels and writes their
        /// texts. It parents the labels only through AddTo or AddNextTo. The texts are refreshed by
        /// each setter, by the service event and by RaiseMeasurementSystemChanged.
        /// </summary>
        public class NoPanel : IDisposable
        {
            private readonly Label _numberLabel;
            private readonly Label _unitLabel;

            /// <summary>
            /// Read and written only under disposalLock, so IsDisposed and Dispose agree across
            /// threads.
            /// </summary>
            private bool _isDisposed;

            private IUnitsService unitsService;
            private IUnitMagnitudeGroup unitGroup;
            private string fixedUnit;
            private string fixedValue;
            private int numberDecimalPlaces;
            private double valueInSI;
            private readonly object disposalLock = new object();

            /// <summary>
            /// Create a new instance of <see cref="NoPanel"/> out of the specified existing controls.
            /// </summary>
            public static NoPanel FromExisting(Label numberLabel, Label unitLabel)
            {
                return new NoPanel(numberLabel, unitLabel);
            }

            private NoPanel(Label numberLabel, Label unitLabel)
            {
                _numberLabel = numberLabel ?? throw new ArgumentNullException(nameof(numberLabel));
                _unitLabel = unitLabel ?? throw new ArgumentNullException(nameof(unitLabel));
                // Replaces the designer's placeholder unit text with FixedUnit, which is still
                // null here because no service is set yet.
                UpdateUnitText();
            }

            /// <summary>
            /// Builds its own labels; the chained constructor runs first, so these settings are
            /// applied after the initial unit text is written.
            /// </summary>
            public NoPanel()
                : this(new Label(), new Label())
            {
                //
                // numberLabel
                //
                _numberLabel.AutoSize = true;
                _numberLabel.Dock = DockStyle.Fill;
                _numberLabel.Margin = new Padding(0);
                _numberLabel.Name = "numberLabel";
                _numberLabel.TextAlign = ContentAlignment.MiddleRight;
                //
                // unitLabel
                //
                _unitLabel.AutoSize = true;
                _unitLabel.Dock = DockStyle.Fill;
                _unitLabel.Margin = new Padding(3, 0, 0, 0);
                _unitLabel.Name = "unitLabel";
                _unitLabel.TextAlign = ContentAlignment.MiddleLeft;
            }

            public bool IsDisposed
            {
                get
                {
                    lock (disposalLock)
                    {
                        return _isDisposed;
                    }
                }
            }

            /// <summary>
            /// Throws ObjectDisposedException, with no object name, once Dispose has run.
            /// </summary>
            protected void ThrowIfDisposed()
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(null);
            }

            public void Dispose()
            {
                lock (disposalLock)
                {
                    // The flag turns repeated Dispose calls into no-ops, so the labels are
                    // disposed and the handler removed only once.
                    if (_isDisposed) return;
                    _isDisposed = true;
                    _numberLabel.Dispose();
                    _unitLabel.Dispose();
                    // Unsubscribing stops later measurement-system events from updating the
                    // disposed labels.
                    ReleaseMeasurementSystem();
                }
            }

            #region Unit definitions

            public IUnitMagnitudeGroup UnitGroup
            {
                get { return unitGroup; }
                set
                {
                    // Both the new value and the current field go through Ensure checks before the
                    // value is stored.
                    Ensure.IsNotNull(value, nameof(value));
                    Ensure.IsNull(unitGroup, "this.unitGroup");

                    unitGroup = value;
                    // The refresh does nothing until UnitsService is also set, so the two
                    // properties can be assigned in either order.
                    OnMeasurementSystemChanged(unitsService, EventArgs.Empty);
                }
            }

            public IUnitsService UnitsService
            {
                get { return unitsService; }
                set
                {
                    Ensure.IsNotNull(value, nameof(value));
                    Ensure.IsNull(unitsService, "this.unitsService");

                    unitsService = value;
                    // The handler stays attached until Dispose calls ReleaseMeasurementSystem.
                    unitsService.MeasurementSystemChanged += OnMeasurementSystemChanged;
                    OnMeasurementSystemChanged(unitsService, EventArgs.Empty);
                }
            }

            private bool CanConvert()
            {
                return unitsService != null && unitGroup != null;
            }

            /// <summary>
            /// Shared by the service event, both setters and RaiseMeasurementSystemChanged; it
            /// redraws only when conversion is possible, so fixed text is not touched here.
            /// </summary>
            private void OnMeasurementSystemChanged(object sender, EventArgs e)
            {
                if (!CanConvert()) return;
                UpdateNumberText();
                UpdateUnitText();
            }

            /// <summary>
            /// Lets the owning control force a redraw without the service raising its event; the
            /// handler does not use the sender.
            /// </summary>
            internal void RaiseMeasurementSystemChanged()
            {
                OnMeasurementSystemChanged(this, EventArgs.Empty);
            }

            /// <summary>
            /// Clears both fields, so CanConvert returns false from then on.
            /// </summary>
            private void ReleaseMeasurementSystem()
            {
                if (unitsService != null)
                    unitsService.MeasurementSystemChanged -= OnMeasurementSystemChanged;

                unitGroup = null;
                unitsService = null;
            }

            /// <summary>
            /// Used when Unit Group and Unit Service not available.
            /// </summary>
            public string FixedUnit
            {
                get { return fixedUnit; }
                set
                {
                    // Ordinal equality skips the redraw when the same text is assigned again.
                    if (string.Equals(fixedUnit, value, StringComparison.Ordinal)) return;
                    fixedUnit = value;
                    UpdateUnitText();
                }
            }

            /// <summary>
            /// Used when Unit Group and Unit Service not available.
            /// </summary>
            public string FixedValue
            {
                get { return fixedValue; }
                set
                {
                    if (string.Equals(fixedValue, value, StringComparison.Ordinal)) return;
                    fixedValue = value;
                    UpdateNumberText();
                }
            }

            #endregion

            public int DecimalPlaces
            {
                get { return numberDecimalPlaces; }
                set
                {
                    if (numberDecimalPlaces == value) return;
                    numberDecimalPlaces = value;
                    UpdateNumberText();
                }
            }

            public double ValueInSI
            {
                get { return valueInSI; }
                set
                {
                    // The previous value is kept so that it can be restored when the new one
                    // cannot be converted or displayed.
                    var unitValue = valueInSI;
                    double potentialValue = value;

                    // NaN is stored and shown as 0.
                    if (double.IsNaN(potentialValue))
                        potentialValue = 0;

                    if (CanConvert())
                    {
                        try
                        {
                            // The conversion result is discarded; the call only checks that the
                            // value converts before it is stored, and if it throws, the catch
                            // below restores the old value and redraws.
                            ConvertToUnit(potentialValue);
                            valueInSI = potentialValue;
                            UpdateNumberText();
                        }
                        catch
                        {
                            // Any exception while restoring is swallowed, so no exception leaves
                            // this setter.
                            try
                            {
                                var dSIFix = unitValue;
                                valueInSI = dSIFix;
                                UpdateNumberText();
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Without conversion the value is stored directly, and the catch
                            // restores the previous value if formatting throws.
                            valueInSI = potentialValue;
                            UpdateNumberText();
                        }
                        catch
                        {
                            try
                            {
                                valueInSI = unitValue;
                                UpdateNumberText();
                            }
                            catch { }
                        }
                    }
                }
            }

            /// <summary>
            /// These helpers dereference both unitGroup and unitsService, so they apply only after
            /// CanConvert returns true.
            /// </summary>
            private double ConvertToSI(double dUnit)
            {
                return unitGroup.ConvertToSI(unitsService.MeasurementSystem, dUnit);
            }

            private double ConvertToUnit(double dSI)
            {
                return unitGroup.ConvertToUnit(unitsService.MeasurementSystem, dSI);
            }

            public Label NumberLabel { get { return _numberLabel; } }
            public Label UnitLabel { get { return _unitLabel; } }

            /// <summary>
            /// The getter reports only the number label's setting; the setter changes both labels.
            /// </summary>
            public bool AutoSize
            {
                get { return _numberLabel.AutoSize; }
                set
                {
                    _numberLabel.AutoSize = value;
                    _unitLabel.AutoSize = value;
                }
            }

            public Size NumericSize
            {
                get { return _numberLabel.Size; }
                set { _numberLabel.Size = value; }
            }

            /// <summary>
            /// Shares the unit label's Visible flag with the Visible property below, so setting
            /// Visible to true also shows the unit.
            /// </summary>
            public bool ShowUnit
            {
                get { return _unitLabel.Visible; }
                set { _unitLabel.Visible = value; }
            }

            public bool Focused => _numberLabel.Focused || _unitLabel.Focused;

            /// <summary>
            /// The getters here report only the number label; the setters change both labels.
            /// </summary>
            public bool Enabled
            {
                get { return _numberLabel.Enabled; }
                set { _numberLabel.Enabled = value; _unitLabel.Enabled = value; }
            }
            public bool Visible
            {
                get { return _numberLabel.Visible; }
                set { _numberLabel.Visible = value; _unitLabel.Visible = value; }
            }

            private void UpdateNumberText()
            {
                var numberCulture = WinFormsUtils.NumberCulture;
                // DecimalPlaces 0 gives "0" and 2 gives "0.##", so 3.14159 shows as 3.14 and 2.5
                // as 2.5; the decimal separator comes from WinFormsUtils.NumberCulture.
                var format = (DecimalPlaces == 0 ? "0" : "0." + new string('#', DecimalPlaces));

                string displayedValue;

                // Order of preference: the converted value, then a non-blank FixedValue, then the
                // SI number formatted without conversion.
                if (UnitsService != null && UnitGroup != null)
                {
                    double? decodedValue = UnitGroup?.ConvertToUnit(UnitsService.MeasurementSystem, ValueInSI);
                    displayedValue = decodedValue?.ToString(format, numberCulture);
                }
                else if (!string.IsNullOrWhiteSpace(FixedValue))
                {
                    displayedValue = FixedValue;
                }
                else
                {
                    displayedValue = ValueInSI.ToString(format, numberCulture);
                }

                _numberLabel.Text = displayedValue;
            }

            private void UpdateUnitText()
            {
                // The symbol is looked up whenever a service is set, even before UnitGroup is
                // assigned; FixedUnit is used when there is no service or the lookup returns null.
                _unitLabel.Text = UnitsService?.GetSymbol(UnitGroup) ?? FixedUnit;
            }

            /// <summary>
            /// Places both labels into the given row and columns of parent and anchors both to
            /// stretch horizontally; column spans are set only when they differ from 1.
            /// </summary>
            public void AddTo(TableLayoutPanel parent, int row, int numberCol, int labelCol, int numberSpan = 1, int labelSpan = 1)
            {
                if (parent == null) throw new ArgumentNullException(nameof(parent));

                _numberLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                _unitLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;

                parent.Controls.Add(_numberLabel, numberCol, row);
                if (numberSpan != 1) parent.SetColumnSpan(_numberLabel, numberSpan);

                parent.Controls.Add(_unitLabel, labelCol, row);
                if (labelSpan != 1) parent.SetColumnSpan(_unitLabel, labelSpan);
            }

            public void AddTo(TableLayoutPanel parent, int row, int numberCol, int numberSpan = 1, int labelSpan = 1)
            {
                // The unit label goes in the column directly after numberCol.
                AddTo(parent, row, numberCol, numberCol + 1, numberSpan, labelSpan);
            }

            /// <summary>
            /// Reads the cell of control in its TableLayoutPanel parent and puts the number label
            /// one column to its right and the unit label two columns to its right, so a control at
            /// row 2, column 1 yields columns 2 and 3; any other parent type throws
            /// ArgumentException.
            /// </summary>
            public void AddNextTo(Control control, int numberSpan = 1, int labelSpan = 1)
            {
                if (control == null) throw new ArgumentNullException(nameof(control));
                var parent = control.Parent as TableLayoutPanel;
                if (parent == null) throw new ArgumentException("The specified control does not have a TableLayoutPanel as it's parent!");

                var row = parent.GetRow(control);
                var col = parent.GetColumn(control);

                AddTo(parent, row, col + 1, col + 2, numberSpan, labelSpan);
            }
            
            /// <summary>
            /// Passes all four sides as values, so each side of both margins is given.
            /// </summary>
            public void SetMargin(Padding margin, int spacing = 6) =>
                SetMargin(margin.Left, margin.Top, margin.Right, margin.Bottom, spacing);


            public void SetMargin(int? left = null, int? top = null, int? right = null, int? bottom = null, int spacing = 6)
            {
                // The gap between the two labels is split in two: spacing 6 gives 3 and 3, and
                // spacing 7 gives 3 to the number label and 4 to the unit label.
                int lMid_spacing = spacing / 2;
                int rMid_spacing = spacing - lMid_spacing;

                // Each margin is built from the label's existing margin; left goes only to the
                // number label, right only to the unit label, and top and bottom go to both.
                _numberLabel.Margin = MeasurementUnitNumeric.NoPanel.With(_numberLabel.Margin, left, top, lMid_spacing, bottom);
                _unitLabel.Margin = MeasurementUnitNumeric.NoPanel.With(_unitLabel.Margin, rMid_spacing, top, right, bottom);
            }

            /// <summary>
            /// A null unitWidth lets the unit label size itself to its text; otherwise auto-size is
            /// turned off so that the fixed width holds.
            /// </summary>
            public void SetLayout(int? unitWidth = null, int spacing = 6)
            {
                if (!unitWidth.HasValue)
                {
                    _unitLabel.AutoSize = true;
                }
                else
                {
                    _unitLabel.AutoSize = false;
                    _unitLabel.Width = unitWidth.Value;
                }

                int mid_spacing = spacing;
                // Only the inner spacing is set here; the outer sides are passed as null.
                SetMargin(spacing: mid_spacing);
            }
        }
    }
}
