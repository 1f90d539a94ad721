/*
 * Binds a BasicsPanel to one tree's content so that species selection, project options, GPS, notes
 * and the tree-properties template stay in step between GUI, project data and application
 * settings. The constructor calls SetupContent, then SetupGui, then LoadTreeSpecies; each step
 * relies on what the previous one stored. Species flow both ways through LoadTreeSpecies (content
 * to GUI) and SaveTreeSpecies (GUI to content), and the shared tree_species_busy counter
 * suppresses the echo of each write. Template state is saved under "TreeProperties"/"Template" in
 * the dynamic-properties SettingTree, while the last template file and the show-all flag go to
 * application settings. Dispose detaches the template handlers, closes the tab and disposes the
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.F3DModel;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Taxonomy2;

namespace Zennorio.Controller
{
	internal class BasicsController : IDisposableObject
	{
		/// <summary>
		/// Set once by Dispose; it stops a second dispose and keeps the species Changed delegate
		/// from reloading into a disposed panel.
		/// </summary>
		private bool m_bIsDisposed;

		private IRegistry registry;
		private IApplicationSettings settings;
		private ITranslator translator;
		private TreeContent tree_content;
		private GeneralContent tree_dynamic_properties;

		private const string c_sTreeProperties = "TreeProperties";
		private const string c_sTemplate = "Template";
		private const string c_sStates = "States";
		private const string c_sFile = "File";
		/// <summary>
		/// Mirrors whether the panel has a selected taxonomy node; OnSelectedTreeSpeciesChanged
		/// recomputes it and raises IsTaxonomicNodeValidChanged only when it flips.
		/// </summary>
		private bool is_tax_node_valid = false;


		private BasicsPanel gui;

		public BasicsController(IRegistry registry, TreeContent tree_content, bool isNewProject)
		{
			Ensure.IsNotNull(registry, "registry");
			Ensure.IsNotDisposed(tree_content, "tree_content");

			this.registry = registry;
			settings = this.registry.GetOne<IApplicationSettings>();
			translator = this.registry.GetPrefered<ITranslator>();

			// SetupContent must come first because SetupGui reads tree_dynamic_properties;
			// LoadTreeSpecies needs gui to exist.
			SetupContent(tree_content);
			SetupGui(tree_content);

			// import of tree species data
			LoadTreeSpecies(isNewProject);

			// Initial validity comes from whatever selection LoadTreeSpecies made; no change event
			// is raised here.
			if(!is_tax_node_valid)
			{
				if(gui.TaxonomyRecentListView.SelectedNode != null)
				{
					is_tax_node_valid = true;
				}
			}

		}

		public bool IsDisposed
		{
			get { return m_bIsDisposed; }
		}

		#region IDisposableObject Event Raising

		/// <summary>Fires a <see cref="IDisposableObject.Disposing"/> event just before the <see cref="BasicsController"/> is Disposed.</summary>
		public event DisposingEventHandler Disposing;

		/// <summary>Fires the <see cref="Disposing"/> event, indicating whether this method was called by the destructor of <see cref="BasicsController"/> or <see cref="IDisposable.Dispose()"/>.</summary>
		/// <param name="bIsDisposeCall">True if this method is triggered by a call to <see cref="IDisposable.Dispose()"/>, or false if it was triggered by the destructor of <see cref="BasicsController"/>.</param>
		protected void RaiseDisposing(bool bIsDisposeCall)
		{
			if(Disposing != null)
			{
				Disposing.Invoke(this, new DisposingEventArgs(bIsDisposeCall));
				// Clearing the delegate after invoking it lets subscribers hear the event at most
				// once.
				Disposing = null;
			}
		}

		#endregion

		#region Dispose Pattern

		~BasicsController()
		{
			// Passing false leaves the panel untouched, so a finalized controller only sets the
			// disposed flag.
			Dispose(false);
		}

		/// <summary>Disposes the <see cref="BasicsController"/>, freeing all managed and unmanaged resources.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool bIsDisposing)
		{
			if(!m_bIsDisposed)
			{
				// Fire the disposing event BEFORE disposing, so event handlers can still extract data from the control(s)
				RaiseDisposing(bIsDisposing);

				// Handle the disposing and disposed events
				if(bIsDisposing && gui != null && !gui.IsDisposed)
				{
					// Handlers are removed while gui is still alive, before it is disposed below.
					gui.treePropertiesControl.TemplateSwitched -= treePropertiesControl_TemplateSwitched;
					gui.treePropertiesControl.StatesChanged -= treePropertiesControl_StatesChanged;

					// OnTabClosed forwards to gui, so it has to run before gui.Dispose and the
					// null assignment.
					OnTabClosed();

					gui.Dispose();
					gui = null;
				}

				m_bIsDisposed = true;
			}
		}

		#endregion
		private void SetupContent(TreeContent tree_content)
		{
			this.tree_content = tree_content;
			// Reloads the GUI selection when the species changes elsewhere; the busy check skips
			// changes written by this controller's own load or save, avoiding a feedback loop.
			tree_content.TreeSpecies.Changed += delegate
			{
				if(!IsDisposed && tree_species_busy == 0)
				{
					LoadTreeSpecies(false);
				}
			};

			tree_dynamic_properties = GeneralContent.FindDynamicPropertiesContent(tree_content);
		}

		public event EventHandler IsTaxonomicNodeValidChanged;
		public bool IsTaxonomicNodeValid
		{
			get { return is_tax_node_valid; }
		}

		public PanelBase Panel
		{
			get { return gui; }
		}

		private void SetupGui(TreeContent tree_content)
		{
			gui = new BasicsPanel();
			gui.SetupTranslation(translator);

			var taxonomy = LatestTaxonomy.Database;
			var taxonomy_recent = Program.RecentTreeSpeciesList;

			// assign the recently-used-tree-species list
			gui.TaxonomyRecentListView.RecentTreeSpecies = taxonomy_recent;

			// set up taxonomy UI events
			gui.TaxonomyRecentListView.FindTreeSpeciesClicked += delegate
			{
				TaxonomyNode current_tax_node = null;
				// The current species is passed to the dialog only when it is valid and non-null;
				// otherwise the dialog gets null.
				if(this.tree_content.TreeSpecies?.IsValid == true && this.tree_content.TreeSpecies.Value != null)
				{
					current_tax_node = tree_content.TreeSpecies.Value;
				}

				bool show_taxonomy_tree = settings.ReadBoolean("/LastUsedData/ShowTaxonomyTreePage", false);
				TaxonomyNode selected_node;
				// The dialog returns true on confirmation; show_taxonomy_tree is passed by ref and
				// written back to settings afterwards whether or not the user confirmed.
				if(Taxonomy2.WinForms.Taxonomy2FindNodeForm.ShowDialog(gui.ParentForm, out selected_node, ref show_taxonomy_tree, null, null, current_tax_node))
				{
					tree_content.TreeSpecies.Value = selected_node;
					// Comparing by Id skips save and validity work when the same species is picked
					// again; the null-conditionals make two null nodes count as equal.
					if(current_tax_node?.Id != selected_node?.Id)
					{
						OnSelectedTreeSpeciesChanged();
					}
				}

				settings["/LastUsedData/ShowTaxonomyTreePage"].Write(show_taxonomy_tree);
			};

			gui.TaxonomyRecentListView.SelectedNodeChanged += delegate
			{
				OnSelectedTreeSpeciesChanged();
			};

			// assign option events
			var projectContent = tree_content?.Parent as ProjectContent;

			gui.IsActiveChanged += delegate
			{
				// An inactive panel only closes its drop-downs; becoming active pulls the recent
				// list, project options and GPS from the content again.
				if(!gui.IsActive)
				{
					gui.treePropertiesControl.HideCheckComboBoxDropDowns();
				}
				else
				{
					// update latest-used tree species
					gui.TaxonomyRecentListView.ReloadItemsWhilePreservingSelection();

					// update options from project content
					gui.ProjectOptions = projectContent.ProjectOptions.Value;

					// update GPS
					gui.SetProjectGps(tree_content.GPS.Value, settings);
				}
			};

			gui.ProjectOptionsChanged += delegate
			{
				// update project options
				projectContent.ProjectOptions.Value = gui.ProjectOptions;

				// reset species selection
				if(this.tree_content.TreeSpecies?.Value == null && !IsConcreteSensor())
				{
					gui.TaxonomyRecentListView.ClearSelectedNode(true);
				}
			};

			// project GPS
			gui.GpsChanged += delegate
			{
				tree_content.GPS.Value = gui.ProjectGps;
			};

			gui.Notes = projectContent.Notes;
			gui.NotesChanged += delegate
			{
				projectContent.Notes = gui.Notes;
			};


			// assign tree properties events
			if(this.tree_dynamic_properties.SettingTree.Value.ContainsKey(c_sTreeProperties))
			{
				// read template carbon-copy
				var p = tree_dynamic_properties.SettingTree.Value.GetObject(c_sTreeProperties);

				// setting whether this control has the "show all" button checked
				var mIsShowingAllLists = (SettingValue)this.settings.File.GetNodeAt("/LastUsedData/TreeProperties/DisplaysAll");
				if(mIsShowingAllLists != null)
				{
					gui.treePropertiesControl.IsDisplayingAllLists = mIsShowingAllLists.ReadBoolean();
				}

				bool load_failed = false;
				// restore template from either: embedded data (old way), alternatively from external file (newer version)
				if(p.ContainsKey(c_sTemplate))
				{
					try
					{
						gui.treePropertiesControl.LoadListFrom(p.GetArrayOfObjects(c_sTemplate));
					}
					catch(Exception ex)
					{
						FLog.Warn("Exception handled.", ex);
					}
				}
				else if(p.ContainsKey(c_sStates) && p.ContainsKey(c_sFile))
				{
					try
					{
						gui.treePropertiesControl.LoadListFrom(p.GetValue(c_sFile).ReadString());
						gui.treePropertiesControl.CurrentList.LoadStatesFrom(p.GetOrSetArrayOfObjects(c_sStates));
					}
					catch(Exception ex)
					{
						// Marking the failure keeps the File and States keys below, so stored data
						// is not discarded after a failed load.
						load_failed = true;
						FLog.Warn("Exception handled.", ex);
					}
				}
				else
				{
					var mFilenameSetting = (SettingValue)settings.File.GetNodeAt("/LastUsedData/TreeProperties/LastTemplate");
					if(mFilenameSetting != null)
					{
						gui.treePropertiesControl.LoadListFrom(mFilenameSetting.ReadString());
					}
					else
					{
						gui.treePropertiesControl.LoadListFrom("default." + translator.Language.Name + ".xml");
					}

				}

				// remove carbon-copy of template
				bool deleted = false;
				// After a successful load, File and States are removed; the StatesChanged call
				// then writes the loaded list into the Template array, moving the project to the
				// embedded form.
				if(!load_failed && p.ContainsKey(c_sFile))
				{
					p.Remove(c_sFile);
					deleted = true;
				}
				if(!load_failed && p.ContainsKey(c_sStates))
				{
					p.Remove(c_sStates);
					deleted = true;
				}
				if(deleted)
				{
					treePropertiesControl_StatesChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				var pTemplateFileSetting = (SettingValue)settings.File.GetNodeAt("/LastUsedData/TreeProperties/LastTemplate");

				string pFilename = null;
				if(pTemplateFileSetting != null)
				{
					// pFilename receives the stored path inside the condition; a stored default
					// path is replaced by the default for the current language.
					if(!TreeProperties.TreePropertyList.IsDefaultPath(pFilename = pTemplateFileSetting.ReadString()))
					{
						gui.treePropertiesControl.LoadListFrom(pFilename);
					}
					else
					{
						gui.treePropertiesControl.LoadListFrom("default." + translator.Language.Name + ".xml");
					}
				}
				else
				{
					gui.treePropertiesControl.LoadListFrom("default." + translator.Language.Name + ".xml");
				}

				// A project with no stored properties gets the loaded template written into its
				// dynamic properties right away, and the data is flagged as changed.
				treePropertiesControl_StatesChanged(gui.treePropertiesControl, EventArgs.Empty);
			}

			// Subscribing after the initial load means events raised while loading never reach
			// these handlers.
			gui.treePropertiesControl.TemplateSwitched += treePropertiesControl_TemplateSwitched;
			gui.treePropertiesControl.StatesChanged += treePropertiesControl_StatesChanged;
			gui.treePropertiesControl.ListsDisplayedChanged += treePropertiesControl_ListsDisplayedChanged;

			// assign last-edited date
			var pCreationDate = projectContent?.F3dxCreationDate;
			if(pCreationDate != null)
			{
				// Only applied when the project content exposes a creation date.
				gui.treePropertiesControl.TrySetDefaultListDate(pCreationDate.Value);
			}

		}

		private void OnSelectedTreeSpeciesChanged()
		{
			// While busy, the selection was set by LoadTreeSpecies, so writing it back to content
			// is skipped; validity is still recomputed below.
			if(!IsDisposed && tree_species_busy == 0)
			{
				SaveTreeSpecies();
			}

			bool prev_is_tax_node_valid = is_tax_node_valid;
			is_tax_node_valid = gui.TaxonomyRecentListView.SelectedNode != null;
			if(prev_is_tax_node_valid != is_tax_node_valid && IsTaxonomicNodeValidChanged != null)
			{
				IsTaxonomicNodeValidChanged.Invoke(this, EventArgs.Empty);
			}
		}

		private void treePropertiesControl_TemplateSwitched(object sender, EventArgs e)
		{
			if(gui.treePropertiesControl.CurrentList != null)
			{
				var p = tree_dynamic_properties.SettingTree.Value.GetOrSetObject(c_sTreeProperties);

				if(!string.IsNullOrEmpty(gui.treePropertiesControl.CurrentFileName))
				{
					// Only a non-empty file name is remembered as the last template; persisting
					// the states is delegated to StatesChanged.
					settings.Write("/LastUsedData/TreeProperties/LastTemplate", gui.treePropertiesControl.CurrentFileName);
				}

				treePropertiesControl_StatesChanged(sender, e);
			}
		}

		private void treePropertiesControl_StatesChanged(object sender, EventArgs e)
		{
			// GetOrSet creates the TreeProperties object and Template array when absent; the data
			// is flagged as changed even when no list is loaded.
			var p = tree_dynamic_properties.SettingTree.Value.GetOrSetObject(c_sTreeProperties);
			var templateArr = p.GetOrSetArrayOfObjects(c_sTemplate);
			if(gui.treePropertiesControl.CurrentList != null)
			{
				gui.treePropertiesControl.CurrentList.SaveTemplateTo(templateArr);
			}

			tree_dynamic_properties.FlagDataAsChanged();
		}

		private void treePropertiesControl_ListsDisplayedChanged(object sender, EventArgs e)
		{
			// Read back in SetupGui from "/LastUsedData/TreeProperties/DisplaysAll" the next time
			// a controller is built.
			settings.Write("/LastUsedData/TreeProperties/DisplaysAll", gui.treePropertiesControl.IsDisplayingAllLists);
		}

		// Cross-Control Communication
		public void OnAddedToForm(MainForm mainForm)
		{
			gui.OnAddedToForm(mainForm);
		}

		private void OnTabClosed()
		{
			gui.OnTabClosed();
		}

		/// <summary>
		/// A counter rather than a flag, so nested load or save calls triggered by events keep it
		/// non-zero until the outermost call returns.
		/// </summary>
		private int tree_species_busy = 0;
		private void LoadTreeSpecies(bool isNewProject)
		{
			tree_species_busy++;
			// update GUI to reflect the current species from tree content
			if(tree_content.TreeSpecies.IsValid)
			{
				gui.TaxonomyRecentListView.SelectedNode = tree_content.TreeSpecies.Value;
			}
			else
			{
				// For a new project without a valid species, the first recent entry is selected
				// and stored in the content; if the list is empty, null is stored and the
				// selection cleared.
				if(isNewProject)
				{
					// set to latest tree species on file
					var pLatestTreeSpecies = gui.TaxonomyRecentListView.RecentTreeSpecies.FirstOrDefault();
					if(pLatestTreeSpecies != null)
					{
						gui.TaxonomyRecentListView.SelectedNode = pLatestTreeSpecies;
					}
					else
					{
						gui.TaxonomyRecentListView.ClearSelectedNode(defaultNodeToPortion0: true);
					}
					tree_content.TreeSpecies.Value = pLatestTreeSpecies;
				}
				else
				{
					// simply clear
					gui.TaxonomyRecentListView.ClearSelectedNode(defaultNodeToPortion0: !IsConcreteSensor());
				}
			}
			tree_species_busy--;
		}
		private void SaveTreeSpecies()
		{
			tree_species_busy++;

			// update tree content from GUI, if such a tax node exists
			TaxonomyNode pTreeSpecies = gui.TaxonomyRecentListView.SelectedNode;
			// A null selection leaves the stored species unchanged rather than clearing it.
			if(pTreeSpecies != null)
			{
				tree_content.TreeSpecies.Value = pTreeSpecies;
			}

			tree_species_busy--;
		}

		internal bool IsConcreteSensor()
		{
			// A direct cast: a parent that is not a ProjectContent throws here instead of
			// yielding null. A missing or invalid ProjectOptions counts as not concrete.
			var project_content = (ProjectContent)tree_content.Parent;
			ProjectOptions project_options = project_content?.ProjectOptions?.IsValid == true ? project_content.ProjectOptions.Value : null;
			// True only when Sensors equals Concrete; a null project_options makes the comparison
			// false.
			var any = project_options?.Sensors == SensorParameters.Concrete;

			return any;
		}
	}
}
