using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.Gui;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;

namespace Zennorio.WinForms.Utils
{
	/// <summary>
	/// Small dialog that asks for one value in the user's measurement units. Values and limits are
	/// passed in SI; OK is only possible with a value inside the limits.
	/// </summary>
	internal class ValueRequestForm : Form
	{
		private readonly MeasurementUnitNumeric.NoPanel numeric;
		private readonly Button ok_Button;
		private readonly Button cancel_Button;
		private EntryGroup entries;

		private ValueRequestForm(IUnitsService unitsService, IUnitMagnitudeGroup unitGroup, int decimalPlaces, double minimumInSI, double maximumInSI)
		{
			var table = DialogLayout.Begin(this, "ValueRequestForm", "Enter value", 2);
			numeric = new MeasurementUnitNumeric.NoPanel();
			numeric.UnitGroup = unitGroup;
			numeric.UnitsService = unitsService;
			numeric.DecimalPlaces = decimalPlaces;
			numeric.MinimumInSI = minimumInSI;
			numeric.MaximumInSI = maximumInSI;
			numeric.AddTo(table, 0, 0);

			DialogLayout.End(this, table, out ok_Button, out cancel_Button);
			numeric.NullableValueChanged += (s, e) => ok_Button.Enabled = numeric.ParsedValueInSI.HasValue;
		}

		private void SetupTranslation(ITranslator translator)
		{
			if (translator == null)
				return;
			entries = new EntryGroup(translator.GetCatalog("ValueRequestForm"));
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(ok_Button));
			entries.Add(new ControlEntry(cancel_Button));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				entries?.Clear();
				numeric.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Shows the dialog with value (SI) as the start value. On OK value receives the entered
		/// value in SI and true is returned; on cancel value is left as it was.
		/// </summary>
		public static bool Show(IUnitsService unitsService, IUnitMagnitudeGroup unitGroup, int decimalPlaces,
			double minimumInSI, double maximumInSI, ref double? value)
		{
			using (var form = new ValueRequestForm(unitsService, unitGroup, decimalPlaces, minimumInSI, maximumInSI))
			{
				form.SetupTranslation(Program.Registry?.TryGetOne<ITranslator>());
				if (value.HasValue)
					form.numeric.ValueInSI = value.Value;
				else
					form.numeric.NullableValueInSI = null;
				form.ok_Button.Enabled = form.numeric.ParsedValueInSI.HasValue;

				if (form.ShowDialog(Form.ActiveForm) != DialogResult.OK || !form.numeric.ParsedValueInSI.HasValue)
					return false;

				value = form.numeric.ParsedValueInSI.Value;
				return true;
			}
		}
	}
}
