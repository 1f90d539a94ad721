using System;
using System.Windows.Forms;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
	/// <summary>
	/// Dialog for typing the tilt direction of the tree as an azimuth (0° north, clockwise). The
	/// caller reads and writes it in the old degree format; an empty box gives null.
	/// </summary>
	internal class ManualTiltDirectionForm : Form
	{
		private readonly Label direction_Label;
		private readonly ZennorioNumericUpDown direction_NumericUpDown;
		private readonly Label degree_Label;
		private readonly Button ok_Button;
		private readonly Button cancel_Button;
		private EntryGroup entries;

		public ManualTiltDirectionForm()
		{
			var table = DialogLayout.Begin(this, "ManualTiltDirectionForm", "Tilt direction", 3);
			direction_Label = new Label { Name = "TiltDirection_Label", Text = "Tilt direction (azimuth):", AutoSize = true, Anchor = AnchorStyles.Left };
			direction_NumericUpDown = new ZennorioNumericUpDown { Minimum = 0m, Maximum = 360m, MaxDecimalPlaces = 1, Increment = 1m, Width = 80 };
			degree_Label = new Label { Text = "°", AutoSize = true, Anchor = AnchorStyles.Left };
			table.Controls.Add(direction_Label, 0, 0);
			table.Controls.Add(direction_NumericUpDown, 1, 0);
			table.Controls.Add(degree_Label, 2, 0);

			DialogLayout.End(this, table, out ok_Button, out cancel_Button);
			direction_NumericUpDown.ValueChanged += (s, o, n) => ok_Button.Enabled = n.ValidNumber.HasValue;
		}

		public void SetupTranslationAndMeasurement(ITranslator translator, IUnitsService unitsService)
		{
			entries = new EntryGroup(translator.GetCatalog("ManualTiltDirectionForm"));
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(direction_Label));
			entries.Add(new ControlEntry(ok_Button));
			entries.Add(new ControlEntry(cancel_Button));
		}

		/// <summary>
		/// The direction in the old degree format, or null while the box holds no valid angle.
		/// </summary>
		public double? TiltDirectionInOldDegrees
		{
			get
			{
				var azimuth = direction_NumericUpDown.Value;
				return azimuth.HasValue ? TreeTiltDirection.ToOldDegrees((double)azimuth.Value) : (double?)null;
			}
			set
			{
				direction_NumericUpDown.Value = value.HasValue
					? (decimal)Math.Round(TreeTiltDirection.ToAzimuthDegrees(value.Value), 1)
					: (decimal?)null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				entries?.Clear();
			base.Dispose(disposing);
		}
	}
}
