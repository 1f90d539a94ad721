using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Units;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
  public class MeasurementUnitLabel : UserControl
  {
    #region Fields
    IUnitsService   unitsService;
    IUnitMagnitudeGroup unitGroup;
    int       decimalPlaces;
    string        fixedUnit;
    string        fixedValue;
    double        valueInSI;
    #endregion

    public const int DefaultSpacing = 6;

    #region MeasurementUnitLabel Constructors
    /// <summary>
    /// This clears the designer's "units" text to FixedUnit, which is still null here, so no
    /// placeholder unit shows before a service and group are assigned.
    /// </summary>
    public MeasurementUnitLabel()
    {
      this.InitializeComponent();
      this.UpdateUnitText();

      this.AutoSize  = true;
    }
    #endregion

    #region MeasurementUnitLabel Methods
    bool CanConvert()
    {
      return this.unitsService != null && this.unitGroup != null;
    }

    double ConvertToSI(double dUnit)
    {
      return this.unitGroup.ConvertToSI(this.unitsService.MeasurementSystem, dUnit);
    }

    double ConvertToUnit(double dSI)
    {
      return this.unitGroup.ConvertToUnit(this.unitsService.MeasurementSystem, dSI);
    }

    void OnMeasurementSystemChanged(object sender, EventArgs e)
    {
      // Only a full service and group pair can produce converted text. Until then the fixed or raw
      // text stays in place.
      if (this.CanConvert())
      {
        this.UpdateNumberText();
        this.UpdateUnitText();
      }
    }

    void OnDispose(bool bDisposing)
    {
      // Unsubscribing keeps the service's event from holding a reference to a disposed control.
      if (this.unitsService != null)
        this.unitsService.MeasurementSystemChanged -= this.OnMeasurementSystemChanged;

      this.unitGroup   = null;
      this.unitsService = null;
    }

    void UpdateNumberText()
    {
      var numberCulture = WinFormsUtils.NumberCulture;

      // DecimalPlaces 2 gives "0.##", so 3.14159 shows as "3.14" and 2.5 as "2.5", with no
      // trailing zeros. A value of 0 gives "0", which rounds to a whole number.
      string fmt = this.DecimalPlaces == 0 ? "0" : $"0.{new string('#', this.decimalPlaces)}";

      string sText;

      // Order of precedence: the converted value when both service and group are set, then
      // non-blank FixedValue text, then the raw SI value.
      if (this.UnitsService != null && this.UnitGroup != null)
        sText = this.UnitGroup?.ConvertToUnit(this.UnitsService.MeasurementSystem, this.valueInSI).ToString(fmt, numberCulture);
      else if (!string.IsNullOrWhiteSpace(this.FixedValue))
        sText = this.FixedValue;
      else
        sText = this.valueInSI.ToString(fmt, numberCulture);

      this.numberLabel.Text = sText;
    }

    void UpdateUnitText()
    {
      // FixedUnit is used when there is no service or when the service returns null for the
      // symbol.
      string sText = this.UnitsService?.GetSymbol(this.UnitGroup) ?? this.FixedUnit;

      this.unitLabel.Text = sText;
    }
    #endregion

    /// <summary>
    ///   Gets / Sets whether the control and its layout panel size themselves automatically.
    /// </summary>
    [DefaultValue(true)]
    public override bool AutoSize
    {
      get
      {
        return base.AutoSize;
      }
      set
      {
        base.AutoSize = value;

        // The inner panel follows the same setting so the control can grow and shrink with its
        // content.
        this.tableLayoutPanel.AutoSize = value;
      }
    }

    /// <summary>
    ///   Gets / Sets the maximum size.
    /// </summary>
    /// <remarks>
    ///   Setting a value limits the width of the unit label to the width of the first column.
    /// </remarks>
    public override System.Drawing.Size MaximumSize
    {
      get
      {
        return ( base.MaximumSize );
      }
      set
      {
        // Zero width must be returned for autosize / autofit to work. Size is Empty when ( new Size(0,0) ) is passed in.
        if (value == System.Drawing.Size.Empty)
        {
          // Size.Empty removes the unit label's width cap.
          unitLabel.MaximumSize = value;

          return; // Exit.
        }

        // The unit label is capped at the first column's width less the panel's left padding.
        // Height 0 leaves its height unlimited. The getter keeps returning the base value, which
        // this setter does not change.
        var width = this.tableLayoutPanel.GetColumnWidths()[0] - this.tableLayoutPanel.Padding.Left;

        this.unitLabel.MaximumSize = new System.Drawing.Size(width, 0);
      }
    }

    #region MeasurementUnitLabel Properties
    /// <summary>
    ///   Gets / Sets the number of decimal places.
    /// </summary>
    /// <value>
    ///   An int that represents the number of decimal places displayed.
    /// </value>
    [Browsable(true)]
    [Category("Data")]
    [Description("The number of decimal places being displayed.")]
    [DefaultValue(0)]
    public int DecimalPlaces
    {
      get
      {
        return (this.decimalPlaces);
      }
      set
      {
        // An unchanged value skips reformatting.
        if (this.decimalPlaces == value)
          return;

        this.decimalPlaces = value;
        this.UpdateNumberText();
      }
    }

    /// <summary>
    ///   Gets / Sets the value in SI units.
    /// </summary>
    /// <value>
    ///   A double that represents the value in SI units.
    /// </value>
    [Browsable(true)]
    [Category("Appearance")]
    [Description("The value assigned in SI units.")]
    [DefaultValue(0.0)]
    public double ValueInSI
    {
      get
      {
        return (this.valueInSI);
      }
      set
      {
        double old = this.valueInSI;
        double val = value;

        // NaN is stored and shown as 0 instead of being passed to the conversion or the formatter.
        if (double.IsNaN(val))
          val = 0.0;

        if ( this.CanConvert() )
        {
          try
          {
            // The converted result is thrown away. The call only checks that the value converts
            // without throwing before it is stored as the SI value.
            this.ConvertToUnit(val);

            this.valueInSI = val;
            this.UpdateNumberText();
          }
          catch
          {
            try
            {
              double dOutVal = old;

              this.valueInSI = (dOutVal);
              this.UpdateNumberText();
            }
            catch
            {
            }
          }
        }
        else
        {
          try
          {
            this.valueInSI = val;
            this.UpdateNumberText();
          }
          catch
          {
            try
            {
              this.valueInSI = (old);
              this.UpdateNumberText();
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    ///   Gets / Sets the size of the number label.
    /// </summary>
    /// <value>
    ///   A System.Drawing.Size that represents the size of the number label.
    /// </value>
    [Browsable(true)]
    [Category("Layout")]
    [Description("The height and width of the NumericUpDown control.")]
    public System.Drawing.Size NumericSize
    {
      get
      {
        return this.numberLabel.Size;

      }
      set
      {
        this.numberLabel.Size = value;

        // Keeps the control at least one pixel taller than the number label. A label height of 20
        // makes the control 21 high whenever its height is 20 or less.
        if (Size.Height <= value.Height)
          Size = new System.Drawing.Size(Size.Width, value.Height + 1);
      }
    }

    /// <summary>
    ///   Gets / Sets whether the unit is shown.
    /// </summary>
    /// <value>
    ///   A bool that indicates whether the unit label is visible.
    /// </value>
    [Browsable(true)]
    [Category("Appearance")]
    [Description("Indicates whether the unit of measurement is shown.")]
    [DefaultValue(true)]
    public bool ShowUnit
    {
      get
      {
        return (this.unitLabel.Visible);
      }
      set
      {
        this.unitLabel.Visible = value;

        if (this.unitLabel.Visible)
        {
          // The column count, column style and child placement change together, so the table
          // layout stays consistent with the unit label's visibility.
          this.tableLayoutPanel.ColumnCount = 2;
          if (this.tableLayoutPanel.ColumnStyles.Count < 2)
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
          this.tableLayoutPanel.Controls.Add(this.unitLabel, 1, 0);
        }
        else
        {
          // Hiding removes the second column's style by index when the two-column layout that
          // showing the unit builds is present.
          this.tableLayoutPanel.Controls.Remove(this.unitLabel);
          if (this.tableLayoutPanel.ColumnStyles.Count > 1)
            this.tableLayoutPanel.ColumnStyles.RemoveAt(1);
          this.tableLayoutPanel.ColumnCount = 1;
        }
      }
    }
    #endregion

    /// <summary>
    /// Gets / Sets the unit magnitude group.
    /// </summary>
    /// <value>
    /// An IUnitMagnitudeGroup used to convert and label the value.
    /// </value>
    [Browsable(false)]
    [DefaultValue(null)]
    public IUnitMagnitudeGroup UnitGroup
    {
      get
      {
        return this.unitGroup;
      }
      set
      {
        Ensure.IsNotNull(value, nameof(value));
        // Set-once: a non-null group can be assigned only while none is set, so a control never
        // switches groups.
        Ensure.IsNull(this.unitGroup, "this.unitGroup");

        // Updates the texts immediately if the service was assigned first. Otherwise nothing
        // happens until the service arrives, so the two can be assigned in either order.
        this.unitGroup = value; this.OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Gets / Sets the units service.
    /// </summary>
    /// <value>
    /// An IUnitsService that provides the measurement system.
    /// </value>
    [Browsable(false)]
    [DefaultValue(null)]
    public IUnitsService UnitsService
    {
      get
      {
        return this.unitsService;
      }
      set
      {
        Ensure.IsNotNull(value, nameof(value));
        // Set-once, like UnitGroup, so the handler below is subscribed at most once per control.
        Ensure.IsNull(this.unitsService, "this.unitsService");

        this.unitsService = value;
        this.unitsService.MeasurementSystemChanged += OnMeasurementSystemChanged;

        this.OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
      }
    }

    /// <summary>
    ///   Gets / Sets the fixed unit text.
    /// </summary>
    [Browsable(true)]
    [Category("Appearance")]
    [Description("The unit displayed when UnitsService and UnitGroup are not available.")]
    [DefaultValue(null)]
    public string FixedUnit
    {
      get
      {
        return this.fixedUnit;
      }
      set
      {
        // Ordinal comparison skips the refresh when the same text is assigned again.
        if(string.Equals(fixedUnit, value, StringComparison.Ordinal))
          return;

        this.fixedUnit = value;
        this.UpdateUnitText();
      }
    }

    /// <summary>
    ///   Gets / Sets the fixed value text.
    /// </summary>
    [Browsable(true)]
    [Category("Appearance")]
    [Description("The number displayed when UnitsService and UnitGroup are not available.")]
    [DefaultValue(null)]
    public string FixedValue
    {
      get
      {
        return this.fixedValue;
      }
      set
      {
        if(string.Equals(fixedValue, value, StringComparison.Ordinal))
          return;

        this.fixedValue = value;
        this.UpdateNumberText();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the controls has input focus.
    /// </summary>
    public override bool Focused
    {
      get
      {
        // The control counts as focused when either inner label has focus, as well as when it has
        // focus itself.
        return (this.numberLabel.Focused || this.unitLabel.Focused || base.Focused);
      }
    }

    /// <summary>
    /// Sets the layout of the label.
    /// </summary>
    /// <param name="labelWidth">
    ///   The unit label width. When <c>null</c> the unit label sizes itself automatically.
    ///   Otherwise its automatic sizing is switched off.
    /// </param>
    /// <param name="spacing">
    ///   The space between the number and the unit label.
    /// </param>
    public void SetLayout( int? labelWidth = null, int spacing = DefaultSpacing)
    {
      if (labelWidth == null)
        this.unitLabel.AutoSize = true;
      else
      {
        this.unitLabel.AutoSize = false;
        this.unitLabel.Width = labelWidth.Value;
      }

      // The spacing is split between the two margins. Spacing 7 gives left 3 and right 4: the
      // number label's right margin becomes 3 and the unit label's left margin becomes 4, 7 pixels
      // in total.
      int left = spacing / 2;
      int right = spacing - left;

      this.numberLabel.Margin = With(numberLabel.Margin, right: left);
      this.unitLabel.Margin = With(unitLabel.Margin,     left: right);
    }

    static System.Windows.Forms.Padding With(in System.Windows.Forms.Padding padding, int? left = null, int? right = null)
    {
      // Only the sides passed in are replaced. Top and bottom always keep their current values.
      int l = left ?? padding.Left, t = padding.Top, r = right ?? padding.Right, b = padding.Bottom;

      return new Padding(l, t, r, b);
    }

    /// <summary>
    /// Calls the base refresh and updates the value text.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();

      // Recomputes both texts from the current measurement system, but only once a service and a
      // group are both set.
      this.OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
    }

    #region Component Designer Implementation
    protected override void Dispose(bool disposing)
    {
      this.OnDispose(disposing);

      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.numberLabel = new System.Windows.Forms.Label();
      this.unitLabel = new System.Windows.Forms.Label();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.numberLabel, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.unitLabel, 1, 0);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 1;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(155, 21);
      this.tableLayoutPanel.TabIndex = 0;
      // 
      // numberLabel
      // 
      this.numberLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.numberLabel.AutoSize = true;
      this.numberLabel.Location = new System.Drawing.Point(81, 4);
      this.numberLabel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
      this.numberLabel.Name = "numberLabel";
      this.numberLabel.Size = new System.Drawing.Size(42, 13);
      this.numberLabel.TabIndex = 3;
      this.numberLabel.Text = "number";
      this.numberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // unitLabel
      // 
      this.unitLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.unitLabel.AutoSize = true;
      this.unitLabel.Location = new System.Drawing.Point(126, 4);
      this.unitLabel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
      this.unitLabel.Name = "unitLabel";
      this.unitLabel.Size = new System.Drawing.Size(29, 13);
      this.unitLabel.TabIndex = 2;
      this.unitLabel.Text = "units";
      this.unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // MeasurementUnitLabel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "MeasurementUnitLabel";
      this.Size = new System.Drawing.Size(155, 21);
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    #region Component Designer Fields
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.Label unitLabel;
    private System.Windows.Forms.Label numberLabel;
    #endregion
  }
}
