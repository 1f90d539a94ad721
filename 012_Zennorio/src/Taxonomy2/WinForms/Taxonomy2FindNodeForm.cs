/*
 * Lets the user pick a taxonomy node either by searching for part of a name or by browsing the
 * whole taxonomy tree, and hands the pick back through the static ShowDialog. The constructor
 * builds the tree recursively from the database roots and fills the result page with an initial
 * search. Each text change reruns the search and selects the first hit. SelectedNode reads from
 * whichever page is visible, so tab switches, selection changes and searches all refresh whether
 * OK is enabled. A pick is confirmed with OK, which is also the AcceptButton, or by
 * double-clicking a selected node.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Taxonomy2.WinForms
{
    /// <summary>
    /// Dialog to pick a tree species: a search page, where a part of a Latin or common name lists the
    /// matching nodes, and a page with the whole taxonomy tree.
    /// </summary>
    internal class Taxonomy2FindNodeForm : Form
    {
        private const string Catalog = "Taxonomy2FindNodeForm";

        private readonly TaxonomyDatabase _database;
        private readonly CultureInfo _language;

        private TabControl Pages_TabControl;
        private TabPage Search_TabPage;
        private TabPage Tree_TabPage;
        private Label Search_Label;
        private TextBox Search_TextBox;
        private TaxonomyNodeTable Results_Table;
        private TreeView Taxonomy_TreeView;
        private Button OK_Button;
        private Button Cancel_Button;

        /// <summary>
        /// The language of the dialog that is open (or was opened last); the result table shows its
        /// common names.
        /// </summary>
        public static CultureInfo CurrentGuiLanguage { get; private set; }

        /// <summary>
        /// Shows the dialog. The translations default to the application's current ones and the
        /// language to theirs. showTaxonomyTree picks the page shown first and returns the page shown
        /// last. Returns true when the user confirmed a node.
        /// </summary>
        public static bool ShowDialog(IWin32Window owner, out TaxonomyNode selectedNode, ref bool showTaxonomyTree,
            Translation3.TranslationDictionary translations, CultureInfo language, TaxonomyNode initialNode)
        {
            translations = translations ?? CsvTranslations.CurrentTranslations;
            language = language ?? translations.Language;
            // Set before the form is created, so it already holds this dialog's language while the
            // dialog is open.
            CurrentGuiLanguage = language;

            using (var form = new Taxonomy2FindNodeForm(LatestTaxonomy.GetOrWaitForDB(), translations, language))
            {
                // ShowTree must be set before SelectedNode, because the SelectedNode setter
                // enables OK based on the page that is shown.
                form.ShowTree = showTaxonomyTree;
                form.SelectedNode = initialNode;

                bool confirmed = form.ShowDialog(owner) == DialogResult.OK;

                // Both values are read after the dialog has closed, while the form is not yet
                // disposed.
                showTaxonomyTree = form.ShowTree;
                selectedNode = confirmed ? form.SelectedNode : null;
                // A confirmed dialog without a selected node still returns false.
                return selectedNode != null;
            }
        }

        private Taxonomy2FindNodeForm(TaxonomyDatabase database, Translation3.TranslationDictionary translations, CultureInfo language)
        {
            _database = database;
            _language = language;

            InitializeComponent();

            translations.SetCatKey(this, Catalog, "FormTitle");
            translations.SetCatKey(Search_TabPage, Catalog);
            translations.SetCatKey(Tree_TabPage, Catalog);
            translations.SetCatKey(Search_Label, Catalog);
            translations.SetCatKey(OK_Button, Catalog);
            translations.SetCatKey(Cancel_Button, Catalog);
            Results_Table.CurrentTranslations_CallFromUI = translations;

            foreach (var root in _database.GetRoots())
                Taxonomy_TreeView.Nodes.Add(CreateTreeNode(root));

            // Runs the search with the text box's empty text, so the result page and the OK button
            // are ready before the dialog is shown.
            Search(string.Empty);
        }

        public bool ShowTree
        {
            get { return Pages_TabControl.SelectedTab == Tree_TabPage; }
            // Changing the tab raises SelectedIndexChanged, which refreshes the OK button through
            // Selection_Changed.
            set { Pages_TabControl.SelectedTab = value ? Tree_TabPage : Search_TabPage; }
        }

        /// <summary>
        /// The node selected on the page shown.
        /// </summary>
        public TaxonomyNode SelectedNode
        {
            get
            {
                // Each tree node's Tag holds its TaxonomyNode (see CreateTreeNode); with nothing
                // selected in the tree, the result is null.
                return ShowTree ? (TaxonomyNode)Taxonomy_TreeView.SelectedNode?.Tag : Results_Table.SelectedTaxonomyNode_CallFromUI;
            }
            set
            {
                Results_Table.SelectedTaxonomyNode_CallFromUI = value;
                // Both pages get the node. If the node is not in the tree, FindTreeNode returns
                // null and the tree selection is cleared.
                Taxonomy_TreeView.SelectedNode = value == null ? null : FindTreeNode(Taxonomy_TreeView.Nodes, value);
                UpdateOkButton();
            }
        }

        private TreeNode CreateTreeNode(TaxonomyNode node)
        {
            var treeNode = new TreeNode(node.GetDisplayName(_language)) { Tag = node };
            foreach (var child in _database.GetChildren(node))
                treeNode.Nodes.Add(CreateTreeNode(child));
            return treeNode;
        }

        private static TreeNode FindTreeNode(TreeNodeCollection treeNodes, TaxonomyNode node)
        {
            foreach (TreeNode treeNode in treeNodes)
            {
                // Matches by Id rather than by reference, searching depth first; the first match
                // wins.
                if (((TaxonomyNode)treeNode.Tag).Id == node.Id)
                    return treeNode;

                var found = FindTreeNode(treeNode.Nodes, node);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void Search(string text)
        {
            Results_Table.SearchText_CallFromUI = text;
            Results_Table.Set_CallFromUI(_database.FindNodesMatching(text, _language, CompareOptions.IgnoreCase), _language);
            // Selecting the first hit lets Enter confirm the top result at once.
            if (Results_Table.Items.Count > 0)
                Results_Table.SelectedIndex_CallFromUI = 0;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            OK_Button.Enabled = SelectedNode != null;
        }

        private void Search_TextBox_TextChanged(object sender, EventArgs e)
        {
            Search(Search_TextBox.Text);
        }

        private void Search_TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move through the results while the text box keeps the focus.
            if (e.KeyCode == Keys.Up)
            {
                // Handled stops the text box from also acting on the key.
                Results_Table.SelectPreviousItem();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Down)
            {
                Results_Table.SelectNextItem();
                e.Handled = true;
            }
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        private void Confirm_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected does nothing; setting DialogResult closes the
            // modal dialog.
            if (SelectedNode != null)
                DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Docked controls are laid out in reverse order of adding. The Fill controls are added
        /// before the Top or Bottom panels, so the panels take their edge first and the Fill
        /// control gets the rest. Cancel is added first to the right-to-left panel, so it sits
        /// rightmost, with OK to its left.
        /// </summary>
        private void InitializeComponent()
        {
            this.Pages_TabControl = new TabControl();
            this.Search_TabPage = new TabPage();
            this.Tree_TabPage = new TabPage();
            this.Search_Label = new Label();
            this.Search_TextBox = new TextBox();
            this.Results_Table = new TaxonomyNodeTable();
            this.Taxonomy_TreeView = new TreeView();
            this.OK_Button = new Button();
            this.Cancel_Button = new Button();
            var searchPanel = new Panel();
            var buttonPanel = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // Search_Label
            // 
            this.Search_Label.AutoSize = true;
            this.Search_Label.Location = new Point(3, 7);
            this.Search_Label.Name = "Search_Label";
            this.Search_Label.Text = "Search:";
            // 
            // Search_TextBox
            // 
            this.Search_TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Search_TextBox.Location = new Point(70, 4);
            this.Search_TextBox.Name = "Search_TextBox";
            this.Search_TextBox.Size = new Size(480, 20);
            this.Search_TextBox.TextChanged += new EventHandler(this.Search_TextBox_TextChanged);
            this.Search_TextBox.KeyDown += new KeyEventHandler(this.Search_TextBox_KeyDown);
            searchPanel.Dock = DockStyle.Top;
            searchPanel.Height = 30;
            searchPanel.Controls.Add(this.Search_Label);
            searchPanel.Controls.Add(this.Search_TextBox);
            // 
            // Results_Table
            // 
            this.Results_Table.Dock = DockStyle.Fill;
            this.Results_Table.Name = "Results_Table";
            this.Results_Table.SelectedIndexChanged += new EventHandler(this.Selection_Changed);
            this.Results_Table.DoubleClick += new EventHandler(this.Confirm_DoubleClick);
            // 
            // Search_TabPage
            // 
            this.Search_TabPage.Name = "Search_TabPage";
            this.Search_TabPage.Text = "Search";
            this.Search_TabPage.Controls.Add(this.Results_Table);
            this.Search_TabPage.Controls.Add(searchPanel);
            // 
            // Taxonomy_TreeView
            // 
            this.Taxonomy_TreeView.Dock = DockStyle.Fill;
            this.Taxonomy_TreeView.HideSelection = false;
            this.Taxonomy_TreeView.Name = "Taxonomy_TreeView";
            this.Taxonomy_TreeView.AfterSelect += new TreeViewEventHandler(this.Selection_Changed);
            this.Taxonomy_TreeView.DoubleClick += new EventHandler(this.Confirm_DoubleClick);
            // 
            // Tree_TabPage
            // 
            this.Tree_TabPage.Name = "Tree_TabPage";
            this.Tree_TabPage.Text = "Taxonomy tree";
            this.Tree_TabPage.Controls.Add(this.Taxonomy_TreeView);
            // 
            // Pages_TabControl
            // 
            this.Pages_TabControl.Dock = DockStyle.Fill;
            this.Pages_TabControl.Name = "Pages_TabControl";
            this.Pages_TabControl.TabPages.Add(this.Search_TabPage);
            this.Pages_TabControl.TabPages.Add(this.Tree_TabPage);
            this.Pages_TabControl.SelectedIndexChanged += new EventHandler(this.Selection_Changed);
            // 
            // OK_Button, Cancel_Button
            // 
            this.OK_Button.DialogResult = DialogResult.OK;
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Text = "OK";
            this.Cancel_Button.DialogResult = DialogResult.Cancel;
            this.Cancel_Button.Name = "Cancel_Button";
            this.Cancel_Button.Text = "Cancel";
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Height = 34;
            buttonPanel.Controls.Add(this.Cancel_Button);
            buttonPanel.Controls.Add(this.OK_Button);
            // 
            // Taxonomy2FindNodeForm
            // 
            this.AcceptButton = this.OK_Button;
            this.CancelButton = this.Cancel_Button;
            this.ClientSize = new Size(560, 420);
            this.Controls.Add(this.Pages_TabControl);
            this.Controls.Add(buttonPanel);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "Taxonomy2FindNodeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Find tree species";
            this.ResumeLayout(false);
        }
    }
}
