namespace Zennorio.Gui
{
    using Zennorio.ArborSonic3D.Utils.Validation;
    using Zennorio.Model.Units;
    using Zennorio.WinForms.Utils;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <remarks>
    /// Right-to-left support wasn't tested for this control, and this control doesn't yet have explicit RTL support.
    /// </remarks>
    public partial class MeasurementUnitNumeric : UserControl
    {
        #region Fields

        /// <summary>
        /// A <see cref="NoPanel"/> is a custom numeric up-down control, with extra baked in layout functions,
        /// plus all of the building blocks for measurement unit support via <see cref="UnitGroup"/>
        /// and <see cref="UnitsService"/>.
        /// 
        /// The intended usage of a <see cref="NoPanel"/> is to use it as a member variable of a class, or as
        /// a static member of a class, to reduce boilerplate code for measurement unit entry points.
        /// </summary>
        private readonly NoPanel noPanel;

        #endregion

        #region Events

        /// <summary>
        /// The <see cref="MeasurementUnitNumeric"/> is a compound of two controls created by the
        /// <see cref="NoPanel"/>, so it does not forward all events exposed via <see cref="Control"/>
        /// to maintain a clean API. All events of particular interest are forwarded.
        /// </summary>

        /// <inheritdoc cref="NoPanel.LostFocus"/>
        [Category("Focus"), Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced)]
        public event EventHandler LostFocus
        {
            add { noPanel.LostFocus += value; }
            remove { noPanel.LostFocus -= value; }
        }
        /// <inheritdoc cref="NoPanel.TextChanged"/>
        public event EventHandler<NoPanel.TextChangedEventArgs> TextChanged
        {
            add { noPanel.TextChanged += value; }
            remove { noPanel.TextChanged -= value; }
        }

        /// <summary>
        /// Occurs when the value in the up-down control changes.
        /// </summary>
        [Category("Action"), Browsable(true), Description("Occurs when the value in the up-down control changes.")]
        public event EventHandler ValueChanged
        {
            add { noPanel.ValueChanged += value; }
            remove { noPanel.ValueChanged -= value; }
        }

        /// <inheritdoc cref="NoPanel.NullableValueChanged"/>
        [Category("Action"), Browsable(true), Description("Occurs when the value in the up-down control changes.")]
        public event EventHandler NullableValueChanged
        {
            add { noPanel.NullableValueChanged += value; }
            remove { noPanel.NullableValueChanged -= value; }
        }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementUnitNumeric"/> class.
        /// </summary>
        public MeasurementUnitNumeric()
        {
            this.InitializeComponent();
            // The designer's own spin box and label are wrapped, so the NoPanel owns them from
            // here on and OnDispose disposes them through it.
            this.noPanel = NoPanel.FromExisting(this.numericUpDown, this.label);
        }

        /// <summary>
        /// Called from the designer's Dispose before base.Dispose, whether or not disposing is
        /// true.
        /// </summary>
        private void OnDispose(bool bDisposing) => this.noPanel.Dispose();

        #endregion

        #region Properties

        /// <inheritdoc cref="NoPanel.DecimalPlaces"/>
        [Browsable(true), Category("Data"), Description("The number of decimal places being displayed."), DefaultValue(0)]
        public int DecimalPlaces
        {
            get => this.noPanel.DecimalPlaces;
            set => this.noPanel.DecimalPlaces = value;
        }

        /// <inheritdoc cref="NoPanel.IncrementInSI"/>
        [Browsable(true), Category("Data"), Description("The value to increment (or decrement) the number in the spin box by, when the up or down buttons are clicked."), DefaultValue(1.0d)]
        public double IncrementInSI
        {
            get => this.noPanel.IncrementInSI;
            set => this.noPanel.IncrementInSI = value;
        }

        /// <inheritdoc cref="NoPanel.MinimumInSI"/>
        [Browsable(true), Category("Data"), Description("The minimum allowed value in SI units."), DefaultValue(0.0d)]
        public double MinimumInSI
        {
            get => this.noPanel.MinimumInSI;
            set => this.noPanel.MinimumInSI = value;
        }

        /// <inheritdoc cref="NoPanel.MaximumInSI"/>
        [Browsable(true), Category("Data"), Description("The maximum allowed value in SI units."), DefaultValue(100.0d)]
        public double MaximumInSI
        {
            get => this.noPanel.MaximumInSI;
            set => this.noPanel.MaximumInSI = value;
        }

        /// <inheritdoc cref="NoPanel.ValueInSI"/>
        [Browsable(true), Category("Appearance"), Description("The value assigned in SI units."), DefaultValue(0.0d)]
        public double ValueInSI
        {
            get => this.noPanel.ValueInSI;
            set => this.noPanel.ValueInSI = value;
        }

        /// <inheritdoc cref="NoPanel.HasValidValue"/>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasValidValue => this.noPanel.HasValidValue;


