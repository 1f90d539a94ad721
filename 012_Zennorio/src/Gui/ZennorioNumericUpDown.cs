using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Zennorio.WinForms.Utils
{
	/// <summary>
	/// Numeric box whose value may be empty. Typed text is checked as it changes: a number inside
	/// Minimum..Maximum, with at most MaxDecimalPlaces decimals, that ValueValidator accepts, is
	/// the Value; any other text leaves Value null and is shown on a warning background.
	/// </summary>
	public class ZennorioNumericUpDown : UserControl
	{
		/// <summary>
		/// The state of the box after a change: its text, the number read from it (null when the
		/// text is no number) and the number it stands for (null when the text is not a valid number).
		/// </summary>
		public readonly struct ValueSnapshot
		{
			public ValueSnapshot(string text, decimal? parsedNumber, decimal? validNumber)
			{
				Text = text;
				ParsedNumber = parsedNumber;
				ValidNumber = validNumber;
			}

			public string Text { get; }

			public decimal? ParsedNumber { get; }

			public decimal? ValidNumber { get; }
		}

		private readonly TextBox textBox;
		private readonly Button upButton;
		private readonly Button downButton;
		private readonly TableLayoutPanel buttonPanel;
		private ValueSnapshot current;
		private decimal minimum = 0m;
		private decimal maximum = 100m;
		private int maxDecimalPlaces = 2;
		private int defaultDecimalPlaces = 0;
		private bool buttonsOnRightSide = true;
		private int settingText;

		public ZennorioNumericUpDown()
		{
			textBox = new TextBox { BorderStyle = BorderStyle.FixedSingle, Dock = DockStyle.Fill };
			upButton = new Button { Text = "\u25B2", Dock = DockStyle.Fill, Margin = Padding.Empty, FlatStyle = FlatStyle.System, TabStop = false };
			downButton = new Button { Text = "\u25BC", Dock = DockStyle.Fill, Margin = Padding.Empty, FlatStyle = FlatStyle.System, TabStop = false };
			upButton.Font = downButton.Font = new Font(FontFamily.GenericSansSerif, 4.5f);
			buttonPanel = new TableLayoutPanel { Dock = DockStyle.Right, Width = 16, ColumnCount = 1, RowCount = 2, Margin = Padding.Empty, Padding = Padding.Empty };
			buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			buttonPanel.Controls.Add(upButton, 0, 0);
			buttonPanel.Controls.Add(downButton, 0, 1);

			Controls.Add(textBox);
			Controls.Add(buttonPanel);
			Size = new Size(120, 20);

			textBox.TextChanged += (s, e) => { if (settingText == 0) ValidateCurrentText(); };
			textBox.KeyDown += TextBox_KeyDown;
			textBox.Leave += (s, e) => OnTotalFocusLost();
			upButton.Click += (s, e) => Step(+1);
			downButton.Click += (s, e) => Step(-1);

			SetText(0m);
		}

		#region Events

		/// <summary>
		/// Raised after every change of the text, with the states before and after.
		/// </summary>
		public event Action<ZennorioNumericUpDown, ValueSnapshot, ValueSnapshot> ValueChanged;

		/// <summary>
		/// Raised when the focus leaves the text box.
		/// </summary>
		public event EventHandler TotalFocusLost;

		private void OnTotalFocusLost()
		{
			TotalFocusLost?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Value

		/// <summary>
		/// Extra check of a number that lies in range; null accepts every such number.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<decimal, bool> ValueValidator { get; set; }

		/// <summary>
		/// The valid number shown, or null. Setting a number shows it with DefaultDecimalPlaces
		/// (more if the number needs them, up to MaxDecimalPlaces); setting null empties the box.
		/// </summary>
		public decimal? Value
		{
			get { return current.ValidNumber; }
			set
			{
				if (value.HasValue)
					SetText(value.Value);
				else
					SetTextRaw(string.Empty);
			}
		}

		public decimal Minimum
		{
			get { return minimum; }
			set { minimum = value; if (maximum < value) maximum = value; ValidateCurrentText(); }
		}

		public decimal Maximum
		{
			get { return maximum; }
			set { maximum = value; if (minimum > value) minimum = value; ValidateCurrentText(); }
		}

		[DefaultValue(typeof(decimal), "1")]
		public decimal Increment { get; set; } = 1m;

		public int MaxDecimalPlaces
		{
			get { return maxDecimalPlaces; }
			set { maxDecimalPlaces = Math.Max(0, value); if (defaultDecimalPlaces > maxDecimalPlaces) defaultDecimalPlaces = maxDecimalPlaces; ValidateCurrentText(); }
		}

		public int DefaultDecimalPlaces
		{
			get { return defaultDecimalPlaces; }
			set { defaultDecimalPlaces = Math.Max(0, Math.Min(value, maxDecimalPlaces)); }
		}

		/// <summary>
		/// With this set, the buttons move the value to the next multiple of Increment instead of
		/// adding Increment to it.
		/// </summary>
		public bool ButtonClickClampsToIncrement { get; set; }

		/// <summary>
		/// Checks the current text again, e.g. after a value the validator depends on has changed.
		/// </summary>
		public void ValidateCurrentText()
		{
			var old = current;
			string text = textBox.Text;
			decimal? parsed = ParseNumber(text);
			current = new ValueSnapshot(text, parsed, parsed.HasValue ? Check(parsed.Value) : null);
			textBox.BackColor = current.ValidNumber.HasValue || text.Length == 0 ? SystemColors.Window : Color.MistyRose;
			if (old.Text != current.Text || old.ValidNumber != current.ValidNumber)
				ValueChanged?.Invoke(this, old, current);
		}

		private static decimal? ParseNumber(string text)
		{
			decimal d;
			if (!decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out d))
				return null;
			return d;
		}

		private decimal? Check(decimal d)
		{
			if (d < minimum || d > maximum)
				return null;
			if (DecimalPlacesOf(d) > maxDecimalPlaces)
				return null;
			if (ValueValidator != null && !ValueValidator(d))
				return null;
			return d;
		}

		private static int DecimalPlacesOf(decimal d)
		{
			return (decimal.GetBits(d)[3] >> 16) & 0xFF;
		}

		private void SetText(decimal value)
		{
			int places = Math.Max(defaultDecimalPlaces, Math.Min(DecimalPlacesOf(value), maxDecimalPlaces));
			value = Math.Round(value, places, MidpointRounding.AwayFromZero);
			SetTextRaw(value.ToString("F" + places, CultureInfo.CurrentCulture));
		}

		private void SetTextRaw(string text)
		{
			settingText++;
			try { textBox.Text = text; }
			finally { settingText--; }
			ValidateCurrentText();
		}

		private void Step(int direction)
		{
			if (IsTextBoxReadOnly || !Enabled)
				return;
			decimal start = current.ValidNumber ?? Math.Max(minimum, Math.Min(maximum, 0m));
			decimal next;
			if (ButtonClickClampsToIncrement && Increment != 0m)
			{
				decimal steps = start / Increment;
				decimal rounded = direction > 0 ? Math.Floor(steps) + 1 : Math.Ceiling(steps) - 1;
				next = rounded * Increment;
			}
			else
				next = start + direction * Increment;
			SetText(Math.Max(minimum, Math.Min(maximum, next)));
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up) { Step(+1); e.Handled = true; }
			else if (e.KeyCode == Keys.Down) { Step(-1); e.Handled = true; }
		}

		#endregion

		#region Look

		public bool ButtonsVisible
		{
			get { return buttonPanel.Visible; }
			set { buttonPanel.Visible = value; }
		}

		public bool ButtonsOnRightSide
		{
			get { return buttonsOnRightSide; }
			set { buttonsOnRightSide = value; buttonPanel.Dock = value ? DockStyle.Right : DockStyle.Left; }
		}

		public bool IsTextBoxReadOnly
		{
			get { return textBox.ReadOnly; }
			set { textBox.ReadOnly = value; upButton.Enabled = downButton.Enabled = !value; }
		}

		public HorizontalAlignment TextAlign
		{
			get { return textBox.TextAlign; }
			set { textBox.TextAlign = value; }
		}

		[Browsable(false)]
		public override string Text
		{
			get { return textBox.Text; }
			set { SetTextRaw(value ?? string.Empty); }
		}

		public override bool Focused => base.Focused || textBox.Focused;

		public void SelectAllText()
		{
			textBox.Focus();
			textBox.SelectAll();
		}

		#endregion
	}
}
