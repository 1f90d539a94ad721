using System;
using System.Windows.Forms;
using Zennorio.F3DModel;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	/// <summary>
	/// Dialog around <see cref="ProjectOptionsControl"/> for the options of one project. OK is
	/// enabled only while the control holds valid data.
	/// </summary>
	internal class ProjectOptionsForm : Form
	{
		private readonly ProjectOptionsControl projectOptionsControl;
		private readonly Button ok_Button;
		private readonly Button cancel_Button;
		private EntryGroup entries;

		public ProjectOptionsForm()
		{
			Name = "ProjectOptionsForm";
			Text = "Project options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			var table = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, RowCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
			projectOptionsControl = new ProjectOptionsControl { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Dock = DockStyle.Fill };
			table.Controls.Add(projectOptionsControl, 0, 0);

			ok_Button = new Button { Name = "OK_Button", Text = "OK", DialogResult = DialogResult.OK };
			cancel_Button = new Button { Name = "Cancel_Button", Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
			buttons.Controls.Add(cancel_Button);
			buttons.Controls.Add(ok_Button);
			table.Controls.Add(buttons, 0, 1);
			Controls.Add(table);

			AcceptButton = ok_Button;
			CancelButton = cancel_Button;
			projectOptionsControl.HasInvalidDataChanged += () => ok_Button.Enabled = !projectOptionsControl.HasInvalidData;
		}

		public void Setup(IRegistry registry)
		{
			projectOptionsControl.Setup(registry);
			entries = new EntryGroup(registry.GetPrefered<ITranslator>().GetCatalog("ProjectOptionsWindow"));
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(ok_Button));
			entries.Add(new ControlEntry(cancel_Button));
		}

		public ProjectOptions Options
		{
			get { return projectOptionsControl.Options; }
			set
			{
				projectOptionsControl.Options = value;
				ok_Button.Enabled = !projectOptionsControl.HasInvalidData;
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