        /// <inheritdoc cref="NoPanel.NullableValueInSI"/>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double? NullableValueInSI
        {
            get => this.noPanel.NullableValueInSI;
            set => this.noPanel.NullableValueInSI = value;
        }

        /// <inheritdoc cref="NoPanel.ParsedValueInSI"/>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double? ParsedValueInSI => this.noPanel.ParsedValueInSI;

        /// <inheritdoc cref="NoPanel.NumericSize"/>
        [Browsable(true), Category("Layout"), Description("The height and width of the NumericUpDown control.")]
        public Size NumericSize
        {
            get => this.noPanel.NumericSize;
            set
            {
                this.noPanel.NumericSize = value;

                // Make the parent control minimally taller that the child, so that the border of
                // the child will be visible.
                if (Size.Height <= value.Height)
                    Size = new Size(this.Size.Width, value.Height + 1);
            }
        }

        /// <inheritdoc cref="NoPanel.ShowUnit"/>
        [Browsable(true), Category("Appearance"), Description("Indicates whether the unit of measurement is shown."), DefaultValue(true)]
        public bool ShowUnit
        {
            get => this.noPanel.ShowUnit;
            set
            {
                this.noPanel.ShowUnit = value;

                // A unit label is shown by adding a second auto-sized column and putting the label
                // back into it, only when that second column style is not there yet.
                if (value && this.tableLayoutPanel.ColumnStyles.Count < 2)
                {
                    this.tableLayoutPanel.ColumnCount = 2;
                    this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    this.tableLayoutPanel.Controls.Add(this.label, 1, 0);
                }
                else if (!value && this.tableLayoutPanel.ColumnStyles.Count > 1)
                {
                    // The label is removed before its column style. RemoveAt(1) runs only while the
                    // second column exists.
                    this.tableLayoutPanel.Controls.Remove(this.label);
                    this.tableLayoutPanel.ColumnStyles.RemoveAt(1);
                    this.tableLayoutPanel.ColumnCount = 1;
                }
            }
        }

        /// <inheritdoc cref="NoPanel.ShowButtons"/>
        [Browsable(true), Category("Appearance"), DefaultValue(true)]
        public bool ShowButtons
        {
            get => this.noPanel.ShowButtons;
            set => this.noPanel.ShowButtons = value;
        }

        /// <inheritdoc cref="NoPanel.IsTextReadOnly"/>
        [Browsable(true), Category("Appearance"), DefaultValue(false)]
        public bool IsTextReadOnly
        {
            get => this.noPanel.IsTextReadOnly;
            set => this.noPanel.IsTextReadOnly = value;
        }

        /// <inheritdoc cref="NoPanel.NumericTextAlign"/>
        [Browsable(true), Category("Appearance"), DefaultValue(HorizontalAlignment.Right), Description("The alignment of the text in the spinbox.")]
        public HorizontalAlignment NumericTextAlign
        {
            get => this.noPanel.NumericTextAlign;
            set => this.noPanel.NumericTextAlign = value;
        }

        /// <inheritdoc cref="NoPanel.ButtonClickClampsToIncrement"/>
        [Browsable(true), Category("Data"), DefaultValue(false)]
        public bool ButtonClickClampsToIncrement
        {
            get => this.noPanel.ButtonClickClampsToIncrement;
            set => this.noPanel.ButtonClickClampsToIncrement = value;
        }

        /// <inheritdoc cref="NoPanel.UnitGroup"/>
        [Browsable(false), DefaultValue(null)]
        public IUnitMagnitudeGroup UnitGroup
        {
            get => this.noPanel.UnitGroup;
            set => this.noPanel.UnitGroup = value;
        }

        /// <inheritdoc cref="NoPanel.UnitsService"/>
        [Browsable(false), DefaultValue(null)]
        public IUnitsService UnitsService
        {
            get => this.noPanel.UnitsService;
            set => this.noPanel.UnitsService = value;
        }

        /// <inheritdoc cref="NoPanel.Focused"/>
        public override bool Focused => this.noPanel.Focused || base.Focused;

        #endregion

        #region Methods

        #region Initialization

        /// <inheritdoc cref="NoPanel.SetLayout"/>
        public void SetLayout(int? labelWidth = null, int spacing = NoPanel.DefaultSpacing)
        {
            this.SuspendLayout();

            try
            {
                noPanel.SetLayout(labelWidth, spacing);
            }
            finally
            {
                // performLayout false: the margin and width changes are laid out on the next
                // layout pass instead of immediately.
                this.ResumeLayout(performLayout: false);
            }
        }

        /// <inheritdoc cref="NoPanel.SetValidator"/>
        public void SetValidator(Func<double, bool> isValidValueInSI)
        {
            this.noPanel.SetValidator(isValidValueInSI);
        }

        /// <inheritdoc cref="NoPanel.ReValidate"/>
        public void ReValidate() => this.noPanel.ReValidate();

        #endregion

        #region Events

