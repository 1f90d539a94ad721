/*
 * Dialog for editing a minimum line velocity in metres per second through a unit-aware numeric box
 * limited to 1 to 10000 in SI. SetupTranslation must be called before showing it: it fills the
 * texts from translation catalogs and gives the numeric box its units service and
 * metres-per-second group. Callers read and write MinRawLineVelocityInMps; OK is enabled only
 * while the box holds a valid value, Enter and Escape act as OK and Cancel, and Reset to default
 * puts back 500. Disposing clears the translation entries.
 */
using System;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;
using Zennorio.Model.Units;
using Velocity = Zennorio.Model.Units.Velocity;


namespace Zennorio.Gui
{
	public class TomogramOptionsForm : Form
	{
		#region Designer Controls
		private Button OK_Button;
		private Button Cancel_Button;
		private TableLayoutPanel OkCancel_TableLayoutPanel;
		private TableLayoutPanel tableLayoutPanel;
		private ContextHelpControl ContextHelp_MinLineVelocity;
		private Label MinLineVelocity_Label;
		private Button ResetToDefault_Button;
		private MeasurementUnitNumeric MinLineVelocity_NumericUpDown;
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Held from SetupTranslation until UnloadTranslations clears them on dispose.
		/// </summary>
		private ITranslator translator = null;
		private EntryGroup formEntries = null;
		private EntryGroup commonEntries = null;

		#region Construction/Destructions
		public TomogramOptionsForm()
		{
			InitializeComponent();
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Selects the whole number and focuses the box so typing replaces the value right away.
		/// </summary>
		private void TomogramOptionsForm_Load(object sender, EventArgs e)
		{
			MinLineVelocity_NumericUpDown.SelectAllText();
			ActiveControl = MinLineVelocity_NumericUpDown;
		}

		#endregion
		#region Translation + Unit converting
		/// <param name="translator">The translation service used.</param>
		/// <param name="unitsService">The unit conversion service used.</param>
		public void SetupTranslation(ITranslator translator, IUnitsService unitsService)
		{
			this.translator = translator ?? throw new ArgumentNullException("translator");

			// Load common translations
			this.commonEntries = new EntryGroup(translator.GetCatalog("Common"));
			commonEntries.Add(new ControlEntry(OK_Button, "OK"));
			commonEntries.Add(new ControlEntry(Cancel_Button, "Cancel"));

			// Setup form translations
			ICatalog catalog = translator.GetCatalog("TomogramOptionsForm");
			Text = catalog.GetTextWithFallback("WindowTitle", translator.Language);

			this.formEntries = new EntryGroup(catalog);
			formEntries.Add(new ControlEntry(MinLineVelocity_Label));

			// The reset button reuses the text of the application options form's own reset button.
			var globalCatalog = this.translator.GetCatalog("AppOptionsForm");
			ResetToDefault_Button.Text = globalCatalog.GetTextWithFallback("ResetToDefault_Button", this.translator.Language);

			// The box needs both the service and a group before it can convert; the group is fixed
			// to metres per second only.
			this.MinLineVelocity_NumericUpDown.UnitsService = unitsService ?? throw new ArgumentNullException("unitsService");
			this.MinLineVelocity_NumericUpDown.UnitGroup = Velocity.MpsOnlyGroup.Default;
		}

		/// <summary>
		/// Releases the translation entries and the translator.
		/// </summary>
		private void UnloadTranslations()
		{
			if (commonEntries != null) { commonEntries.Clear(); commonEntries = null; }
			if (formEntries != null) { formEntries.Clear(); formEntries = null; }
			translator = null;
		}
		#endregion

		/// <summary>
		/// Gets or sets the MinRawLineVelocityInMps value represented by a <see cref="NumericUpDown"/>
		/// taking the current <see cref="UnitConversion"/> into account.
		/// </summary>
		public double MinRawLineVelocityInMps
		{
			get
			{
				// Reads the SI value and converts it back through the metres-per-second group in
				// the metric system.
				double dMps = MinLineVelocity_NumericUpDown.ValueInSI;
				return Velocity.MpsOnlyGroup.Default.ConvertToUnit(MeasurementSystem.Metric, dMps);
			}

			set
			{
				double dMps = Velocity.MpsOnlyGroup.Default.ConvertToSI(MeasurementSystem.Metric, value);
				// The SI value is rounded to a whole number before it is stored, so 499.6 becomes
				// 500.
				MinLineVelocity_NumericUpDown.ValueInSI = (int)Math.Round(dMps);
			}
		}

		/// <summary>
		/// Handles the KeyDown event of the MinLineVelocity_NumericUpDown control.
		/// <para/>
		/// Performs an Ok-Click, if enabled, on a "return" key.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
		private void MinLineVelocity_NumericUpDown_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
			{
				// Enter only confirms while OK is enabled, so an invalid entry cannot be accepted
				// from the keyboard.
				if (OK_Button.Enabled)
					OK_Button.PerformClick();
			}
			if (e.KeyCode == Keys.Escape)
				Cancel_Button.PerformClick();
		}

