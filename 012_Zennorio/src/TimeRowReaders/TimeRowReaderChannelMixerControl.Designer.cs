namespace Zennorio.TimeRowReaders {
	partial class TimeRowReaderChannelMixerControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				this.TeardownTranslation();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.ChannelMixer_Grid = new System.Windows.Forms.DataGridView();
			this.ChannelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Reset_Button = new Zennorio.TimeRowReaders.ChannelMixerToggleButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.ChannelMixerHelp_Label = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ChannelMixer_Grid)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ChannelMixer_Grid
			// 
			this.ChannelMixer_Grid.AllowUserToAddRows = false;
			this.ChannelMixer_Grid.AllowUserToDeleteRows = false;
			this.ChannelMixer_Grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ChannelMixer_Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.ChannelMixer_Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ChannelColumn});
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.ChannelMixer_Grid.DefaultCellStyle = dataGridViewCellStyle1;
			this.ChannelMixer_Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.ChannelMixer_Grid.Location = new System.Drawing.Point(0, 52);
			this.ChannelMixer_Grid.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.ChannelMixer_Grid.MultiSelect = false;
			this.ChannelMixer_Grid.Name = "ChannelMixer_Grid";
			this.ChannelMixer_Grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Transparent;
			this.ChannelMixer_Grid.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.ChannelMixer_Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.ChannelMixer_Grid.ShowEditingIcon = false;
			this.ChannelMixer_Grid.ShowRowErrors = false;
			this.ChannelMixer_Grid.Size = new System.Drawing.Size(300, 248);
			this.ChannelMixer_Grid.TabIndex = 1;
			this.ChannelMixer_Grid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.ChannelMixerGrid_CellValidating);
			this.ChannelMixer_Grid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ChannelMixer_Grid_CellValueChanged);
			// 
			// ChannelColumn
			// 
			this.ChannelColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ChannelColumn.HeaderText = "Channel mapping";
			this.ChannelColumn.MinimumWidth = 60;
			this.ChannelColumn.Name = "ChannelColumn";
			this.ChannelColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ChannelColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Reset_Button
			// 
			this.Reset_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.Reset_Button.AutoSize = true;
			this.Reset_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Reset_Button.Location = new System.Drawing.Point(6, 2);
			this.Reset_Button.Margin = new System.Windows.Forms.Padding(6, 2, 2, 2);
			this.Reset_Button.Name = "Reset_Button";
			this.Reset_Button.Size = new System.Drawing.Size(45, 23);
			this.Reset_Button.TabIndex = 0;
			this.Reset_Button.Text = "Reset";
			this.Reset_Button.UseVisualStyleBackColor = true;
			this.Reset_Button.Click += new System.EventHandler(this.Reset_Button_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.Reset_Button, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ChannelMixer_Grid, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.ChannelMixerHelp_Label, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(300, 300);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// ChannelMixerHelp_Label
			// 
			this.ChannelMixerHelp_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ChannelMixerHelp_Label.AutoSize = true;
			this.ChannelMixerHelp_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.ChannelMixerHelp_Label.Location = new System.Drawing.Point(6, 31);
			this.ChannelMixerHelp_Label.Margin = new System.Windows.Forms.Padding(6, 4, 6, 8);
			this.ChannelMixerHelp_Label.Name = "ChannelMixerHelp_Label";
			this.ChannelMixerHelp_Label.Size = new System.Drawing.Size(95, 13);
			this.ChannelMixerHelp_Label.TabIndex = 2;
			this.ChannelMixerHelp_Label.Text = "channel mixer help";
			this.ChannelMixerHelp_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TimeRowReaderChannelMixerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "TimeRowReaderChannelMixerControl";
			this.Size = new System.Drawing.Size(300, 300);
			((System.ComponentModel.ISupportInitialize)(this.ChannelMixer_Grid)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private ChannelMixerToggleButton Reset_Button;
		public System.Windows.Forms.DataGridView ChannelMixer_Grid;
		private System.Windows.Forms.DataGridViewTextBoxColumn ChannelColumn;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label ChannelMixerHelp_Label;
	}
}