        /// <inheritdoc cref="Control.Refresh"/>
        public override void Refresh()
        {
            base.Refresh();

            // Refresh also redisplays the limits, value and unit symbol in the current measurement
            // system, so a caller can force this after changing units elsewhere.
            this.noPanel.RaiseMeasurementSystemChanged();
        }

        #endregion

        #region NumericUpDown

        /// <inheritdoc cref="ZennorioNumericUpDown.SelectAllText"/>
        public void SelectAllText()=> this.noPanel.SelectAllText();
        #endregion

        #endregion

        #region Nested types

        #region No panel

        /// <summary>
        /// Represents a control instance that can be assigned by reference to other controls.
        /// You can use this class to create classes that wrap a <see cref="NumericUpDown"/>+<see cref="Label"/>
        /// pair as a single logical instance.
        /// </summary>
        public partial class NoPanel : IDisposable
        {
            #region Constructors & destructors

            private readonly ZennorioNumericUpDown _numericUpDown;
            private readonly Label _label;

            public bool OverwriteTextBoxOnFocusLoss { get; set; } = true;

            private NoPanel(ZennorioNumericUpDown _numericUpDown, Label _label)
            {
                // Both controls are required; the private constructor is reached only from
                // FromExisting or the parameterless constructor.
                this._numericUpDown = _numericUpDown ?? throw new ArgumentNullException(nameof(_numericUpDown));
                this._label = _label ?? throw new ArgumentNullException(nameof(_label));

                // This wires the box's events to this instance; the box's handlers are not
                // detached here, and Dispose disposes the box itself.
                this._numericUpDown.ValueChanged += this.numericUpDown_ValueChanged;
                this._numericUpDown.TotalFocusLost += this.numericUpDown_TotalFocusLost;

                this.DecimalPlaces = DefaultDecimalPlaces;
                // The box starts at the decimal default of zero, while dValueInSI starts at
                // DefaultValueInSI and valueWasAssigned stays false.
                this._numericUpDown.Value = default;
            }

            public NoPanel()
                : this(new ZennorioNumericUpDown(), new Label())
            {
                // These settings match the designer's settings for the same pair, so a standalone
                // NoPanel looks like the one inside MeasurementUnitNumeric.
                this._numericUpDown.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                this._numericUpDown.ButtonsOnRightSide = false;
                this._numericUpDown.Dock = DockStyle.Fill;
                this._numericUpDown.Margin = new Padding(0, 0, 3, 0);
                this._numericUpDown.Name = "numericUpDown";
                this._numericUpDown.Size = new Size(120, 21);
                this._numericUpDown.TextAlign = HorizontalAlignment.Right;

                this._label.AutoSize = true;
                this._label.Dock = DockStyle.Fill;
                this._label.Margin = new Padding(3, 0, 0, 0);
                this._label.Name = "label";
                this._label.Padding = new Padding(0, 0, 0, 2);
                this._label.Text = "units";
                this._label.TextAlign = ContentAlignment.MiddleLeft;
            }

            public static NoPanel FromExisting(ZennorioNumericUpDown numericUpDown, Label label)
            {
                var noPanel = new NoPanel(numericUpDown, label);
                return noPanel;
            }

            #endregion

            #region Methods

            #region Dispose logic

            /// <inheritdoc cref="Control.IsDisposed"/>
            public bool IsDisposed
            {
                get { lock (this.disposalLock) return this._isDisposed; }
            }

            /// <summary>
            /// Throws an <see cref="ObjectDisposedException"/> if this instance is <see cref="IsDisposed"/>.
            /// </summary>
            protected void ThrowIfDisposed()
            {
                if (this.IsDisposed)
                    throw new ObjectDisposedException(null);
            }

            private bool _isDisposed;

            /// <inheritdoc cref="IDisposable.Dispose"/>>
            public void Dispose()
            {
                // The lock, together with the flag checked first, makes Dispose run once. A second
                // call returns at once.
                lock (this.disposalLock)
                {
                    if (this._isDisposed)
                        return;

                    this._isDisposed = true;

                    // The child controls are disposed here, so a NoPanel made by FromExisting
                    // takes ownership of the controls passed in.
                    this._label.Dispose();
                    this._numericUpDown.Dispose();

                    // The units service is unsubscribed, so its event no longer keeps this
                    // instance reachable.
                    this.ReleaseMeasurementSystem();
                    // Event handlers are cleared last, so subscribers are released even though the
                    // controls may raise no more events.
                    this.ClearEventHandlers();
                }
            }

            #endregion

            #region Units logic

            private IUnitsService unitsService;
            private IUnitMagnitudeGroup unitGroup;

