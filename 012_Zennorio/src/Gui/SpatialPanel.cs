/*
 * Builds a panel whose left pane stacks a "Layers" caption, separate add, remove and copy layer
 * tool strips, and a layer list, with a hidden layer-name editor in the right pane. The
 * constructor creates the controls and then swaps each tool strip's renderer for one that draws no
 * border. SetupTranslation registers the visible captions with a translator catalog, and
 * TeardownTranslation releases them; Dispose also calls the teardown. The splitter handlers only
 * change its colour on hover and move focus after a drag.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// Panel showing the list of spatial layers.
	/// </summary>
	internal class SpatialPanel : PanelBase, ITranslatable
	{
		#region Variables

		/// <summary>
		/// The translation entries of this panel.
		/// </summary>
		private EntryGroup entries;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.SplitContainer Splitter;
		internal LayerList LayerList;
		internal System.Windows.Forms.GroupBox LayerNameBox;
		internal System.Windows.Forms.TextBox LayerNameEdit;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolStrip LayerTools3;
		internal System.Windows.Forms.ToolStripButton LayerCopyButton;
		private System.Windows.Forms.ToolStrip LayerTools2;
		internal System.Windows.Forms.ToolStripButton LayerRemoveButton;
		private System.Windows.Forms.Label LayersLabel;
		private System.Windows.Forms.ToolStrip LayerTools;
		internal System.Windows.Forms.ToolStripButton LayerAddButton;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public SpatialPanel()
		{
			// The strips are created inside InitializeComponent, so the renderers can only be
			// assigned after this call.
			this.InitializeComponent();

			// Custom renderer for tool strip - no border
			this.LayerTools.Renderer = new PlainToolStripSystemRenderer();
			this.LayerTools2.Renderer = new PlainToolStripSystemRenderer();
			this.LayerTools3.Renderer = new PlainToolStripSystemRenderer();
		}

		#endregion

		#region Public operations

		/// <summary>
		/// Sets up the translation capabilities of this instance.
		/// </summary>
		/// <param name="translator">The translator instance.</param>
		public void SetupTranslation(ITranslator translator)
		{
			Ensure.IsNotNull(translator, nameof(translator));

			this.entries = new EntryGroup(translator.GetCatalog("SpatialPanel"));

			// Only the caption, the three buttons and the name group box are registered, so
			// LayerNameEdit and label1 keep their designer text.
			this.entries.Add(new ControlEntry(this.LayersLabel));
			this.entries.Add(new ToolStripItemEntry(this.LayerAddButton));
			this.entries.Add(new ToolStripItemEntry(this.LayerRemoveButton));
			this.entries.Add(new ToolStripItemEntry(this.LayerCopyButton));
			this.entries.Add(new ControlEntry(this.LayerNameBox));
		}

		/// <summary>
		/// Teardowns the transaltion capabilities of this instance.
		/// </summary>
		public void TeardownTranslation()
		{
			// The null check lets teardown run more than once, for example by a caller and again
			// from Dispose, without error.
			if (this.entries != null)
			{
				this.entries.Clear();
				this.entries = null;
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Darkens the splitter while the pointer is over it, and MouseLeave restores the normal
		/// colour.
		/// </summary>
		private void Splitter_MouseEnter(object sender, System.EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.ControlDark;
		}

		private void Splitter_MouseLeave(object sender, System.EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Moves focus from the splitter bar into the left pane once a drag ends.
		/// </summary>
		private void Splitter_MouseUp(object sender, MouseEventArgs e)
		{
			((SplitContainer)sender).Panel1.Focus();
		}

		#endregion

		#region Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Translation entries are released before the child components are disposed.
				this.TeardownTranslation();
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpatialPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.Splitter = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.LayerTools3 = new System.Windows.Forms.ToolStrip();
			this.LayerCopyButton = new System.Windows.Forms.ToolStripButton();
			this.LayerList = new LayerList();
			this.LayerTools2 = new System.Windows.Forms.ToolStrip();
			this.LayerRemoveButton = new System.Windows.Forms.ToolStripButton();
			this.LayersLabel = new System.Windows.Forms.Label();
			this.LayerTools = new System.Windows.Forms.ToolStrip();
			this.LayerAddButton = new System.Windows.Forms.ToolStripButton();
			this.LayerNameBox = new System.Windows.Forms.GroupBox();
			this.LayerNameEdit = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.LayerTools3.SuspendLayout();
			this.LayerTools2.SuspendLayout();
			this.LayerTools.SuspendLayout();
			this.LayerNameBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(555, 274);
			this.label1.TabIndex = 1;
			this.label1.Text = "Spatial Panel";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
			this.Splitter.Panel1.Controls.Add(this.tableLayoutPanel1);
			this.Splitter.Panel1MinSize = 140;
			// 
			// Splitter.Panel2
			// 
			this.Splitter.Panel2.AutoScroll = true;
			this.Splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.Splitter.Panel2.Controls.Add(this.LayerNameBox);
			this.Splitter.Panel2MinSize = 100;
			this.Splitter.Size = new System.Drawing.Size(555, 274);
			this.Splitter.SplitterDistance = 171;
			this.Splitter.SplitterWidth = 8;
			this.Splitter.TabIndex = 2;
			this.Splitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
			this.Splitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
			this.Splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.LayerTools3, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.LayerList, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.LayerTools2, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.LayersLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.LayerTools, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(171, 274);
			this.tableLayoutPanel1.TabIndex = 3;
			// 
			// LayerTools3
			// 
			this.LayerTools3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.LayerTools3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.LayerCopyButton});
			this.LayerTools3.Location = new System.Drawing.Point(0, 70);
			this.LayerTools3.Name = "LayerTools3";
			this.LayerTools3.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.LayerTools3.Size = new System.Drawing.Size(171, 25);
			this.LayerTools3.TabIndex = 6;
			this.LayerTools3.Text = "toolStrip2";
			// 
			// LayerCopyButton
			// 
			this.LayerCopyButton.Image = ((System.Drawing.Image)(resources.GetObject("LayerCopyButton.Image")));
			this.LayerCopyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.LayerCopyButton.Name = "LayerCopyButton";
			this.LayerCopyButton.Size = new System.Drawing.Size(83, 22);
			this.LayerCopyButton.Text = "Copy layer";
			// 
			// LayerList
			// 
			this.LayerList.AutoSelect = true;
			this.LayerList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LayerList.Items = null;
			this.LayerList.Location = new System.Drawing.Point(3, 98);
			this.LayerList.Name = "LayerList";
			this.LayerList.NameFont = new System.Drawing.Font("Tahoma", 10F);
			this.LayerList.SelectedIndex = -1;
			this.LayerList.Size = new System.Drawing.Size(165, 173);
			this.LayerList.TabIndex = 1;
			// 
			// LayerTools2
			// 
			this.LayerTools2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.LayerTools2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.LayerRemoveButton});
			this.LayerTools2.Location = new System.Drawing.Point(0, 45);
			this.LayerTools2.Name = "LayerTools2";
			this.LayerTools2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.LayerTools2.Size = new System.Drawing.Size(171, 25);
			this.LayerTools2.TabIndex = 5;
			this.LayerTools2.Text = "toolStrip1";
			// 
			// LayerRemoveButton
			// 
			this.LayerRemoveButton.Image = ((System.Drawing.Image)(resources.GetObject("LayerRemoveButton.Image")));
			this.LayerRemoveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.LayerRemoveButton.Name = "LayerRemoveButton";
			this.LayerRemoveButton.Size = new System.Drawing.Size(98, 22);
			this.LayerRemoveButton.Text = "Remove layer";
			// 
			// LayersLabel
			// 
			this.LayersLabel.AutoSize = true;
			this.LayersLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.LayersLabel.Location = new System.Drawing.Point(0, 0);
			this.LayersLabel.Margin = new System.Windows.Forms.Padding(0);
			this.LayersLabel.Name = "LayersLabel";
			this.LayersLabel.Padding = new System.Windows.Forms.Padding(3, 1, 0, 3);
			this.LayersLabel.Size = new System.Drawing.Size(55, 20);
			this.LayersLabel.TabIndex = 3;
			this.LayersLabel.Text = "Layers";
			// 
			// LayerTools
			// 
			this.LayerTools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.LayerTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.LayerAddButton});
			this.LayerTools.Location = new System.Drawing.Point(0, 20);
			this.LayerTools.Name = "LayerTools";
			this.LayerTools.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.LayerTools.Size = new System.Drawing.Size(171, 25);
			this.LayerTools.TabIndex = 1;
			this.LayerTools.Text = "toolStrip1";
			// 
			// LayerAddButton
			// 
			this.LayerAddButton.Image = ((System.Drawing.Image)(resources.GetObject("LayerAddButton.Image")));
			this.LayerAddButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.LayerAddButton.Name = "LayerAddButton";
			this.LayerAddButton.Size = new System.Drawing.Size(77, 22);
			this.LayerAddButton.Text = "Add layer";
			// 
			// LayerNameBox
			// 
			this.LayerNameBox.Controls.Add(this.LayerNameEdit);
			this.LayerNameBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.LayerNameBox.Location = new System.Drawing.Point(0, 0);
			this.LayerNameBox.Name = "LayerNameBox";
			this.LayerNameBox.Size = new System.Drawing.Size(376, 48);
			this.LayerNameBox.TabIndex = 0;
			this.LayerNameBox.TabStop = false;
			this.LayerNameBox.Text = "Layer name";
			this.LayerNameBox.Visible = false;
			// 
			// LayerNameEdit
			// 
			this.LayerNameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.LayerNameEdit.Location = new System.Drawing.Point(6, 20);
			this.LayerNameEdit.Name = "LayerNameEdit";
			this.LayerNameEdit.Size = new System.Drawing.Size(364, 21);
			this.LayerNameEdit.TabIndex = 0;
			// 
			// SpatialPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Splitter);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Name = "SpatialPanel";
			this.Size = new System.Drawing.Size(555, 274);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
			this.Splitter.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.LayerTools3.ResumeLayout(false);
			this.LayerTools3.PerformLayout();
			this.LayerTools2.ResumeLayout(false);
			this.LayerTools2.PerformLayout();
			this.LayerTools.ResumeLayout(false);
			this.LayerTools.PerformLayout();
			this.LayerNameBox.ResumeLayout(false);
			this.LayerNameBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Plain toolstrip renderer

		public class PlainToolStripSystemRenderer : ToolStripSystemRenderer
		{
			/// <summary>
			/// Leaving this override empty skips the base border drawing, while all other rendering
			/// is inherited.
			/// </summary>
			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				// Do nothing ;)
			}
		}

		#endregion
	}
}
