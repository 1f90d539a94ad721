using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	/// <summary>
	/// Shown at each start: the user accepts (OK) or the program ends (Cancel).
	/// </summary>
	internal class DisclaimerForm : Form
	{
		private readonly Label text_Label;
		private readonly Button accept_Button;
		private readonly Button cancel_Button;
		private EntryGroup entries;

		public DisclaimerForm()
		{
			Name = "DisclaimerForm";
			Text = "Disclaimer";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(460, 210);

			text_Label = new Label
			{
				Name = "Text_Label",
				Text = "The results of this program are an aid to the assessment of a tree by a qualified person. "
					+ "They do not replace that assessment, and no decision on the safety of a tree may rest on them alone.",
				Location = new Point(16, 16),
				Size = new Size(428, 130),
			};
			// The DialogResult of each button closes the dialog with that result, so no click
			// handlers are needed.
			accept_Button = new Button { Name = "Accept_Button", Text = "I accept", DialogResult = DialogResult.OK, Location = new Point(238, 168), Size = new Size(100, 28) };
			cancel_Button = new Button { Name = "Cancel_Button", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(344, 168), Size = new Size(100, 28) };
			Controls.AddRange(new Control[] { text_Label, accept_Button, cancel_Button });
			// Enter accepts and Esc cancels.
			AcceptButton = accept_Button;
			CancelButton = cancel_Button;
		}

		public void SetupTranslation(ITranslator translator, AppSettings settings)
		{
			entries = new EntryGroup(translator.GetCatalog("DisclaimerForm"));
			// "Title" names the entry for the form's own caption.
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(text_Label));
			entries.Add(new ControlEntry(accept_Button));
			entries.Add(new ControlEntry(cancel_Button));
		}

		protected override void Dispose(bool disposing)
		{
			// entries is null when SetupTranslation was never called.
			if (disposing)
				entries?.Clear();
			base.Dispose(disposing);
		}
	}
}