            private void OnMeasurementSystemChanged(object sender, EventArgs e)
            {
                // Without both a units service and a unit group nothing can be converted, so the
                // call does nothing; this lets the two properties be assigned in either order.
                if (!this.CanConvert())
                    return;


                // Reassigning the limits through their own setters reconverts the stored SI values
                // into the newly selected measurement system; the stored SI values themselves do
                // not change.
                this.MaximumInSI = this.MaximumInSI;
                // Maximum is reapplied before minimum, and the value after both, so the spin box's
                // limits are in the new units before the value is pushed through them.
                this.MinimumInSI = this.MinimumInSI;
                this.IncrementInSI = this.IncrementInSI;
                // A cleared box stays cleared across a system change: only when the last value
                // change parsed a number is the SI value redisplayed in the new units.
                this.NullableValueInSI = lastValueChange.ParsedNumber != null ? this.ValueInSI : (double?)null;

                // Runs on every measurement system change, so the unit label always follows the
                // service's current system.
                this.Label.Text = this.unitsService.GetSymbol(this.unitGroup);
            }

            internal void RaiseMeasurementSystemChanged() => this.OnMeasurementSystemChanged(this, EventArgs.Empty);

            private void ReleaseMeasurementSystem()
            {
                if (this.unitsService != null)
                    this.unitsService.MeasurementSystemChanged -= this.OnMeasurementSystemChanged;
                this.unitGroup = null;
                this.unitsService = null;
            }

