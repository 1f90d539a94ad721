/*
 * A WinForms user control that shows one taxonomy node: its Latin name, its translated name, and
 * five numeric constants in a table, each with a help icon. Setting TreeSpecies switches the
 * control between a filled, enabled state and a cleared, disabled one. SetupTranslation must run
 * before a non-null node is assigned, because EnableDisplay reads the translator's language to
 * format the values. Dispose clears the translation entries that SetupTranslation registered.
 */
using Zennorio.OldCommon.Translation;
using Zennorio.Taxonomy2;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public class TaxonomyNodeView : UserControl
    {
        private Label LatinName_Label;
        private Label TranslatedName_Label;
        private GroupBox Properties_Box;
        private GroupBox Name_Box;
        private TextBox tbNameTranslation;
        private TextBox tbName;
        private TableLayoutPanel Properties_TableLayoutPanel;
        private Label A_Label;
        private Label Density_Label;
        private Label DragFactor_Label;
        private Label MOR_Label;
        private Label RadialRefVelocity_Label;
        private Label AValue_Label;
        private Label DensityValue_Label;
        private Label DragFactorValue_Label;
        private Label MORValue_Label;
        private Label RadialRefVelocityValue_Label;

        /// <summary>
        /// Set only by SetupTranslation. EnableDisplay uses its Language both to pick the
        /// translated name and as the number format provider.
        /// </summary>
        private ITranslator translator;
        /// <summary>
        /// Holds the controls registered with the "TaxonomyNodeView" catalog. Null until
        /// SetupTranslation runs and again after TeardownTranslation.
        /// </summary>
        private EntryGroup entries;
        private TaxonomyNode _treeSpecies;
        private IContainer components;
        private ContextHelpControl A_ContextHelp;
        private ContextHelpControl DragFactor_ContextHelp;
        private ContextHelpControl MOR_ContextHelp;
        private ContextHelpControl Density_ContextHelp;
        private ContextHelpControl RadialRefVelocity_ContextHelp;

        public TaxonomyNodeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If no node was assigned before Load, tbName is still empty, so the control starts
        /// cleared and disabled. A node with an empty AllLatin is cleared the same way.
        /// </summary>
        private void TaxonomyNodeView_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tbName.Text))
            {
                this.DisableDisplay();
            }
        }

        public void SetupTranslation(ITranslator translator)
        {
            this.translator = translator;

            {
                entries = new EntryGroup(translator.GetCatalog("TaxonomyNodeView"));
                entries.Add(new ControlEntry(this.Name_Box));
                entries.Add(new ControlEntry(this.LatinName_Label, "Latin_Label"));
                entries.Add(new ControlEntry(this.TranslatedName_Label, "Translated_Label"));

                entries.Add(new ControlEntry(this.Properties_Box));
                entries.Add(new ControlEntry(this.Density_Label));
                // Takes the drag-factor caption from the "EvaluationPanel" catalog and strips its
                // colons, so "Drag factor:" becomes "Drag factor". The ?. leaves the text null
                // when the lookup returns null.
                this.DragFactor_Label.Text = this.translator.Get("EvaluationPanel", "DragFactor_Label", true)?.Replace(":", string.Empty);

                entries.Add(new ControlEntry(this.RadialRefVelocity_Label));

                // Context Help for labels
                A_ContextHelp.HelpTitle = "A";
                A_ContextHelp.HelpText = translator.Get("TaxonomyNodeView", "A_ContextHelp_Text", true);

                Density_ContextHelp.HelpTitle = translator.Get("TaxonomyNodeView", "Density_Label", true);
                Density_ContextHelp.HelpText = translator.Get("TaxonomyNodeView", "Density_ContextHelp_Text", true);

                // Copies the label text set above, so that assignment has to come first.
                DragFactor_ContextHelp.HelpTitle = DragFactor_Label.Text;
                DragFactor_ContextHelp.HelpText = translator.Get("TaxonomyNodeView", "DragFactor_ContextHelp_Text", true);

                // The MOR help and the MOR label both use the yield-strength entries of
                // "EvaluationPanel". They are set directly instead of through entries.
                MOR_ContextHelp.HelpTitle = translator.Get("EvaluationPanel", "YieldStrength_Label", true);
                MOR_ContextHelp.HelpText = translator.Get("EvaluationPanel", "ContextHelp_YieldStrength_Text", true);

                RadialRefVelocity_ContextHelp.HelpTitle = translator.Get("TaxonomyNodeView", "RadialRefVelocity_Label", true);
                RadialRefVelocity_ContextHelp.HelpText = translator.Get("TaxonomyNodeView", "RadialRefVelocity_ContextHelp_Text", true);

                MOR_Label.Text = translator.Get("EvaluationPanel", "YieldStrength_Label", true);
            }
        }

        /// <summary>
        /// The null check makes repeated calls harmless.
        /// </summary>
        private void TeardownTranslation()
        {
            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TaxonomyNode TreeSpecies
        {
            get
            {
                return this._treeSpecies;
            }
            set
            {
                // The field is stored before EnableDisplay runs, because EnableDisplay reads it
                // back through the property.
                this._treeSpecies = value;
                if (value == null)
                {
                    this.DisableDisplay();
                }
                else
                {
                    this.EnableDisplay();
                }
            }
        }

        /// <summary>
        /// The value labels keep their last text and are only hidden along with the table.
        /// </summary>
        private void DisableDisplay()
        {
            this.tbName.Text = string.Empty;
            this.tbNameTranslation.Text = string.Empty;
            this.Properties_TableLayoutPanel.Visible = false;
            this.Enabled = false;
        }

        private void EnableDisplay()
        {
            this.Enabled = true;
            this.tbName.Text = this.TreeSpecies.AllLatin;
            // A missing translation shows as an empty box instead of null.
            this.tbNameTranslation.Text = this.TreeSpecies.GetAllTranslationsOrNull(translator.Language, false) ?? string.Empty;
            this.Properties_TableLayoutPanel.Visible = true;
            // "0.###" keeps at most three decimals, so 0.12345 becomes 0.123 and 1.5 stays 1.5.
            // The decimal separator follows translator.Language.
            this.AValue_Label.Text = this.TreeSpecies.Constants["A"].ToString("0.###", this.translator.Language);
            // "F0" rounds to a whole number, so 652.7 is shown as "653 kg/m3".
            this.DensityValue_Label.Text = this.TreeSpecies.Constants["Density (kg/m3)"].ToString("F0", this.translator.Language) + " kg/m3";
            this.DragFactorValue_Label.Text = this.TreeSpecies.Constants["Wessolly Drag Factor"].ToString("0.##", this.translator.Language);
            // "0.#" keeps one decimal at most, so 45.26 is shown as "45.3 MPa".
            this.MORValue_Label.Text = this.TreeSpecies.Constants["Wessolly MOR N/mm2"].ToString("0.#", this.translator.Language) + " MPa";
            this.RadialRefVelocityValue_Label.Text = this.TreeSpecies.Constants["Radial Reference Velocity (m/s)"].ToString("F0", this.translator.Language) + " m/s";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Translation entries are released only when disposing is true, before the
                // designer components are disposed.
                this.TeardownTranslation();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the table with a name in column 0, a value in column 1 and a help icon in
        /// column 2, one row per constant. The placeholder value texts here are overwritten by
        /// EnableDisplay.
        /// </summary>
        private void InitializeComponent()
        {
            this.LatinName_Label = new System.Windows.Forms.Label();
            this.TranslatedName_Label = new System.Windows.Forms.Label();
            this.Properties_Box = new System.Windows.Forms.GroupBox();
            this.Properties_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Density_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.A_Label = new System.Windows.Forms.Label();
            this.Density_Label = new System.Windows.Forms.Label();
            this.DragFactor_Label = new System.Windows.Forms.Label();
            this.MOR_Label = new System.Windows.Forms.Label();
            this.RadialRefVelocity_Label = new System.Windows.Forms.Label();
            this.AValue_Label = new System.Windows.Forms.Label();
            this.DensityValue_Label = new System.Windows.Forms.Label();
            this.DragFactorValue_Label = new System.Windows.Forms.Label();
            this.MORValue_Label = new System.Windows.Forms.Label();
            this.RadialRefVelocityValue_Label = new System.Windows.Forms.Label();
            this.A_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.DragFactor_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.MOR_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.RadialRefVelocity_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.Name_Box = new System.Windows.Forms.GroupBox();
            this.tbNameTranslation = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.Properties_Box.SuspendLayout();
            this.Properties_TableLayoutPanel.SuspendLayout();
            this.Name_Box.SuspendLayout();
            this.SuspendLayout();
            // 
            // LatinName_Label
            // 
            this.LatinName_Label.AutoSize = true;
            this.LatinName_Label.Location = new System.Drawing.Point(6, 16);
            this.LatinName_Label.Name = "LatinName_Label";
            this.LatinName_Label.Size = new System.Drawing.Size(33, 13);
            this.LatinName_Label.TabIndex = 0;
            this.LatinName_Label.Text = "Latin:";
            // 
            // TranslatedName_Label
            // 
            this.TranslatedName_Label.AutoSize = true;
            this.TranslatedName_Label.Location = new System.Drawing.Point(6, 42);
            this.TranslatedName_Label.Name = "TranslatedName_Label";
            this.TranslatedName_Label.Size = new System.Drawing.Size(60, 13);
            this.TranslatedName_Label.TabIndex = 1;
            this.TranslatedName_Label.Text = "Translated:";
            // 
            // Properties_Box
            // 
            this.Properties_Box.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Properties_Box.Controls.Add(this.Properties_TableLayoutPanel);
            this.Properties_Box.Location = new System.Drawing.Point(0, 72);
            this.Properties_Box.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.Properties_Box.Name = "Properties_Box";
            this.Properties_Box.Size = new System.Drawing.Size(402, 165);
            this.Properties_Box.TabIndex = 10;
            this.Properties_Box.TabStop = false;
            this.Properties_Box.Text = "Properties";
            // 
            // Properties_TableLayoutPanel
            // 
            this.Properties_TableLayoutPanel.AutoSize = true;
            this.Properties_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Properties_TableLayoutPanel.BackColor = System.Drawing.Color.White;
            this.Properties_TableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.Properties_TableLayoutPanel.ColumnCount = 3;
            this.Properties_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Properties_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Properties_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Properties_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.Properties_TableLayoutPanel.Controls.Add(this.Density_ContextHelp, 2, 1);
            this.Properties_TableLayoutPanel.Controls.Add(this.A_Label, 0, 0);
            this.Properties_TableLayoutPanel.Controls.Add(this.Density_Label, 0, 1);
            this.Properties_TableLayoutPanel.Controls.Add(this.DragFactor_Label, 0, 2);
            this.Properties_TableLayoutPanel.Controls.Add(this.MOR_Label, 0, 3);
            this.Properties_TableLayoutPanel.Controls.Add(this.RadialRefVelocity_Label, 0, 4);
            this.Properties_TableLayoutPanel.Controls.Add(this.AValue_Label, 1, 0);
            this.Properties_TableLayoutPanel.Controls.Add(this.DensityValue_Label, 1, 1);
            this.Properties_TableLayoutPanel.Controls.Add(this.DragFactorValue_Label, 1, 2);
            this.Properties_TableLayoutPanel.Controls.Add(this.MORValue_Label, 1, 3);
            this.Properties_TableLayoutPanel.Controls.Add(this.RadialRefVelocityValue_Label, 1, 4);
            this.Properties_TableLayoutPanel.Controls.Add(this.A_ContextHelp, 2, 0);
            this.Properties_TableLayoutPanel.Controls.Add(this.DragFactor_ContextHelp, 2, 2);
            this.Properties_TableLayoutPanel.Controls.Add(this.MOR_ContextHelp, 2, 3);
            this.Properties_TableLayoutPanel.Controls.Add(this.RadialRefVelocity_ContextHelp, 2, 4);
            this.Properties_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Properties_TableLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.Properties_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.Properties_TableLayoutPanel.Name = "Properties_TableLayoutPanel";
            this.Properties_TableLayoutPanel.RowCount = 6;
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Properties_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Properties_TableLayoutPanel.Size = new System.Drawing.Size(396, 146);
            this.Properties_TableLayoutPanel.TabIndex = 0;
            // 
            // Density_ContextHelp
            // 
            this.Density_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Density_ContextHelp.AutoSize = true;
            this.Density_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Density_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.Density_ContextHelp.HelpText = null;
            this.Density_ContextHelp.HelpTitle = null;
            this.Density_ContextHelp.Location = new System.Drawing.Point(231, 27);
            this.Density_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.Density_ContextHelp.Name = "Density_ContextHelp";
            this.Density_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.Density_ContextHelp.TabIndex = 14;
            this.Density_ContextHelp.TabStop = false;
            // 
            // A_Label
            // 
            this.A_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.A_Label.AutoSize = true;
            this.A_Label.Location = new System.Drawing.Point(4, 5);
            this.A_Label.Margin = new System.Windows.Forms.Padding(3, 0, 33, 0);
            this.A_Label.Name = "A_Label";
            this.A_Label.Size = new System.Drawing.Size(14, 13);
            this.A_Label.TabIndex = 0;
            this.A_Label.Text = "A";
            this.A_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Density_Label
            // 
            this.Density_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Density_Label.AutoSize = true;
            this.Density_Label.Location = new System.Drawing.Point(4, 24);
            this.Density_Label.Margin = new System.Windows.Forms.Padding(3, 0, 33, 0);
            this.Density_Label.MinimumSize = new System.Drawing.Size(22, 22);
            this.Density_Label.Name = "Density_Label";
            this.Density_Label.Size = new System.Drawing.Size(42, 22);
            this.Density_Label.TabIndex = 1;
            this.Density_Label.Text = "Density";
            this.Density_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DragFactor_Label
            // 
            this.DragFactor_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.DragFactor_Label.AutoSize = true;
            this.DragFactor_Label.Location = new System.Drawing.Point(4, 51);
            this.DragFactor_Label.Margin = new System.Windows.Forms.Padding(3, 0, 33, 0);
            this.DragFactor_Label.Name = "DragFactor_Label";
            this.DragFactor_Label.Size = new System.Drawing.Size(60, 13);
            this.DragFactor_Label.TabIndex = 2;
            this.DragFactor_Label.Text = "DragFactor";
            this.DragFactor_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MOR_Label
            // 
            this.MOR_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.MOR_Label.AutoSize = true;
            this.MOR_Label.Location = new System.Drawing.Point(4, 74);
            this.MOR_Label.Margin = new System.Windows.Forms.Padding(3, 0, 33, 0);
            this.MOR_Label.Name = "MOR_Label";
            this.MOR_Label.Size = new System.Drawing.Size(32, 13);
            this.MOR_Label.TabIndex = 3;
            this.MOR_Label.Text = "MOR";
            this.MOR_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadialRefVelocity_Label
            // 
            this.RadialRefVelocity_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.RadialRefVelocity_Label.AutoSize = true;
            this.RadialRefVelocity_Label.Location = new System.Drawing.Point(4, 97);
            this.RadialRefVelocity_Label.Margin = new System.Windows.Forms.Padding(3, 0, 33, 0);
            this.RadialRefVelocity_Label.Name = "RadialRefVelocity_Label";
            this.RadialRefVelocity_Label.Size = new System.Drawing.Size(124, 13);
            this.RadialRefVelocity_Label.TabIndex = 4;
            this.RadialRefVelocity_Label.Text = "Radial reference velocity";
            this.RadialRefVelocity_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AValue_Label
            // 
            this.AValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.AValue_Label.AutoSize = true;
            this.AValue_Label.Location = new System.Drawing.Point(196, 5);
            this.AValue_Label.Name = "AValue_Label";
            this.AValue_Label.Size = new System.Drawing.Size(28, 13);
            this.AValue_Label.TabIndex = 5;
            this.AValue_Label.Text = "0.12";
            this.AValue_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DensityValue_Label
            // 
            this.DensityValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.DensityValue_Label.AutoSize = true;
            this.DensityValue_Label.Location = new System.Drawing.Point(165, 28);
            this.DensityValue_Label.Name = "DensityValue_Label";
            this.DensityValue_Label.Size = new System.Drawing.Size(59, 13);
            this.DensityValue_Label.TabIndex = 6;
            this.DensityValue_Label.Text = "123 kg/m3";
            this.DensityValue_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DragFactorValue_Label
            // 
            this.DragFactorValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.DragFactorValue_Label.AutoSize = true;
            this.DragFactorValue_Label.Location = new System.Drawing.Point(196, 51);
            this.DragFactorValue_Label.Name = "DragFactorValue_Label";
            this.DragFactorValue_Label.Size = new System.Drawing.Size(28, 13);
            this.DragFactorValue_Label.TabIndex = 7;
            this.DragFactorValue_Label.Text = "0.12";
            this.DragFactorValue_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MORValue_Label
            // 
            this.MORValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.MORValue_Label.AutoSize = true;
            this.MORValue_Label.Location = new System.Drawing.Point(180, 74);
            this.MORValue_Label.Name = "MORValue_Label";
            this.MORValue_Label.Size = new System.Drawing.Size(44, 13);
            this.MORValue_Label.TabIndex = 8;
            this.MORValue_Label.Text = "12 MPa";
            this.MORValue_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadialRefVelocityValue_Label
            // 
            this.RadialRefVelocityValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.RadialRefVelocityValue_Label.AutoSize = true;
            this.RadialRefVelocityValue_Label.Location = new System.Drawing.Point(172, 97);
            this.RadialRefVelocityValue_Label.Name = "RadialRefVelocityValue_Label";
            this.RadialRefVelocityValue_Label.Size = new System.Drawing.Size(52, 13);
            this.RadialRefVelocityValue_Label.TabIndex = 9;
            this.RadialRefVelocityValue_Label.Text = "1234 m/s";
            this.RadialRefVelocityValue_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // A_ContextHelp
            // 
            this.A_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.A_ContextHelp.AutoSize = true;
            this.A_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.A_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.A_ContextHelp.HelpText = null;
            this.A_ContextHelp.HelpTitle = null;
            this.A_ContextHelp.Location = new System.Drawing.Point(231, 4);
            this.A_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.A_ContextHelp.Name = "A_ContextHelp";
            this.A_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.A_ContextHelp.TabIndex = 10;
            this.A_ContextHelp.TabStop = false;
            // 
            // DragFactor_ContextHelp
            // 
            this.DragFactor_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.DragFactor_ContextHelp.AutoSize = true;
            this.DragFactor_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DragFactor_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.DragFactor_ContextHelp.HelpText = null;
            this.DragFactor_ContextHelp.HelpTitle = null;
            this.DragFactor_ContextHelp.Location = new System.Drawing.Point(231, 50);
            this.DragFactor_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.DragFactor_ContextHelp.Name = "DragFactor_ContextHelp";
            this.DragFactor_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.DragFactor_ContextHelp.TabIndex = 11;
            this.DragFactor_ContextHelp.TabStop = false;
            // 
            // MOR_ContextHelp
            // 
            this.MOR_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.MOR_ContextHelp.AutoSize = true;
            this.MOR_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MOR_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.MOR_ContextHelp.HelpText = null;
            this.MOR_ContextHelp.HelpTitle = null;
            this.MOR_ContextHelp.Location = new System.Drawing.Point(231, 73);
            this.MOR_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.MOR_ContextHelp.Name = "MOR_ContextHelp";
            this.MOR_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.MOR_ContextHelp.TabIndex = 12;
            this.MOR_ContextHelp.TabStop = false;
            // 
            // RadialRefVelocity_ContextHelp
            // 
            this.RadialRefVelocity_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.RadialRefVelocity_ContextHelp.AutoSize = true;
            this.RadialRefVelocity_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RadialRefVelocity_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.RadialRefVelocity_ContextHelp.HelpText = null;
            this.RadialRefVelocity_ContextHelp.HelpTitle = null;
            this.RadialRefVelocity_ContextHelp.Location = new System.Drawing.Point(231, 96);
            this.RadialRefVelocity_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.RadialRefVelocity_ContextHelp.Name = "RadialRefVelocity_ContextHelp";
            this.RadialRefVelocity_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.RadialRefVelocity_ContextHelp.TabIndex = 13;
            this.RadialRefVelocity_ContextHelp.TabStop = false;
            // 
            // Name_Box
            // 
            this.Name_Box.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Name_Box.Controls.Add(this.tbNameTranslation);
            this.Name_Box.Controls.Add(this.tbName);
            this.Name_Box.Controls.Add(this.LatinName_Label);
            this.Name_Box.Controls.Add(this.TranslatedName_Label);
            this.Name_Box.Location = new System.Drawing.Point(0, 0);
            this.Name_Box.Name = "Name_Box";
            this.Name_Box.Size = new System.Drawing.Size(402, 66);
            this.Name_Box.TabIndex = 13;
            this.Name_Box.TabStop = false;
            this.Name_Box.Text = "Name";
            // 
            // tbNameTranslation
            // 
            this.tbNameTranslation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNameTranslation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.tbNameTranslation.Location = new System.Drawing.Point(72, 39);
            this.tbNameTranslation.Name = "tbNameTranslation";
            this.tbNameTranslation.ReadOnly = true;
            this.tbNameTranslation.Size = new System.Drawing.Size(324, 20);
            this.tbNameTranslation.TabIndex = 3;
            // 
            // tbName
            // 
            this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.tbName.Location = new System.Drawing.Point(72, 13);
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            this.tbName.Size = new System.Drawing.Size(324, 20);
            this.tbName.TabIndex = 2;
            // 
            // TaxonomyNodeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Name_Box);
            this.Controls.Add(this.Properties_Box);
            this.Name = "TaxonomyNodeView";
            this.Size = new System.Drawing.Size(402, 237);
            this.Load += new System.EventHandler(this.TaxonomyNodeView_Load);
            this.Properties_Box.ResumeLayout(false);
            this.Properties_Box.PerformLayout();
            this.Properties_TableLayoutPanel.ResumeLayout(false);
            this.Properties_TableLayoutPanel.PerformLayout();
            this.Name_Box.ResumeLayout(false);
            this.Name_Box.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
