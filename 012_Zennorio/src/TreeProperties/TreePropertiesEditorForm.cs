/*
 * Provides a dialog for editing a list of typed tree properties, with a live list on the left and
 * a property grid plus tool strips on the right. Selecting an item rebuilds the specs in a
 * PropertyBag for that item's type. The grid then reads values through OnGetValue and writes them
 * back through OnSetValue, straight onto the item's associated control or the item object. Adding,
 * deleting, moving and grid edits set a shared dirty flag, which saving or loading clears and
 * which drives the save prompt on close. SetupTranslation must run before the grid or the close
 * prompt is used, because both read its entry texts and the translator's language.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Gui;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
	public class TreePropertiesEditorForm : Form
	{
		/// <summary>
		/// Dynamic property set shown in the grid; its specs are replaced on every selection change
		/// and it holds no values itself, since every get and set is routed through OnGetValue and
		/// OnSetValue.
		/// </summary>
		private PropertyBag propertyBag;
		/// <summary>
		/// Dirty flag: set by any grid edit, add, delete, move or state change in the list; cleared
		/// by a successful save or by loading a template; read by the close prompt.
		/// </summary>
		private bool bTemplateChanged;
		private ITranslator translator;

		/// <summary>
		/// Entries resolved against the "TreeProperties" catalog; common_entries below use the
		/// shared "Common" catalog. Both are emptied and released by UnloadTranslations.
		/// </summary>
		private Zennorio.OldCommon.Translation.EntryGroup form_entries;
		private Zennorio.OldCommon.Translation.EntryGroup common_entries;

		/// <summary>
		/// These translated texts serve both as PropertySpec names and as the keys OnGetValue and
		/// OnSetValue compare against, so a spec's name and its lookup must use the same entry.
		/// </summary>
		private NotifierEntry categoryEntry;
		private NotifierEntry nameEntry;
		private NotifierEntry nameDescriptionEntry;
		private NotifierEntry textEntry;
		private NotifierEntry textDescriptionEntry;
		private NotifierEntry itemsEntry;
		private NotifierEntry itemsDescriptionEntry;
		private NotifierEntry selectedIndexEntry;
		private NotifierEntry selectedIndexDescriptionEntry;
		private NotifierEntry checkedEntry;
		private NotifierEntry checkedDescriptionEntry;
		private NotifierEntry integerValueEntry;
		private NotifierEntry integerValueDescriptionEntry;
		private NotifierEntry minEntry;
		private NotifierEntry minDescriptionEntry;
		private NotifierEntry maxEntry;
		private NotifierEntry maxDescriptionEntry;
		private NotifierEntry dateTimeValueEntry;
		private NotifierEntry dateTimeValueDescriptionEntry;
		private NotifierEntry editorClosingTextEntry;
		private NotifierEntry editorClosingCaptionEntry;
		private NotifierEntry dateTimeFormatEntry;
		private NotifierEntry dateTimeFormatDescriptionEntry;
		private NotifierEntry dateTimeIgnoreValueEntry;
		private NotifierEntry dateTimeIgnoreValueDescriptionEntry;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer Splitter;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripBtnSave;
		private System.Windows.Forms.ToolStripButton toolStripBtnSaveAs;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripButton toolStripBtnAdd;
		private System.Windows.Forms.ToolStripButton toolStripBtnDelete;
		private TreePropertiesControl treePropertiesControl;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton toolStripBtnMoveUp;
		private System.Windows.Forms.ToolStripButton toolStripBtnMoveDown;

		#region Construttori e distruttori
		public TreePropertiesEditorForm()
		{
			// Must come first: the tool strip images copied below are only loaded from resources
			// inside InitializeComponent.
			InitializeComponent();
			treePropertiesControl.IsInEditor = true;
			// Assigned through the type name, so these images are shared by every editor control
			// and are overwritten each time a form is constructed.
			MultiSelectComboBoxEditorControl.Delete = toolStripBtnDelete.Image;
			MultiSelectComboBoxEditorControl.Up = toolStripBtnMoveUp.Image;
			MultiSelectComboBoxEditorControl.Down = toolStripBtnMoveDown.Image;
			propertyBag = new PropertyBag();
			bTemplateChanged = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the translation entry groups before the designer components are
				// disposed.
				UnloadTranslations();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Eventi TreePropertiesForm
		private void TreePropertiesForm_Load(object sender, EventArgs e)
		{
			// Hides the control's own menu, since this form supplies editing and saving through
			// its own tool strips.
			treePropertiesControl.MenuVisible = false;
			treePropertiesControl.SelectedBackgroundColor = SystemColors.ActiveCaption;

			// Wired on Load rather than in the constructor, so list events raised before the form
			// loads reach none of these handlers.
			propertyBag.GetValue += new PropertySpecEventHandler(OnGetValue);
			propertyBag.SetValue += new PropertySpecEventHandler(OnSetValue);

			treePropertiesControl.StatesChanged += new TreePropertyList.StatesChangedEventHandler(TreeProperties_StatesChanged);
			treePropertiesControl.SelectedIndexChanged += new EventHandler(OnTreeProperties_SelectedIndexChanged);
		}

		/// <summary>
		/// Yes saves before the form closes; if Save falls through to Save As and that dialog is
		/// cancelled, the close is cancelled and the changes are kept.
		/// </summary>
		private void TreePropertiesEditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The message texts come from entries built in SetupTranslation, so that method must
			// have run before a close with unsaved changes.
			if (bTemplateChanged == true)
			{
				switch (MessageBox.Show(this, editorClosingTextEntry.Text, editorClosingCaptionEntry.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
				{
					case DialogResult.Yes:
						toolStripBtnSave_Click(this, EventArgs.Empty);
						// Save clears the flag only on success. If Save As was shown and
						// cancelled, the flag is still true and the close is blocked.
						e.Cancel = bTemplateChanged;
						break;

					case DialogResult.No:
						break;

					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
		}

		/// <summary>
		/// Besides the captions, this creates every NotifierEntry that the grid handlers and the
		/// close prompt read, and passes the same translator on to the list control.
		/// </summary>
		public void SetupTranslation(Zennorio.OldCommon.Translation.ITranslator translator)
		{
			// Ensure.IsNotNull is passed the parameter name along with the value.
			Ensure.IsNotNull(translator, "translator");
			this.translator = translator;
			this.form_entries = new EntryGroup(translator.GetCatalog("TreeProperties"));
			this.common_entries = new EntryGroup(translator.GetCatalog("Common"));

			Text = form_entries.Catalog.GetText("Title_EditorForm");
			form_entries.Add(new ControlEntry(groupBox, "Editor_Box"));
			common_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnSave, "Save"));
			common_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnSaveAs, "SaveAs"));
			common_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnAdd, "New"));
			common_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnDelete, "Remove"));

			form_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnMoveUp, "MoveUp_Button"));
			form_entries.Add(new ToolStripItemToolTipEntry(toolStripBtnMoveDown, "MoveDown_Button"));

			form_entries.Add(categoryEntry = new NotifierEntry("Category"));
			form_entries.Add(nameEntry = new NotifierEntry("Name"));
			form_entries.Add(nameDescriptionEntry = new NotifierEntry("Name_Description"));

			form_entries.Add(textEntry = new NotifierEntry("Text"));
			form_entries.Add(textDescriptionEntry = new NotifierEntry("Text_Description"));
			form_entries.Add(itemsEntry = new NotifierEntry("Items"));
			form_entries.Add(itemsDescriptionEntry = new NotifierEntry("Items_Description"));
			form_entries.Add(selectedIndexEntry = new NotifierEntry("SelectedIndex"));
			form_entries.Add(selectedIndexDescriptionEntry = new NotifierEntry("SelectedIndex_Description"));
			form_entries.Add(checkedEntry = new NotifierEntry("Checked"));
			form_entries.Add(checkedDescriptionEntry = new NotifierEntry("Checked_Description"));
			form_entries.Add(integerValueEntry = new NotifierEntry("IntegerValue"));
			form_entries.Add(integerValueDescriptionEntry = new NotifierEntry("IntegerValue_Description"));
			form_entries.Add(minEntry = new NotifierEntry("Minimum"));
			form_entries.Add(minDescriptionEntry = new NotifierEntry("Minimum_Description"));
			form_entries.Add(maxEntry = new NotifierEntry("Maximum"));
			form_entries.Add(maxDescriptionEntry = new NotifierEntry("Maximum_Description"));
			form_entries.Add(dateTimeValueEntry = new NotifierEntry("DateTimeValue"));
			form_entries.Add(dateTimeValueDescriptionEntry = new NotifierEntry("DateTimeValue_Description"));
			form_entries.Add(editorClosingTextEntry = new NotifierEntry("EditorClosing_MsgBoxText"));
			form_entries.Add(editorClosingCaptionEntry = new NotifierEntry("EditorClosing_MsgBoxCaption"));
			form_entries.Add(dateTimeFormatEntry = new NotifierEntry("DateTimeFormat"));
			form_entries.Add(dateTimeFormatDescriptionEntry = new NotifierEntry("DateTimeFormat_Description"));
			form_entries.Add(dateTimeIgnoreValueEntry = new NotifierEntry("IgnoreDateTimeValue"));
			form_entries.Add(dateTimeIgnoreValueDescriptionEntry = new NotifierEntry("IgnoreDateTimeValue_Description"));

			treePropertiesControl.SetupTranslation(translator);
		}

		/// <summary>
		/// The null check makes a second call, such as one from Dispose after an earlier unload, do
		/// nothing.
		/// </summary>
		private void UnloadTranslations()
		{
			if (translator != null)
			{
				this.translator = null;

				this.form_entries.Clear();
				this.form_entries = null;

				this.common_entries.Clear();
				this.common_entries = null;
			}
		}
		#endregion

		#region Caricamento altri template
		public void LoadNewTemplate()
		{
			// The overload with no argument starts an unnamed list, so Save has no path yet and
			// falls through to Save As.
			treePropertiesControl.LoadListFrom();
			bTemplateChanged = false;
			UpdateToolStripButtons();
			toolStripBtnSave.Enabled = true;
		}

		public void LoadTemplate(string sFileName)
		{
			treePropertiesControl.LoadListFrom(sFileName);
			bTemplateChanged = false;
			UpdateToolStripButtons();
			// A system list cannot be overwritten in place: Save is disabled for it while Save As
			// stays available.
			toolStripBtnSave.Enabled = (TreePropertiesControl.IsSystemList(sFileName) == false);
		}
		#endregion

		#region Eventi TreeProperties
		/// <summary>
		/// When the changed item is not the selected one, selecting it raises SelectedIndexChanged,
		/// which rebuilds the grid. Otherwise a Refresh is enough to re-read the values through
		/// OnGetValue.
		/// </summary>
		private void TreeProperties_StatesChanged(object sender, TreePropertyList.StatesChangedEventArgs e)
		{
			if (treePropertiesControl.SelectedIndex != e.Index)
			{
				treePropertiesControl.SelectedIndex = e.Index;
			}
			else
			{
				propertyGrid.Refresh();
			}
			bTemplateChanged = true;
		}

		private void OnTreeProperties_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Detaches the grid from the bag before its spec list is cleared and rebuilt.
			propertyGrid.SelectedObject = null;

			if (treePropertiesControl.SelectedIndex != -1)
			{
				ITreeProperty property = treePropertiesControl.SelectedItem;
				
				if (property.AssociatedControl != null)
				{
					// Focuses the live control so the edited item is visible in the preview while
					// its values are shown in the grid.
					property.AssociatedControl.Focus();
				}

				propertyBag.Properties.Clear();
				// Every type gets a Name spec first. A Separator gets nothing more, and an unknown
				// type throws before the grid is reattached.
				propertyBag.Properties.Add(new PropertySpec(nameEntry.Text, typeof(string), categoryEntry.Text, nameDescriptionEntry.Text));

				switch (property.Type)
				{
					case TreePropertyType.TextBox:
						propertyBag.Properties.Add(new PropertySpec(textEntry.Text, typeof(string), categoryEntry.Text, textDescriptionEntry.Text));
						break;

					case TreePropertyType.EditableComboBox:
						propertyBag.Properties.Add(new PropertySpec(textEntry.Text, typeof(string), categoryEntry.Text, textDescriptionEntry.Text));
						// The Items spec edits the combo entries as one multiline string, one
						// entry per line, which OnGetValue joins and OnSetValue splits.
						propertyBag.Properties.Add(new PropertySpec(itemsEntry.Text, typeof(string), categoryEntry.Text, itemsDescriptionEntry.Text, (object)null, typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.ComponentModel.MultilineStringConverter)));
						propertyBag.Properties.Add(new PropertySpec(selectedIndexEntry.Text, typeof(int), categoryEntry.Text, selectedIndexDescriptionEntry.Text));
						break;

					case TreePropertyType.ReadOnlyComboBox:
						propertyBag.Properties.Add(new PropertySpec(itemsEntry.Text, typeof(string), categoryEntry.Text, itemsDescriptionEntry.Text, (object)null, typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.ComponentModel.MultilineStringConverter)));
						propertyBag.Properties.Add(new PropertySpec(selectedIndexEntry.Text, typeof(int), categoryEntry.Text, selectedIndexDescriptionEntry.Text));
						break;

					case TreePropertyType.CheckBox:
						propertyBag.Properties.Add(new PropertySpec(checkedEntry.Text, typeof(bool), categoryEntry.Text, checkedDescriptionEntry.Text));
						break;

					case TreePropertyType.NumericUpDown:
						propertyBag.Properties.Add(new PropertySpec(integerValueEntry.Text, typeof(int), categoryEntry.Text, integerValueDescriptionEntry.Text));
						propertyBag.Properties.Add(new PropertySpec(minEntry.Text, typeof(int), categoryEntry.Text, minDescriptionEntry.Text));
						propertyBag.Properties.Add(new PropertySpec(maxEntry.Text, typeof(int), categoryEntry.Text, maxDescriptionEntry.Text));
						break;

					case TreePropertyType.MultiSelectComboBox:
						propertyBag.Properties.Add(new PropertySpec(itemsEntry.Text, typeof(string), categoryEntry.Text, itemsDescriptionEntry.Text, (object)null, typeof(MultiSelectComboBoxEditor), typeof(System.ComponentModel.TypeConverter)));
						break;

					case TreePropertyType.DateTimePicker:
						propertyBag.Properties.Add(new PropertySpec(dateTimeValueEntry.Text, typeof(string), categoryEntry.Text, dateTimeValueDescriptionEntry.Text, (object)null, typeof(System.ComponentModel.Design.DateTimeEditor), typeof(System.ComponentModel.DateTimeConverter)));
						propertyBag.Properties.Add(new PropertySpec(dateTimeIgnoreValueEntry.Text, typeof(bool), categoryEntry.Text, dateTimeIgnoreValueDescriptionEntry.Text));
						propertyBag.Properties.Add(new PropertySpec(dateTimeFormatEntry.Text, typeof(string), categoryEntry.Text, dateTimeFormatDescriptionEntry.Text));
						break;

					case TreePropertyType.Separator:
						break;

					default:
						throw CallInfo.DecorateException(new NotImplementedException());
				}
				
				// Assigning the bag makes the grid query each spec through OnGetValue.
				// SelectedGridItem, which AlignPropertyGridSplitter needs, exists only after this
				// assignment.
				propertyGrid.SelectedObject = propertyBag;
				UpdateToolStripButtons();
				AlignPropertyGridSplitter();
			}
		}
		#endregion

		#region Eventi property browser
		/// <summary>
		/// Matches the requested spec by its display name, case-sensitively under the translator's
		/// language, and casts AssociatedControl to the control type implied by element.Type. A
		/// spec name that matches none of the branches leaves e.Value untouched.
		/// </summary>
		private void OnGetValue(object sender, PropertySpecEventArgs e)
		{
			ITreeProperty element = treePropertiesControl.SelectedItem;

			// Name is checked before the type switch, so if a translation gave another entry the
			// same text as Name, that spec would show the item's name.
			if (string.Compare(e.Property.Name, nameEntry.Text, false, translator.Language) == 0)
			{
				 e.Value = element.Name;
			}
			else
			{
				switch (element.Type)
				{
					case TreePropertyType.TextBox:
						if (string.Compare(e.Property.Name, textEntry.Text, false, translator.Language) == 0)
							e.Value = ((TextBox)element.AssociatedControl).Text;
						break;

					case TreePropertyType.EditableComboBox:
						if (string.Compare(e.Property.Name, textEntry.Text, false, translator.Language) == 0)
						{
							e.Value = ((ComboBox)element.AssociatedControl).Text;
						}
						else if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
						{
							// Joins the items with newline after each one and trims the result;
							// for items "a" and "b" this gives "a", newline, "b", with no trailing
							// newline. Each item must be a string for the foreach cast.
							string sItems = string.Empty;
							foreach (string sItem in ((ComboBox)element.AssociatedControl).Items)
								sItems += sItem + Environment.NewLine;
							e.Value = sItems.Trim();
						}
						else if (string.Compare(e.Property.Name, selectedIndexEntry.Text, false, translator.Language) == 0)
						{
							e.Value = ((ComboBox)element.AssociatedControl).SelectedIndex;
						}
						break;

					case TreePropertyType.ReadOnlyComboBox:
						if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
						{
							string sItems = string.Empty;
							foreach (string sItem in ((ComboBox)element.AssociatedControl).Items)
								sItems += sItem + Environment.NewLine;
							e.Value = sItems.Trim();
						}
						else if (string.Compare(e.Property.Name, selectedIndexEntry.Text, false, translator.Language) == 0)
						{
							e.Value = ((ComboBox)element.AssociatedControl).SelectedIndex;
						}
						break;

					case TreePropertyType.CheckBox:
						if (string.Compare(e.Property.Name, checkedEntry.Text, false, translator.Language) == 0)
							e.Value = ((CheckBox)element.AssociatedControl).Checked;
						break;

					case TreePropertyType.NumericUpDown:
						if (string.Compare(e.Property.Name, integerValueEntry.Text, false, translator.Language) == 0)
						{
							// The decimal control values are truncated to int here; 3.7 would show
							// as 3.
							e.Value = (int)((NumericUpDown)element.AssociatedControl).Value;
						}
						else if (string.Compare(e.Property.Name, minEntry.Text, false, translator.Language) == 0)
						{
							e.Value = (int)((NumericUpDown)element.AssociatedControl).Minimum;
						}
						else if (string.Compare(e.Property.Name, maxEntry.Text, false, translator.Language) == 0)
						{
							e.Value = (int)((NumericUpDown)element.AssociatedControl).Maximum;
						}
						break;

					case TreePropertyType.MultiSelectComboBox:
						if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
							e.Value = ((MultiSelectComboBoxProperty)element).Items;
						break;

					case TreePropertyType.DateTimePicker:
						if (string.Compare(e.Property.Name, dateTimeValueEntry.Text, false, translator.Language) == 0)
						{
							e.Value = ((DateTimePicker)element.AssociatedControl).Value;
						}
						else if (string.Compare(e.Property.Name, dateTimeIgnoreValueEntry.Text, false, translator.Language) == 0)
						{
							// IgnoreValue and DisplayFormat live on the DateTimeProperty, while
							// the date itself is read from the picker control.
							e.Value = ((DateTimeProperty)element).IgnoreValue;
						}
						else if (string.Compare(e.Property.Name, dateTimeFormatEntry.Text, false, translator.Language) == 0)
						{
							e.Value = ((DateTimeProperty)element).DisplayFormat;
						}
						break;

					case TreePropertyType.Separator:
						break;

					default:
						throw CallInfo.DecorateException(new NotImplementedException());
				}
			}
		}

		/// <summary>
		/// Writes an edited grid value back to the selected item using the same name matching and
		/// type casts as OnGetValue.
		/// </summary>
		private void OnSetValue(object sender, PropertySpecEventArgs e)
		{
			ITreeProperty element = treePropertiesControl.SelectedItem;

			// Set before any checks, so even a rejected blank name marks the template as changed.
			bTemplateChanged = true;

			if (string.Compare(e.Property.Name, nameEntry.Text, false, translator.Language) == 0)
			{
				// The new name is trimmed. An empty or whitespace-only name is ignored and the old
				// name stays.
				string sNewName = ((string)e.Value).Trim();

				if (string.IsNullOrEmpty(sNewName) == false)
				{
					element.Name = sNewName;
					treePropertiesControl.ApplyListChanges(true, true);
				}
			}
			else
			{
				switch (element.Type)
				{
					case TreePropertyType.TextBox:
						if (string.Compare(e.Property.Name, textEntry.Text, false, translator.Language) == 0)
							((TextBox)element.AssociatedControl).Text = (string)e.Value;
						break;

					case TreePropertyType.EditableComboBox:
						if (string.Compare(e.Property.Name, textEntry.Text, false, translator.Language) == 0)
						{
							((ComboBox)element.AssociatedControl).Text = (string)e.Value;
						}
						else if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
						{
							// Splits on CR and LF with empty entries dropped, so "a", CR, LF, CR,
							// LF, "b " becomes the items "a" and "b" after trimming. The old items
							// are cleared first, so the grid text fully replaces the list.
							string sItems = (string)e.Value;
							ComboBox combo = (ComboBox)element.AssociatedControl;

							combo.Items.Clear();
							foreach (string sItem in sItems.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
								combo.Items.Add(sItem.Trim());
						}
						else if (string.Compare(e.Property.Name, selectedIndexEntry.Text, false, translator.Language) == 0)
						{
							((ComboBox)element.AssociatedControl).SelectedIndex = (int)e.Value;
						}
						break;

					case TreePropertyType.ReadOnlyComboBox:
						if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
						{
							string sItems = (string)e.Value;
							ComboBox combo = (ComboBox)element.AssociatedControl;

							combo.Items.Clear();
							foreach (string sItem in sItems.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
								combo.Items.Add(sItem.Trim());
						}
						else if (string.Compare(e.Property.Name, selectedIndexEntry.Text, false, translator.Language) == 0)
						{
							((ComboBox)element.AssociatedControl).SelectedIndex = (int)e.Value;
						}
						break;

					case TreePropertyType.CheckBox:
						if (string.Compare(e.Property.Name, checkedEntry.Text, false, translator.Language) == 0)
							((CheckBox)element.AssociatedControl).Checked = (bool)e.Value;
						break;

					// NumericUpDown raises ArgumentOutOfRangeException when Value is set outside
					// its current Minimum and Maximum.
					case TreePropertyType.NumericUpDown:
						if (string.Compare(e.Property.Name, integerValueEntry.Text, false, translator.Language) == 0)
						{
							((NumericUpDown)element.AssociatedControl).Value = (int)e.Value;
						}
						else if (string.Compare(e.Property.Name, minEntry.Text, false, translator.Language) == 0)
						{
							((NumericUpDown)element.AssociatedControl).Minimum = (int)e.Value;
						}
						else if (string.Compare(e.Property.Name, maxEntry.Text, false, translator.Language) == 0)
						{
							((NumericUpDown)element.AssociatedControl).Maximum = (int)e.Value;
						}
						break;

					case TreePropertyType.MultiSelectComboBox:
						if (string.Compare(e.Property.Name, itemsEntry.Text, false, translator.Language) == 0)
							((MultiSelectComboBoxProperty)element).Items = (System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<bool, string>>)e.Value;
						break;

					case TreePropertyType.DateTimePicker:
						if (string.Compare(e.Property.Name, dateTimeValueEntry.Text, false, translator.Language) == 0)
						{
							((DateTimePicker)element.AssociatedControl).Value = (DateTime)e.Value;
						}
						else if (string.Compare(e.Property.Name, dateTimeIgnoreValueEntry.Text, false, translator.Language) == 0)
						{
							((DateTimeProperty)element).IgnoreValue = (bool)e.Value;
						}
						else if (string.Compare(e.Property.Name, dateTimeFormatEntry.Text, false, translator.Language) == 0)
						{
							((DateTimeProperty)element).DisplayFormat = (string)e.Value;
						}
						break;

					case TreePropertyType.Separator:
						break;

					default:
						throw CallInfo.DecorateException(new NotImplementedException());
				}
			}
		}
		#endregion

		#region Gestione
		/// <summary>
		/// The dialog receives the current selection and list length to offer an insert position.
		/// On OK the new item is inserted there and selected, which rebuilds the grid for it.
		/// </summary>
		private void AddMenuItem_Click(object sender, EventArgs e)
		{
			using (NewTreePropertyForm form = new NewTreePropertyForm())
			{
				form.SetupTranslation(translator);
				form.SetParameters(treePropertiesControl.SelectedIndex, treePropertiesControl.CurrentList.Count);

				if (form.ShowDialog(this) == DialogResult.OK)
				{
					ITreeProperty newElement = form.NewTreePropertyInstance;
					treePropertiesControl.CurrentList.Insert(form.InsertAt, newElement);
					treePropertiesControl.ApplyListChanges(false, true);
					treePropertiesControl.SelectedIndex = form.InsertAt;
					bTemplateChanged = true;
				}
			}
		}
		
		/// <summary>
		/// Deleting sets bTemplateChanged, so a template changed only by deletions still prompts
		/// to save on close.
		/// </summary>
		private void DeleteMenuItem_Click(object sender, EventArgs e)
		{
			if (treePropertiesControl.SelectedIndex != -1)
			{
				treePropertiesControl.CurrentList.RemoveAt(treePropertiesControl.SelectedIndex);
				treePropertiesControl.ApplyListChanges(false, true);
				UpdateToolStripButtons();
				bTemplateChanged = true;
			}
		}

		/// <summary>
		/// Relies on UpdateToolStripButtons enabling this button only when the selected index is
		/// above 0. Example: index 2 is removed, reinserted at 1, and 1 is then selected.
		/// </summary>
		private void toolStripBtnMoveUp_Click(object sender, EventArgs e)
		{
			int index = treePropertiesControl.SelectedIndex;
			ITreeProperty toolToMove = treePropertiesControl.CurrentList[index];

			treePropertiesControl.CurrentList.RemoveAt(index);
			treePropertiesControl.CurrentList.Insert(--index, toolToMove);
			treePropertiesControl.ApplyListChanges(false, true);
			treePropertiesControl.SelectedIndex = index;

			UpdateToolStripButtons();
			bTemplateChanged = true;
		}

		/// <summary>
		/// Relies on the button being enabled only when a non-last item is selected. Example with
		/// five items and index 2: after removal four remain, the item is reinserted at 3, and 3 is
		/// selected.
		/// </summary>
		private void toolStripBtnMoveDown_Click(object sender, EventArgs e)
		{
			int index = treePropertiesControl.SelectedIndex;
			ITreeProperty toolToMove = treePropertiesControl.CurrentList[index];

			treePropertiesControl.CurrentList.RemoveAt(index);
			treePropertiesControl.CurrentList.Insert(++index, toolToMove);
			treePropertiesControl.ApplyListChanges(false, true);
			treePropertiesControl.SelectedIndex = index;

			UpdateToolStripButtons();
			bTemplateChanged = true;
		}
		#endregion

		#region Eventi splitter
		/// <summary>
		/// Darkens the split container while the mouse is over it, and MouseLeave restores the
		/// normal color.
		/// </summary>
		private void Splitter_MouseEnter(object sender, EventArgs e)
		{
			SplitContainer splitter = (SplitContainer)sender;
			splitter.BackColor = SystemColors.ControlDark;
		}

		private void Splitter_MouseLeave(object sender, EventArgs e)
		{
			SplitContainer splitter = (SplitContainer)sender;
			splitter.BackColor = SystemColors.Control;
		}

		private void Splitter_MouseUp(object sender, MouseEventArgs e)
		{
			SplitContainer splitter = (SplitContainer)sender;
			// Moves focus off the splitter onto the left panel once a drag ends.
			splitter.Panel1.Focus();			
		}
		#endregion

		#region Eventi scorciatoie tastiera
		private void TreePropertiesForm_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview is set in InitializeComponent, so Escape reaches here even when a child
			// control has focus. Close then goes through the unsaved-changes prompt.
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}
		#endregion

		#region Eventi tool strip menu
		/// <summary>
		/// With no current file path this behaves as Save As. Otherwise the flag is cleared only
		/// after SaveTemplateTo returns, so a throwing save leaves it set.
		/// </summary>
		private void toolStripBtnSave_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.treePropertiesControl.CurrentFilePath))
			{
				this.toolStripBtnSaveAs_Click(this.toolStripBtnSaveAs, EventArgs.Empty);
			}
			else
			{
				this.treePropertiesControl.SaveTemplateTo(this.treePropertiesControl.CurrentFilePath);
				this.bTemplateChanged = false;
			}
		}

		private void toolStripBtnSaveAs_Click(object sender, EventArgs e)
		{
			using (TreePropertiesEditorSaveAsForm form = new TreePropertiesEditorSaveAsForm())
			{
				form.SetupTranslation(translator);
				// The dialog is given the list control's all-lists setting and the current path to
				// fill its file name choices.
				form.LoadFileNames(this.treePropertiesControl.IsDisplayingAllLists, this.treePropertiesControl.CurrentFilePath);

				if (form.ShowDialog(this) == DialogResult.OK)
				{
					this.treePropertiesControl.SaveTemplateTo(form.FilePath);
					this.bTemplateChanged = false;
				}
			}
		}
		#endregion

		#region Funzioni di utilità
		/// <summary>
		/// Example with four items: index -1 disables all three buttons, index 0 enables Delete and
		/// Down, and index 3 enables Delete and Up.
		/// </summary>
		private void UpdateToolStripButtons()
		{
			toolStripBtnDelete.Enabled = (treePropertiesControl.SelectedIndex != -1);
			toolStripBtnMoveUp.Enabled = (treePropertiesControl.SelectedIndex > 0);
			toolStripBtnMoveDown.Enabled = ((treePropertiesControl.SelectedIndex != -1) && (treePropertiesControl.SelectedIndex != treePropertiesControl.CurrentList.Count - 1));
		}

		/// <summary>
		/// Measures each label in the grid font and recurses only into expanded items, so collapsed
		/// children do not widen the result. An empty collection returns Int32.MinValue.
		/// </summary>
		private int GetLongestPropertyGridItemWidth(GridItemCollection collection)
		{
			int longest = Int32.MinValue;

			foreach (GridItem item in collection)
			{
				longest = Math.Max(longest, TextRenderer.MeasureText(item.Label, this.propertyGrid.Font).Width);
				if (item.Expanded == true)
				{
					longest = Math.Max(longest, GetLongestPropertyGridItemWidth(item.GridItems));
				}
			}

			return longest;
		}

		private void AlignPropertyGridSplitter()
		{
			// Recupero il primo gruppo di proprietà
			GridItem group = this.propertyGrid.SelectedGridItem;
			// Walks up from the selected item to the root, so the measurement covers every
			// category rather than only the selected one.
			while (group.Parent != null)
				group = group.Parent;

			// Recupero la larghezza della proprietà più lunga presente nel primo gruppo di proprietà
			int width = this.GetLongestPropertyGridItemWidth(group.GridItems);

			// Richiedo al PropertyGridView di spostare il divisore
			try
			{
				// Reads PropertyGrid's non-public gridView field and calls its non-public
				// MoveSplitterTo by reflection, placing the divider 16 pixels past the widest
				// label; a 90-pixel label moves it to 106. Any failure in either call falls into
				// the empty catch, and the grid keeps its current divider.
				object gridView = typeof(System.Windows.Forms.PropertyGrid).InvokeMember("gridView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField, null, this.propertyGrid, null);
				gridView.GetType().InvokeMember("MoveSplitterTo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, gridView, new object[] { width + 16 });
			}
			catch
			{
				// Impossibile eseguire questa funzione, ignoro l'errore.
			}
		}
		#endregion

		#region Codice generato da progettazione Windows Form
		/// <summary>
		/// Lays out the split container, list control, grid and both tool strips and wires all the
		/// handlers above. The left panel is fixed, so resizing the form only widens the grid side.
		/// The designer captions and tooltips are replaced by SetupTranslation.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreePropertiesEditorForm));
			this.Splitter = new System.Windows.Forms.SplitContainer();
			this.treePropertiesControl = new Zennorio.TreeProperties.TreePropertiesControl();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.toolStripBtnAdd = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripBtnMoveUp = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnMoveDown = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripBtnSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnSaveAs = new System.Windows.Forms.ToolStripButton();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Splitter
			// 
			this.Splitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Splitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.Splitter.Location = new System.Drawing.Point(0, 0);
			this.Splitter.Name = "Splitter";
			// 
			// Splitter.Panel1
			// 
			this.Splitter.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.Splitter.Panel1.Controls.Add(this.treePropertiesControl);
			// 
			// Splitter.Panel2
			// 
			this.Splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.Splitter.Panel2.Controls.Add(this.groupBox);
			this.Splitter.Size = new System.Drawing.Size(634, 366);
			this.Splitter.SplitterDistance = 383;
			this.Splitter.SplitterWidth = 8;
			this.Splitter.TabIndex = 0;
			this.Splitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
			this.Splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
			this.Splitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
			// 
			// treePropertiesControl
			// 
			this.treePropertiesControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treePropertiesControl.IsDisplayingAllLists = false;
			this.treePropertiesControl.Location = new System.Drawing.Point(12, 12);
			this.treePropertiesControl.MenuVisible = true;
			this.treePropertiesControl.Name = "treePropertiesControl";
			this.treePropertiesControl.SelectedBackgroundColor = System.Drawing.Color.Transparent;
			this.treePropertiesControl.SelectedIndex = -1;
			this.treePropertiesControl.Size = new System.Drawing.Size(364, 342);
			this.treePropertiesControl.TabIndex = 0;
			this.treePropertiesControl.UnselectedBackgroundColor = System.Drawing.SystemColors.Control;
			// 
			// groupBox
			// 
			this.groupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox.Controls.Add(this.toolStrip2);
			this.groupBox.Controls.Add(this.toolStrip1);
			this.groupBox.Controls.Add(this.propertyGrid);
			this.groupBox.Location = new System.Drawing.Point(6, 12);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(225, 342);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Editor:";
			// 
			// toolStrip2
			// 
			this.toolStrip2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip2.AutoSize = false;
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtnAdd,
            this.toolStripBtnDelete,
            this.toolStripSeparator4,
            this.toolStripBtnMoveUp,
            this.toolStripBtnMoveDown});
			this.toolStrip2.Location = new System.Drawing.Point(61, 16);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(161, 25);
			this.toolStrip2.TabIndex = 3;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// toolStripBtnAdd
			// 
			this.toolStripBtnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnAdd.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnAdd.Image")));
			this.toolStripBtnAdd.Name = "toolStripBtnAdd";
			this.toolStripBtnAdd.RightToLeftAutoMirrorImage = true;
			this.toolStripBtnAdd.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnAdd.Text = "Add new";
			this.toolStripBtnAdd.Click += new System.EventHandler(this.AddMenuItem_Click);
			// 
			// toolStripBtnDelete
			// 
			this.toolStripBtnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnDelete.Image")));
			this.toolStripBtnDelete.Name = "toolStripBtnDelete";
			this.toolStripBtnDelete.RightToLeftAutoMirrorImage = true;
			this.toolStripBtnDelete.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnDelete.Text = "Delete";
			this.toolStripBtnDelete.Click += new System.EventHandler(this.DeleteMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripBtnMoveUp
			// 
			this.toolStripBtnMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnMoveUp.Image")));
			this.toolStripBtnMoveUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripBtnMoveUp.Name = "toolStripBtnMoveUp";
			this.toolStripBtnMoveUp.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnMoveUp.Text = "toolStripButton1";
			this.toolStripBtnMoveUp.ToolTipText = "Move Up";
			this.toolStripBtnMoveUp.Click += new System.EventHandler(this.toolStripBtnMoveUp_Click);
			// 
			// toolStripBtnMoveDown
			// 
			this.toolStripBtnMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnMoveDown.Image")));
			this.toolStripBtnMoveDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripBtnMoveDown.Name = "toolStripBtnMoveDown";
			this.toolStripBtnMoveDown.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnMoveDown.Text = "toolStripButton2";
			this.toolStripBtnMoveDown.ToolTipText = "Move Down";
			this.toolStripBtnMoveDown.Click += new System.EventHandler(this.toolStripBtnMoveDown_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtnSave,
            this.toolStripBtnSaveAs});
			this.toolStrip1.Location = new System.Drawing.Point(3, 16);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(58, 25);
			this.toolStrip1.TabIndex = 2;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripBtnSave
			// 
			this.toolStripBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnSave.Image")));
			this.toolStripBtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripBtnSave.Name = "toolStripBtnSave";
			this.toolStripBtnSave.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnSave.Text = "toolStripButton1";
			this.toolStripBtnSave.ToolTipText = "Save";
			this.toolStripBtnSave.Click += new System.EventHandler(this.toolStripBtnSave_Click);
			// 
			// toolStripBtnSaveAs
			// 
			this.toolStripBtnSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnSaveAs.Image")));
			this.toolStripBtnSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripBtnSaveAs.Name = "toolStripBtnSaveAs";
			this.toolStripBtnSaveAs.Size = new System.Drawing.Size(23, 22);
			this.toolStripBtnSaveAs.Text = "toolStripButton2";
			this.toolStripBtnSaveAs.ToolTipText = "SaveAs";
			this.toolStripBtnSaveAs.Click += new System.EventHandler(this.toolStripBtnSaveAs_Click);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid.Location = new System.Drawing.Point(3, 44);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(216, 295);
			this.propertyGrid.TabIndex = 1;
			// 
			// TreePropertiesEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(634, 366);
			this.Controls.Add(this.Splitter);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.Name = "TreePropertiesEditorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TreePropertiesForm";
			this.Load += new System.EventHandler(this.TreePropertiesForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TreePropertiesEditorForm_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreePropertiesForm_KeyDown);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			this.Splitter.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