            /// <summary>
            /// Gets the measurement unit used by this instance.
            /// </summary>
            public IUnitMagnitudeGroup UnitGroup
            {
                get => this.unitGroup;
                set
                {
                    Ensure.IsNotNull(value, "value");
                    // The group can be assigned only once; a second assignment fails the check
                    // rather than replacing the group.
                    Ensure.IsNull(this.unitGroup, "this.unitGroup");

                    this.unitGroup = value;

                    // Either setter may be the second of the pair to be assigned, and whichever
                    // comes second is the first point at which the limits, the value and the label
                    // can be converted.
                    this.OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Gets the units service used by this instance.
            /// </summary>
            public IUnitsService UnitsService
            {
                get => this.unitsService;
                set
                {
                    Ensure.IsNotNull(value, "value");
                    // The service can be assigned only once, which keeps the subscription below to
                    // exactly one handler on one service.
                    Ensure.IsNull(this.unitsService, "this.unitsService");

                    this.unitsService = value;
                    // This subscription is undone only in ReleaseMeasurementSystem, which Dispose
                    // calls.
                    this.unitsService.MeasurementSystemChanged += this.OnMeasurementSystemChanged;

                    this.OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
                }
            }

            private bool CanConvert() => this.unitsService != null && this.unitGroup != null;

            #endregion

            #region Value logic

            internal const int DefaultDecimalPlaces = 0;

            /// <inheritdoc cref="ZennorioNumericUpDown.DefaultDecimalPlaces"/>
            public int DecimalPlaces
            {
                get => this._numericUpDown.DefaultDecimalPlaces;
                // MaxDecimalPlaces is set to the same value, so the box can never hold more
                // decimals than it displays by default.
                set { this._numericUpDown.MaxDecimalPlaces = value; this._numericUpDown.DefaultDecimalPlaces = value; }
            }

            internal const double DefaultIncrementInSI = 1.0d;
            private double dIncrementInSI = DefaultIncrementInSI;

            /// <inheritdoc cref="NumericUpDown.Increment"/>
            public double IncrementInSI
            {
                get => this.dIncrementInSI;
                set
                {
                    this.dIncrementInSI = value;
                    if (this.CanConvert())
                    {
                        // The step is converted as a difference, so a unit offset (temperature)
                        // drops out. For example, an SI step of 1 in a unit group whose
                        // ConvertToUnit multiplies by 1000 spins by 1000 in the box.
                        this._numericUpDown.Increment =
                            (decimal)this.ConvertToUnit(this.dIncrementInSI) - (decimal)this.ConvertToUnit(0);
                    }
                    else
                    {
                        this._numericUpDown.Increment = (decimal)this.dIncrementInSI;
                    }
                }
            }

            internal const double DefaultMinimumInSI = 0.0d;
            private double dMinimumInSI = DefaultMinimumInSI;

            /// <inheritdoc cref="NumericUpDown.Minimum"/>
            public double MinimumInSI
            {
                get => this.dMinimumInSI;
                set
                {
                    this.dMinimumInSI = value;
                    if (this.CanConvert())
                    {
                        try
                        {
                            // A converted SI limit can lie outside the decimal range, and casting
                            // it throws OverflowException. In that case the box is left unbounded
                            // on that side.
                            this._numericUpDown.Minimum = (decimal)this.ConvertToUnit(this.dMinimumInSI);
                        }
                        catch (OverflowException)
                        {
                            this._numericUpDown.Minimum = decimal.MinValue;
                        }
                    }
                    else
                    {
                        // Without a unit group and service, the SI number is shown unconverted, so
                        // before both are assigned the box works directly in SI.
                        this._numericUpDown.Minimum = (decimal)this.dMinimumInSI;
                    }
                }
            }

            internal const double DefaultMaximumInSI = 100.0d;
            private double dMaximumInSI = DefaultMaximumInSI;

            /// <inheritdoc cref="NumericUpDown.Maximum"/>
            public double MaximumInSI
            {
                get => this.dMaximumInSI;
                set
                {
                    this.dMaximumInSI = value;
                    if (this.CanConvert())
                    {
                        try
                        {
                            this._numericUpDown.Maximum = (decimal)this.ConvertToUnit(this.dMaximumInSI);
                        }
                        catch (OverflowException)
                        {
                            this._numericUpDown.Maximum = decimal.MaxValue;
                        }
                    }
                    else
                    {
                        this._numericUpDown.Maximum = (decimal)this.dMaximumInSI;
                    }
                }
            }

            internal const double DefaultValueInSI = 0.0d;
            private double dValueInSI = DefaultValueInSI;

            /// <summary>
            /// Gets or sets the value of this object; internally represented with SI values.
            /// </summary>
            /// <remarks>
            /// The value is clamped to <see cref="MaximumInSI"/>, then to <see cref="MinimumInSI"/>.
            /// </remarks>
            public double ValueInSI { get => this.dValueInSI; set => this.SetValueInSI(value, true); }

            private void SetValueInSI(double value, bool updateNumericUpDown)
            {
                double initialValuesInSI = this.dValueInSI;
                double valuesInSI = value;
                // NaN cannot be compared with the limits and cannot be cast to decimal, so it
                // becomes 0 before clamping.
                if (double.IsNaN(valuesInSI))
                    valuesInSI = 0.0;
                // The value is clamped to the maximum first, then to the minimum. If the minimum
                // is above the maximum, the minimum wins: with min 10 and max 5, an input of 7
                // ends as 10.
                if (valuesInSI > this.MaximumInSI)
                    valuesInSI = this.MaximumInSI;
                if (valuesInSI < this.MinimumInSI)
                    valuesInSI = this.MinimumInSI;

                if (this.CanConvert())
                {
                    // When the conversion or the decimal cast throws, the previous SI value is
                    // converted and displayed again instead, so the stored value and the box stay
                    // in step. If that fails too, nothing is changed and nothing is thrown.
                    try
                    {
                        double dInputUnits = this.ConvertToUnit(valuesInSI);

                        // The false case comes from numericUpDown_ValueChanged: there the box
                        // already shows the typed value, and writing it back would raise
                        // ValueChanged again.
                        if (updateNumericUpDown)
                            this._numericUpDown.Value = (decimal)dInputUnits;

                        this.dValueInSI = valuesInSI;
                    }
                    catch
                    {
                        try
                        {
                            double dInputUnits = this.ConvertToUnit(initialValuesInSI);

                            if (updateNumericUpDown)
                                this._numericUpDown.Value = (decimal)dInputUnits;

                            this.dValueInSI = initialValuesInSI;
                        }
                        catch
                        {
                            // Restoring the previous value failed as well; keep this call nonthrowing.
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (updateNumericUpDown)
                            this._numericUpDown.Value = (decimal)valuesInSI;
                        this.dValueInSI = valuesInSI;
                    }
                    catch
                    {
                        try
                        {
                            if (updateNumericUpDown)
                                this._numericUpDown.Value = (decimal)initialValuesInSI;
                            this.dValueInSI = initialValuesInSI;
                        }
                        catch
                        {
                            // Restoring the previous value failed as well; keep this call nonthrowing.
                        }
                    }
                }

                // This is set even when both the new and the restored value failed; it only
                // records that an assignment was attempted.
                this.valueWasAssigned = true;
            }

            /// <summary>
            /// Converts the given value from the current measurement unit to SI units.
            /// </summary>
            /// <param name="dUnit">A value <paramref name="dUnit"/>represented in the units of the <see cref="UnitGroup"/>,
            /// assuming the units are the <paramref name="from"/> measurement system.
            /// 
            /// Throws an exception if not yet assigned to a measurement system.</param>
            /// <param name="from">If null, the current measurement system as indicated by the <see cref="UnitsService"/>.</param>
            /// <returns></returns>
            private double ConvertToSI(double dUnit, MeasurementSystem? from = null)
                => this.unitGroup.ConvertToSI(from ?? this.unitsService.MeasurementSystem, dUnit);

            /// <summary>
            /// Converts the given value from SI units to the current measurement unit.
            /// </summary>
            /// <param name="dSI">A value <paramref name="dSI"/>represented in SI units, converted to the units of the
            /// <see cref="UnitGroup"/> in the <paramref name="to"/> measurement system.
            /// 
            /// Throws an exception if not yet assigned to a measurement system.</param>
            /// <param name="to">If null, the current measurement system as indicated by the <see cref="UnitsService"/>.</param>
            /// <returns></returns>
            private double ConvertToUnit(double dSI, MeasurementSystem? to = null)
                => this.unitGroup.ConvertToUnit(to ?? this.unitsService.MeasurementSystem, dSI);

            /// <summary>
            /// Gets or sets the value of this object; internally represented with SI values.
            /// </summary>
            public double? NullableValueInSI
            {
                get => this.GetNullableValueInSI_FromNumericUpDown();
                set
                {
                    // Null clears the box directly, without going through SetValueInSI, so
                    // dValueInSI keeps the last SI value.
                    if (value == null)
                        this._numericUpDown.Value = null;
                    else
                        this.ValueInSI = value.Value;
                }
            }

            /// <summary>
            /// Returns value in SI units.
            /// </summary>
            /// <param name="from">The value of the numeric up down in <paramref name="from"/> units,
            /// or null for the current units.</param>
            /// <returns>The value in SI units. Null if <see cref="ZennorioNumericUpDown.Value"/> is null
            /// or the conversion fails.</returns>
            private double? GetNullableValueInSI_FromNumericUpDown(MeasurementSystem? from = null)
            {
                try
                {
                    // The getter reads the box, not dValueInSI. It returns null when the box is
                    // empty or when the conversion throws, for example before a unit group or
                    // service is assigned.
                    var n = this._numericUpDown.Value ?? null as decimal?;
                    return (n != null) ? this.ConvertToSI((double)n.Value, from) : null as double?;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Gets the last parsed number in SI units, or sets the value of the numeric up down from SI units.
            /// </summary>
            public double? ParsedValueInSI
            {
                get => this.GetParsedValueInSI_FromNumericUpDown();
                // This setter goes around SetValueInSI: no clamping, no NaN handling and no
                // dValueInSI update. It needs a unit group and service and throws otherwise.
                set => this._numericUpDown.Value = value != null ? (decimal)this.ConvertToUnit(value.Value) : (decimal?)null;
            }

            /// <summary>
            /// Returns the last parsed number in SI units.
            /// </summary>
            /// <param name="from">The value of the numeric up down in <paramref name="from"/> units,
            /// or null for the current units.</param>
            /// <returns>The value in SI units. Null if no number was parsed or the conversion fails.</returns>
            private double? GetParsedValueInSI_FromNumericUpDown(MeasurementSystem? from = null)
            {
                try
                {
                    // This reads the last snapshot's ParsedNumber, which ValueChanged stores even
                    // when ValidNumber is null, so it may hold a number that the validator
                    // rejected.
                    var n = this.lastValueChange.ParsedNumber ?? null as decimal?;
                    return (n != null) ? this.ConvertToSI((double)n.Value, from) : null as double?;
                }
                catch
                {
                    return null;
                }
            }

            private bool valueWasAssigned;
            public bool ValueSetAtLeastOnce { get => this.valueWasAssigned; }
            #endregion

            #region Number validity

            public void SetValidator(Func<double, bool> isValidValueInSI)
            {
                // Passing null removes any validator that was set earlier.
                if (isValidValueInSI == null)
                {
                    this._numericUpDown.ValueValidator = null;
                    return;
                }

                // The validator is called with the displayed value and converts it to SI first, so
                // callers only ever check SI numbers. It needs a unit group and service to be
                // assigned.
                this._numericUpDown.ValueValidator = valueDisplayed =>
                {
                    double dSI = this.ConvertToSI((double)valueDisplayed);
                    return isValidValueInSI(dSI);
                };
            }

            public void ReValidate() => this._numericUpDown.ValidateCurrentText();

            /// <summary>
            /// True when the box holds a number inside the limits that the validator accepts.
            /// </summary>
            public bool HasValidValue => this._numericUpDown.Value != null;

            #endregion

            #region Layout

            /// <summary>
            /// Gets the numeric-up-down component.
            /// </summary>
            public ZennorioNumericUpDown NumericUpDown => this._numericUpDown;

            /// <summary>
            /// Gets the label component.
            /// </summary>
            public Label Label => this._label;

            public const int DefaultSpacing = 6;
            /// <inheritdoc cref="Control.Size"/>
            public Size NumericSize { get => this._numericUpDown.Size; set => this._numericUpDown.Size = value; }

            /// <summary>
            /// Gets or sets a value indicating whether the label is visible.
            /// </summary>
            public bool ShowUnit
            {
                get => this._label.Visible;
                set => this._label.Visible = value;
            }

            /// <inheritdoc cref="ZennorioNumericUpDown.ButtonsVisible"/>
            public bool ShowButtons
            {
                get => this._numericUpDown.ButtonsVisible;
                set
                {
                    // The box's property is only written when the value actually changes.
                    if (this.ShowButtons != value)
                        this._numericUpDown.ButtonsVisible = value;
                }
            }

            /// <inheritdoc cref="ZennorioNumericUpDown.IsTextBoxReadOnly"/>
            public bool IsTextReadOnly
            {
                get => this._numericUpDown.IsTextBoxReadOnly;
                set
                {
                    if (this.IsTextReadOnly != value)
                        this._numericUpDown.IsTextBoxReadOnly = value;
                }
            }

            /// <inheritdoc cref="ZennorioNumericUpDown.TextAlign"/>
            public HorizontalAlignment NumericTextAlign
            {
                get => this._numericUpDown.TextAlign;
                set => this._numericUpDown.TextAlign = value;
            }

            /// <inheritdoc cref="ZennorioNumericUpDown.ButtonClickClampsToIncrement"/>
            public bool ButtonClickClampsToIncrement
            {
                get => this._numericUpDown.ButtonClickClampsToIncrement;
                set => this._numericUpDown.ButtonClickClampsToIncrement = value;
            }

            /// <inheritdoc cref="Control.Focused"/>
            /// <remarks>
            /// Returns true if either the text box or the label has the focus.
            /// </remarks>
            public bool Focused => this._numericUpDown.Focused || this._label.Focused;

            /// <inheritdoc cref="Control.Enabled"/>
            public bool Enabled
            {
                get => this._numericUpDown.Enabled;
                // Both controls always get the same Enabled state; the getter reads only the box.
                set => this._numericUpDown.Enabled = this._label.Enabled = value;
            }

            /// <inheritdoc cref="Control.Visible"/>
            public bool Visible { get => this._numericUpDown.Visible; set => this._numericUpDown.Visible = this._label.Visible = value; }

            /// <summary>
            /// Adds this instance to the parent and configures the anchor style.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="numericCol">The index of the column the <see cref="NumericUpDown"/> is moving to.</param>
            /// <param name="labelCol">The index of the column the <see cref="Label"/> is moving to.</param>
            public void AddTo(TableLayoutPanel parent, int row, int numericCol, int labelCol, int numericSpan = 1, int labelSpan = 1)
            {
                if (parent == null) throw new ArgumentNullException(nameof(parent));

                this._numericUpDown.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                this._label.Anchor = AnchorStyles.Left | AnchorStyles.Right;

                parent.Controls.Add(this._numericUpDown, numericCol, row);
                // A span of 1 is the table's default, so it is only set when it differs.
                if (numericSpan != 1) parent.SetColumnSpan(this._numericUpDown, numericSpan);

                parent.Controls.Add(this._label, labelCol, row);
                if (labelSpan != 1) parent.SetColumnSpan(this._label, labelSpan);
            }

            /// <summary>
            /// Adds this instance to the parent and configures the anchor style.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="numericCol">The index of the column the <see cref="NumericUpDown"/> is moving to;
            /// the <see cref="Label"/> moves to <code><paramref name="numericCol"/> + 1</code>.</param>
            public void AddTo(TableLayoutPanel parent, int row, int numericCol, int numericSpan = 1, int labelSpan = 1)
                => this.AddTo(parent, row, numericCol, numericCol + 1, numericSpan, labelSpan);


            /// <summary>
            /// Same as <see cref="AddTo(TableLayoutPanel, int, int, int, int, int)"/>, using the info from the control's <see cref="Control.Parent"/>.
            /// </summary>
            /// <param name="control"></param>
            public void AddNextTo(Control control, int numericSpan = 1, int labelSpan = 1)
            {
                if (control == null) throw new ArgumentNullException(nameof(control));

                // The parent must be a TableLayoutPanel; otherwise no cell position exists.
                if (!(control.Parent is TableLayoutPanel parent))
                    throw new ArgumentException("The specified control does not have a TableLayoutPanel as it's parent!");

                // Get control coordinate
                int row = parent.GetRow(control);
                int numericCol = parent.GetColumn(control);
                // The pair goes into the two columns right of the given control, in the same row.
                // Existing occupants of those cells are not checked.
                this.AddTo(parent, row, numericCol + 1, numericCol + 2, numericSpan, labelSpan);
            }

            /// <inheritdoc cref="Control.Margin"/>
            /// <remarks>
            /// <paramref name="spacing"/> is split down the middle to figure out how to divide up the space between the label and numeric up down.
            /// For example, if spacing is 5, then 2 will be used for the right side of the <see cref="NumericUpDown"/> and
            /// 3 will be used for the left side of the <see cref="Label"/>.
            /// </remarks>
            public void SetMargin(Padding margin, int spacing = DefaultSpacing)
                => this.SetMargin(margin.Left, margin.Top, margin.Right, margin.Bottom, spacing);

            /// <inheritdoc cref="Control.Margin"/>
            /// <remarks>
            /// <paramref name="spacing"/> is split down the middle to figure out how to divide up the space between the label and numeric up down.
            /// For example, if spacing is 5, then 2 will be used for the right side of the <see cref="NumericUpDown"/> and
            /// 3 will be used for the left side of the <see cref="Label"/>.
            /// </remarks>
            public void SetMargin(int? left = null, int? top = null, int? right = null, int? bottom = null, int spacing = DefaultSpacing)
            {
                // The spacing is split between the two controls, with the odd pixel going to the
                // label. For example, 7 gives the box's right margin 3 and the label's left margin
                // 4.
                int rightLeftSpecific = spacing / 2,
                    leftRightSpecific = spacing - rightLeftSpecific;

                // The right argument is only applied to the label and left only to the box, since
                // those are the outer edges of the pair.
                this._numericUpDown.Margin = With(this._numericUpDown.Margin, left, top, rightLeftSpecific, bottom);
                this._label.Margin = With(this._label.Margin, leftRightSpecific, top, right, bottom);
            }

            /// <inheritdoc cref="Control.Margin"/>
            public void SetLayout(int? labelWidth = null, int spacing = DefaultSpacing)
            {
                if (labelWidth == null) this._label.AutoSize = true;
                else
                {
                    this._label.AutoSize = false;
                    this._label.Width = labelWidth.Value;
                }
                var rightLeftSpecific = spacing;

                // SetLayout passes only the spacing, so it keeps the existing outer margins.
                this.SetMargin(spacing: rightLeftSpecific);
            }

            /// <summary>
            /// Returns a copy of <paramref name="padding"/> with new values set from the arguments (if passed).
            /// </summary>
            /// <param name="padding"></param>
            /// <param name="left"></param>
            /// <param name="top"></param>
            /// <param name="right"></param>
            /// <param name="bottom"></param>
            /// <returns></returns>
            internal static Padding With(in Padding padding, int? left = null, int? top = null, int? right = null, int? bottom = null)
                => new Padding(left ?? padding.Left,
                               top ?? padding.Top,
                               right ?? padding.Right,
                               bottom ?? padding.Bottom);

            /// <inheritdoc cref="Control.MinimumSize"/>
            public void SetMinimumSize(int numericWidth = default, int labelWidth = default, int height = default)
            {
                // A default of 0 for any size part means no minimum in that dimension.
                this._numericUpDown.MinimumSize = new Size(numericWidth, height);
                this._label.MinimumSize = new Size(labelWidth, height);
            }

            /// <inheritdoc cref="ZennorioNumericUpDown.SelectAllText"/>
            public void SelectAllText() => this._numericUpDown.SelectAllText();

            #endregion

            #region Events

            private void RaiseLostFocus() => this.LostFocus?.Invoke(this, EventArgs.Empty);

            public event EventHandler ValueChanged;
            public event EventHandler NullableValueChanged;
            public event EventHandler LostFocus;
            
            public event EventHandler<TextChangedEventArgs> TextChanged;
            public event EventHandler BasicTextChanged;
            private readonly object disposalLock = new object();

            /// <summary>
            /// Represents changes made to the underlying text
            /// </summary>
            public class TextChangedEventArgs : EventArgs
            {
                internal TextChangedEventArgs(string text) => this.Text = text;

                /// <summary>
                /// The text value
                /// </summary>
                public string Text { get; }
            }

            private ZennorioNumericUpDown.ValueSnapshot lastValueChange;

            /// <summary>
            /// Releases any event handlers where the instance is the sender or the receiver.
            /// </summary>
            private void ClearEventHandlers()
            {
                this.ValueChanged = null;
                this.NullableValueChanged = null;
                this.LostFocus = null;

                this.TextChanged = null;
                this.BasicTextChanged = null;
            }

            private void numericUpDown_ValueChanged(ZennorioNumericUpDown sender, ZennorioNumericUpDown.ValueSnapshot oldValue, ZennorioNumericUpDown.ValueSnapshot newValue)
            {
                // The snapshot is stored before anything else, so ParsedValueInSI and the
                // measurement-system refresh see the latest text even if a handler below throws.
                this.lastValueChange = newValue;

                // Only a valid, convertible number updates the SI value. Text that is invalid or
                // empty still raises NullableValueChanged and the text events, but not
                // ValueChanged.
                if (newValue.ValidNumber != null && this.CanConvert())
                {
                    var initialValueInSI = this.dValueInSI;

                    var valueInSI = this.ConvertToSI((double)newValue.ValidNumber.Value);
                    // If the typed value lies outside the limits, clamping can make the stored
                    // value differ from the value the box shows.
                    this.SetValueInSI(valueInSI, false);

                    // This compares the old stored value with the unclamped converted value, so
                    // ValueChanged is raised only when the typed number differs in SI.
                    if (initialValueInSI != valueInSI)
                        this.ValueChanged?.Invoke(this, EventArgs.Empty);

                }

                this.NullableValueChanged?.Invoke(this, EventArgs.Empty);

                var textChangedArgs = new TextChangedEventArgs(newValue.Text);
                this.TextChanged?.Invoke(this, textChangedArgs);
                this.BasicTextChanged?.Invoke(this, textChangedArgs);
            }

            private void numericUpDown_TotalFocusLost(object sender, EventArgs e)
            {
                // An empty box is refilled on focus loss only when units are set, a value was
                // assigned at least once and OverwriteTextBoxOnFocusLoss is true; otherwise it
                // stays empty.
                if(_numericUpDown.Value==null && this.CanConvert())
                {
                    if(this.valueWasAssigned && this.OverwriteTextBoxOnFocusLoss)
                        this._numericUpDown.Value = (decimal)this.ConvertToUnit(this.dValueInSI);
                }
                // LostFocus is raised in every case, after any refill, so its handlers see the
                // final text.
                this.RaiseLostFocus();
            }

            #endregion

            #endregion
        }

        #endregion

        #endregion
    }
}
