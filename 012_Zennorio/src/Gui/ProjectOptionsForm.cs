/*
 * Wraps a ProjectOptionsControl in an OK/Cancel dialog. Setup must be called to give the control
 * the registry and to load the texts. Options passes straight through to the control, and the OK
 * button follows the control's HasInvalidData.
 */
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
			var table = DialogLayout.Begin(this, "ProjectOptionsForm", "Project options", 1);
			projectOptionsControl = new ProjectOptionsControl { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Dock = DockStyle.Fill };
			table.Controls.Add(projectOptionsControl, 0, 0);

			DialogLayout.End(this, table, out ok_Button, out cancel_Button);
			// Keeps OK in step with the control while the user edits.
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
				// OK is recomputed right after the options are loaded, so it does not depend on
				// the control raising HasInvalidDataChanged.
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
