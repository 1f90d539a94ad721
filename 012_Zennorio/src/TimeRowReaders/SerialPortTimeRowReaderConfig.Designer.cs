namespace Zennorio.TimeRowReaders
{
    partial class SerialPortTimeRowReaderConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialPortTimeRowReaderConfig));
            this.Port_Label = new System.Windows.Forms.Label();
            this.ChannelMixer_Box = new System.Windows.Forms.GroupBox();
            this.ChannelMixer_Editor = new TimeRowReaderChannelMixerControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.PortCombo = new Zennorio.Gui.SerialPortComboBox();
            this.FindBluetoothButton = new System.Windows.Forms.Button();
            this.FindCableButton = new System.Windows.Forms.Button();
            this.RefreshSerialPorts_Button = new System.Windows.Forms.Button();
            this.Port_Box = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ToggleChannelMixer_Button = new ChannelMixerToggleButton();
            this.ChannelMixer_Box.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.Port_Box.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Port_Label
            // 
            this.Port_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Port_Label.AutoSize = true;
            this.Port_Label.Location = new System.Drawing.Point(0, 7);
            this.Port_Label.Margin = new System.Windows.Forms.Padding(0);
            this.Port_Label.Name = "Port_Label";
            this.Port_Label.Size = new System.Drawing.Size(27, 13);
            this.Port_Label.TabIndex = 0;
            this.Port_Label.Text = "Port";
            // 
            // ChannelMixer_Box
            // 
            this.ChannelMixer_Box.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ChannelMixer_Box.Controls.Add(this.ChannelMixer_Editor);
            this.ChannelMixer_Box.Location = new System.Drawing.Point(3, 119);
            this.ChannelMixer_Box.MinimumSize = new System.Drawing.Size(0, 251);
            this.ChannelMixer_Box.Name = "ChannelMixer_Box";
            this.ChannelMixer_Box.Padding = new System.Windows.Forms.Padding(5);
            this.ChannelMixer_Box.Size = new System.Drawing.Size(258, 251);
            this.ChannelMixer_Box.TabIndex = 5;
            this.ChannelMixer_Box.TabStop = false;
            this.ChannelMixer_Box.Text = "Sensor redirections";
            // 
            // ChannelMixer_Editor
            // 
            this.ChannelMixer_Editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChannelMixer_Editor.Location = new System.Drawing.Point(5, 18);
            this.ChannelMixer_Editor.Margin = new System.Windows.Forms.Padding(0);
            this.ChannelMixer_Editor.Name = "ChannelMixer_Editor";
            this.ChannelMixer_Editor.Size = new System.Drawing.Size(248, 228);
            this.ChannelMixer_Editor.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.Port_Label, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.PortCombo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.FindBluetoothButton, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.FindCableButton, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.RefreshSerialPorts_Button, 4, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 14);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(247, 57);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // PortCombo
            // 
            this.PortCombo.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.PortCombo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.PortCombo, 3);
            this.PortCombo.Enabled = false;
            this.PortCombo.ShowProgressBar = false;
            this.PortCombo.Location = new System.Drawing.Point(37, 3);
            this.PortCombo.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.PortCombo.Name = "PortCombo";
            this.PortCombo.Size = new System.Drawing.Size(182, 22);
            this.PortCombo.TabIndex = 1;
            // 
            // FindBluetoothButton
            // 
            this.FindBluetoothButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.FindBluetoothButton.AutoSize = true;
            this.FindBluetoothButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.FindBluetoothButton.Location = new System.Drawing.Point(75, 33);
            this.FindBluetoothButton.Margin = new System.Windows.Forms.Padding(10, 5, 5, 0);
            this.FindBluetoothButton.Name = "FindBluetoothButton";
            this.FindBluetoothButton.Padding = new System.Windows.Forms.Padding(15, 0, 15, 0);
            this.FindBluetoothButton.Size = new System.Drawing.Size(93, 23);
            this.FindBluetoothButton.TabIndex = 8;
            this.FindBluetoothButton.Text = "Bluetooth";
            this.FindBluetoothButton.UseVisualStyleBackColor = true;
            // 
            // FindCableButton
            // 
            this.FindCableButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.FindCableButton.AutoSize = true;
            this.FindCableButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.SetColumnSpan(this.FindCableButton, 2);
            this.FindCableButton.Location = new System.Drawing.Point(173, 33);
            this.FindCableButton.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.FindCableButton.Name = "FindCableButton";
            this.FindCableButton.Padding = new System.Windows.Forms.Padding(15, 0, 15, 0);
            this.FindCableButton.Size = new System.Drawing.Size(74, 23);
            this.FindCableButton.TabIndex = 7;
            this.FindCableButton.Text = "Cable";
            this.FindCableButton.UseVisualStyleBackColor = true;
            this.FindCableButton.Click += new System.EventHandler(this.FindCableButton_Click);
            // 
            // RefreshSerialPorts_Button
            // 
            this.RefreshSerialPorts_Button.AutoSize = true;
            this.RefreshSerialPorts_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RefreshSerialPorts_Button.Image = ((System.Drawing.Image)(resources.GetObject("RefreshSerialPorts_Button.Image")));
            this.RefreshSerialPorts_Button.Location = new System.Drawing.Point(222, 3);
            this.RefreshSerialPorts_Button.Name = "RefreshSerialPorts_Button";
            this.RefreshSerialPorts_Button.Size = new System.Drawing.Size(22, 22);
            this.RefreshSerialPorts_Button.TabIndex = 9;
            this.RefreshSerialPorts_Button.UseVisualStyleBackColor = true;
            this.RefreshSerialPorts_Button.Click += new System.EventHandler(this.RefreshSerialPorts_Button_Click);
            // 
            // Port_Box
            // 
            this.Port_Box.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right;
            this.Port_Box.Controls.Add(this.tableLayoutPanel1);
            this.Port_Box.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Port_Box.Location = new System.Drawing.Point(3, 3);
            this.Port_Box.Name = "Port_Box";
            this.Port_Box.Size = new System.Drawing.Size(258, 78);
            this.Port_Box.TabIndex = 8;
            this.Port_Box.TabStop = false;
            this.Port_Box.Text = "Port selection";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.Port_Box, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ChannelMixer_Box, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.ToggleChannelMixer_Button, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(264, 373);
            this.tableLayoutPanel2.TabIndex = 9;
            // 
            // ToggleChannelMixer_Button
            // 
            this.ToggleChannelMixer_Button.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ToggleChannelMixer_Button.Location = new System.Drawing.Point(3, 87);
            this.ToggleChannelMixer_Button.Name = "ToggleChannelMixer_Button";
            this.ToggleChannelMixer_Button.Size = new System.Drawing.Size(258, 26);
            this.ToggleChannelMixer_Button.TabIndex = 9;
            this.ToggleChannelMixer_Button.TabStop = false;
            this.ToggleChannelMixer_Button.Text = "ToggleChannelMixer_Button";
            this.ToggleChannelMixer_Button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ToggleChannelMixer_Button.UseVisualStyleBackColor = true;
            this.ToggleChannelMixer_Button.Click += new System.EventHandler(this.ToggleChannelMixer_Button_Click);
            // 
            // SerialPortTimeRowReaderConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(116, 22);
            this.Name = "SerialPortTimeRowReaderConfig";
            this.Size = new System.Drawing.Size(264, 373);
            this.ChannelMixer_Box.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.Port_Box.ResumeLayout(false);
            this.Port_Box.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label Port_Label;
        private System.Windows.Forms.GroupBox ChannelMixer_Box;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox Port_Box;
        private System.Windows.Forms.Button FindBluetoothButton;
        private System.Windows.Forms.Button FindCableButton;
        private Zennorio.Gui.SerialPortComboBox PortCombo;
        private System.Windows.Forms.Button RefreshSerialPorts_Button;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private ChannelMixerToggleButton ToggleChannelMixer_Button;
        public TimeRowReaderChannelMixerControl ChannelMixer_Editor;
    }
}
