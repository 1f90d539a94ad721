/*
 * Shows a panel where the user picks a report template from an owner-drawn list, ticks images in
 * an injected image editor, and chooses a .docx file to save to. SetTemplates copies the templates
 * into a private list. UpdateTemplateList then fills the list box, filtered by the checkbox
 * against the translator's language. TemplateList_MeasureHorizontalExtent sizes the scroll range,
 * and Template_ListBox_DrawItem paints each row with a cached preview. SetupTranslation should run
 * before templates are listed or drawn: filtering reads translator.Language, and rows for
 * templates without a language or measurement system read the notifier entries created there.
 * Generate_Button_Click raises GenerateReport with the chosen path; hosts read
 * SelectedTemplateInfoIndex and CheckedImageIndices.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.OldCommon.Translation;
using Zennorio.Properties;
using Zennorio.Model.Units;
using Zennorio.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// Represents a dialog where the user may specify the options for printing a
	/// report.
	/// </summary>
	internal class ReportPanel : PanelBase, ITranslatable
	{
		//
		// translation
		//

		private ITranslator translator;
		/// <summary>
		/// Holds the translated controls and notifier entries; TeardownTranslation clears it and
		/// sets it to null.
		/// </summary>
		private EntryGroup entries;
		/// <summary>
		/// Fallback texts for templates whose Language or MeasurementSystem is null, used the same
		/// way by measuring and drawing.
		/// </summary>
		private NotifierEntry current_language;
		private NotifierEntry current_meassys;

		//
		// fields
		//

		private List<IReportTemplate> templates;
		/// <summary>
		/// Filled lazily by Template_ListBox_DrawItem the first time a template with a non-null
		/// Preview is painted.
		/// </summary>
		private Dictionary<IReportTemplate, Image> template_previews;
		private IUnitsService units_srv;
		private Font template_title_font;
		private Font template_info_font;
		private Font template_description_font;
		/// <summary>
		/// With a 64 px preview, 6 + 64 + 6 = 76, which matches the designer's
		/// Template_ListBox.ItemHeight.
		/// </summary>
		private const int TemplateList_Padding = 6;
		private const int TemplateList_PreviewWidth = 128;
		private const int TemplateList_PreviewHeight = 64;
		/// <summary>
		/// Its Control is placed in row 1 of ImagesTableLayout by SetupImageContainerEditor.
		/// </summary>
		private IImageContainerContentEditor img_container_editor;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportPanel"/> class.
		/// </summary>
		/// <param name="units_service">
		/// An object implementing the <see cref="IUnitsService"/> interface that
		/// provides localized unit names.
		/// </param>
		/// <param name="img_container_editor">
		/// An object implementing the <see cref="IImageContainerContentEditor"/>
		/// that provides an editor for a collection of images.
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown when passing null, or a disposed object instance of
		/// <paramref name="units_service"/> or <paramref name="img_container_editor"/>.
		/// </exception>
		public ReportPanel(IUnitsService units_service, IImageContainerContentEditor img_container_editor)
		{
			Ensure.IsNotNull(units_service, "units_service");
			Ensure.IsNotDisposed(img_container_editor, "img_container_editor");

			// Must run before SetupImageContainerEditor, which adds the editor control to
			// ImagesTableLayout created here.
			InitializeComponent();

			this.units_srv = units_service;
			this.templates = new List<IReportTemplate>();
			this.template_previews = new Dictionary<IReportTemplate, Image>();
			// These three fonts drive both width measurement and row drawing, so any change must
			// keep both in step.
			this.template_title_font = new Font("Tahoma", 12f, FontStyle.Bold);
			this.template_info_font = new Font("Tahoma", 10f, FontStyle.Italic);
			this.template_description_font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.img_container_editor = img_container_editor;
			SetupImageContainerEditor();
		}

		//
		// translation
		//

		/// <summary>
		/// See <see cref="ITranslatable.SetupTranslation"/> for more information.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown when passing null or a disposed object instance of <see cref="ITranslator"/>.
		/// </exception>
		public void SetupTranslation(ITranslator translator)
		{
			Ensure.IsNotNull(translator, "translator");

			this.translator = translator;
			// TeardownTranslation removes this handler, so the translator does not keep calling a
			// torn-down panel.
			this.translator.LanguageChanged += OnLanguageChanged;

			entries = new EntryGroup(translator.GetCatalog("ReportPanel"));
			entries.Add(new ControlEntry(Templates_Label));
			entries.Add(new ControlEntry(ShowOnlyNativeTemplates_CheckBox));
			entries.Add(new ControlEntry(Images_Label));
			entries.Add(new ControlEntry(Generate_Button));
			// The assignment inside Add keeps a reference to each entry so its Text can serve as a
			// fallback label.
			entries.Add(current_language = new NotifierEntry("CurrentLanguage_Text"));
			entries.Add(current_meassys  = new NotifierEntry("CurrentMeasurementSystem_Text"));
		}

		/// <summary>
		/// See <see cref="IPanel.TeardownTranslation"/> for more information.
		/// </summary>
		public void TeardownTranslation()
		{
			// Each part is null-checked and then nulled, so a second call, for example from
			// Dispose, does nothing.
			if (translator != null) {
				translator.LanguageChanged -= OnLanguageChanged;
				translator = null;
			}
			if (entries != null) {
				entries.Clear();
				entries = null;
			}
		}

		//
		// splitter panels behavior
		//

		private void Splitter_MouseEnter(object sender, EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.ControlDark;
		}

		private void Splitter_MouseLeave(object sender, EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Moves focus to the template side after a splitter drag ends.
		/// </summary>
		private void Splitter_MouseUp(object sender, MouseEventArgs e)
		{
			((SplitContainer)sender).Panel1.Focus();
		}

		//
		// templates section
		//

		/// <summary>
		/// Gets or sets the font used to draw template information in the
		/// available templates list.
		/// </summary>
		public Font TemplateListTitleFont
		{
			get { return template_title_font; }
			set {
				// Only repaints; HorizontalExtent is recomputed just by SetTemplates, a checkbox
				// toggle, or a language change while filtering.
				template_title_font = value;
				// template horizontal extent will be affected
				Template_ListBox.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the font used to draw template information in the
		/// available templates list.
		/// </summary>
		public Font TemplateListInfoFont
		{
			get { return template_info_font; }
			set {
				template_info_font = value;
				// template horizontal extent will be affected
				Template_ListBox.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the font used to draw template information in the
		/// available templates list.
		/// </summary>
		public Font TemplateListDescriptionFont
		{
			get { return template_description_font; }
			set {
				template_description_font = value;
				// template horizontal extent will not be affected
				Template_ListBox.Invalidate();
			}
		}

		/// <summary>
		/// Sets the report templates that should be available to the user.
		/// </summary>
		/// <param name="templates">
		/// A list of objects implementing the <see cref="IReportTemplate"/> interface.
		/// </param>
		public void SetTemplates(IEnumerable<IReportTemplate> templates)
		{
			// The list is copied, so later changes to the caller's sequence are not seen; passing
			// null makes AddRange throw ArgumentNullException.
			this.templates.Clear();
			this.templates.AddRange(templates);
			UpdateTemplateList();
			// Measures every template, including ones the filter hides, so the scroll range covers
			// the widest of all of them.
			TemplateList_MeasureHorizontalExtent();
		}

		/// <summary>
		/// Gets or sets the index of the currently selected report template in
		/// the available report templates.
		/// </summary>
		/// <remarks>
		/// Set this property to <b>-1</b> to clear the selection (no template
		/// selected).
		/// </remarks>
		public int SelectedTemplateInfoIndex
		{
			// The index refers to the filtered items in the list box, not to the sequence given to
			// SetTemplates.
			get { return Template_ListBox.SelectedIndex; }
			set {
				// Values below -1 or at least the item count make ListBox throw
				// ArgumentOutOfRangeException.
				Template_ListBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets whether only templates in the current language are listed.
		/// </summary>
		public bool ShowOnlyNativeTemplates
		{
			get { return ShowOnlyNativeTemplates_CheckBox.Checked; }
			set {
				// A changed value raises CheckedChanged, which refilters and remeasures the list.
				ShowOnlyNativeTemplates_CheckBox.Checked = value;
			}
		}

		//
		// templates section private
		//

		private void DisposeTemplatePreviews()
		{
			foreach (var kvp in new List<KeyValuePair<IReportTemplate, Image>>(template_previews)) {
				if (kvp.Value != null) {
					kvp.Value.Dispose();
					template_previews[kvp.Key] = null;
				}
			}
		}

		/// <summary>
		/// Rebuilds the list box from templates, keeping the previous selection when that template
		/// is still listed.
		/// </summary>
		private void UpdateTemplateList()
		{
			// store currently selected template for restoring selection later
			IReportTemplate current_template = null;
			// The selection is remembered by object reference, because indices shift once the
			// items are refilled.
			if (Template_ListBox.SelectedIndex != -1) {
				current_template = (IReportTemplate)Template_ListBox.Items[Template_ListBox.SelectedIndex];
			}
			// insert new items
			Template_ListBox.BeginUpdate();
			Template_ListBox.Items.Clear();
			for (int index = 0; index < templates.Count; index++) {
				var template_info = templates[index];
				// Unchecked shows everything, and templates with a null Language always pass;
				// translator is only read when the box is checked and the template has a language.
				if (!ShowOnlyNativeTemplates_CheckBox.Checked
				 || template_info.Language == null
				 || template_info.Language.Equals(translator.Language))
				{
					Template_ListBox.Items.Add(template_info);
				}
			}
			Template_ListBox.EndUpdate();
			// restore selection if possible, select first item otherwise
			if (Template_ListBox.Items.Count > 0) {
				// Example: if the old template is now filtered out, IndexOf gives -1 and item 0 is
				// selected. An empty list keeps the -1 that Items.Clear left.
				int old_selected_index = current_template != null ? Template_ListBox.Items.IndexOf(current_template) : -1;
				Template_ListBox.SelectedIndex = old_selected_index != -1 ? old_selected_index : 0;
			}
		}

		private void TemplateList_MeasureHorizontalExtent()
		{
			int max_width = 0;
			// The Graphics is created only for measuring and is disposed by the using block.
			using (var g = Template_ListBox.CreateGraphics()) {
				// find maximum width for content
				for (int i = 0; i < templates.Count; i++) {
					var template_info = templates[i];
					
					// The +18 covers the 12 px text offset plus 6 px of right margin. Example: a
					// 100 px title gives 100 + 18 + 128 = 246.
					int width = (int)g.MeasureString(template_info.DisplayName, template_title_font).Width + 18 + TemplateList_PreviewWidth;
					if (width > max_width) {
						max_width = width;
					}
					
					// Builds the same text as the info line drawn in Template_ListBox_DrawItem;
					// both must change together or the scroll width will not fit.
					string line = string.Format("{0}; {1}",
						template_info.Language != null
						 ? template_info.Language.NativeName
						 : current_language.Text,
						template_info.MeasurementSystem != null
						 ? units_srv.TranslateMeasurementSystem(template_info.MeasurementSystem.Value)
						 : current_meassys.Text);
					width = (int)g.MeasureString(line, template_info_font).Width + 18 + TemplateList_PreviewWidth;
					if (width > max_width) {
						max_width = width;
					}
				}
			}
			// Takes effect because the designer sets HorizontalScrollbar to true.
			Template_ListBox.HorizontalExtent = max_width;
		}

		private void Template_ListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			// For an empty list the index is -1, so only the background is painted.
			if (e.Index == -1) return;
			// draw item contents
			var template_info = (IReportTemplate)Template_ListBox.Items[e.Index];
			Image image = null;
			if (template_info.Preview != null) {
				// Only the first Preview value per template is cached; later draws reuse it even
				// if Preview returns a different image.
				if (!template_previews.TryGetValue(template_info, out image)) {
					image = template_info.Preview;
					template_previews[template_info] = image;
				}
			} else {
				// The shared resource is not put in the cache.
				image = Resources.MissingImage;
			}
			
			// The preview is scaled into a 128 × 64 box placed 6 px in from the row's top-left
			// corner.
			e.Graphics.DrawImage(image, e.Bounds.X + TemplateList_Padding, e.Bounds.Y + TemplateList_Padding, TemplateList_PreviewWidth, TemplateList_PreviewHeight);
			using (var brush = new SolidBrush(e.ForeColor)) {
				e.Graphics.DrawString(template_info.DisplayName, template_title_font, brush, e.Bounds.X + 12 + TemplateList_PreviewWidth, e.Bounds.Y + TemplateList_Padding);
				string line = string.Format("{0}; {1}",
					template_info.Language != null
					 ? template_info.Language.NativeName
					 : current_language.Text,
					template_info.MeasurementSystem != null
					 ? units_srv.TranslateMeasurementSystem(template_info.MeasurementSystem.Value)
					 : current_meassys.Text);
				// The info line sits 20 px below the title, at Y + 26.
				e.Graphics.DrawString(line, template_info_font, brush, e.Bounds.X + 12 + TemplateList_PreviewWidth, e.Bounds.Y + TemplateList_Padding + 20);
			}
			// draw focus if existing and required
			if ((e.State & DrawItemState.Focus) != 0) {
				e.DrawFocusRectangle();
			}
		}

		private void ShowOnlyNativeTemplates_CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateTemplateList();
			TemplateList_MeasureHorizontalExtent();
		}

		/// <summary>
		/// Only the filtered list depends on the language, so an unchecked box needs no rebuild.
		/// </summary>
		private void OnLanguageChanged(object sender, EventArgs e)
		{
			if (ShowOnlyNativeTemplates_CheckBox.Checked) {
				UpdateTemplateList();
				TemplateList_MeasureHorizontalExtent();
			}
		}

		//
		// image section
		//

		/// <summary>
		/// A collection of the indices of all checked items.
		/// </summary>
		public ListView.CheckedIndexCollection CheckedImageIndices
		{
			// The indices refer to the editor's items and are returned straight from it.
			get { return img_container_editor.CheckedIndices; }
		}

		private void SetupImageContainerEditor()
		{
			// Anchoring on all sides lets the editor stretch with its table cell.
			img_container_editor.Control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			img_container_editor.CheckBoxes = true;
			img_container_editor.ReadOnly = false;
			img_container_editor.TitleWrap = false;
			img_container_editor.ListAlignment = ListViewAlignment.Top;
			img_container_editor.Control.Margin = new Padding(3, 0, 0, 0);
			ImagesTableLayout.Controls.Add(img_container_editor.Control, 0, 1);
		}

		//
		// generate panel
		//

		public event GenerateReportEventHandler GenerateReport;

		/// <summary>
		/// Carries the output path, which always ends in .docx by the time the event is raised.
		/// </summary>
		public class GenerateReportEventArgs : EventArgs
		{
			public GenerateReportEventArgs(string report_file_name)
			{
				ReportFileName = report_file_name;
			}

			public string ReportFileName { get; private set; }
		}

		public delegate void GenerateReportEventHandler(object sender, GenerateReportEventArgs e);

		public event EventHandler DownloadMissingFramework;

		private void Generate_Button_Click(object sender, EventArgs e)
		{
			// FindForm may return null, in which case the dialog has no owner form.
			if (ReportOutput_Dialog.ShowDialog(this.FindForm()) == DialogResult.OK) {
				string file = ReportOutput_Dialog.FileName;
				// Example: "report" becomes "report.docx", "report.DOCX" is kept, and "notes.txt"
				// becomes "notes.txt.docx".
				if (!string.Equals(Path.GetExtension(file), ".docx", StringComparison.OrdinalIgnoreCase)) {
					file += ".docx";
				}
				// Copying the delegate to a local means a handler removed between the check and
				// the call cannot cause a null invocation.
				var handler = GenerateReport;
				if (handler != null) {
					handler(this, new GenerateReportEventArgs(file));
				}
			}
		}
				
		private void DownloadFramework_LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var handler = DownloadMissingFramework;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
		//
		// overrides
		//

		protected override void Dispose(bool disposing)
		{
			// TeardownTranslation unsubscribes from LanguageChanged, so the translator holds no
			// reference to the disposed panel.
			if (disposing) {
				// release managed resources
				TeardownTranslation();
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		//
		// Component Designer generated code
		//
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ReportOutput_Dialog = new System.Windows.Forms.SaveFileDialog();
			this.Scroller_Panel = new System.Windows.Forms.Panel();
			this.LayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.Splitter = new System.Windows.Forms.SplitContainer();
			this.TemplateTableLayout = new System.Windows.Forms.TableLayoutPanel();
			this.Template_ListBox = new System.Windows.Forms.ListBox();
			this.ShowOnlyNativeTemplates_CheckBox = new System.Windows.Forms.CheckBox();
			this.Templates_Label = new System.Windows.Forms.Label();
			this.ImagesTableLayout = new System.Windows.Forms.TableLayoutPanel();
			this.Images_Label = new System.Windows.Forms.Label();
			this.Generate_Button = new System.Windows.Forms.Button();
			this.Scroller_Panel.SuspendLayout();
			this.LayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.TemplateTableLayout.SuspendLayout();
			this.ImagesTableLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// ReportOutput_Dialog
			// 
			this.ReportOutput_Dialog.Filter = "DocX Format (*.docx)|*.docx";
			// 
			// Scroller_Panel
			// 
			this.Scroller_Panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Scroller_Panel.AutoScroll = true;
			this.Scroller_Panel.Controls.Add(this.LayoutPanel);
			this.Scroller_Panel.Location = new System.Drawing.Point(0, 0);
			this.Scroller_Panel.Name = "Scroller_Panel";
			this.Scroller_Panel.Size = new System.Drawing.Size(525, 310);
			this.Scroller_Panel.TabIndex = 1;
			// 
			// LayoutPanel
			// 
			this.LayoutPanel.AutoSize = true;
			this.LayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.LayoutPanel.ColumnCount = 2;
			this.LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.LayoutPanel.Controls.Add(this.Splitter, 0, 0);
			this.LayoutPanel.Controls.Add(this.Generate_Button, 1, 1);
			this.LayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
			this.LayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.LayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.LayoutPanel.Name = "LayoutPanel";
			this.LayoutPanel.RowCount = 2;
			this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.LayoutPanel.Size = new System.Drawing.Size(525, 310);
			this.LayoutPanel.TabIndex = 0;
			// 
			// Splitter
			// 
			this.Splitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LayoutPanel.SetColumnSpan(this.Splitter, 2);
			this.Splitter.Location = new System.Drawing.Point(0, 0);
			this.Splitter.Margin = new System.Windows.Forms.Padding(0);
			this.Splitter.Name = "Splitter";
			// 
			// Splitter.Panel1
			// 
			this.Splitter.Panel1.Controls.Add(this.TemplateTableLayout);
			this.Splitter.Panel1MinSize = 250;
			// 
			// Splitter.Panel2
			// 
			this.Splitter.Panel2.Controls.Add(this.ImagesTableLayout);
			this.Splitter.Panel2MinSize = 100;
			this.Splitter.Size = new System.Drawing.Size(525, 273);
			this.Splitter.SplitterDistance = 259;
			this.Splitter.SplitterWidth = 8;
			this.Splitter.TabIndex = 1;
			this.Splitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
			this.Splitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
			this.Splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
			// 
			// TemplateTableLayout
			// 
			this.TemplateTableLayout.AutoSize = true;
			this.TemplateTableLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.TemplateTableLayout.BackColor = System.Drawing.SystemColors.Control;
			this.TemplateTableLayout.ColumnCount = 1;
			this.TemplateTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.TemplateTableLayout.Controls.Add(this.Template_ListBox, 0, 2);
			this.TemplateTableLayout.Controls.Add(this.ShowOnlyNativeTemplates_CheckBox, 0, 1);
			this.TemplateTableLayout.Controls.Add(this.Templates_Label, 0, 0);
			this.TemplateTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TemplateTableLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
			this.TemplateTableLayout.Location = new System.Drawing.Point(0, 0);
			this.TemplateTableLayout.Margin = new System.Windows.Forms.Padding(0);
			this.TemplateTableLayout.Name = "TemplateTableLayout";
			this.TemplateTableLayout.RowCount = 3;
			this.TemplateTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TemplateTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TemplateTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.TemplateTableLayout.Size = new System.Drawing.Size(259, 273);
			this.TemplateTableLayout.TabIndex = 0;
			// 
			// Template_ListBox
			// 
			this.Template_ListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Template_ListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.Template_ListBox.FormattingEnabled = true;
			this.Template_ListBox.HorizontalScrollbar = true;
			this.Template_ListBox.IntegralHeight = false;
			this.Template_ListBox.ItemHeight = 76;
			this.Template_ListBox.Location = new System.Drawing.Point(3, 56);
			this.Template_ListBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
			this.Template_ListBox.Name = "Template_ListBox";
			this.Template_ListBox.Size = new System.Drawing.Size(253, 217);
			this.Template_ListBox.TabIndex = 2;
			this.Template_ListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Template_ListBox_DrawItem);
			// 
			// ShowOnlyNativeTemplates_CheckBox
			// 
			this.ShowOnlyNativeTemplates_CheckBox.AutoSize = true;
			this.ShowOnlyNativeTemplates_CheckBox.Location = new System.Drawing.Point(3, 29);
			this.ShowOnlyNativeTemplates_CheckBox.Margin = new System.Windows.Forms.Padding(3, 7, 3, 8);
			this.ShowOnlyNativeTemplates_CheckBox.Name = "ShowOnlyNativeTemplates_CheckBox";
			this.ShowOnlyNativeTemplates_CheckBox.Size = new System.Drawing.Size(161, 17);
			this.ShowOnlyNativeTemplates_CheckBox.TabIndex = 1;
			this.ShowOnlyNativeTemplates_CheckBox.Text = "Show only &english templates";
			this.ShowOnlyNativeTemplates_CheckBox.UseVisualStyleBackColor = true;
			this.ShowOnlyNativeTemplates_CheckBox.CheckedChanged += new System.EventHandler(this.ShowOnlyNativeTemplates_CheckBox_CheckedChanged);
			// 
			// Templates_Label
			// 
			this.Templates_Label.AutoSize = true;
			this.Templates_Label.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Templates_Label.Location = new System.Drawing.Point(3, 3);
			this.Templates_Label.Margin = new System.Windows.Forms.Padding(3);
			this.Templates_Label.Name = "Templates_Label";
			this.Templates_Label.Size = new System.Drawing.Size(67, 16);
			this.Templates_Label.TabIndex = 0;
			this.Templates_Label.Text = "Template";
			// 
			// ImagesTableLayout
			// 
			this.ImagesTableLayout.AutoSize = true;
			this.ImagesTableLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ImagesTableLayout.BackColor = System.Drawing.SystemColors.Control;
			this.ImagesTableLayout.ColumnCount = 1;
			this.ImagesTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.ImagesTableLayout.Controls.Add(this.Images_Label, 0, 0);
			this.ImagesTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ImagesTableLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
			this.ImagesTableLayout.Location = new System.Drawing.Point(0, 0);
			this.ImagesTableLayout.Margin = new System.Windows.Forms.Padding(0);
			this.ImagesTableLayout.Name = "ImagesTableLayout";
			this.ImagesTableLayout.RowCount = 2;
			this.ImagesTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.ImagesTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ImagesTableLayout.Size = new System.Drawing.Size(258, 273);
			this.ImagesTableLayout.TabIndex = 0;
			// 
			// Images_Label
			// 
			this.Images_Label.AutoSize = true;
			this.Images_Label.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Images_Label.Location = new System.Drawing.Point(0, 3);
			this.Images_Label.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.Images_Label.Name = "Images_Label";
			this.Images_Label.Size = new System.Drawing.Size(104, 16);
			this.Images_Label.TabIndex = 3;
			this.Images_Label.Text = "Include images";
			// 
			// Generate_Button
			// 
			this.Generate_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Generate_Button.AutoSize = true;
			this.Generate_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Generate_Button.Location = new System.Drawing.Point(427, 279);
			this.Generate_Button.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
			this.Generate_Button.Name = "Generate_Button";
			this.Generate_Button.Padding = new System.Windows.Forms.Padding(6, 4, 6, 4);
			this.Generate_Button.Size = new System.Drawing.Size(98, 31);
			this.Generate_Button.TabIndex = 6;
			this.Generate_Button.Text = "Save report...";
			this.Generate_Button.UseVisualStyleBackColor = true;
			this.Generate_Button.Click += new System.EventHandler(this.Generate_Button_Click);
			// 
			// ReportPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Scroller_Panel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Name = "ReportPanel";
			this.Size = new System.Drawing.Size(525, 310);
			this.Scroller_Panel.ResumeLayout(false);
			this.Scroller_Panel.PerformLayout();
			this.LayoutPanel.ResumeLayout(false);
			this.LayoutPanel.PerformLayout();
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel1.PerformLayout();
			this.Splitter.Panel2.ResumeLayout(false);
			this.Splitter.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
			this.Splitter.ResumeLayout(false);
			this.TemplateTableLayout.ResumeLayout(false);
			this.TemplateTableLayout.PerformLayout();
			this.ImagesTableLayout.ResumeLayout(false);
			this.ImagesTableLayout.PerformLayout();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Its filter offers only *.docx, yet Generate_Button_Click still appends the extension
		/// when the typed name lacks it.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog ReportOutput_Dialog;
		private System.Windows.Forms.Panel Scroller_Panel;
		private System.Windows.Forms.SplitContainer Splitter;
		private System.Windows.Forms.TableLayoutPanel LayoutPanel;
		private System.Windows.Forms.Label Templates_Label;
		private System.Windows.Forms.CheckBox ShowOnlyNativeTemplates_CheckBox;
		/// <summary>
		/// Drawn with OwnerDrawFixed at 76 px per item, so every row is painted by
		/// Template_ListBox_DrawItem.
		/// </summary>
		private System.Windows.Forms.ListBox Template_ListBox;
		private System.Windows.Forms.Label Images_Label;
		private System.Windows.Forms.Button Generate_Button;
		private System.Windows.Forms.TableLayoutPanel TemplateTableLayout;
		private System.Windows.Forms.TableLayoutPanel ImagesTableLayout;
	}
}
