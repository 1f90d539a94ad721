/*
 * A modal dialog that computes a tree crown's area as width × height × a shape factor: π/4 for an
 * ellipse, 1/2 for a triangle, 1 for a rectangle, or a factor the user enters. Width and height
 * are kept in metres by measurement numerics bound to the units service. Any change to either
 * numeric, the factor field or a shape radio button runs Recalculate. Recalculate stores the area
 * in square metres, shows it in the user's unit system, and enables OK only when the area is
 * nonzero. Callers set the inputs through the public properties, show the dialog, and read
 * CalculatedAreaInSquareMetre after OK.
 */
using System;
using System.Windows.Forms;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;
using Zennorio.F3DModel.Evaluation;
using Zennorio.ArborSonic3D.Utils.Info;
using Length = Zennorio.Model.Units.Length;
using Area = Zennorio.Model.Units.Area;

namespace Zennorio.Evaluation
{
	public partial class CrownAreaCalculatorForm : Form, ITranslatable
	{
		/// <summary>
		/// Starts true to match the designer, where the custom row is visible; the setter resizes
		/// only on a real change.
		/// </summary>
		private bool isCustomFactorEnabled = true;
		/// <summary>
		/// Stays null until SetupTranslation runs and again after TeardownTranslation.
		/// </summary>
		private EntryGroup entries;


		private IUnitsService units_srv;


		public CrownAreaCalculatorForm(IUnitsService units_service)
		{
			InitializeComponent();

			// Mono's auto-sized form leaves the bottom-anchored OK and Cancel row out of its size,
			// so that row covers the last rows of the table; the form grows to put it below them.
			Load += delegate
			{
				var overlap = Math.Max(0, tableLayoutPanelTop.Bottom - tableLayoutPanelOkCancel.Top);
				// GrowAndShrink would size the form back to its preferred size, so GrowOnly keeps
				// the added height.
				AutoSizeMode = AutoSizeMode.GrowOnly;
				Height += overlap;
				tableLayoutPanelOkCancel.Top += overlap;
			};

			units_srv = units_service;

			// setup measurements
			Width_MUNumeric.UnitGroup = Length.MetreFootGroup.Default;
			Width_MUNumeric.UnitsService = units_srv;

			Height_MUNumeric.UnitGroup = Length.MetreFootGroup.Default;
			Height_MUNumeric.UnitsService = units_srv;

			// default to ellipse
			EllipseFactor_RadioButton.Checked = true;

			// calculate initial state
			Recalculate();
		}

		public bool IsCustomFactorEnabled
        {
			get { return isCustomFactorEnabled; }
            set
            {
				// Returning early on an unchanged value keeps the height delta from being applied
				// twice in the same direction.
				if (IsCustomFactorEnabled != value)
				{
					this.isCustomFactorEnabled = value;
				
					this.CustomFactor_RadioButton.Enabled = value;
					this.CustomFactor_RadioButton.Visible = value;
					this.Factor_NumericUpDown.Enabled = value;
					this.Factor_NumericUpDown.Visible = value;

					// Hiding the custom row while it is selected would leave a hidden choice
					// active, so the selection falls back to Ellipse.
					if (!this.isCustomFactorEnabled && this.CrownShape == CalculatorCrownShape.Custom)
						this.CrownShape = CalculatorCrownShape.Ellipse;

					int add_remove = value ? 1 : -1;
					// Uses the taller of the two controls in the row. With the designer sizes, the
					// radio is 17 + 6 = 23 and the numeric is 20 + 6 = 26, so the form changes by
					// ±26 px.
					int delta = add_remove * System.Math.Max(
						this.CustomFactor_RadioButton.Height + this.CustomFactor_RadioButton.Margin.Vertical,
						this.Factor_NumericUpDown.Height + this.Factor_NumericUpDown.Margin.Vertical);
					
					// With autosize on, we'd seriously mess the whole layout up if we called the self.Height property directly.
					AutoSize = false; 
					Height += delta;
					AutoSize = true;
				}
            }
        }

		/// <summary>
		/// The private setter keeps outside code from resizing the dialog while internal code can
		/// still change base.Height.
		/// </summary>
		public new int Height
		{
			get { return base.Height; }
			private set { base.Height = value; }
		}

		public void SetupTranslation(ITranslator translator)
		{
			// Only the fixed captions are registered; label1–label3 and AreaValue_Label are left
			// out, and Recalculate rewrites the area text.
			entries = new EntryGroup(translator.GetCatalog("CrownAreaCalculatorForm"));

			entries.Add(new ControlEntry(this));
			entries.Add(new ControlEntry(CrownWidth_Label));
			entries.Add(new ControlEntry(CrownHeight_Label));
			entries.Add(new ControlEntry(EllipseFactor_RadioButton));
			entries.Add(new ControlEntry(TriangleFactor_RadioButton));
			entries.Add(new ControlEntry(RectangleFactor_RadioButton));
			entries.Add(new ControlEntry(CustomFactor_RadioButton));
			entries.Add(new ControlEntry(Area_Label));

			entries.Add(new ControlEntry(Ok_Button));
			entries.Add(new ControlEntry(Cancel_Button));
		}

		public void TeardownTranslation()
		{
			// A second call, or a call before setup, does nothing.
			if (entries != null)
			{
				entries.Clear();
				entries = null;
			}
		}