		/// <summary>
		/// Handles the Click event of the ResetToDefault_Button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ResetToDefault_Button_Click(object sender, EventArgs e)
		{
			// Goes through the property, so the same conversion and rounding apply as for a
			// caller's value.
			MinRawLineVelocityInMps = 500.0;
		}

		/// <summary>
		/// Handles the NullableValueChanged event of the MinLineVelocity_NumericUpDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void MinLineVelocity_NumericUpDown_NullableValueChanged(object sender, EventArgs e)
		{
			// Keeps OK in step with the box's validity on every value change.
			OK_Button.Enabled = MinLineVelocity_NumericUpDown.HasValidValue;
		}

		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clears the entry groups before the designer components are disposed.
				UnloadTranslations();
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			OK_Button = new Button();
			Cancel_Button = new Button();
			OkCancel_TableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel = new TableLayoutPanel();
			MinLineVelocity_Label = new Label();
			ContextHelp_MinLineVelocity = new Zennorio.Gui.ContextHelpControl();
			ResetToDefault_Button = new Button();
			MinLineVelocity_NumericUpDown = new Zennorio.Gui.MeasurementUnitNumeric();
			OkCancel_TableLayoutPanel.SuspendLayout();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// OK_Button
			// 
			OK_Button.Anchor = AnchorStyles.Right;
			OK_Button.AutoSize = true;
			OK_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			OK_Button.DialogResult = DialogResult.OK;
			OK_Button.Location = new System.Drawing.Point(3, 3);
			OK_Button.Name = "OK_Button";
			OK_Button.Padding = new Padding(10, 3, 10, 3);
			OK_Button.Size = new System.Drawing.Size(52, 29);
			OK_Button.TabIndex = 0;
			OK_Button.Text = "OK";
			OK_Button.UseVisualStyleBackColor = true;
			// 
			// Cancel_Button
			// 
			Cancel_Button.Anchor = AnchorStyles.Right;
			Cancel_Button.AutoSize = true;
			Cancel_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Cancel_Button.DialogResult = DialogResult.Cancel;
			Cancel_Button.Location = new System.Drawing.Point(61, 3);
			Cancel_Button.Name = "Cancel_Button";
			Cancel_Button.Padding = new Padding(10, 3, 10, 3);
			Cancel_Button.Size = new System.Drawing.Size(70, 29);
			Cancel_Button.TabIndex = 1;
			Cancel_Button.Text = "Cancel";
			Cancel_Button.UseVisualStyleBackColor = true;
			// 
			// OkCancel_TableLayoutPanel
			// 
			OkCancel_TableLayoutPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			OkCancel_TableLayoutPanel.AutoSize = true;
			OkCancel_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			OkCancel_TableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.SetColumnSpan(OkCancel_TableLayoutPanel, 3);
			OkCancel_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			OkCancel_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			OkCancel_TableLayoutPanel.Controls.Add(OK_Button, 0, 0);
			OkCancel_TableLayoutPanel.Controls.Add(Cancel_Button, 1, 0);
			OkCancel_TableLayoutPanel.Location = new System.Drawing.Point(181, 90);
			OkCancel_TableLayoutPanel.Margin = new Padding(0, 20, 0, 0);
			OkCancel_TableLayoutPanel.Name = "OkCancel_TableLayoutPanel";
			OkCancel_TableLayoutPanel.RowCount = 1;
			OkCancel_TableLayoutPanel.RowStyles.Add(new RowStyle());
			OkCancel_TableLayoutPanel.Size = new System.Drawing.Size(134, 35);
			OkCancel_TableLayoutPanel.TabIndex = 2;
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel.ColumnCount = 3;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.Controls.Add(MinLineVelocity_Label, 0, 0);
			tableLayoutPanel.Controls.Add(OkCancel_TableLayoutPanel, 0, 2);
			tableLayoutPanel.Controls.Add(ContextHelp_MinLineVelocity, 2, 0);
			tableLayoutPanel.Controls.Add(ResetToDefault_Button, 0, 1);
			tableLayoutPanel.Controls.Add(MinLineVelocity_NumericUpDown, 1, 0);
			tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 3;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.Size = new System.Drawing.Size(315, 125);
			tableLayoutPanel.TabIndex = 3;
			// 
			// MinLineVelocity_Label
			// 
			MinLineVelocity_Label.Anchor = AnchorStyles.Left;
			MinLineVelocity_Label.AutoSize = true;
			MinLineVelocity_Label.Location = new System.Drawing.Point(3, 6);
			MinLineVelocity_Label.Name = "MinLineVelocity_Label";
			MinLineVelocity_Label.Size = new System.Drawing.Size(119, 13);
			MinLineVelocity_Label.TabIndex = 6;
			MinLineVelocity_Label.Text = "Min. Live velocity (m/s):";
			MinLineVelocity_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ContextHelp_MinLineVelocity
			// 
			ContextHelp_MinLineVelocity.Anchor = AnchorStyles.Right;
			ContextHelp_MinLineVelocity.AutoSize = true;
			ContextHelp_MinLineVelocity.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			ContextHelp_MinLineVelocity.BackColor = System.Drawing.Color.Red;
			ContextHelp_MinLineVelocity.HelpText = "";
			ContextHelp_MinLineVelocity.HelpTitle = "";
			ContextHelp_MinLineVelocity.Location = new System.Drawing.Point(296, 5);
			ContextHelp_MinLineVelocity.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
			ContextHelp_MinLineVelocity.Name = "ContextHelp_MinLineVelocity";
			ContextHelp_MinLineVelocity.Size = new System.Drawing.Size(16, 16);
			ContextHelp_MinLineVelocity.TabIndex = 4;
			ContextHelp_MinLineVelocity.TabStop = false;
			// 
			// ResetToDefault_Button
			// 
			ResetToDefault_Button.Anchor = AnchorStyles.Right;
			ResetToDefault_Button.AutoSize = true;
			ResetToDefault_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel.SetColumnSpan(ResetToDefault_Button, 3);
			ResetToDefault_Button.Location = new System.Drawing.Point(200, 36);
			ResetToDefault_Button.Margin = new Padding(3, 10, 3, 3);
			ResetToDefault_Button.Name = "ResetToDefault_Button";
			ResetToDefault_Button.Padding = new Padding(10, 3, 10, 3);
			ResetToDefault_Button.Size = new System.Drawing.Size(112, 29);
			ResetToDefault_Button.TabIndex = 7;
			ResetToDefault_Button.Text = "Reset to default";
			ResetToDefault_Button.UseVisualStyleBackColor = true;
			ResetToDefault_Button.Click += ResetToDefault_Button_Click;
			// 
			// MinLineVelocity_NumericUpDown
			// 
			MinLineVelocity_NumericUpDown.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			MinLineVelocity_NumericUpDown.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			MinLineVelocity_NumericUpDown.Location = new System.Drawing.Point(128, 3);
			MinLineVelocity_NumericUpDown.MaximumInSI = 10000D;
			MinLineVelocity_NumericUpDown.MinimumInSI = 1D;
			MinLineVelocity_NumericUpDown.Name = "MinLineVelocity_NumericUpDown";
			MinLineVelocity_NumericUpDown.NumericSize = new System.Drawing.Size(127, 20);
			MinLineVelocity_NumericUpDown.Size = new System.Drawing.Size(162, 20);
			MinLineVelocity_NumericUpDown.TabIndex = 8;
			MinLineVelocity_NumericUpDown.ValueInSI = 500D;
			MinLineVelocity_NumericUpDown.NullableValueChanged += MinLineVelocity_NumericUpDown_NullableValueChanged;
			MinLineVelocity_NumericUpDown.KeyDown += MinLineVelocity_NumericUpDown_KeyDown;
			// 
			// TomogramOptionsForm
			// 
			AcceptButton = OK_Button;
			AutoScaleMode = AutoScaleMode.None;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			CancelButton = Cancel_Button;
			ClientSize = new System.Drawing.Size(339, 149);
			Controls.Add(tableLayoutPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "TomogramOptionsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Options";
			Load += TomogramOptionsForm_Load;
			OkCancel_TableLayoutPanel.ResumeLayout(false);
			OkCancel_TableLayoutPanel.PerformLayout();
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}
}
