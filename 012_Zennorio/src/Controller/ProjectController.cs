/*
 * Loads, creates, wires, edits, saves and closes one tree project inside a tab page, and tracks
 * every open project in a shared list. Opening sends a locked file through a format check (plain
 * XML, archive with project.xml, or archive with project.f3d), repairs or fills in missing child
 * contents, connects each layer's data links and then builds the controller, its sub-controllers
 * and panels. Edits flow back through MarkProjectAsChanged__UIThread, which marks the title and
 * feeds a delayed auto-save that writes timestamped copies on a background task. Manual saves go
 * through the save or save-as handlers into SaveProjectContent__Locked, while closing asks about
 * unsaved changes, unlocks the files and disposes the sub-controllers on a UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Content;
using Debugger = System.Diagnostics.Debugger;
using Zennorio.F3DModel;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Gui;
using System.Linq.Expressions;
using Zennorio.ProjectUpload;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Notification;
using ICSharpCode.SharpZipLib;
using Zennorio.SerialPort;
using Zennorio.Model;
using Zennorio.Taxonomy2;
using Zennorio.WinForms.Utils;
using Zennorio.Log;
using DirectorySize = Zennorio.Utils.DirectorySize;
using TabPage = Zennorio.Gui.TabPage;
using Newtonsoft.Json.Linq;

using Zennorio.Model.Units;


namespace Zennorio.Controller {
	public partial class ProjectController {

		/* === Invariants / Criteria ===
		 * Genericity basic criteria:
		 * + Is only coupled to data (contents).
		 * + Does not perform any control logic, just acts as forwarder between content/data and view.
		*/

		#region Types

		internal struct StdContentNames {
			/// <summary>
			/// Find, TryFind and EnsureContent look children up by these strings, so a changed
			/// value no longer matches the children already present in a loaded tree and
			/// EnsureContent would add a second, empty child instead.
			/// </summary>
			public const string ZennorioProjectContent = "ZennorioProject";
			public const string TreeContent = "Tree";
			public const string CrownContent = "Crown";
			public const string SpatialContent = "Spatial";
			public const string TimeContent = "Time";
			public const string VelocityGraphContent = "VelocityGraphContent";
			public const string ReferenceVelocities = "ReferenceVelocities";
			public const string CrackContent = "Cracks";
			public const string VelocityMapContent = "VelocityMap";
			public const string StaticalContent = "Statical";
			public const string AreaMapContent = "AreaMap";
			public const string WeightAboveLayerContent = "WeightAboveLayer";
			public const string StressContent = "Stress";
			public const string DynamicPropertiesContent = "DynamicPropertiesContent";
			public const string ImageContainerContent = "ImageContainer";
		}

		/// <summary>
		/// Wraps any failure raised while reading a project archive, so callers can tell archive
		/// problems apart from other format errors by catching this one type.
		/// </summary>
		public class ZipException : System.FormatException {
			internal ZipException(Exception innerException) : base("Zip exception!", innerException) {
			}
		}

		#endregion



		#region Fields

		private IRegistry registry;
		private ITranslator translator;
		private ProjectContent proj_content;
		private TreeContent tree_content;

		/// <summary>
		/// Both groups are filled in SetupTranslation and emptied in TeardownTranslation; the
		/// notifier entries below are what the close prompt and file-in-use message read their text
		/// from.
		/// </summary>
		private EntryGroup controllerEntries;
		private EntryGroup commonEntries;
		private NotifierEntry close_modified_prj_title_entry;
		private NotifierEntry close_modified_prj_question_entry;
		private NotifierEntry fileInUseTitleEntry;
		private NotifierEntry fileInUseMessageEntry;
		private NotifierEntry errorEntry;

		/// <summary>
		/// Last selection reported by any of the item-selecting sub-controllers; PanelChanged
		/// replays it onto whichever panel becomes visible, so switching tabs keeps the same layer
		/// or multilayer view.
		/// </summary>
		private SelectedItemType selected_item_type;
		private int selected_layer_index;

		private BasicsController basics_cnt;
		private SpatialController spatial_cnt;
		private TimeController time_cnt;
		private VelocityController velocity_cnt;
		private EvaluationController evaluation_cnt;
		private ImageContainerController images_cnt;
		private ReportController report_cnt;

		/// <summary>
		/// Internal so other code can reach the hosting tab; the controller adds its panel to it
		/// and listens to its closing, selection and save-key events.
		/// </summary>
		internal TabPage page;
		private ProjectPanel gui;

		/// <summary>
		/// Created with AutoSaveInterval as it stands when the controller is built, so later
		/// changes to the static interval only affect controllers created afterwards.
		/// </summary>
		private readonly DeferredDelegate autoSaveInvoker;
		/// <summary>
		/// True until the first successful manual save; it forces Save to behave as Save As and
		/// leaves the project name out of auto-save file names.
		/// </summary>
		private bool isNewProject;
		/// <summary>
		/// Drives the " *" title marker and the close prompt; cleared only by a successful manual
		/// save.
		/// </summary>
		private bool hasUnsavedChanged_RegularSave;
		/// <summary>
		/// Set on every change and cleared after an auto-save attempt or a manual save, so an
		/// auto-save writes a file only when something changed since the last write.
		/// </summary>
		private bool hasUnsavedChanged_AutoSave;

		#endregion



		#region Embedded (static)

		/// <summary>
		/// Runs on first use of the type; if the application paths are not set yet it throws, and
		/// per the language rules every later access to this type then fails with a
		/// TypeInitializationException. It also makes sure the recovery folder exists before any
		/// auto-save can target it.
		/// </summary>
		static ProjectController() {
			var appPaths = Program.AppPaths;
			if (appPaths == null)
				throw new InvalidOperationException("Only access this type once (basic) app initialization has finished!");

			string writableDirPath = Path.GetFullPath(appPaths.WritableDir);
			AutoSaveDirectoryPath = Path.Combine(writableDirPath, "recovery");
			Directory.CreateDirectory(AutoSaveDirectoryPath);
			AutoSaveInterval = TimeSpan.FromSeconds(30);
		}

		/// <summary>
		/// The project content is built with one layer before the controller exists, and the
		/// translated "NewProject_Name" becomes the project name through the constructor.
		/// </summary>
		public static ProjectController New__UIThread(IRegistry registry, TabPage page) {
			var cnt = new ProjectController(registry, page, CreateNewProjectContent(
					registry, ProjectContent.CreateNewExtractionDirPath(registry), addLayer: true),
					registry.GetPrefered<ITranslator>().GetCatalog("ProjectController" ).GetText("NewProject_Name"),
					isNewProject: true);

			// Stamped in UTC; loaded projects keep the creation date stored in their file or taken
			// from the source archive instead.
			cnt.Content.CreationDate = DateTime.UtcNow;
			cnt.isNewProject = true;
			cnt.hasUnsavedChanged_RegularSave = false;
			cnt.hasUnsavedChanged_AutoSave = false;

			// Called again because the constructor's own title update ran before the
			// unsaved-change flags were reset here.
			cnt.UpdateTitle__UIThread();

			// A new project becomes the current one at once, without waiting for its tab to report
			// being selected.
			CurrentProjectController = cnt;
			return cnt;
		}

		/// <summary>
		/// The order below matters: children are added before connections are set up, connections
		/// are set up before InitializeContentTreeAfterDataLinksConnected, and the controller is
		/// built only from a fully wired tree. On any failure a half-built controller is closed and
		/// the content disposed before the exception is rethrown, so the caller gets the original
		/// error.
		/// </summary>
		public static ProjectController Open__UIThread(IRegistry registry, TabPage page, FileLocker projectFile) {
			ProjectContent project_content = null;
			ProjectController cnt = null;
			try {
				project_content = LoadProjectContent_SetProjectOptionsFallback(registry, projectFile);
				ITranslator translator = registry.GetPrefered<ITranslator>();

				// Exactly one tree content must exist anywhere in the loaded content; zero or two
				// trees are rejected here, before the cast below could fail.
				if (!CheckProjectStructure(project_content))
					throw new FormatException("Incompatible project format! (CheckProjectStructure)");

				// This tree is used unchanged for the rest of the method, so every EnsureContent
				// call below adds its children to it.
				TreeContent tree_content = (TreeContent)project_content.Find(StdContentNames.TreeContent);

				EnsureImageContainerContent(registry, project_content);


				// Repair "broken" project, where the second check means it has no DynamicProperties
				// child, but the first check means it DOES have a DynamicPropertiesContent child,
				// which has the wrong Type
				if (tree_content.TryFind(StdContentNames.DynamicPropertiesContent) != null
						|| tree_content.TryFind("DynamicProperties") == null) {
					EnsureContent<GeneralContentType>(registry, StdContentNames.DynamicPropertiesContent, tree_content);
				}

				var app_settings = registry.GetOne<IApplicationSettings>();

				// Older or imported files may lack some per-layer contents; each missing one is
				// created empty under its standard name, while an existing child with that name is
				// kept whatever its type.
				foreach (LayerContent layer in tree_content.Layers) {
					EnsureContent<OuterExtSpatialContentType>(registry, StdContentNames.SpatialContent, layer);
					EnsureContent<RowBasedTimeContentType>(registry, StdContentNames.TimeContent, layer);
					EnsureContent<VelocityGraphContentType>(registry, StdContentNames.VelocityGraphContent, layer);
					EnsureContent<ReferenceVelocityContentType>(registry, StdContentNames.ReferenceVelocities, layer);
					EnsureContent<StdVelocityMapContentType>(registry, StdContentNames.VelocityMapContent, layer);
					EnsureContent<CracksContentType>(registry, StdContentNames.CrackContent, layer);
					EnsureContent<StaticalContentType>(registry, StdContentNames.StaticalContent, layer);
					EnsureContent<AreaMapContentType>(registry, StdContentNames.AreaMapContent, layer);
					EnsureContent<WeightAboveLayerContentType>(registry, StdContentNames.WeightAboveLayerContent, layer);
					EnsureContent<StressContentType>(registry, StdContentNames.StressContent, layer);
				}
				// Runs after every layer has its weight content, since the loop above is what
				// creates it for files that lack it.
				foreach (LayerContent layer in tree_content.Layers)
					layer.GForceForLayerContent.Value.HookOn(tree_content);

				// Created here if missing because SetupProjectConnections and
				// SetupLayerConnections both cast the crown child and dereference it.
				EnsureContent<CrownContentType>(registry, StdContentNames.CrownContent, tree_content);


				// Project-level links are wired once; layer links are wired per layer and each
				// needs the crown and the project options that exist by now.
				SetupProjectConnections(project_content);
				foreach (LayerContent layer in tree_content.Layers)
					SetupLayerConnections(layer, tree_content);

				// Called once for the whole tree, only after every data link above is connected.
				project_content.InitializeContentTreeAfterDataLinksConnected();


				// Repair F3droid f3dx files
				AutoCorrectInvalidPD(tree_content);

				// A null name keeps the project name stored in the loaded content.
				cnt = new ProjectController(registry, page, project_content, null, isNewProject: false);
				CurrentProjectController = cnt;

				cnt.isNewProject = false;
				cnt.hasUnsavedChanged_RegularSave = false;
				cnt.hasUnsavedChanged_AutoSave = false;

				cnt.UpdateTitle__UIThread();

				// Runs after the controller exists because it uses the registry's unit service to
				// compute the minimum step.
				cnt.FixLayerHeights();
				return cnt;

			} catch {
				// Free file to open progress dialog

				try {
					// Closing first releases the project files so a progress dialog opened by the
					// caller is no longer blocked by them.
					cnt?.CloseProject__UIThread();
				} catch {
				}
				try {
					// Content that CloseProject__UIThread already released is skipped via
					// IsDisposed; failures in either cleanup are swallowed so that the rethrow
					// below reports the original error.
					if (project_content != null && !project_content.IsDisposed) {
						project_content.Dispose();
					}
				} catch {
				}
				throw;
			}
		}

		/// <summary>
		/// Only layers whose spatial content is valid are corrected; the cast assumes each such
		/// value is an OuterExtSpatialContent, as EnsureContent and LayerAdd create it.
		/// </summary>
		private static void AutoCorrectInvalidPD(TreeContent tree) {
			foreach (var lay in tree.Layers) {
				if (lay.SpatialContent.IsValid) {
					var spat = (OuterExtSpatialContent)lay.SpatialContent.Value;
					spat.AutoCorrectGeometry();
				}
			}
		}

		#endregion



		#region Constructors (internal)

		/// <summary>
		/// Sets up in a fixed order: content first, then the GUI, then sub-controllers whose panels
		/// are added to that GUI, then translation entries. The auto-save and data-change lambdas
		/// read gui only when they run, so they can be created before SetupGui assigns it.
		/// </summary>
		protected ProjectController(IRegistry registry, TabPage page,
				ProjectContent project_content, string project_name,
				bool isNewProject) {
			Ensure.IsNotNull(registry, "registry");
			Ensure.IsNotNull(page, "page");

			this.registry = registry;
			this.translator = this.registry.GetOne<ITranslator>();

			// The deferred callback may run off the UI thread, so it marshals
			// AutoSaveIfChanged__UIThread onto the panel's thread instead of saving directly.
			this.autoSaveInvoker = new DeferredDelegate(
				() => gui.TryBeginInvokeIfRequired(AutoSaveIfChanged__UIThread),
				AutoSaveInterval);

			this.proj_content = project_content;
			if (!String.IsNullOrEmpty(project_name))
				this.proj_content.ProjectName = project_name;

			// Every hard data change in the content tree ends up in MarkProjectAsChanged__UIThread
			// on the panel's thread, which is what drives the title marker and the auto-save.
			this.proj_content.HardDataChangedCallback = () => gui.TryBeginInvokeIfRequired(MarkProjectAsChanged__UIThread);
			this.tree_content = (TreeContent)project_content.Find(StdContentNames.TreeContent);


			SetupGui(page);
			SetupControllers(isNewProject);
			SetupTranslation();

			// The species panel is shown first; CheckPanelSelection keeps the user there while no
			// valid taxonomic node is set, unless IsConcreteSensor is true.
			gui.SelectPanel(basics_cnt.Panel);

			// Registration is skipped for a controller already in the list, so TryGetOpenProject
			// can find this project by file path from now on.
			AddOpenProject(this);
		}

		#endregion



		#region Properties (internal)

		public ProjectContent Content {
			get { return this.proj_content; }
		}

		#endregion



		#region Methods (private)

		/// <summary>
		/// Keeps references to the created entries in fields so the dialogs can read their current
		/// text; the groups are filled from the "ProjectController" and "Common" catalogs.
		/// </summary>
		private void SetupTranslation() {
			ITranslator translator = this.registry.GetPrefered<ITranslator>();

			this.controllerEntries = new EntryGroup(translator.GetCatalog("ProjectController"));
			this.controllerEntries.Add(this.close_modified_prj_question_entry = new NotifierEntry("CloseModifiedProject_Question"));
			this.controllerEntries.Add(this.close_modified_prj_title_entry = new NotifierEntry("CloseModifiedProject_Title"));
			this.controllerEntries.Add(this.fileInUseTitleEntry = new NotifierEntry("FileInUse_Title"));
			this.controllerEntries.Add(this.fileInUseMessageEntry = new NotifierEntry("FileInUse_Message"));


			this.commonEntries = new EntryGroup(translator.GetCatalog("Common"));
			this.commonEntries.Add(this.errorEntry = new NotifierEntry("Error"));
		}

		/// <summary>
		/// Null checks make this safe to call twice; the close path calls it during disposal on the
		/// UI thread.
		/// </summary>
		private void TeardownTranslation() {
			if (this.controllerEntries != null) {
				this.controllerEntries.Clear();
				this.controllerEntries = null;
			}
			if (this.commonEntries != null) {
				this.commonEntries.Clear();
				this.commonEntries = null;
			}
		}

		/// <summary>
		/// Shared handler for every item-selecting sub-controller; the sender must implement
		/// IItemSelector or the cast throws.
		/// </summary>
		void SelectedItemChanged(object sender, EventArgs e) {
			IItemSelector item_selector = (IItemSelector)sender;
			this.selected_item_type = item_selector.SelectedItemType;
			this.selected_layer_index = item_selector.SelectedLayerIndex;
		}

		/// <summary>
		/// None and any unknown value fall back to the multilayer view; only Layer passes the
		/// stored index on.
		/// </summary>
		void UpdateSelectedItem(IItemSelector selector) {
			switch (this.selected_item_type) {
				case SelectedItemType.Multilayer:
				case SelectedItemType.None:
					selector.SelectMultilayer();
					break;
				case SelectedItemType.Layer:
					selector.SelectLayer(this.selected_layer_index);
					break;
				default:
					selector.SelectMultilayer();
					break;
			}
		}

		/// <summary>
		/// Only the four item-selecting panels are synced; the species, image and report panels do
		/// not take a selection.
		/// </summary>
		void PanelChanged(object sender, EventArgs e) {
			if (this.gui.SelectedPanel == this.spatial_cnt.Panel)
				UpdateSelectedItem(this.spatial_cnt);
			else if (this.gui.SelectedPanel == this.time_cnt.Panel)
				UpdateSelectedItem(this.time_cnt);
			else if (this.gui.SelectedPanel == this.velocity_cnt.Panel)
				UpdateSelectedItem(this.velocity_cnt);
			else if (this.gui.SelectedPanel == this.evaluation_cnt.Panel)
				UpdateSelectedItem(this.evaluation_cnt);
		}

		/// <summary>
		/// Each sub-controller gets the same registry and tree, and those that report selections
		/// share one handler, which keeps the selection common to all panels.
		/// </summary>
		private void SetupControllers(bool isNewProject) {
			this.basics_cnt = new BasicsController(this.registry, this.tree_content, isNewProject);
			// Whenever the species becomes invalid while another panel is shown, the view jumps
			// back to the species panel.
			this.basics_cnt.IsTaxonomicNodeValidChanged += (object s, EventArgs e) => {
				if (!this.basics_cnt.IsTaxonomicNodeValid && this.gui.SelectedPanel != this.basics_cnt.Panel)
					this.gui.SelectPanel(this.basics_cnt.Panel);
			};

			this.spatial_cnt = new SpatialController(this.registry, this.tree_content);
			// The handler returns the new layer to the spatial controller; the project is marked
			// changed before the layer is built.
			this.spatial_cnt.AddNewLayer += (object s, EventArgs e) => {
				MarkProjectAsChanged__UIThread();
				return LayerAdd(this.registry, this.tree_content);
			};
			// The spatial controller passes the layer index; LayerRemove__UIThread indexes the
			// tree's layer list with it directly.
			this.spatial_cnt.RemoveLayer += LayerRemove__UIThread;
			this.spatial_cnt.ItemSelectionChanged += SelectedItemChanged;

			this.time_cnt = new TimeController(this.registry, this.tree_content);
			this.time_cnt.ItemSelectionChanged += SelectedItemChanged;

			this.velocity_cnt = new VelocityController(this.registry, this.tree_content);
			this.velocity_cnt.ItemSelectionChanged += SelectedItemChanged;

			// The cast needs the image container child, which CreateNewProjectContent or
			// Open__UIThread has ensured before the controller is built.
			this.images_cnt = new ImageContainerController(this.registry,
				(ImageContainerContent)this.proj_content.Find(StdContentNames.ImageContainerContent));

			this.evaluation_cnt = new EvaluationController(this.registry, this.tree_content);
			this.evaluation_cnt.ItemSelectionChanged += SelectedItemChanged;

			this.report_cnt = new ReportController(this.registry, this.proj_content, this);


			// Panels are added in the order the user sees them; the string keys are passed to the
			// panel's AddPanel together with each control.
			this.gui.AddPanel("SpeciesSelection", this.basics_cnt.Panel);
			this.gui.AddPanel("SpatialData", this.spatial_cnt.Panel);
			this.gui.AddPanel("TimeData", this.time_cnt.Panel);
			this.gui.AddPanel("VelocityData", this.velocity_cnt.Panel);
			this.gui.AddPanel("EvaluationPanel", this.evaluation_cnt.Panel);
			this.gui.AddPanel("ImageContainer", this.images_cnt.Panel);
			this.gui.AddPanel("Report", this.report_cnt.Panel);
			this.gui.PanelChanged += PanelChanged;
		}

		/// <summary>
		/// Must run before SetupControllers, since that method adds panels to the gui created here
		/// and subscribes to its events.
		/// </summary>
		private void SetupGui(TabPage page) {
			this.gui = new ProjectPanel();
			this.gui.SetupTranslation(this.registry.GetPrefered<ITranslator>());

			// The panel asks this callback before switching, so a false result keeps the current
			// panel.
			this.gui.CheckPanelSelection = CheckPanelSelection;

			this.gui.Dock = DockStyle.Fill;
			this.gui.Activate();
			// Save, Save As and the save keys all go through the async handlers, which catch their
			// own exceptions and report them.
			this.gui.SaveProject += async (object s, EventArgs e) => await OnSaveButtonClickedAsync__UIThread(s, e);
			this.gui.SaveAsProject += async (object s, EventArgs e) => await OnSaveAsButtonClickedAsync__UIThread(s, e);
			this.gui.LegacyReportClick += (object s, EventArgs e) => this.gui.SelectPanel(this.report_cnt.Panel);

			this.page = page;
			page.Padding = Padding.Empty;
			page.Margin = Padding.Empty;
			page.Controls.Add(this.gui);
			// The title is set again once the tab sits in a tab control, since the page text is
			// written through TryBeginInvokeIfRequired on the page.
			page.AddedToTabControl += (TabPage _) => this.UpdateTitle__UIThread();
			// The closing handler sets flags on the event arguments itself, including when the
			// user keeps the tab open.
			page.Closing += async (object s, CancelEventArgs e) =>
					await OnProjectTabPageClosingAsync__UIThread(s, e);
			page.SelectionChanged += PageSelectionChanged;
			this.page.SaveKeysPressed += async (object s, EventArgs e) => await OnSaveButtonClickedAsync__UIThread(s, e);

			UpdateTitle__UIThread();
		}

		/// <summary>
		/// Three gates: missing species blocks leaving the species panel for any panel, while the
		/// layer height and HasTooSmallPD checks only block leaving the spatial panel. Each failed
		/// gate shows a warning and returns false.
		/// </summary>
		private bool CheckPanelSelection(Control oldPanel, Control newPanel) {
			if (!this.basics_cnt.IsTaxonomicNodeValid && !this.basics_cnt.IsConcreteSensor() && newPanel != this.basics_cnt.Panel) {
				MessageBox.Show(
					this.gui.ParentForm,
					this.translator.GetCatalog("ProjectController").GetText("MissingTreeSpecies_Message"),
					this.translator.GetCatalog("ProjectController").GetText("MissingTreeSpecies_Title"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);

				return false;
			}

			// Checked only when leaving the spatial panel, so a user who arrives there with layers
			// too close together can still fix them on that panel.
			if (!this.AreLayerHeightsValid && oldPanel == this.spatial_cnt.Panel && newPanel != this.spatial_cnt.Panel) {
				MessageBox.Show(
					this.gui.ParentForm,
					this.translator.GetCatalog("ProjectController").GetText("InvalidLayerHeights_Message"),
					this.translator.GetCatalog("ProjectController").GetText("InvalidLayerHeights_Title"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				return false;
			}

			// The title of this message is taken from the "OutExtSpatialContentEditor" catalog,
			// not from this controller's catalog.
			if (this.HasTooSmallPD() && oldPanel == this.spatial_cnt.Panel && newPanel != this.spatial_cnt.Panel) {
				MessageBox.Show(
					this.gui.ParentForm,
					this.translator.GetCatalog("ProjectController").GetText("PenetrationDepthTooSmall_Message"),
					this.translator.GetCatalog("OutExtSpatialContentEditor").GetText("PD_Header_Tooltip"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				return false;
			}

			return true;
		}

		/// <summary>
		/// True as soon as any layer with valid spatial content reports HasTooSmallPD; layers
		/// without valid spatial content are skipped.
		/// </summary>
		private bool HasTooSmallPD() {
			TreeContent treeCnt = (TreeContent)this.proj_content.Find(StdContentNames.TreeContent);

			foreach (LayerContent layerCnt in treeCnt.Layers) {
				if (layerCnt.SpatialContent.IsValid) {
					SpatialContent spatialCnt = layerCnt.SpatialContent.Value;

					if (spatialCnt.HasTooSmallPD == true)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Throws for a null form before forwarding it to the species controller, the only
		/// sub-controller here that takes the main form.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "IDE1006")]
		public void OnAddedToForm(MainForm mainForm) {
			if (mainForm == null)
				throw new ArgumentNullException("mainForm");

			this.basics_cnt.OnAddedToForm(mainForm);
		}

		/// <summary>
		/// Read with CompareExchange against null and written with Exchange, so each access is an
		/// atomic read or write of the shared reference across threads.
		/// </summary>
		public static ProjectController CurrentProjectController {
			get { return Interlocked.CompareExchange(ref ProjectController.currentlyVisibleProjectController, null, null); }
			private set { Interlocked.Exchange(ref ProjectController.currentlyVisibleProjectController, value); }
		}
		private static ProjectController currentlyVisibleProjectController = null;

		public static ProjectContent CurrentProjectContent {
			get {
				// Throws a NullReferenceException when no controller has been made current yet.
				return CurrentProjectController.proj_content;
			}
		}

		/// <summary>
		/// Ignores events after closing starts; otherwise mirrors the tab's selection into the
		/// content and activates or deactivates the panel to match.
		/// </summary>
		private void PageSelectionChanged(object sender, EventArgs e) {
			if (this.IsClosingOrClosed)
				return;

			this.proj_content.IsSelected = this.page.IsSelected;

			if (this.page.IsSelected)
				this.gui.Activate();
			else
				this.gui.Deactivate();

			// A tab being deselected never clears CurrentProjectController; only the next selected
			// tab replaces it.
			if (this.proj_content.IsSelected)
				CurrentProjectController = this;
		}

		#endregion

		#region AutoSave


		/// <summary>
		/// Read by each controller's constructor when it builds its deferred delegate; the static
		/// constructor sets it to 30 seconds.
		/// </summary>
		public static TimeSpan AutoSaveInterval { get; set; }
		internal static string AutoSaveDirectoryPath { get; private set; }

		/// <summary>
		/// Falls back to 512 when the settings store is missing or has no value; the setter rejects
		/// values under 10 with ArgumentOutOfRangeException.
		/// </summary>
		internal static int AutoSaveDirectoryMaxSizeMB {
			get {
				return Program.AppSettings
					?.ReadInt32((SettingPath)"/ProjectRecovery/MaxDirSizeMB", default_value: 512)
					?? 512;
			}
			set {
				if (value < 10)
					throw new ArgumentOutOfRangeException();

				// Writing the same value again returns early, so the folder is not re-scanned for
				// an unchanged limit.
				int oldVal = AutoSaveDirectoryMaxSizeMB;
				if (oldVal == value)
					return;

				Program.AppSettings?.Write((SettingPath)"/ProjectRecovery/MaxDirSizeMB", value);
				// A lower limit takes effect at once: the recovery folder is trimmed to the new
				// size right after the setting is written.
				DirectorySize.EnforceQuota(
					dirPath: AutoSaveDirectoryPath,
					maxSizeMB: value,
					removeOldest: false,
					DirectorySize.FileAgeSource.LastWrite);
			}
		}

		/// <summary>
		/// Any failure to open the folder, such as a missing shell handler, is swallowed.
		/// </summary>
		internal static void OpenAutoSaveFolder() {
			try {
				Process.Start(AutoSaveDirectoryPath);
			} catch { }
		}

		/// <summary>
		/// The title is only rewritten on the first change after a save; the auto-save flag is set
		/// and the deferred invoker is triggered on every call.
		/// </summary>
		internal void MarkProjectAsChanged__UIThread() {
			if (!this.hasUnsavedChanged_RegularSave) {
				this.hasUnsavedChanged_RegularSave = true;
				this.UpdateTitle__UIThread();
			}

			this.hasUnsavedChanged_AutoSave = true;
			this.autoSaveInvoker.DelayedInvoke();
		}

		/// <summary>
		/// Example: a project named "Oak" with unsaved manual changes shows "Oak *", and "Oak"
		/// again after a successful save.
		/// </summary>
		private void UpdateTitle__UIThread() {
			var pageName = this.proj_content.ProjectName;
			var newTitle = this.hasUnsavedChanged_RegularSave
				? (pageName + " *") : pageName;
			this.page.TryBeginInvokeIfRequired((() => this.page.Text = newTitle));
		}

		/// <summary>
		/// Builds the recovery file name on the UI thread and leaves the writing to a background
		/// task; errors from this step are only logged.
		/// </summary>
		private void AutoSaveIfChanged__UIThread() {
			string filePath = null;
			try {
				if (!this.hasUnsavedChanged_AutoSave)
					return;

				// A closing or disposed project, or a null content, is never auto-saved.
				if (IsClosingOrClosed || (this.proj_content?.IsDisposed ?? true)) {
					return;
				}

				// Generate file path

				string suffix = this.isNewProject ? string.Empty
					: "_" + (this.proj_content.ProjectName?.Trim());
				// Example: a saved project named "Oak" gets a name of the form
				// "yyyy-MM-dd_HH-mm-ss_Oak.f3d" in local time; a new, never-saved project gets the
				// timestamp and ".f3d" only.
				string timestamp = DateTime.Now.ToString(
					"yyyy-MM-dd_HH-mm-ss", CsvTranslations.CurrentLanguage);
				string fileName = timestamp + suffix + ".f3d";

				// The task is not awaited, so two saves may be queued; autoSaveLock below makes
				// them write one after the other.
				filePath = Path.Combine(AutoSaveDirectoryPath, fileName);


				// Run save task in background

				Task.Run(() => AutoSaveInBackground(filePath));	// Don't wait for the task to complete
			} catch (Exception ex) {
				FLog.Error("Failed to auto-save project!", ex);
			}
		}

		private void AutoSaveInBackground(string filePath) {
			// One static lock serializes auto-saves of all open projects; closing and disposal are
			// checked again inside it because they may have happened while the task waited.
			lock (ProjectController.autoSaveLock) {
				try {
					if (this.proj_content?.IsDisposed ?? true)
						return;
					if (this.IsClosingOrClosed)
						return;

					// Check free space

					if (HasLowDiskSpace(out long freeSpaceBytes))
						return;

					// The recovery file is opened with FileMode.Create, so a file with the same
					// timestamp name is replaced.
					using (var file = FileLocker.Lock(
							filePath, System.IO.FileMode.Create)) {
						SaveProjectContent__Locked(file, this.proj_content, isAutoSave: true);
					}



					// Delete old files in AutoSave subdir

					DirectorySize.EnforceQuota(
							AutoSaveDirectoryPath,
							maxSizeMB: AutoSaveDirectoryMaxSizeMB,
							removeOldest: false,
							DirectorySize.FileAgeSource.LastWrite);
				} catch (Exception ex) {
					// Only the first failure in the process produces an error report, which is
					// silent, attached with the recovery file if possible and saved locally; later
					// failures are only logged.
					FLog.Error("Failed to auto-save project!", ex);

					// Report exceptions

					if (ProjectController.supressAutoSaveErrorReports)
						return;

					var report = ArborSonic3DErrorReport.FromException(ex, isFatalError: false);
					try {
						report.AddFile(filePath);
					} catch { }
					report.IsSilentReport = true;
					report.GuiState = "no gui (auto save error)";
					report.TrySave();

					ProjectController.supressAutoSaveErrorReports = true; // Ignore later auto save failures
				} finally {
					// Runs on every path, including early returns and failures, so a change is not
					// retried until the next edit sets the flag again; the reset is marshalled to
					// the panel's thread.
					this.gui.TryBeginInvokeIfRequired(() => this.hasUnsavedChanged_AutoSave = false);
				}
			}
		}

		/// <summary>
		/// Static so auto-saves from every open project share it, unlike the per-project lock used
		/// inside SaveProjectContent__Locked.
		/// </summary>
		private static readonly object autoSaveLock = new object();

		/// <summary>
		/// Measures the drive of the writable application folder; auto-saving is skipped below 1
		/// GiB, e.g. 800 MiB free returns true.
		/// </summary>
		internal static bool HasLowDiskSpace(out long freeSpaceBytes) {
			try {
				string appBaseDirPath = Program.AppPaths.WritableDir;
				freeSpaceBytes = DirectorySize.GetFreeSpaceBytes(appBaseDirPath);
				const long minimumBytes = 1024L * 1024L * 1024L; // 1 GB
				return freeSpaceBytes < minimumBytes;
			} catch (Exception ex) {
				// If the free space can't be read, the method reports plenty of space so
				// auto-saves keep running.
				FLog.Warn("Failed to get free space!", ex);
				freeSpaceBytes = long.MaxValue;
				return false;
			}
		}

		/// <summary>
		/// Guards the closing flag, which is read from the background auto-save and written from
		/// the UI thread.
		/// </summary>
		private readonly object closingLock = new object();
		/// <summary>
		/// Once set to true it is never reset in this code; it stops auto-saves, selection handling
		/// and a second close.
		/// </summary>
		private bool IsClosingOrClosed {
			get {
				lock (this.closingLock) {
					return this._isClosing;
				}
			}
			set {
				lock (this.closingLock) {
					this._isClosing = value;
				}
			}
		}
		private bool _isClosing = false;

		#endregion


		#region File closing

		/// <summary>
		/// Called when the tab closes or the app exits. Without unsaved changes the project closes
		/// at once; otherwise Yes saves first, No discards, and Cancel clears both close flags to
		/// keep everything open.
		/// </summary>
		private async Task OnProjectTabPageClosingAsync__UIThread(object sender, CancelEventArgs e) {
			var tce = (TabPage.TabCancelEventArgs)e;	// Controller must also close tab, not just close app
			// Both flags default to closing; Cancel in the dialog below, or a save after Yes that
			// does not happen, resets them.
			tce.CloseTab = true;
			tce.CloseForm = true;
			if (!this.hasUnsavedChanged_RegularSave) {
				CloseProject__UIThread();
				return;
			}

			// The question text is a format string; the project name fills its first placeholder.
			DialogResult result = MessageBox.Show(
				this.gui.FindForm(),
				string.Format(this.close_modified_prj_question_entry.Text, this.proj_content.ProjectName),
				this.close_modified_prj_title_entry.Text,
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question);

			if (result == DialogResult.Cancel) {
				tce.CloseTab = false;
				tce.CloseForm = false;
				return;
			}


			// Discarding still goes through CloseProject__UIThread so files are unlocked and
			// resources disposed.
			if (result == DialogResult.No) {
				this.CloseProject__UIThread();
			}
			if (result == DialogResult.Yes) {
				// The tab and the program stay open unless the save succeeds. A failed save
				// comes back here only after the tab has been kept.
				tce.CloseTab = false;
				tce.CloseForm = false;
				// The save may open the Save As dialog; if the user cancels it or the save fails,
				// the unsaved flag stays set and the tab remains open.
				await OnSaveButtonClickedAsync__UIThread(this, EventArgs.Empty);
				if (this.hasUnsavedChanged_RegularSave)
					return;
				tce.CloseTab = true;
				tce.CloseForm = true;
				this.CloseProject__UIThread();
			}
		}

		/// <summary>
		/// The flag is checked and set inside closingLock, so only the first call does the cleanup
		/// and later calls return at once.
		/// </summary>
		internal void CloseProject__UIThread() {
			lock (this.closingLock) {
				if (this.IsClosingOrClosed)
					return;
				this.IsClosingOrClosed = true;
			}

			// Stop auto-saving and remove from the list of open projects

			this.autoSaveInvoker.Cancel();
			// After this call TryGetOpenProject no longer finds this project by path.
			RemoveOpenProject(this);

			try {
				// Release all files to unblock progress dialogs, before
				// cleaning up inner contents and details.

				this.proj_content.CleanUpFilesAndUnlock();
			} catch (Exception ex) {
				FLog.Warn("Failed to clean up after project!", ex);
			}

			// Disposal must run on a UI thread, so it is queued on the first open form that has a
			// handle and isn't disposed; if there is none, that block does not run.
			var anyVisibleFormInThisApp = Application.OpenForms
				.Cast<Form>()
				.Where(f => f.IsHandleCreated && !f.IsDisposed)
				.FirstOrDefault();
			anyVisibleFormInThisApp?.TryBeginInvokeIfRequired(() => {
				// Dispose any UIThread resources

				try {
					this.basics_cnt.Dispose();
					this.spatial_cnt.Dispose();
					this.time_cnt.Dispose();
					this.velocity_cnt.Dispose();
					this.evaluation_cnt.Dispose();
					this.report_cnt.Dispose();
					this.TeardownTranslation();
					this.proj_content.DisposeTree();    // Early disposal, also detaches when disposed
				} catch (Exception ex) {
					FLog.Warn("Failed to dispose of project!", ex);
				}
			});
		}

		#endregion


		#region Layers

		/// <summary>
		/// Only layers with a valid spatial plane count, and they are checked in list order;
		/// returns false when there is no tree.
		/// </summary>
		private bool AreLayerHeightsValid {
			get {
				if (this.tree_content == null)
					return false;

				// Only neighbouring entries of the filtered list are compared: with layers A, B,
				// C, the pairs A–B and B–C are checked, but A–C is not.
				var layers = this.tree_content.Layers
					.Where(l => l.SpatialContent.IsValid && l.SpatialContent.Value.Plane.IsValid)
					.ToArray();

				for (int i = 1; i < layers.Length; ++i) {
					if (AreLayersTooClose(layers[i - 1], layers[i]))
						return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Two layers are too close when their plane centre heights differ by less than one step of
		/// the centimetre/inch group in the user's measurement system, compared in SI units. The
		/// 1e-10 margin keeps a gap of exactly one step from being rejected through rounding.
		/// </summary>
		private bool AreLayersTooClose(LayerContent layer1, LayerContent layer2) {
			IUnitsService units = this.registry.GetPrefered<IUnitsService>();
			var cSchemeI = Model.Units.Length.CentimetreInchGroup.Default;
			double minStepSI = cSchemeI.ConvertToSI(units.MeasurementSystem, 1);

			double mLayer1 = layer1.SpatialContent.Value.Plane.Value.Center.Z;
			double mLayer2 = layer2.SpatialContent.Value.Plane.Value.Center.Z;

			// Centre heights are treated as metric values in that group before conversion, while
			// the minimum step comes from the user's own measurement system.
			double mLayer1SI = cSchemeI.ConvertToSI(MeasurementSystem.Metric, mLayer1);
			double mLayer2SI = cSchemeI.ConvertToSI(MeasurementSystem.Metric, mLayer2);

			return Math.Abs(mLayer1SI - mLayer2SI) < minStepSI - 1e-10;
		}

		/// <summary>
		/// Unlike AreLayerHeightsValid, this compares every pair, not just neighbours. Each fix
		/// raises the earlier layer of the first close pair by one step and then restarts the scan,
		/// until no pair is too close.
		/// </summary>
		private void FixLayerHeights() {
			var layers = this.tree_content.Layers
				.Where(l => 
					l.SpatialContent.IsValid
					&& l.SpatialContent.Value is OuterExtSpatialContent o
					&& o.PlaneHeight.IsValid)
				.ToArray();

			// Example: with layers 0, 1 and 2, if 0 and 2 are too close, layer 0 is raised, both
			// loops end, and the next pass of the while loop starts again at layer 0.
			bool changed = true;
			while (changed) {
				changed = false;

				for (int i = 0; i < layers.Length; i++) {
					LayerContent layer = layers[i];

					for (int j = i + 1; j < layers.Length; j++) {
						if (AreLayersTooClose(layer, layers[j])) {
							// Fix layer height

							var cnt = (OuterExtSpatialContent)layer.SpatialContent.Value;

							// The step is converted to SI and then back into metric units, because
							// PlaneHeight holds a metric value.
							IUnitsService units = this.registry.GetPrefered<IUnitsService>();
							var cSchemeI = Model.Units.Length.CentimetreInchGroup.Default;
							double minStepSI = cSchemeI.ConvertToSI(units.MeasurementSystem, 1);
							double minStepMetric = cSchemeI.ConvertToUnit(
								MeasurementSystem.Metric, minStepSI);

							cnt.PlaneHeight.Value += minStepMetric;


							// Start over due to data changes by fix

							changed = true;
							// Setting both indices to the length ends the inner and outer loops
							// after a single fix, since the raised layer may now be too close to
							// another one.
							i = j = layers.Length;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a layer with every standard child under its StdContentNames name, wires its links
		/// and only then attaches it to the tree. The tree must already be a child of a
		/// ProjectContent that has a crown child, because the casts and lookups in
		/// SetupLayerConnections need both.
		/// </summary>
		private static LayerContent LayerAdd(IRegistry registry, TreeContent tree) {
			ProjectContent project = (ProjectContent)tree.Parent;
			LayerContent cnt = (LayerContent)registry.GetOne<LayerContentType>().Create();
			cnt.LayerName.Value = GetUnusedLayerName(registry, tree);

			OuterExtSpatialContent spatial = (OuterExtSpatialContent)registry.GetOne<OuterExtSpatialContentType>().Create();
			spatial.Name = StdContentNames.SpatialContent;
			// For Concrete sensors the default sensor positions are replaced by a clone made with
			// 0.0 and null.
			if (project.ProjectOptions.Value.Sensors == SensorParameters.Concrete) {
				spatial.SensorPositions.Value = spatial.SensorPositions.Value.Clone(0.0, null);
			}
			cnt.AddChild(spatial);

			RowBasedTimeContent time = (RowBasedTimeContent)registry.GetOne<RowBasedTimeContentType>().Create();
			time.Name = StdContentNames.TimeContent;
			cnt.AddChild(time);

			VelocityGraphContent velocityGraph = (VelocityGraphContent)registry.GetOne<VelocityGraphContentType>().Create();
			velocityGraph.Name = StdContentNames.VelocityGraphContent;
			cnt.AddChild(velocityGraph);

			ReferenceVelocityContent velocityRef = (ReferenceVelocityContent)registry.GetOne<ReferenceVelocityContentType>().Create();
			velocityRef.Name = StdContentNames.ReferenceVelocities;
			cnt.AddChild(velocityRef);

			var appSettings = registry.GetOne<IApplicationSettings>();

			CracksContent cracks = (CracksContent)registry.GetOne<CracksContentType>().Create();
			cracks.Name = StdContentNames.CrackContent;
			cnt.AddChild(cracks);

			StdVelocityMapContent velocityMap = (StdVelocityMapContent)registry.GetOne<StdVelocityMapContentType>().Create();
			velocityMap.Name = StdContentNames.VelocityMapContent;
			cnt.AddChild(velocityMap);

			StaticalContent staticalContent = (StaticalContent)registry.GetOne<StaticalContentType>().Create();
			staticalContent.Name = StdContentNames.StaticalContent;
			cnt.AddChild(staticalContent);

			AreaMapContent areaMapContent = (AreaMapContent)registry.GetOne<AreaMapContentType>().Create();
			areaMapContent.Name = StdContentNames.AreaMapContent;
			cnt.AddChild(areaMapContent);

			WeightAboveLayerContent gForceCnt = (WeightAboveLayerContent)registry.GetOne<WeightAboveLayerContentType>().Create();
			gForceCnt.Name = StdContentNames.WeightAboveLayerContent;
			cnt.AddChild(gForceCnt);

			StressContent stressCnt = (StressContent)registry.GetOne<StressContentType>().Create();
			stressCnt.Name = StdContentNames.StressContent;
			cnt.AddChild(stressCnt);


			// Links are connected while the layer is still detached; afterwards the weight content
			// is hooked onto the tree and the layer's content tree is initialized.
			SetupLayerConnections(cnt, tree);

			tree.AddChild(cnt);
			gForceCnt.HookOn(tree);
			cnt.InitializeContentTreeAfterDataLinksConnected();
			return cnt;
		}

		/// <summary>
		/// Starts with the count of existing layers plus one and counts up until the formatted name
		/// is unused. Example: with two layers and one already named with index 3, the candidate
		/// for 3 is taken and 4 is returned.
		/// </summary>
		private static string GetUnusedLayerName(IRegistry registry, TreeContent tree) {
			string template = registry.GetPrefered<ITranslator>()
				.GetCatalog("ProjectController").GetText("NewLayer_Name");

			int index = tree.Layers.Count + 1;
			string layerName = String.Format(template, index);
			while (IsLayerNameInUse(tree, layerName)) {
				index++;
				layerName = String.Format(template, index);
			}

			return layerName;
		}

		/// <summary>
		/// Comparison ignores case, and layers without a valid name never count as a match.
		/// </summary>
		private static bool IsLayerNameInUse(TreeContent tree, string layerName) {
			foreach (LayerContent cnt in tree.Layers) {
				if (cnt.LayerName.IsValid
						&& String.Equals(cnt.LayerName.Value, layerName,
							StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The index comes from the spatial controller and indexes the tree's layers directly; the
		/// weight content is unhooked before the layer is removed and disposed.
		/// </summary>
		private void LayerRemove__UIThread(object sender, ArgumentEventArgs<int> e) {
			LayerContent cnt = this.tree_content.Layers[e.Argument];
			if (cnt.GForceForLayerContent.Value != null) {
				cnt.GForceForLayerContent.Value.UnHook();
			}
			// The layer is removed before DisposeTree, so the tree no longer holds a disposed
			// child.
			this.tree_content.RemoveChild(cnt, false);
			cnt.DisposeTree();
			this.MarkProjectAsChanged__UIThread();
		}

		#endregion

		#region Content data connection

		/// <summary>
		/// Only the crown's drag factor is tied to the tree at project level; everything else is
		/// linked per layer.
		/// </summary>
		private static void SetupProjectConnections(ProjectContent project) {
			TreeContent tree = (TreeContent)project.Find(StdContentNames.TreeContent);
			CrownContent crn_con = (CrownContent)tree.Find(StdContentNames.CrownContent);

			crn_con.DragFactor.Connect(tree.DragFactor);
		}

		/// <summary>
		/// Each layer's computed contents read their inputs from the layer's spatial and time data,
		/// from tree-wide values and from the crown. All children are looked up by property, so
		/// each must already exist and the casts require the spatial, time and velocity map types
		/// that LayerAdd and EnsureContent create.
		/// </summary>
		private static void SetupLayerConnections(LayerContent layer, TreeContent tree) {
			ProjectContent project = (ProjectContent)tree.Parent;

			SpatialContent spatialCnt = layer.SpatialContent.Value;
			RowBasedTimeContent timeCnt = (RowBasedTimeContent)layer.TimeContent.Value;
			VelocityGraphContent velocityGraphCnt = layer.VelocityGraphContent.Value;
			StdVelocityMapContent velocityMapCnt = (StdVelocityMapContent)layer.VelocityMapContent.Value;
			ReferenceVelocityContent velocityRefCnt = layer.ReferenceVelocityContent.Value;
			CracksContent cracksCnt = layer.CracksContent.Value;
			StaticalContent staticalCnt = layer.StaticalContent.Value;
			AreaMapContent areaCnt = layer.AreaMapContent.Value;
			WeightAboveLayerContent gForceCnt = layer.GForceForLayerContent.Value;
			StressContent stressCnt = layer.StressContent.Value;
			CrownContent crownCnt = (CrownContent)tree.Find(StdContentNames.CrownContent);

			// These tree-level links are reconnected for every layer; the tree's sensor positions
			// end up tied to the spatial content of the layer set up last.
			tree.ProjectOptions.Connect(project.ProjectOptions);
			tree.SensorPositions.Connect(((OuterExtSpatialContent)spatialCnt).SensorPositions);

			spatialCnt.ProjectOptions.Connect(project.ProjectOptions);

			timeCnt.SensorLayout.Connect(((OuterExtSpatialContent)spatialCnt).SensorPositions);
			timeCnt.A.Connect(tree.A);
			timeCnt.ProjectOptions.Connect(project.ProjectOptions);

			velocityGraphCnt.Distances.Connect(spatialCnt.Distances);
			velocityGraphCnt.RegularizedTimes.Connect(timeCnt.RegularizedTimes);
			velocityGraphCnt.MinRawLineVelocityInMps.Connect(tree.MinRawLineVelocityInMps);

			velocityMapCnt.PlaneCoordinates.Connect(spatialCnt.PlaneCoordinates);
			velocityMapCnt.RegularizedTimes.Connect(timeCnt.RegularizedTimes);
			velocityMapCnt.DistancesInCM.Connect(spatialCnt.Distances);
			velocityMapCnt.MinRawLineVelocityInMps.Connect(tree.MinRawLineVelocityInMps);
			velocityMapCnt.ProjectOptions.Connect(project.ProjectOptions);
			velocityMapCnt.TreeSpecies.Connect(tree.TreeSpecies);

			velocityRefCnt.VelocityGraph.Connect(velocityGraphCnt.Graph);
			velocityRefCnt.TreeSpecies.Connect(tree.TreeSpecies);
			velocityRefCnt.UnlockVelocityLimits.Connect(DebugAppSettings.UnlockVelocityLimits);

			cracksCnt.Distances.Connect(spatialCnt.Distances);
			cracksCnt.RegularizedTimes.Connect(timeCnt.RegularizedTimes);

			// The cracks content needs a plain number, so the adapter reads HighBound from the
			// current standardizer, with NaN as default and a positive-number validator.
			var refVelAdaptor = new Zennorio.DataFlow.Adapter<VelocityStandardizer, double>(
				vs => vs.HighBound, double.NaN);
			refVelAdaptor.Validator = Zennorio.DataFlow.Validators.Double.Positive;
			refVelAdaptor.Source.Connect(velocityRefCnt.CurrentVelocityStandardizer);
			cracksCnt.ReferenceVelocity.Connect(refVelAdaptor.Target);

			staticalCnt.YieldStrength.Connect(tree.YieldStrength);
			staticalCnt.Plane.Connect(spatialCnt.Plane);
			staticalCnt.MomentumProvider.Connect(crownCnt.MomentumProvider);
			staticalCnt.MaxStressValue.Connect(stressCnt.MaxStressValue);

			areaCnt.PlaneCoordinates.Connect(spatialCnt.PlaneCoordinates);
			areaCnt.PenetrationDepth.Connect(spatialCnt.PenetrationDepth);
			areaCnt.BarkThickness.Connect(spatialCnt.BarkThickness);
			areaCnt.VelocityStandardizer.Connect(velocityRefCnt.CurrentVelocityStandardizer);
			areaCnt.VelocityMap.Connect(velocityMapCnt.Map);
			areaCnt.Map2PlaneHomography.Connect(velocityMapCnt.Map2PlaneHomography);

			// The weight above a layer uses the area computed by the area map, and the stress
			// content uses both that weight and the area results, so all of them depend on the
			// spatial and velocity-map links above.
			gForceCnt.Plane.Connect(spatialCnt.Plane);
			gForceCnt.CrownTotalHeight.Connect(crownCnt.TotalTreeHeightInMeters);
			gForceCnt.Density.Connect(tree.Density);
			gForceCnt.Area.Connect(areaCnt.TotalArea);
			stressCnt.CrownTotalHeight.Connect(crownCnt.TotalTreeHeightInMeters);
			stressCnt.DecayedArea.Connect(areaCnt.DecayedArea);
			stressCnt.Frontiers.Connect(areaCnt.Frontiers);
			stressCnt.InertiaCenter.Connect(areaCnt.InertiaCenter);
			stressCnt.InertiaXX.Connect(areaCnt.InertiaXX);
			stressCnt.InertiaYY.Connect(areaCnt.InertiaYY);
			stressCnt.InertiaXY.Connect(areaCnt.InertiaXY);
			stressCnt.Map2PlaneCorrectedHomography.Connect(areaCnt.Map2PlaneCorrectedHomography);
			stressCnt.Moment.Connect(staticalCnt.Moment);
			stressCnt.Plane.Connect(spatialCnt.Plane);
			stressCnt.TiltAngle.Connect(crownCnt.ManualOrDrawnTiltAngleInRadians);
			stressCnt.TiltDirection.Connect(crownCnt.TiltDirectionInRadians);
			stressCnt.TotalArea.Connect(areaCnt.TotalArea);
			stressCnt.TotalGForce.Connect(gForceCnt.TotalGForce);
		}

		/// <summary>
		/// Returns the existing child whenever the name is found, without checking its type; only a
		/// missing name creates a new content of TType.
		/// </summary>
		private static Content.Content EnsureContent<TType>(IRegistry registry, string name,
				Content.Content parent)
				where TType : ContentType {
			Content.Content cnt = parent.TryFind(name);

			if (cnt == null) {
				cnt = registry.GetOne<TType>().Create();
				cnt.Name = name;
				parent.AddChild(cnt);
			}

			return cnt;
		}

		/// <summary>
		/// The container is pointed at the project's extracted-images folder whether it was just
		/// created or loaded.
		/// </summary>
		private static void EnsureImageContainerContent(IRegistry registry,
				ProjectContent projectContent) {
			ImageContainerContent cnt = (ImageContainerContent)EnsureContent<ImageContainerContentType>(
					registry, StdContentNames.ImageContainerContent, projectContent);
			cnt.UseDirectory(projectContent.ExtractedImagesDirPath);
		}

		#endregion



		#region Saving / Loading

		/// <summary>
		/// Decides where a manual save goes: never-saved projects and projects without a physical
		/// path go to Save As; a project with an F3dFile saves in place; a project opened from an
		/// archive without one saves to a .f3d file beside it.
		/// </summary>
		private async Task OnSaveButtonClickedAsync__UIThread(object sender, EventArgs e) {
			try {
				string projPath = this.proj_content?.TryGetPhysicalFilePath();
				bool hasPathNotF3d = string.IsNullOrEmpty(projPath);
				bool doSaveBecauseNewProject = this.isNewProject | hasPathNotF3d;
				if (doSaveBecauseNewProject) {
					// Prompt for location and filename

					await OnSaveAsButtonClickedAsync__UIThread(this, EventArgs.Empty);
					return;
				}


				// Save to same location as before (f3d or f3dx)

				bool F3dNameSet = this.proj_content?.F3dFile != null;
				bool doSaveBecauseOpenedF3dX = !hasPathNotF3d && !F3dNameSet;

				if (F3dNameSet) {
					await SaveIfWritableOrShowSaveAsDialogAsync__UIThread(
						this.proj_content.F3dFile, disposeIfNotWritable: false);

				} else if (doSaveBecauseOpenedF3dX) {
					// Example: a project opened from "tree.f3dx" is saved as "tree.f3d" in the
					// same folder; if that path belongs to another open project or can't be
					// locked, Save As is shown.
					if (this.TryLockFile__UIThread(
							EnsureF3dFileExtension(projPath), out FileLocker lockedFile)) {
						// Save as .f3d next to .f3dx

						await SaveIfWritableOrShowSaveAsDialogAsync__UIThread(
							lockedFile, disposeIfNotWritable: true);
					} else {
						await OnSaveAsButtonClickedAsync__UIThread(this, EventArgs.Empty);
					}
				}
			} catch (Exception ex) {
				FLog.Error("Failed to save project!", ex);
				await ArborSonic3DErrorReport.HandleAsync(ex, false, this.gui.FindForm());
			}
		}

		/// <summary>
		/// Fills the dialog with the project's folder and, if the dialog has no file name yet, the
		/// project file name without its extension; returns true only when the user confirms.
		/// </summary>
		private bool ShowSaveDialog__UIThread() {
			string projPath = this.proj_content?.TryGetPhysicalFilePath();
			if (!String.IsNullOrEmpty(projPath)) {
				this.gui.ProjectSaveDialog.InitialDirectory = Path.GetDirectoryName(projPath);
			} else {
				// Save dialog below will use "Documents" directory by default
				this.gui.ProjectSaveDialog.InitialDirectory = string.Empty;
			}

			string selectedFileName = this.gui.ProjectSaveDialog.FileName;
			if (string.IsNullOrEmpty(selectedFileName) && !String.IsNullOrEmpty(projPath)) {
				selectedFileName = Path.GetFileName(projPath);
			}
			if (!String.IsNullOrEmpty(selectedFileName)) {
				this.gui.ProjectSaveDialog.FileName = Path.GetFileNameWithoutExtension(
						selectedFileName);
			}

			return this.gui.ProjectSaveDialog.ShowDialog(this.gui.FindForm()) == DialogResult.OK;
		}

		/// <summary>
		/// Runs again after a lock failure, so the dialog reappears until the user picks a lockable
		/// path or cancels.
		/// </summary>
		private async Task OnSaveAsButtonClickedAsync__UIThread(object sender, EventArgs e) {
			try {
				// Ask for save file path

				if (!ShowSaveDialog__UIThread())
					return;

				string saveAsFilePath = this.gui.ProjectSaveDialog.FileName;
				

				// Lock file

				if (this.proj_content?.F3dFile != null) {
					// Choosing the project's own file again saves in place through the existing
					// lock instead of locking the file a second time.
					if (this.proj_content?.F3dFile?.PathEquals(saveAsFilePath) == true) {
						// Just save normally since the actually same file is already there

						await SaveIfWritableOrShowSaveAsDialogAsync__UIThread(
							this.proj_content.F3dFile, disposeIfNotWritable: false);
						return;
					}
				}
				// The chosen name always gets the .f3d extension, whatever extension the user
				// typed.
				if (TryLockFile__UIThread(EnsureF3dFileExtension(
						saveAsFilePath), out FileLocker lockedFile)) {
					await SaveIfWritableOrShowSaveAsDialogAsync__UIThread(
							lockedFile, disposeIfNotWritable: true, saveAs: true);
				} else {
					// Show save dialog again
					await OnSaveAsButtonClickedAsync__UIThread(this, EventArgs.Empty);
				}
			} catch (Exception ex) {
				FLog.Error("Failed to save project!", ex);
				await ArborSonic3DErrorReport.HandleAsync(ex, false, this.gui.FindForm());
			}
		}

		/// <summary>
		/// A target that differs from the current F3dFile is a new file: after a successful save it
		/// replaces F3dFile and the old lock is released. A target that can't be written is
		/// released only when this call owns it, and Save As is shown again.
		/// </summary>
		private async Task SaveIfWritableOrShowSaveAsDialogAsync__UIThread(FileLocker targetFile,
				bool disposeIfNotWritable, bool saveAs = false) {

			bool isNewFile = this.proj_content?.F3dFile != targetFile;

			try {
				// Check file writability

				if (!targetFile.IsFileWritable(out Exception writeAccessException)) {
					if (disposeIfNotWritable) {
						targetFile.Dispose();
					}

					this.ShowSaveErrorMessage__UIThread(writeAccessException, targetFile.FullPath);
					await OnSaveAsButtonClickedAsync__UIThread(this, EventArgs.Empty);
					return;
				}


				// Save file

				FileLocker prevF3dFile = null;
				// Writes first and switches F3dFile afterwards, so a failing write leaves the
				// project pointing at its previous file.
				SaveProjectContent__Locked(targetFile, this.proj_content, isAutoSave: false);
				if (isNewFile) {
					prevF3dFile = this.proj_content.F3dFile;
					this.proj_content.F3dFile = targetFile;
				}
				try {
					prevF3dFile?.Dispose();
				} catch {
				}


				// Update GUI

				try {
					// Clearing both flags cancels the pending auto-save, since
					// AutoSaveIfChanged__UIThread writes nothing while its flag is false.
					this.isNewProject = false;
					this.hasUnsavedChanged_RegularSave = false;
					this.hasUnsavedChanged_AutoSave = false;
					this.UpdateTitle__UIThread();
				} catch (Exception ex) {
					// Not a critical error
					FLog.Warn("Failed to update form title!", ex);
				}


				// A plain save sends the source archive to the recycle bin, while Save As only
				// releases its lock and leaves it on disk.
				if (!saveAs) {
					this.DeleteF3dxFile();
				} else {
					FileLocker prevFileLocker = this.proj_content.OriginalF3dxFile;
					this.proj_content.OriginalF3dxFile = null;
					prevFileLocker?.Dispose();
				}
			} catch (Exception ex) {
				// The report gets the target file attached when possible; a new target is then
				// released and removed from F3dFile if it had already been assigned.
				FLog.Error("Failed to save project!", ex);
				await ArborSonic3DErrorReport.HandleAsync(ex, false, this.gui.FindForm(),
					onReportCreated: report => {
						try {
							report.AddFile(targetFile.FullPath);
						} catch { }
					}
				);

				// Revert if save failed and this was save-as

				if (isNewFile) {
					targetFile?.Dispose();
					if (this.proj_content.F3dFile == targetFile)
						this.proj_content.F3dFile = null;
				}
			}
		}

		/// <summary>
		/// Builds the fixed skeleton: project, tree, dynamic properties and crown under the tree,
		/// and an image container under the project. Project connections are made before the first
		/// layer is added, since the layer's links need the crown.
		/// </summary>
		private static ProjectContent CreateNewProjectContent(IRegistry registry,
				string extractionDir, bool addLayer = true) {

			ProjectContent cnt = null;
			try {
				// The extraction folder given here becomes the project's working folder; its image
				// subfolder is used by the image container below.
				cnt = (ProjectContent)registry.GetOne<ProjectContentType>().CreateNew(extractionDir);
				cnt.Name = StdContentNames.ZennorioProjectContent;

				TreeContent tree = (TreeContent)registry.GetOne<TreeContentType>().Create();
				tree.Name = StdContentNames.TreeContent;
				cnt.AddChild(tree);

				GeneralContent dynamicPropertiesCnt = (GeneralContent)registry.GetOne<
						GeneralContentType>().Create();
				dynamicPropertiesCnt.Name = StdContentNames.DynamicPropertiesContent;
				tree.AddChild(dynamicPropertiesCnt);

				CrownContent crownCnt = (CrownContent)tree.Type.Registry.GetOne<
						CrownContentType>().Create();
				crownCnt.Name = StdContentNames.CrownContent;
				tree.AddChild(crownCnt);

				ImageContainerContent imageCnt = (ImageContainerContent)registry
						.GetOne<ImageContainerContentType>().Create();
				imageCnt.Name = StdContentNames.ImageContainerContent;
				imageCnt.UseDirectory(cnt.ExtractedImagesDirPath);
				cnt.AddChild(imageCnt);

				SetupProjectConnections(cnt);

				if (addLayer) {
					LayerAdd(registry, tree);	// Setup project connections first
				}

				// Ids stored in loaded data are kept; a missing project id gets a new GUID in "n"
				// format, which is 32 hex digits without hyphens.
				if (!cnt.HasProjectId) {
					cnt.TrySetProjectId(Guid.NewGuid().ToString("n",
							System.Globalization.CultureInfo.InvariantCulture));
				}
				if (!cnt.HasCreatorId) {
					cnt.TrySetCreatorId(UploadId.GetCreatorId());
				}

				cnt.InitializeContentTreeAfterDataLinksConnected();
				return cnt;
			} catch {
				// ReleaseProject unlocks and disposes the partial content and sets cnt to null
				// before the exception is rethrown.
				ReleaseProject(ref cnt);
				throw;
			}
		}

		/// <summary>
		/// Detects the format by content, not by extension: XML first, then an archive with
		/// project.xml, then an archive with project.f3d. ZipHasEntry wraps every archive read
		/// failure, so a file that is neither XML nor an archive surfaces as ZipException, and the
		/// "Unknown file format" error only arises for an archive lacking both entries.
		/// </summary>
		private static ProjectContent LoadProjectContent_SetProjectOptionsFallback(
				IRegistry registry, FileLocker projectFile) {

			try {
				if (IsXmlFile(projectFile))
					return LoadF3dXml(registry, projectFile);

				if (HasF3dxZipContent(projectFile))
					return LoadF3dx(registry, projectFile);

				if (HasF3dZipContent(projectFile))
					return LoadF3dZip(registry, projectFile);

				throw new FormatException(
						"Unknown file format for file \"" + projectFile.FullPath + "\"");
			} catch (ZipException) {
				// Already wrapped exceptions pass through so they are not wrapped twice.
				throw;
			} catch (ICSharpCode.SharpZipLib.SharpZipBaseException ex) {
				throw new ZipException(ex);
			} catch (Exception ex) {
				// Failures from deeper calls are wrapped as ZipException only if their stack
				// trace, or that of an inner exception, mentions the archive library.
				if (IsSharpZipLibException(ex)) {
					throw new ZipException(ex);
				}
				throw;
			}
		}

		/// <summary>
		/// Walks the exception chain: an AggregateException with inner exceptions answers true if
		/// any of them matches, and otherwise the single InnerException is checked recursively,
		/// ending with false at null. Any failure while checking returns false.
		/// </summary>
		private static bool IsSharpZipLibException(Exception ex) {
			try {
				if (ex == null)
					return false;

				if (ex.StackTrace.IndexOf("SharpZipLib",
						StringComparison.OrdinalIgnoreCase) != -1) {
					return true;
				}

				if (ex is AggregateException aex) {
					if (aex.InnerExceptions?.Count > 0) {
						foreach (Exception iex in aex.InnerExceptions) {
							if (IsSharpZipLibException(iex)) {
								return true;
							}
						}
						return false;
					}
				}

				return IsSharpZipLibException(ex.InnerException);
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Imports an archive in the other project format into new content. The archive is
		/// extracted into one temporary folder that is always deleted, while a second folder
		/// becomes the new project's working folder and is kept only on success.
		/// </summary>
		private static ProjectContent LoadF3dx(IRegistry registry, FileLocker projectFile) {
			string inputDirPath = ProjectContent.CreateNewExtractionDirPath(registry);
			string outputDirPath = ProjectContent.CreateNewExtractionDirPath(registry);
			bool deleteExtractedFilesDir = true;

			ProjectContent cnt = null;
			try {
				// Delete stale temporary file next to the project file

				string tempF3dx = Path.Combine(Path.GetDirectoryName(
						projectFile.FullPath), "temporary.f3dx");
				// A leftover "temporary.f3dx" next to the project file is deleted before
				// importing.
				if (File.Exists(tempF3dx)) {
					File.Delete(tempF3dx);
				}


				// Extract .f3dx

				ExtractLockedFile(projectFile, inputDirPath);
				var extractedFiles = new ProjectFiles(inputDirPath, false, true);
				var project = Project.LoadFrom(extractedFiles, Zennorio.Common.Application.DefaultValues, false);


				// Setup tree

				cnt = CreateNewProjectContent(registry, outputDirPath, addLayer: false);
				// The source archive's lock is handed to the content, so it stays locked until a
				// save deletes or releases it.
				cnt.OriginalF3dxFile = projectFile;
				var tree = (TreeContent)cnt.Find(StdContentNames.TreeContent);

				if (!cnt.HasCreatorId) {
					cnt.TrySetCreatorId(UploadId.GetCreatorId());
				}
				// The archive's date is kept in local time for F3dxCreationDate and unchanged for
				// CreationDate; a missing date leaves the CreationDate from
				// CreateNewProjectContent in place.
				cnt.F3dxCreationDate = project.CreationDate?.ToLocalTime();
				if (project.CreationDate != null) {
					cnt.CreationDate = project.CreationDate;
				}
				if (!string.IsNullOrEmpty(project.ProjectId)) {
					cnt.OverwriteProjectId(project.ProjectId);
				}

				// GPS locations, notes, species and id come from the archive; the rest of the
				// skeleton is the default one built above.
				tree.GPS.Value = project.GpsLocations;

				// Hack: Normalize newlines to avoid in-app text change on load, 
				// which is something we don't want to happen unless explicitely typed
				// by the user.
				cnt.Notes = NormalizeNewlines(project.Notes);

				if (project.TreeSpeciesId != null) {
					TaxonomyDatabase taxonomyDatabase = LatestTaxonomy.Database;
					ITranslator translator = registry.GetPrefered<ITranslator>();

					// An unknown species id fails the whole import with KeyNotFoundException
					// instead of leaving the species empty.
					tree.TreeSpecies.Value = taxonomyDatabase.FindNode(project.TreeSpeciesId.Value)
						?? throw new KeyNotFoundException($"Could not find tree species ID! ({project.TreeSpeciesId})");
				}


				// Add layers

				foreach (F3DModel.Layer f3dLay in project.Layers) {
					// Each imported layer is a fully wired standard layer, then overwritten with
					// the archive's name, height, sensor layout and readings.
					LayerContent layerCnt = LayerAdd(registry, tree);
					layerCnt.LayerName.Value = f3dLay.Name;

					// Horizontal tab

					OuterExtSpatialContent layerSpatial = (OuterExtSpatialContent)layerCnt.Find(
							StdContentNames.SpatialContent);
					// The archive stores heights in metres and PlaneHeight takes centimetres: 1.3
					// m becomes 130.
					layerSpatial.PlaneHeight.Value = 100.0 * f3dLay.HeightInMeters;
					// Unknown shapes abort the import; negative layout parameters are clamped to
					// 0, e.g. { 30, -2 } becomes { 30, 0 }.
					layerSpatial.SensorPositions.Value =
							Model.OuterExtSensorPositions.ImportFromF3DX(
									f3dLay.SensorLayout.Shape switch {
										SensorLayoutShape.Circle => OuterExtPositionScheme.Circle,
										SensorLayoutShape.Ellipse => OuterExtPositionScheme.Ellipse,
										SensorLayoutShape.Irregular => OuterExtPositionScheme.Irregular,
										SensorLayoutShape.Irregular3 => OuterExtPositionScheme.Irregular3,
										_ => throw new Exception(
												$"Unknown F3droid layout shape: {f3dLay.SensorLayout.Shape}!")
									},
									f3dLay.SensorCount,
									f3dLay.SensorLayout.Parameters.Values
										.Select(d => d < 0 ? 0 : d)	// F3droid supports borders
										.ToArray()
							);

					// Vertical tab (time rows)

					RowBasedTimeContent timeCnt = (RowBasedTimeContent)layerCnt.Find(StdContentNames.TimeContent);

					// Each reading is added as a time row with the layer's sensor count, before
					// the content tree is initialized.
					foreach (SerialPort.BrabeLor.F3DTimeRow row in f3dLay.Readings) {
						var timeRow = row.ToArray();
						timeCnt.TimeRows.Value.Add(
							new TimeRows.Row(timeRow, null),
							true,
							f3dLay.SensorCount);
					}
				}
				cnt.InitializeContentTreeAfterDataLinksConnected();


				// Override project options like raw time

				ProjectOptions oldProjOpt = cnt.ProjectOptions.Value;
				// Keeps the other options but sets the minimum good row count to 1 for imported
				// data.
				cnt.ProjectOptions.Value = new ProjectOptions(
					sensors: oldProjOpt.Sensors,
					autoFilterLimit: oldProjOpt.AutoFilterLimit,
					minGoodRowCount: 1,	// Handled in import process
					relTimeErrorThreshold: oldProjOpt.RelTimeErrorThreshold);


				// Move images to content

				ImageContainerContent imageCnt = (ImageContainerContent)cnt.Find(
					StdContentNames.ImageContainerContent);
				// Images are added to the content from the extracted folder before
				// CleanExtractionDir deletes the other extracted files.
				string sourceImageDir = Path.Combine(extractedFiles.ExtractedFilesDir, "images");
				if (Directory.Exists(sourceImageDir)) {
					foreach (string srcImg in Directory.GetFiles(sourceImageDir, "*", searchOption: SearchOption.TopDirectoryOnly)) {
						imageCnt.AddImageFromFilePath(srcImg);
					}
				}

				// Copy log files - binary and JSON - (temporarily) between project content folders

				string sourceRecordingDir = Path.Combine(extractedFiles.ExtractedFilesDir, "recordings");
				// Recordings are copied into the new project folder: text logs as they are, JSON
				// logs converted to binary logs.
				if (Directory.Exists(sourceRecordingDir)) {
					string destRecordingDir = Path.Combine(outputDirPath, "recordings");
					ImportBinarySerialLogFilesFromF3dx(sourceRecordingDir, destRecordingDir);
					ImportJsonSerialLogFilesFromF3dx(sourceRecordingDir, destRecordingDir, projectFile);
				}


				// Delete all extracted files, except images/recordings

				extractedFiles.CleanExtractionDir(true);


				// Strip .f3dx down to metadata

				StripImagesFromF3dx(cnt.OriginalF3dxFile, Path.Combine(
						outputDirPath, EmbeddedF3dxFileName));


				// Success keeps the working folder; the finally block still removes the temporary
				// extraction folder.
				deleteExtractedFilesDir = false;
				return cnt;
			} catch {
				ReleaseProject(ref cnt);
				throw;
			} finally {
				// Delete extracted files

				if (Directory.Exists(inputDirPath))
					Directory.Delete(inputDirPath, true);
				if (deleteExtractedFilesDir && Directory.Exists(outputDirPath))
					Directory.Delete(outputDirPath, true);
			}
		}

		/// <summary>
		/// Every line is appended with the platform newline, so the result always ends with one.
		/// Example: "a\nb" becomes "a", newline, "b", newline.
		/// </summary>
		private static string NormalizeNewlines(string input) {
			if (string.IsNullOrEmpty(input)) {
				return input;
			}

			// StringReader normalizes newlines ("\r\n", "\n", "\r")
			// into a single line break
			var sr = new StringReader(input);
			// Null and empty input are returned unchanged by the check above, so this builder only
			// handles text.
			var sb = new StringBuilder();
			string line;
			while ((line = sr.ReadLine()) != null) {
				sb.AppendLine(line);
			}

			return sb.ToString();
		}

		/// <summary>
		/// The output folder is cleaned when ProjectFiles2 is created, so no files from an earlier
		/// extraction remain.
		/// </summary>
		private static void ExtractLockedFile(FileLocker zipFile, string outputDirPath) {
			var projFiles = new ProjectFiles2(outputDirPath, cleanDirNow: true);
			projFiles.ExtractFrom(zipFile, cleanExtractionDir: false);
		}

		/// <summary>
		/// The content extracts the archive into a new folder; the extracted project XML is then
		/// locked and read into the content tree.
		/// </summary>
		private static ProjectContent LoadF3dZip(IRegistry registry, FileLocker projectFile) {
			ProjectContent cnt = null;
			try {
				ProjectContentType projCntType = registry.GetOne<ProjectContentType>();
				cnt = (ProjectContent)projCntType.CreateFromFile(projectFile,
					ProjectContent.CreateNewExtractionDirPath(registry));
				using (FileLocker extractedXmlFile = FileLocker.Lock(
						cnt.ExtractedF3dFilePath, System.IO.FileMode.Open)) {
					LoadExtractedXmlFile(cnt, registry, extractedXmlFile);
				}
				// Without a stored creation date, the date of an embedded source archive is used
				// if one can be read.
				if (cnt.CreationDate == null && TryLoadEmbeddedF3dxCreationDate(registry, cnt, out DateTime? date)) {
					cnt.CreationDate = date;
				}


				// Assigned last, so a failure above does not leave the content holding the file
				// lock that ReleaseProject would clear.
				cnt.F3dFile = projectFile;
				return cnt;
			} catch {
				ReleaseProject(ref cnt);
				throw;
			}
		}

		/// <summary>
		/// Reads a plain XML project directly from the locked file, then copies it to the
		/// extracted-file path so later saves start from that copy.
		/// </summary>
		private static ProjectContent LoadF3dXml(IRegistry registry, FileLocker projectFile) {
			ProjectContent cnt = null;
			try {
				ProjectContentType projCntType = registry.GetOne<ProjectContentType>();
				cnt = (ProjectContent)projCntType.CreateNew(ProjectContent.CreateNewExtractionDirPath(registry));

				LoadExtractedXmlFile(cnt, registry, projectFile);

				using (FileLocker fl = FileLocker.Lock(
						cnt.ExtractedF3dFilePath, System.IO.FileMode.Create)) {
					projectFile.CopyTo(fl);
				}

				// Example: for "tree.f3d" the images come from a sibling folder "tree_Images", and
				// files already present in the target are overwritten.
				var imgDir = Path.Combine(Path.GetDirectoryName(projectFile.FullPath),
					Path.GetFileNameWithoutExtension(projectFile.FullPath) + "_Images");
				if (Directory.Exists(imgDir)) {
					string[] files = Directory.GetFiles(imgDir, "*", searchOption: SearchOption.TopDirectoryOnly);
					Directory.CreateDirectory(cnt.ExtractedImagesDirPath);
					foreach (string file in files) {
						File.Copy(file, Path.Combine(cnt.ExtractedImagesDirPath, Path.GetFileName(file)), true);
					}
				}

				cnt.F3dFile = projectFile;
				return cnt;
			} catch {
				ReleaseProject(ref cnt);
				throw;
			}
		}

		// Assumes that projectContent can be assigned to null afterwards
		private static void ReleaseProject(ref ProjectContent projectContent) {
			// Null input is a no-op, so callers can call this from their catch blocks whether or
			// not content was created.
			if (projectContent == null)
				return;

			// The project file stays locked for the caller, who still names it in its message
			projectContent.F3dFile = null;
			// Both file references are cleared before cleanup, so CleanUpFilesAndUnlock leaves the
			// caller's project file locked.
			projectContent.OriginalF3dxFile = null;
			try {
				projectContent.CleanUpFilesAndUnlock();
			} catch { }

			try {
				projectContent.Dispose();
			} catch { }

			// Clears the caller's variable through the ref parameter, so later code can't use the
			// disposed content.
			projectContent = null;
		}

		/// <summary>
		/// Searches all content, not just direct children, and requires exactly one tree.
		/// </summary>
		private static bool CheckProjectStructure(ProjectContent proj_cnt) {
			var trees = new List<Content.Content>(proj_cnt.FindAll(
				(Content.Content c) => c is TreeContent));
			return trees.Count == 1;
		}

		/// <summary>
		/// Turns the path into a full path first, then replaces any extension with ".f3d":
		/// "tree.f3dx" and "tree" both become "tree.f3d".
		/// </summary>
		private static string EnsureF3dFileExtension(string file_name) {
			file_name = Path.GetFullPath(file_name);
			return Path.Combine(Path.GetDirectoryName(file_name),
				Path.GetFileNameWithoutExtension(file_name) + ".f3d");
		}

		/// <summary>
		/// The reference is cleared and the lock released before deleting, because the file can't
		/// be moved while locked; the file goes to the recycle bin and any failure is ignored.
		/// </summary>
		private void DeleteF3dxFile() {
			try {
				FileLocker prevFileLocker = this.proj_content.OriginalF3dxFile;
				string path = prevFileLocker?.FullPath;
				this.proj_content.OriginalF3dxFile = null;
				prevFileLocker?.Dispose();
				if (File.Exists(path)) {
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path,
						Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
						Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				}
			} catch {
			}
		}

		/// <summary>
		/// Per-project lock, so a manual save and an auto-save of the same project never write at
		/// the same time. Only manual saves add to the upload queue and the recent-files list.
		/// </summary>
		public static void SaveProjectContent__Locked(FileLocker lockedFile,
				ProjectContent proj_cnt, bool isAutoSave) {
			lock (proj_cnt.saveProjectContentLock) {
				// The extracted XML is rewritten from the current content tree before SaveTo
				// writes the project file.
				SaveExtractedXmlFile(proj_cnt);

				proj_cnt.SaveTo(lockedFile);

				// After the write, loose images beside the file that are now inside it are
				// removed.
				DeleteF3dImagesDirectory(lockedFile);

				// Add to queue

				try {
					if (!isAutoSave)
						UploadQueue.TryAddToQueue_AfterSave(proj_cnt, lockedFile);
				} catch (Exception ex) {
					FLog.Error("Failed to add to queue!", ex);
				}

				// Record in recent projects (but not auto-saves)

				if (!isAutoSave)
					RecentProjectFiles.Append(lockedFile.FullPath, true);
			}
		}

		/// <summary>
		/// Set after the first auto-save failure report and never reset, so at most one such report
		/// is saved per process.
		/// </summary>
		private static bool supressAutoSaveErrorReports = false;

		/// <summary>
		/// Refuses a path that another open project uses as its F3dFile; the project's own path is
		/// allowed. Lock failures show the save error and return false instead of throwing.
		/// </summary>
		private bool TryLockFile__UIThread(string targetFilePath, out FileLocker lockedFile) {
			lockedFile = null;
			try {
				if (IsF3dFilePathInUse(Path.GetFullPath(targetFilePath), this.proj_content)) {
					DialogResult res = MessageBox.Show(fileInUseMessageEntry.Text,
							fileInUseTitleEntry.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				lockedFile = FileLocker.Lock(targetFilePath, System.IO.FileMode.Create);
				return true;
			} catch (Exception ex) {
				this.ShowSaveErrorMessage__UIThread(ex, targetFilePath);
				return false;
			}
		}

		/// <summary>
		/// Shows the innermost useful message: the inner exception of a FileLocker stream failure,
		/// and then the first inner exception of an AggregateException, with the file path in
		/// front.
		/// </summary>
		private void ShowSaveErrorMessage__UIThread(Exception ex, string filePath) {
			Exception current_exception = ex;
			FLog.Debug("Failed to save file! (messagebox is shown instead of error report)",
				exception: ex);

			FileLocker.FileStreamCtorException streamCtorException =
					ExceptionHelper.FindFirst<FileLocker.FileStreamCtorException>(current_exception);
			current_exception = streamCtorException?.InnerException ?? current_exception;

			if (current_exception is AggregateException aggregateException) {
				current_exception = aggregateException.InnerExceptions.FirstOrDefault() ??
					current_exception;
			}

			string raw_message = current_exception?.Message;

			string message = CsvTranslations.Get("AppMainForm", "SaveError_Message");
			MessageBox.Show(message + " " + filePath + ".\r\n\r\n" + raw_message,
				CsvTranslations.Get("Common", "Error"),
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// False when the path is the project's own F3dFile; otherwise true only if another
		/// registered ProjectContent holds that path.
		/// </summary>
		private static bool IsF3dFilePathInUse(string targetFilePath, ProjectContent projectBeingSaved) {
			if (HasF3dFilePath(projectBeingSaved, targetFilePath))
				return false;

			ReadOnlyCollection<ProjectContent> instances = ProjectContent.Instances;
			bool otherInstanceHasPath = instances
				.Where(p => p != projectBeingSaved)
				.Any(p => HasF3dFilePath(p, targetFilePath));
			return otherInstanceHasPath;
		}

		/// <summary>
		/// A missing project id is generated from the content before serializing; a failure there
		/// is logged and the XML is still written.
		/// </summary>
		internal static void SaveExtractedXmlFile(ProjectContent projectContent) {
			try {
				if (!projectContent.HasProjectId) {
					projectContent.TrySetProjectId(Zennorio.ProjectUpload.UploadId
							.GenerateProjectIdFrom(projectContent));
				}
			} catch (Exception ex) {
				FLog.Error("Failed to set project id!", ex);
			}

			// The serialized state of the whole content tree is written as UTF-8 to the
			// extracted-file path, which SaveTo then uses.
			var serialized = new ContentNode(projectContent).SerializedState;
			using (var settingFile = new XmlSettingFile(serialized,
					projectContent.ExtractedF3dFilePath, Encoding.UTF8)) {
				settingFile.WriteFile();
			}
		}

		/// <summary>
		/// Reads the locked file through a read-only stream starting at its beginning, so the lock
		/// is kept while the content tree is restored from it.
		/// </summary>
		private static void LoadExtractedXmlFile(ProjectContent projectContent,
				IRegistry registry, FileLocker f3dXmlFile) {
			using (var settingFile = new XmlSettingFile(
					f3dXmlFile.SimulateOpen(readOnly: true, startPos: SeekOrigin.Begin),
					Encoding.UTF8)) {
				var root = (SettingObject)settingFile.Root;
				var adap = new ContentNode(projectContent);
				adap.Registry = registry;
				adap.SerializedState = root;
			}

			// A project loaded without a creator id gets the local creator id.
			if (!projectContent.HasCreatorId) {
				projectContent.TrySetCreatorId(UploadId.GetCreatorId());
			}
		}

		/// <summary>
		/// Removes loose images from the "&lt;name&gt;_Images" folder beside the saved file once
		/// the archive holds them under "project_Images/" with a nonzero size; the folder is
		/// removed too if nothing is left in it.
		/// </summary>
		private static void DeleteF3dImagesDirectory(FileLocker lockedFile) {
			var imgDirPath = Path.Combine(Path.GetDirectoryName(lockedFile.FullPath),
				Path.GetFileNameWithoutExtension(lockedFile.FullPath) + "_Images");

			if (!Directory.Exists(imgDirPath))
				return;

			var savedImageFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			using (Stream zipOpenStream = lockedFile.SimulateOpen(readOnly: true, startPos: SeekOrigin.Begin))
			using (var zipArchive = new ZipArchive(zipOpenStream, ZipArchiveMode.Read)) {
				foreach (ZipArchiveEntry entry in zipArchive.Entries) {
					// An entry whose full name differs from its bare name sits in a subfolder of
					// the archive.
					bool isContained = !
						(FileLocker.IsSamePath(entry.FullName, entry.Name));
					bool isInDir = entry.FullName.StartsWith(
						"project_Images/", StringComparison.OrdinalIgnoreCase);
					// Zero-length entries are ignored, so a loose file is only deleted when the
					// archive holds real content for it.
					if (isContained && isInDir && entry.Length > 0) {
						savedImageFileNames.Add(entry.Name);
					}
				}
			}

			string[] filesInDir = Directory.GetFiles(imgDirPath,
				"*", searchOption: SearchOption.TopDirectoryOnly);
			foreach (string file in filesInDir) {
				// Names are matched without regard to case; matching files go to the recycle bin,
				// and a failure for one file does not stop the others.
				if (savedImageFileNames.Contains(Path.GetFileName(file))) {
					try {
						Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(file,
							Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
							Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
					} catch { }
				}
			}
			// Checks all subfolders, so the folder is only removed when nothing at all is left in
			// it.
			string[] remainingFiles = Directory.GetFiles(imgDirPath, "*", SearchOption.AllDirectories);
			if (remainingFiles == null || remainingFiles.Length == 0) {
				try {
					Directory.Delete(imgDirPath);
				} catch { }
			}
		}

		/// <summary>
		/// Tests the first six characters for "&lt;?xml " followed by a space; a short file or any
		/// read error gives false. The StreamReader's encoding detection consumes a byte order
		/// mark, so a marked file still matches.
		/// </summary>
		private static bool IsXmlFile(FileLocker projectFile) {
			if (projectFile == null)
				throw new ArgumentNullException("projectFile");

			try {
				using (Stream fileProjectStream = projectFile.SimulateOpen(
						readOnly: true, startPos: SeekOrigin.Begin))
				using (var streamReader = new StreamReader(fileProjectStream)) {

					// Stops at end of file, and the && chain stops at the first mismatch, so no
					// more characters are read after it.
					bool NextCharEquals(char ch) {
						int rawChar = streamReader.Read();
						if (rawChar == -1)
							return false;
						return (ushort)rawChar == ch;
					}

					return NextCharEquals('<') && NextCharEquals('?')
						&& NextCharEquals('x') && NextCharEquals('m')
						&& NextCharEquals('l') && NextCharEquals(' ');
				}
			} catch {
				return false;
			}
		}

		/// <summary>
		/// An entry counts only if it exists and has at least one byte. Any failure, including a
		/// file that isn't an archive at all, is rethrown as ZipException.
		/// </summary>
		private static bool ZipHasEntry(FileLocker projectFile, string entryFileName) {
			try {
				// Locked file is passed as stream, not filepath, so sharing
				// violations can't happen.
				using (Stream fileProjectStream = projectFile.SimulateOpen(
						readOnly: true, startPos: SeekOrigin.Begin)) {
					using (var archive = new ZipArchive(
							fileProjectStream, ZipArchiveMode.Read)) {
						ZipArchiveEntry entry = archive.GetEntry(entryFileName);
						if (entry != null) {
							using (Stream stream = entry.Open()) {
								return stream.ReadByte() != -1;
							}
						}
					}
				}
				return false;
			} catch (Exception ex) {
				throw new ZipException(ex);
			}
		}

		/// <summary>
		/// The two detectors differ only in the entry they look for;
		/// LoadProjectContent_SetProjectOptionsFallback tests project.xml first.
		/// </summary>
		private static bool HasF3dxZipContent(FileLocker projectFile) {
			return ZipHasEntry(projectFile, "project.xml");
		}

		private static bool HasF3dZipContent(FileLocker projectFile) {
			return ZipHasEntry(projectFile, "project.f3d");
		}

		/// <summary>
		/// Copies the archive to the output path and deletes every entry under "images/" from the
		/// copy; the input archive is only read.
		/// </summary>
		private static void StripImagesFromF3dx(FileLocker inputFile, string outputFilePath) {
			using (FileLocker output = FileLocker.Lock(outputFilePath, System.IO.FileMode.Create)) {
				inputFile.CopyTo(output);

				using (Stream outputStream = output.SimulateOpen(
						readOnly: false, startPos: SeekOrigin.Begin)) {
					using (var zipArchive = new ZipArchive(outputStream, ZipArchiveMode.Update)) {
						// Entries are collected into an array first, because deleting entries
						// while enumerating the archive's live entry list is not possible.
						ZipArchiveEntry[] entries = zipArchive.Entries
							.Where(e => !FileLocker.IsSamePath(e.FullName, e.Name) &&
							            e.FullName.StartsWith("images/", StringComparison.OrdinalIgnoreCase))
							.ToArray();
						foreach (ZipArchiveEntry entry in entries) {
							entry.Delete();
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies each top-level .txt log into the destination folder, overwriting files with the
		/// same name; the folder is only created when there is at least one file.
		/// </summary>
		private static void ImportBinarySerialLogFilesFromF3dx(string androidRecordingsDirPath, string desktopRecordingsDirPath) {
			string[] srcBinaryFiles = Directory.GetFiles(androidRecordingsDirPath, "*.txt", System.IO.SearchOption.TopDirectoryOnly);
			foreach (string src in srcBinaryFiles) {
				Directory.CreateDirectory(desktopRecordingsDirPath);
				File.Copy(src, Path.Combine(desktopRecordingsDirPath, Path.GetFileName(src)), true);
			}
		}

		/// <summary>
		/// Converts each top-level JSON log into a new binary log file. Message times are offsets
		/// added to the UTC last-write time of the matching "recordings/" entry in the source
		/// archive.
		/// </summary>
		private static void ImportJsonSerialLogFilesFromF3dx(string androidRecordingsDirPath, string desktopRecordingsDirPath, FileLocker zipFile) {
			string[] srcJsonFiles = Directory.GetFiles(androidRecordingsDirPath, "*.json", System.IO.SearchOption.TopDirectoryOnly);
			foreach (string src in srcJsonFiles) {
				string fileDownloadPath = "recordings/" + Path.GetFileName(src);
				DateTime date = GetZipEntryDate(zipFile, fileDownloadPath);

				Directory.CreateDirectory(desktopRecordingsDirPath);
				// Each JSON file gets its own unused destination path, so converted logs never
				// append to each other.
				string dest = Zennorio.SerialPort.BinarySerialLogFile.GetUnusedFilePath(desktopRecordingsDirPath);

				JArray root;
				try {
					using (var sr = new StreamReader(src))
					using (var jr = new Newtonsoft.Json.JsonTextReader(sr)) {
						root = JArray.Load(jr, new Newtonsoft.Json.Linq.JsonLoadSettings {
							LineInfoHandling = Newtonsoft.Json.Linq.LineInfoHandling.Load
						});
					}
				} catch (Exception ex) {
					throw new IOException("Failed to load JSON log file!", ex);
				}

				try {
					// The first array element must be a header with version 1; any other version
					// or shape fails the import with a FormatException.
					int version = (int)root[0]["version"];
					if (version != 1) {
						throw new FormatException($"Unknown JSON log file format! (version {version})");
					}

					foreach (KeyValuePair<TimeSpan, byte[]> msg in ParseJsonLogFile(root).ToArray()) {
						Zennorio.SerialPort.BinarySerialLogFile.Append(dest,
							date + msg.Key, msg.Value);
					}
				} catch (Exception ex) {
					throw new FormatException("Failed to write binary log file!", ex);
				}
			}
		}

		/// <summary>
		/// Skips index 0, the header, and any entry that has an "exception" key. Example: a
		/// timestamp "00:00:01.5000000" gives 1.5 seconds, and data "AB\r\n" gives the ASCII bytes
		/// of "AB".
		/// </summary>
		private static IEnumerable<KeyValuePair<TimeSpan, byte[]>> ParseJsonLogFile(JArray rootArray) {
			for (int i = 1; i < rootArray.Count; i++) {
				var obj = (JObject)rootArray[i];

				if (!obj.ContainsKey("exception")) {
					string timestampJson = ((string)obj["timestamp"]);
					// The "c" format is the invariant TimeSpan format, so a value with another
					// layout throws.
					TimeSpan timestamp = TimeSpan.ParseExact(timestampJson,
						"c", CultureInfo.InvariantCulture);
					string dataJson = (string)obj["data"];
					byte[] msg = Encoding.ASCII.GetBytes(TrimTrailingNewline(dataJson));
					yield return new KeyValuePair<TimeSpan, byte[]>(timestamp, msg);
				}
			}
		}

		/// <summary>
		/// Throws a FormatException if the entry is missing, which aborts the import of that log.
		/// </summary>
		private static DateTime GetZipEntryDate(FileLocker zipFile, string zipEntryPath) {
			using (Stream zipFileStream = zipFile.SimulateOpen(readOnly: true, startPos: SeekOrigin.Begin))
			using (var zipArchive = new ZipArchive(zipFileStream, ZipArchiveMode.Read)) {
				ZipArchiveEntry entry = zipArchive.GetEntry(zipEntryPath);
				if (entry == null) {
					throw new FormatException($"Zip entry not found! ({zipEntryPath})");
				} else {
					DateTimeOffset date = entry.LastWriteTime;
					return date.UtcDateTime;
				}
			}
		}

		/// <summary>
		/// Null is rejected, while adding the same controller twice is ignored because of the index
		/// check.
		/// </summary>
		private static void AddOpenProject(ProjectController controller) {
			if (controller == null)
				throw new ArgumentNullException("controller");

			lock (ProjectController.projectsOpen) {
				if (ProjectController.IndexOfOpenProject(controller) == -1)
					ProjectController.projectsOpen.Add(controller);
			}
		}

		/// <summary>
		/// Null and controllers that are not registered are ignored, so closing twice is harmless
		/// here.
		/// </summary>
		private static void RemoveOpenProject(ProjectController controller) {
			if (controller == null)
				return;

			lock (ProjectController.projectsOpen) {
				int index = ProjectController.IndexOfOpenProject(controller);
				if (index != -1) {
					projectsOpen.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Compares references, not file paths.
		/// </summary>
		private static int IndexOfOpenProject(ProjectController controller) {
			for (int i = 0; i < ProjectController.projectsOpen.Count; ++i) {
				if (ProjectController.projectsOpen[i] == controller)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Callers must hold the list lock; paths are compared with FileLocker.IsSamePath against
		/// each project's physical file path.
		/// </summary>
		private static int IndexOfOpenProject(string filePath) {
			for (int i = 0; i < ProjectController.projectsOpen.Count; ++i) {
				ProjectController projController = ProjectController.projectsOpen[i];

				string exact = projController.proj_content.TryGetPhysicalFilePath();
				if (FileLocker.IsSamePath(filePath, exact))
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Returns true if the project matching name <i>filePath</i> is already open in the program.
		/// </summary>
		/// <param name="filePath">Filepath to look for open projects.</param>
		/// <param name="projectController">The controller already open.</param>
		/// <returns>true if the file is open.</returns>
		public static bool TryGetOpenProject(string filePath, out ProjectController projectController) {
			// The list lock covers both the search and the read, so the index still refers to the
			// same controller when it is read.
			lock (ProjectController.projectsOpen) {
				int index = IndexOfOpenProject(filePath);
				if (index != -1) {
					projectController = ProjectController.projectsOpen[index];
					return true;
				}
			}

			projectController = null;
			return false;
		}

		/// <summary>
		/// Shared by all controllers and guarded by locking the list itself.
		/// </summary>
		private static readonly List<ProjectController> projectsOpen = new List<ProjectController>();

		/// <summary>
		/// Does nothing once the content is disposed; otherwise stops the caliper and the time row
		/// reader of the sub-controllers that exist.
		/// </summary>
		internal void StopSerialDevice() {
			if (this.proj_content?.IsDisposed ?? true)
				return;
			this.spatial_cnt?.StopCaliper();
			this.time_cnt?.StopTimeRowReader();
		}

		/// <summary>
		/// False when the project, its file or its path is missing; otherwise compares with
		/// FileLocker.IsSamePath.
		/// </summary>
		internal static bool HasF3dFilePath(ProjectContent proj, string path) {
			string disk_path = proj?.F3dFile?.FullPath;
			if (String.IsNullOrEmpty(disk_path))
				return false;

			return FileLocker.IsSamePath(disk_path, path);
		}

		/// <summary>
		/// Removes only a final "\r\n" pair: "AB\r\n" becomes "AB", while "AB\n" and null come back
		/// unchanged.
		/// </summary>
		internal static string TrimTrailingNewline(string str) {
			if ((str?.Length ?? 0) >= 2
					&& str[str.Length - 2] == '\r' && str[str.Length - 1] == '\n')
				return str.Substring(0, str.Length - 2);
			return str;
		}

		/// <summary>
		/// Name of the stripped source archive stored in the new project's working folder when an
		/// archive is imported.
		/// </summary>
		const string EmbeddedF3dxFileName = "source.f3dx";

		#endregion
	}

}
