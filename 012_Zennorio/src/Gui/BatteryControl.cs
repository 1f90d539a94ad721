/*
 * Shows a battery voltage as text beside one of three battery images picked by charge percentage.
 * Set validates both values, formats the voltage in the translator's language, or the invariant
 * culture before SetupTranslation, and stores them, so a language change can redraw the same
 * reading. The images come from embedded resources in the constructor and are disposed with the
 * control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	public class BatteryControl : UserControl
	{
		ITranslator translator;
		private Image batteryHigh;
		private Image batteryMedium;
		private Image batteryLow;
		private double currentChargeInVolts;
		private int currentPercentage;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private PictureBox pictureBox;
		private Label label;

		public BatteryControl()
		{
			InitializeComponent();
			// The fields are still null here, so each image is always loaded.
			batteryHigh = batteryHigh ?? Image.FromStream(typeof(MainForm).Assembly.GetManifestResourceStream("Zennorio.Images.battery_high.png"));
			batteryMedium = batteryMedium ?? Image.FromStream(typeof(MainForm).Assembly.GetManifestResourceStream("Zennorio.Images.battery_medium.png"));
			batteryLow = batteryLow ?? Image.FromStream(typeof(MainForm).Assembly.GetManifestResourceStream("Zennorio.Images.battery_low.png"));
			// Starts at 0 V and 0 percent, so the low image shows until the first real reading.
			Set(0, 0);
		}

		private void ReleaseImages()
		{
			batteryHigh?.Dispose();
			batteryHigh = null;
			batteryMedium?.Dispose();
			batteryMedium = null;
			batteryLow?.Dispose();
			batteryLow = null;
		}

		public void SetupTranslation(ITranslator translator)
		{
			this.translator = translator ?? throw new ArgumentNullException(nameof(translator));
			// Each call adds another subscription.
			this.translator.LanguageChanged += OnLanguageChanged;
		}

		private void OnLanguageChanged(object sender, EventArgs e)
		{
			Set(currentChargeInVolts, currentPercentage);
		}

		/// <summary>
		/// Throws for NaN, infinite voltage or a percentage outside 0 to 100 before changing the
		/// display, leaving the shown reading as it was. Above 66 is high, 34 to 66 medium, 33 or
		/// less low: 66 shows medium, 67 high. A voltage of 3.74 reads "3.7 V", with the culture's
		/// decimal separator.
		/// </summary>
		public void Set(double chargeInVolts, int percentage)
		{
			if (double.IsNaN(chargeInVolts) || double.IsInfinity(chargeInVolts))
				throw new ArgumentOutOfRangeException(nameof(chargeInVolts), chargeInVolts, $"Invalid {nameof(chargeInVolts)}: {chargeInVolts}!");
			if (percentage < 0 || percentage > 100)
				throw new ArgumentOutOfRangeException(nameof(percentage), percentage, $"Invalid {nameof(percentage)}: {percentage}!");

			label.Text = string.Format(translator?.Language ?? System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} V", chargeInVolts);
			if (percentage > 66)
			{
				pictureBox.Image = batteryHigh;
			}
			else if (percentage > 33)
			{ 
				pictureBox.Image = batteryMedium;
			}
			else 
			{
				pictureBox.Image = batteryLow;
			}

			currentChargeInVolts = chargeInVolts;
			currentPercentage = percentage;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				ReleaseImages();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.label = new System.Windows.Forms.Label();
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.label, 1, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(92, 27);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(29, 27);
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Font = new System.Drawing.Font("Consolas", 10.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label.Location = new System.Drawing.Point(29, 0);
			this.label.Margin = new System.Windows.Forms.Padding(0);
			this.label.Name = "label";
			this.label.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.label.Size = new System.Drawing.Size(63, 27);
			this.label.TabIndex = 1;
			this.label.Text = "label";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// BatteryControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.tableLayoutPanel);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "BatteryControl";
			this.Size = new System.Drawing.Size(92, 27);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
