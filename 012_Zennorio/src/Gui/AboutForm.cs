using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	/// <summary>
	/// The About window: program name and version. The splash screen shows the same window without
	/// a border and writes the start-up section into Section_Label.
	/// </summary>
	internal class AboutForm : Form
	{
		private readonly Label title_Label;
		private readonly Label version_Label;
		internal readonly Label Section_Label;
		private readonly Button ok_Button;
		private EntryGroup entries;

		public AboutForm()
		{
			Name = "AboutForm";
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			BackColor = Color.White;
			ClientSize = new Size(380, 170);

			title_Label = new Label { Name = "Title_Label", Text = "ArborSonic3D", Font = new Font("Tahoma", 18F, FontStyle.Bold), AutoSize = true, Location = new Point(20, 20) };
			version_Label = new Label { Name = "Version_Label", AutoSize = true, Location = new Point(22, 64) };
			Section_Label = new Label { Name = "Section_Label", Text = string.Empty, AutoSize = true, Location = new Point(22, 130) };
			ok_Button = new Button { Name = "OK_Button", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(290, 130) };
			Controls.AddRange(new Control[] { title_Label, version_Label, Section_Label, ok_Button });
			AcceptButton = CancelButton = ok_Button;

			version_Label.Text = "Version " + (Program.AppVersion?.ToString() ?? string.Empty);
		}

		public void SetupTranslation(ITranslator translator)
		{
			entries = new EntryGroup(translator.GetCatalog("AboutForm"));
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(ok_Button));
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Without a border the window is the splash screen, which has nothing to confirm.
			ok_Button.Visible = FormBorderStyle != FormBorderStyle.None;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				entries?.Clear();
			base.Dispose(disposing);
		}
	}
}
