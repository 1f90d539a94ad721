using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TheCodeKing.Net.Messaging;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Controller;
using Zennorio.Log;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
	/// <summary>
	/// The main window: one tab per open project, the File menu (new, open, recent files, close),
	/// Options and About. It opens the files given on the command line and the files that a second
	/// copy of the program forwards on the "fileopen" channel.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Set by the error report before a fatal error ends the program, so the crash flag of this
		/// run is kept for the next start.
		/// </summary>
		public static bool FatalErrorEncountered { get; set; }

		private readonly IRegistry registry;
		private readonly AppSettings settings;
		private readonly ITranslator translator;
		private readonly Dictionary<TabPage, ProjectController> projects = new Dictionary<TabPage, ProjectController>();

		private readonly MenuStrip menuStrip;
		private readonly ToolStripMenuItem file_MenuItem;
		private readonly ToolStripMenuItem new_MenuItem;
		private readonly ToolStripMenuItem open_MenuItem;
		private readonly ToolStripMenuItem recentFiles_MenuItem;
		private readonly ToolStripMenuItem close_MenuItem;
		private readonly ToolStripMenuItem exit_MenuItem;
		private readonly ToolStripMenuItem options_MenuItem;
		private readonly ToolStripMenuItem help_MenuItem;
		private readonly ToolStripMenuItem about_MenuItem;
		private readonly TabControl tabControl;
		private EntryGroup entries;
		private IXDListener fileOpenListener;

		public MainForm(IRegistry registry, AppSettings settings)
		{
			// The main form is the program's form entry point: closing it goes through the event queue.
			Zennorio.Common.ZennorioApp.InitializeForm(this);
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
			this.translator = registry.GetPrefered<ITranslator>();

			this.Name = "MainForm";
			this.Text = "ArborSonic3D";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Size = new Size(1280, 800);
			this.MinimumSize = new Size(800, 600);

			this.new_MenuItem = new ToolStripMenuItem("New", null, (s, e) => NewProject()) { Name = "New_MenuItem", ShortcutKeys = Keys.Control | Keys.N };
			this.open_MenuItem = new ToolStripMenuItem("Open...", null, (s, e) => ShowOpenDialog()) { Name = "Open_MenuItem", ShortcutKeys = Keys.Control | Keys.O };
			this.recentFiles_MenuItem = new ToolStripMenuItem("Recent files") { Name = "RecentFiles_MenuItem" };
			this.close_MenuItem = new ToolStripMenuItem("Close", null, (s, e) => CloseSelectedProject()) { Name = "Close_MenuItem", ShortcutKeys = Keys.Control | Keys.W };
			this.exit_MenuItem = new ToolStripMenuItem("Exit", null, (s, e) => Close()) { Name = "Exit_MenuItem" };
			this.file_MenuItem = new ToolStripMenuItem("File") { Name = "File_MenuItem" };
			this.file_MenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.new_MenuItem, this.open_MenuItem, this.recentFiles_MenuItem, this.close_MenuItem,
				new ToolStripSeparator(), this.exit_MenuItem });
			// The recent files are read again each time the File menu opens, and Close follows the
			// selected tab at that moment.
			this.file_MenuItem.DropDownOpening += (s, e) => UpdateFileMenu();
			this.options_MenuItem = new ToolStripMenuItem("Options", null, (s, e) => ShowOptions()) { Name = "Options_MenuItem" };
			this.about_MenuItem = new ToolStripMenuItem("About", null, (s, e) => ShowAbout()) { Name = "About_MenuItem" };
			this.help_MenuItem = new ToolStripMenuItem("Help") { Name = "Help_MenuItem" };
			this.help_MenuItem.DropDownItems.Add(this.about_MenuItem);
			this.menuStrip = new MenuStrip { Name = "menuStrip", Dock = DockStyle.Top };
			this.menuStrip.Items.AddRange(new ToolStripItem[] { this.file_MenuItem, this.options_MenuItem, this.help_MenuItem });

			this.tabControl = new TabControl { Name = "tabControl", Dock = DockStyle.Fill };

			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;

			SetupTranslation();
			// Sets the menu state before the menu is first opened.
			UpdateFileMenu();
		}

		private void SetupTranslation()
		{
			this.entries = new EntryGroup(this.translator.GetCatalog("AppMainForm"));
			foreach (var item in new[] { file_MenuItem, new_MenuItem, open_MenuItem, recentFiles_MenuItem, close_MenuItem, exit_MenuItem, options_MenuItem, help_MenuItem, about_MenuItem })
				this.entries.Add(new ToolStripItemEntry(item));
		}

		/// <summary>
		/// The text of the AppMainForm catalog, or the given English text where the catalog has
		/// none.
		/// </summary>
		private string GetText(string key, string fallback)
		{
			string text;
			if (this.translator.GetCatalog("AppMainForm").GetText(key, out text) == Result.NotFound || string.IsNullOrEmpty(text))
				return fallback;
			return text;
		}

		#region Start and end

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// An existing flag means that the last run did not end normally: its logs go into a
			// report. The flag stays until this run ends normally.
			if (ArborSonic3DErrorReport.SaveCrashIndicatorFile())
			{
				FLog.Warn("The last run did not end normally.");
				var report = ArborSonic3DErrorReport.FromLogs();
				if (report != null)
				{
					report.IsSilentReport = true;
					report.GuiState = "no gui (crash flag found at start)";
					report.TrySave();
				}
			}
			ArborSonic3DErrorReport.BeginSendUnsentReports();

			ListenForForwardedFiles();

			var files = GetCommandLineFiles();
			foreach (var filePath in files)
				OpenProject(filePath);
			// When no file was given, or none of them opened, an empty project is started so there
			// is always a tab.
			if (this.projects.Count == 0)
				NewProject();
		}

		/// <summary>
		/// The files of the command line, or those saved before an update installer was started
		/// (that file is read once and removed). The options that Program.Main handles are left
		/// out; index 0 is the program itself.
		/// </summary>
		private static List<string> GetCommandLineFiles()
		{
			List<string> args;
			if (!CmdLine.TryLoadCommandLineArgs(Program.CmdLineArgsLostDueToUpdateInstall_FilePath, out args, true))
				args = CmdLine.ToList();
			CmdLine.RemoveOptionValue(args, CmdLine.Args.WritableDir);
			CmdLine.RemoveOptionValue(args, CmdLine.Args.UpdaterMetadataUrl);
			return args.Skip(1).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
		}

		private void ListenForForwardedFiles()
		{
			try
			{
				this.fileOpenListener = XDListener.CreateListener(XDTransportMode.WindowsMessaging);
				this.fileOpenListener.RegisterChannel("fileopen");
				this.fileOpenListener.MessageReceived += (sender, e) =>
				{
					// The message can arrive off the UI thread; the window work runs on the UI
					// thread.
					string filePath = e.DataGram.Message;
					this.TryBeginInvokeIfRequired(() =>
					{
						if (WindowState == FormWindowState.Minimized)
							WindowState = FormWindowState.Normal;
						Activate();
						OpenProject(filePath);
					});
				};
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to listen for files forwarded by other instances!", ex);
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Nothing is done when a handler has already cancelled the close.
			base.OnFormClosing(e);
			if (e.Cancel)
				return;

			// The devices are stopped before any tab asks, so they stay stopped even when the user
			// then cancels the close.
			foreach (var controller in this.projects.Values)
				controller.StopSerialDevice();

			// Each tab asks about unsaved changes; Cancel on any of them keeps the program open.
			foreach (var page in this.tabControl.TabPages.OfType<TabPage>().ToArray())
			{
				bool allowFormClose;
				page.Close(true, out allowFormClose);
				if (!allowFormClose)
				{
					e.Cancel = true;
					return;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			this.fileOpenListener?.Dispose();
			this.fileOpenListener = null;
			this.entries?.Clear();

			// After a fatal error the flag is kept, so the next start makes a report from the
			// logs.
			if (!FatalErrorEncountered)
				ArborSonic3DErrorReport.DeleteCrashIndicatorFile();
			base.OnFormClosed(e);
		}

		#endregion

		#region Projects

		private TabPage CreatePage()
		{
			var page = new TabPage();
			// Keeps projects in step with the open tabs.
			page.Closed += (s, e) => this.projects.Remove(page);
			return page;
		}

		private void AddProject(TabPage page, ProjectController controller)
		{
			this.projects[page] = controller;
			this.tabControl.TabPages.Add(page);
			this.tabControl.SelectedTab = page;
			page.RaiseAddedToTabControl();
			controller.OnAddedToForm(this);
		}

		private void NewProject()
		{
			var page = CreatePage();
			try
			{
				AddProject(page, ProjectController.New__UIThread(this.registry, page));
			}
			catch
			{
				// The page is not left behind when the controller can't be created; the error goes
				// on to the caller.
				page.Dispose();
				throw;
			}
		}

		private void CloseSelectedProject()
		{
			var page = this.tabControl.SelectedTab as TabPage;
			if (page == null)
				return;
			bool allowFormClose;
			page.Close(false, out allowFormClose);
		}

		private void ShowOpenDialog()
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Filter = GetText("OpenFile_Filter", "Project files (*.f3d;*.f3dx)|*.f3d;*.f3dx|All files (*.*)|*.*");
				dialog.InitialDirectory = this.settings.CurrentDirectory;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				OpenProject(dialog.FileName);
			}
		}

		private void UpdateFileMenu()
		{
			this.recentFiles_MenuItem.DropDownItems.Clear();
			foreach (var filePath in RecentProjectFiles.ReadFromSettings())
			{
				string path = filePath;
				this.recentFiles_MenuItem.DropDownItems.Add(new ToolStripMenuItem(path, null, (s, e) => OpenProject(path)));
			}
			this.recentFiles_MenuItem.Enabled = this.recentFiles_MenuItem.DropDownItems.Count > 0;
			this.close_MenuItem.Enabled = this.tabControl.SelectedTab != null;
		}

		/// <summary>
		/// Opens the project file in a new tab, or selects its tab when it is open already. A
		/// damaged zip is offered to the zip recovery, and a file of another program is named.
		/// </summary>
		private void OpenProject(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return;

			ProjectController openController;
			if (ProjectController.TryGetOpenProject(filePath, out openController))
			{
				this.tabControl.SelectedTab = openController.page;
				return;
			}

			string fullPath;
			try
			{
				fullPath = Path.GetFullPath(filePath);
				bool cancelled;
				// A cloud placeholder file is downloaded first; when the user cancels that,
				// nothing is opened.
				CloudFileHydratingForm.EnsureFileHydrated_CallFromUI(fullPath,
					t => FLog.Debug(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5), this, out cancelled);
				if (cancelled)
					return;
			}
			catch (Exception ex)
			{
				ShowOpenError(filePath, ex);
				return;
			}

			// projectFile stays null when Lock fails, hence the null checks in the handlers below.
			FileLocker projectFile = null;
			var page = CreatePage();
			try
			{
				projectFile = FileLocker.Lock(fullPath, FileMode.Open);
				var controller = ProjectController.Open__UIThread(this.registry, page, projectFile);
				AddProject(page, controller);

				// The recent list is not flushed on its own; the settings are written once, after
				// the directory has been updated.
				RecentProjectFiles.Append(fullPath, flush: false);
				this.settings.CurrentDirectory = Path.GetDirectoryName(fullPath);
				this.settings.FlushToFile();
			}
			catch (ProjectController.ZipException ex) when (!FileFormatDetector.TryDetectForeignFormat(projectFile, out _, out _))
			{
				FLog.Warn("Damaged project file!", ex);
				page.Dispose();
				// Released before the recovery works on the same file.
				projectFile?.Dispose();
				OfferZipRecovery(fullPath);
			}
			catch (Exception ex)
			{
				FLog.Warn("Failed to open project!", ex);
				page.Dispose();
				string extension, mimeType;
				// A Fusion 360 design is tested for before the general format detection.
				if (projectFile != null && AutodeskFusion360.IsFusionFileFormat(projectFile))
				{
					// Each branch releases the file before showing a message, so the file is not
					// held while the dialog is open.
					projectFile.Dispose();
					if (MessageBox.Show(this, GetText("Fusion360File_Question", "This file is an Autodesk Fusion 360 design, not a project. Open it in Fusion 360?"),
							this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes
						&& !AutodeskFusion360.OpenUsingFusion360(fullPath))
					{
						ShowOpenError(fullPath, ex);
					}
				}
				else if (projectFile != null && FileFormatDetector.TryDetectForeignFormat(projectFile, out extension, out mimeType))
				{
					projectFile.Dispose();
					MessageBox.Show(this, string.Format(GetText("ForeignFileFormat_Message", "\"{0}\" is not a project file; it looks like a {1} file ({2})."), fullPath, extension, mimeType),
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				else
				{
					projectFile?.Dispose();
					ShowOpenError(fullPath, ex);
				}
			}
		}

		private void OfferZipRecovery(string filePath)
		{
			if (MessageBox.Show(this, string.Format(GetText("ZipRecovery_Question", "The project file \"{0}\" is damaged. Try to repair it?"), filePath),
					this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				return;

			ZipRecovery.ZipRecovery.Result result;
			string log;
			try
			{
				result = ZipRecovery.ZipRecovery.RecoverProject(filePath, out log);
				FLog.Debug("Zip recovery log: " + log);
			}
			catch (Exception ex)
			{
				FLog.Error("Zip recovery failed!", ex);
				result = ZipRecovery.ZipRecovery.Result.RecoveryError;
			}

			if (result == ZipRecovery.ZipRecovery.Result.RecoverySuccess)
			{
				// The repaired file goes through the same opening path, with all its error
				// handling.
				OpenProject(ZipRecovery.ZipRecovery.GetRecoveredFilePath(filePath, out _));
			}
			else
			{
				MessageBox.Show(this, string.Format(GetText("ZipRecovery_Failed", "The project file \"{0}\" could not be repaired."), filePath),
					this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ShowOpenError(string filePath, Exception ex)
		{
			MessageBox.Show(this, string.Format(GetText("OpenError_Message", "Failed to open \"{0}\":\n{1}"), filePath, ex.Message),
				this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion

		#region Options and About

		private void ShowOptions()
		{
			ApplicationOptionsForm.ShowDialog(this, this.registry, false);
		}

		private void ShowAbout()
		{
			using (var form = new AboutForm())
			{
				form.SetupTranslation(this.translator);
				form.ShowDialog(this);
			}
		}

		#endregion
	}
}