		public double? WidthInMetres
		{
			// Null when the field is empty; the value is in metres whatever unit is displayed.
			get { return Width_MUNumeric.NullableValueInSI; }
			set { Width_MUNumeric.NullableValueInSI = value; }
		}

		public double? HeightInMetres
		{
			get { return Height_MUNumeric.NullableValueInSI; }
			set { Height_MUNumeric.NullableValueInSI = value; }
		}


		public CalculatorCrownShape CrownShape
		{
			get
			{
				// When no radio button is checked, the getter reports Custom.
				if (EllipseFactor_RadioButton.Checked)
					return CalculatorCrownShape.Ellipse;
				else if (TriangleFactor_RadioButton.Checked)
					return CalculatorCrownShape.Triangle;
				else if (RectangleFactor_RadioButton.Checked)
					return CalculatorCrownShape.Rectangle;
				else
					return CalculatorCrownShape.Custom;
			}
			set
			{
				switch (value)
				{
					case CalculatorCrownShape.Ellipse:
						EllipseFactor_RadioButton.Checked = true;
						break;

					case CalculatorCrownShape.Triangle:
						TriangleFactor_RadioButton.Checked = true;
						break;

					case CalculatorCrownShape.Rectangle:
						RectangleFactor_RadioButton.Checked = true;
						break;

					case CalculatorCrownShape.Custom:
						// Custom falls back to Ellipse while the custom row is disabled.
						if (IsCustomFactorEnabled)
							CustomFactor_RadioButton.Checked = true;
						else
							EllipseFactor_RadioButton.Checked = true;
						break;

					default:
						throw CallInfo.DecorateException(new NotSupportedException(string.Format("Unknown value '{0}'", value.ToString())));
				}
			}
		}


		public double CustomFactor
		{
			get
			{
				decimal? value = Factor_NumericUpDown.Value;
				// An empty factor field has no value to return, so this throws.
				if(value == null)
					throw new InvalidOperationException();
				return (double)value.Value;
			}
			set
			{
				Factor_NumericUpDown.Value = (decimal)value;
			}
		}


		private double _area = 0;
		public double CalculatedAreaInSquareMetre
		{
			get { return _area; }
		}

		private void Recalculate()
		{
			// Resets first so incomplete input leaves the area at 0, which disables OK.
			_area = 0;

			double? width = Width_MUNumeric.NullableValueInSI;
			double? height = Height_MUNumeric.NullableValueInSI;
			double? customfactor = (double?)Factor_NumericUpDown.Value;
			
			// A factor is required only when Custom is selected; Rectangle keeps the plain product
			// (factor 1).
			if (width != null && height != null && (!CustomFactor_RadioButton.Checked || customfactor != null))
			{
				_area = (double)width * (double)height;

				if(EllipseFactor_RadioButton.Checked)
					_area *= System.Math.PI / 4.0;
				else if(TriangleFactor_RadioButton.Checked)
					_area *= 0.5;
				else if (CustomFactor_RadioButton.Checked)
					_area *= customfactor.Value;
			}

			// Formats to at most one decimal place: a 4.0 × 3.0 ellipse gives 4 × 3 × π/4 ≈ 9.42
			// and shows as "9.4". The value in square metres is converted to the unit whose symbol
			// the units service reports.
			AreaValue_Label.Text = string.Format("{0:0.#} {1}", Area.SquareMetre_SquareFootGroup.Default.ConvertToUnit(units_srv.MeasurementSystem, _area), units_srv.GetSymbol(Area.SquareMetre_SquareFootGroup.Default));
			// A zero area, from missing input or a zero dimension, keeps the dialog from being
			// accepted.
			Ok_Button.Enabled = (_area != 0);
		}


		private void MeasurementNumericUpDown_NullableValueChanged(object sender, EventArgs e)
		{
			Recalculate();
		}


		private void Factor_NumericUpDown_ValueChanged(ZennorioNumericUpDown s, ZennorioNumericUpDown.ValueSnapshot old, ZennorioNumericUpDown.ValueSnapshot @new)
		{
			Recalculate();
		}

		private void Factor_Changed(object sender, EventArgs e)
		{
			Factor_NumericUpDown.Enabled = CustomFactor_RadioButton.Checked;

			switch(CrownShape)
			{
				case CalculatorCrownShape.Ellipse:
					// Preset shapes write their factor into the field for display; Custom keeps
					// the value the user typed.
					Factor_NumericUpDown.Value = (decimal)(System.Math.PI / 4);
					break;

				case CalculatorCrownShape.Triangle:
					Factor_NumericUpDown.Value = 0.5M;
					break;

				case CalculatorCrownShape.Rectangle:
					Factor_NumericUpDown.Value = 1;
					break;

				case CalculatorCrownShape.Custom:
					break;

			}

			Recalculate();
		}


		
		private void CrownAreaCalculatorForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// KeyPreview sends Return here first. Inside an input it moves focus on like Tab,
				// and suppressing the key stops it from going further.
				if (Width_MUNumeric.Focused || Height_MUNumeric.Focused || Factor_NumericUpDown.Focused)
				{
					SendKeys.Send("{TAB}"); 
					e.Handled = true;
					e.SuppressKeyPress = true; 
				}
				else if (Ok_Button.Enabled)
				{
					// Elsewhere, Return accepts the dialog only when the current input gives a
					// nonzero area.
					Ok_Button.PerformClick();
				}
			}
		}




		private void Ok_Button_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}
		private void Cancel_Button_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Translation entries are released before the designer components are disposed.
				TeardownTranslation();
				
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	}


}
