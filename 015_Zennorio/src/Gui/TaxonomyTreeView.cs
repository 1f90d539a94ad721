/*
 * Shows the taxonomy database as a tree of display names, with a search box, a Next button and an
 * expand/collapse context menu. SetupTranslation must run before the tree is filled, because node
 * labels read translator.Language; it subscribes to language events and then builds the tree. Each
 * TreeNode carries its TaxonomyNode in Tag, and FindTreeNode uses that to map a taxonomy node back
 * to its tree node. A language change remembers the selected taxonomy node, rebuilds every
 * TreeNode and selects the matching new one. Search keeps an enumerator between calls so Next
 * steps through matches and wraps around, and the selected node's colours are painted and restored
 * by hand.
 */
using Zennorio.Taxonomy2;
using Zennorio.ArborSonic3D.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;

namespace Zennorio.Gui
{
    [ToolboxBitmap(typeof(TreeView))]
    public class TaxonomyTreeView : System.Windows.Forms.UserControl
    {
        private readonly static Zennorio.Taxonomy2.LanguageComparer InvariantCultureStringComparer = new LanguageComparer(CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
        /// <summary>
        /// Background of the search box when the text matches no node.
        /// </summary>
        private static readonly Color badSearchColor = Color.FromArgb(255, 188, 170);
        private static readonly System.Windows.Forms.KeyEventArgs enterArgs = new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Enter);

        /// <summary>
        /// Query of matching nodes for the current search text; with currSearch below it lets each
        /// Next advance one match, and a null cursor means the next search starts a new query.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Zennorio.Taxonomy2.TaxonomyNode> currSearchEnumerable;
        private System.Collections.Generic.IEnumerator<Zennorio.Taxonomy2.TaxonomyNode> currSearch;
        /// <summary>
        /// Read once at construction; building, finding and searching all use this instance.
        /// </summary>
        private readonly Zennorio.Taxonomy2.TaxonomyDatabase taxonomyDatabase = LatestTaxonomy.Database;

        /// <summary>
        /// Pixel gaps used by HandleResizing.
        /// </summary>
        private const int distanceBetweenTreeViewAndButton = 6;
        private const int distanceBetweenLabelAndTextBox = 6;

        /// <summary>
        /// Builds a new forest of root nodes in ChangeLabels, and OnLabelsChanged swaps that forest
        /// into the tree.
        /// </summary>
        private BackgroundWorker labelChangingWorker;
        /// <summary>
        /// Captured by OnLanguageChanging, because the rebuild replaces every TreeNode and only the
        /// taxonomy node survives it.
        /// </summary>
        private Taxonomy2.TaxonomyNode nodeSelectedInLastLanguage;
        /// <summary>
        /// Stays false until Load, so colour restoring in TreeView_AfterSelect_HandleBackground is
        /// skipped before then.
        /// </summary>
        private bool afterLoadEvent;

        private ITranslator translator;
        private EntryGroup entries;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTreeView;
        private System.Windows.Forms.ToolStripMenuItem ExpandAll_Item;
        private System.Windows.Forms.ToolStripMenuItem CollapseAll_Item;
        private MRG.Controls.UI.LoadingCircle loadingCircle;
        private System.Windows.Forms.Label SearchTree_Label;
        private System.Windows.Forms.Button SearchNext_Button;
        private System.Windows.Forms.TextBox tbSearch;

        public TaxonomyTreeView()
        {
            InitializeComponent();

            // The worker neither reports progress nor allows cancellation; its result comes back
            // only through RunWorkerCompleted.
            this.labelChangingWorker = new BackgroundWorker();
            this.labelChangingWorker.WorkerReportsProgress = false;
            this.labelChangingWorker.WorkerSupportsCancellation = false;
            this.labelChangingWorker.DoWork += new DoWorkEventHandler(this.ChangeLabels);
            this.labelChangingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnLabelsChanged);
        }

        private void TaxonomyView_Load(object sender, EventArgs e)
        {
            // Lays the children out for the current client size before colour restoring is
            // switched on.
            HandleResizing();
            afterLoadEvent = true;
        }

        public void SetupTranslation(ITranslator translator)
        {
            // Registers the two menu items, the label and the button with the "TaxonomyTreeView"
            // catalog so their text follows the language.
            entries = new EntryGroup(translator.GetCatalog("TaxonomyTreeView"));
            {
                entries.Add(new ToolStripItemEntry(this.ExpandAll_Item));
                entries.Add(new ToolStripItemEntry(this.CollapseAll_Item));
                entries.Add(new ControlEntry(this.SearchTree_Label));
                entries.Add(new ControlEntry(this.SearchNext_Button));
            }
            this.translator = translator;
            translator.LanguageChanging += OnLanguageChanging;
            translator.LanguageChanged += OnLanguageChanged;

            // Clearing raises SelectionChanged and disables the search box, and BuildData then
            // fills the tree and enables the box again.
            this.ClearData();
            this.BuildData();
            tbSearch.Enabled = true;
        }

        private void OnLanguageChanging(object sender, EventArgs e)
        {
            // Null when nothing is selected, and OnLanguageChanged then clears the selection.
            this.nodeSelectedInLastLanguage = (Taxonomy2.TaxonomyNode)SelectedTreeNode?.Tag;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // The old enumerator matched names in the previous language, so search restarts from
            // scratch.
            currSearch = null;
            currSearchEnumerable = null;
            this.treeView.Nodes.Clear();
            this.BuildData();
            HandleResizing();
            // FindTreeNode matches by Id, so the newly built node for the same taxonomy entry is
            // selected.
            SelectedTaxonomyNode = this.nodeSelectedInLastLanguage;
        }

        /// <summary>
        /// Undoes SetupTranslation; Dispose calls it so the translator's events no longer reference
        /// this control.
        /// </summary>
        private void TeardownTranslation()
        {
            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
            if (translator != null)
            {
                translator.LanguageChanging -= OnLanguageChanging;
                translator.LanguageChanged -= OnLanguageChanged;
                translator = null;
            }
        }

        /// <summary>
        /// Sizes the spinner from the tree's SizeChanged event. Example at 218x245: d=218, outer
        /// (int)(109*0.8)=87, inner 86, spokes (int)sqrt(261)=16, thickness (int)(16*1.25)=20;
        /// Math.Max keeps at least one spoke when the radius is 0.
        /// </summary>
        private void OnSizeChanged(object sender, System.EventArgs e)
        {
            var d = Math.Min(this.ClientSize.Width, this.ClientSize.Height);
            this.loadingCircle.OuterCircleRadius = (int)(d / 2f * 0.8f);
            this.loadingCircle.InnerCircleRadius = loadingCircle.OuterCircleRadius - 1;
            this.loadingCircle.NumberSpoke = Math.Max(1, (int)Math.Sqrt(3 * loadingCircle.OuterCircleRadius));
            this.loadingCircle.SpokeThickness = (int)(this.loadingCircle.NumberSpoke * 1.25f);
        }

        private void StartAnimation()
        {
            // The whole control is disabled while the spinner runs, and StopAnimation re-enables
            // it last.
            this.Enabled = false;
            this.loadingCircle.Visible = true;
            this.loadingCircle.Active = true;
        }

        private void StopAnimation()
        {
            this.loadingCircle.Active = false;
            this.loadingCircle.Visible = false;
            this.Enabled = true;
        }

        private void ClearData()
        {
            treeView.Nodes.Clear();
            // Listeners are told about the emptied tree before the search state is reset.
            RaiseSelectionChanged();
            currSearch = null;
            tbSearch.Text = string.Empty;
            tbSearch.Enabled = false;
        }

        /// <summary>
        /// Sorts roots by display name and adds each with its whole subtree, then enables search,
        /// hides the spinner and focuses the search box.
        /// </summary>
        private void BuildData()
        {
            foreach (Taxonomy2.TaxonomyNode root in taxonomyDatabase.GetRoots().OrderBy(a => a, TaxonomyNodeDisplayNameComparer.Default))
            {
                TreeNode rootTreeNode = CreateTreeNode(root);
                treeView.Nodes.Add(rootTreeNode);
            }

            this.tbSearch.Enabled = true;
            StopAnimation();
            this.FocusOnTextBox();
        }

        private void FocusOnTextBox()
        {
            // Focus is set through the parent form's ActiveControl when a form exists, and
            // directly on the box either way.
            Form parentForm = this.FindForm();
            if (parentForm != null)
                parentForm.ActiveControl = this.tbSearch;
            this.tbSearch.Focus();
            this.tbSearch.Select();
        }

        /// <summary>
        /// Recursive, so the depth equals the taxonomy depth; children use the same display-name
        /// ordering as the roots.
        /// </summary>
        private TreeNode CreateTreeNode(TaxonomyNode node)
        {
            var tree = new System.Windows.Forms.TreeNode(node.GetDisplayName(this.translator.Language));
            tree.Tag = node;

            foreach (var child in taxonomyDatabase.GetChildren(node).OrderBy(a => a, TaxonomyNodeDisplayNameComparer.Default))
            {
                tree.Nodes.Add(this.CreateTreeNode(child));
            }
            return tree;
        }
        /// <summary>
        /// Recurses up through GetParent to a root, then matches by Id on the way back down.
        /// Example: for C under B under root A, it finds A among the top nodes, B among A's
        /// children, then C among B's children; if a level has no match, the innermost call throws
        /// ArgumentException.
        /// </summary>
        private TreeNode FindTreeNode(TaxonomyNode node)
        {
            Ensure.IsNotNull(node, nameof(node));

            var result = node.IsRoot ?
                treeView.Nodes.Cast<TreeNode>().FirstOrDefault(n => ((TaxonomyNode)n.Tag)?.Id == node.Id) :
                FindTreeNode(this.taxonomyDatabase.GetParent(node)).Nodes.Cast<TreeNode>().FirstOrDefault(n => ((TaxonomyNode)n.Tag)?.Id == node.Id);

            return result ?? throw new ArgumentException($"Could not find winforms tree node for {nameof(TaxonomyNode)} ({node.Id}: {node.FirstLatin})!");
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            // BackgroundWorker throws InvalidOperationException when RunWorkerAsync is called
            // while it is still busy.
            this.labelChangingWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Builds the same sorted forest as BuildData, but into a list that is handed over through
        /// e.Result.
        /// </summary>
        private void ChangeLabels(object sender, DoWorkEventArgs e)
        {
            var roots = new List<TreeNode>();
            
            foreach (Taxonomy2.TaxonomyNode root in taxonomyDatabase.GetRoots().OrderBy(a => a, TaxonomyNodeDisplayNameComparer.Default))
            {
                var rootTreeNode = CreateTreeNode(root);
                roots.Add(rootTreeNode);
            }
            e.Result = roots;
        }

        private void OnLabelsChanged(object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-enables the control before rethrowing the worker's error, so a failure does not
            // leave it disabled.
            this.Enabled = true;
            if (e.Error != null) throw e.Error;

            // Replaces every node, so earlier TreeNode references and the current selection are
            // lost; SelectionChanged is raised afterwards.
            this.treeView.Nodes.Clear();
            foreach (var root in (List<TreeNode>)e.Result) this.treeView.Nodes.Add(root);

            StopAnimation();
            this.FocusOnTextBox();

            this.RaiseSelectionChanged();
        }

        /// <summary>
        /// Raised by AfterSelect and explicitly by RaiseSelectionChanged; the event's Node can be
        /// null.
        /// </summary>
        public event TreeViewEventHandler SelectionChanged;

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Restores the previous node's colours before listeners are notified.
            TreeView_AfterSelect_HandleBackground();
            this.SelectionChanged?.Invoke(this, e);
        }
        private void RaiseSelectionChanged()
        {
            this.SelectionChanged?.Invoke(this, new TreeViewEventArgs(this.SelectedTreeNode));
        }

        /// <summary>
        /// Setting a node that has no tree node throws ArgumentException from FindTreeNode; null
        /// clears the selection.
        /// </summary>
        public TaxonomyNode SelectedTaxonomyNode
        {
            get { return (TaxonomyNode)this.SelectedTreeNode?.Tag; }
            set
            {
                if (value == null)
                {
                    this.SelectedTreeNode = null;
                    return;
                }

                this.SelectedTreeNode = this.FindTreeNode(value);
            }
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the node under the pointer so the context menu acts on the clicked node.
            if (e.Button == MouseButtons.Right)
                SelectedTreeNode = treeView.GetNodeAt(e.X, e.Y);
        }

        /// <summary>
        /// Expand and Collapse are usable only while a node is selected.
        /// </summary>
        private void contextMenuStripTreeView_Opening(object sender, CancelEventArgs e)
        {
            if (SelectedTreeNode == null)
            {
                this.ExpandAll_Item.Enabled = false;
                this.CollapseAll_Item.Enabled = false;
            }
            else
            {
                this.ExpandAll_Item.Enabled = true;
                this.CollapseAll_Item.Enabled = true;
            }
        }

        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {            
            SelectedTreeNode?.ExpandAll();
        }

        private void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing false to Collapse collapses the child nodes as well.
            SelectedTreeNode?.Collapse(false);
        }
        /// <summary>
        /// Setting the node raises AfterSelect, which restores lastNodeSelected's colours;
        /// treeView_Validating then paints the new node and records it. Null skips the painting and
        /// leaves lastNodeSelected as it was.
        /// </summary>
        private TreeNode SelectedTreeNode
        {
            get { return this.treeView.SelectedNode; }
            set
            {
                this.treeView.SelectedNode = value;
                if(value != null)
                    this.treeView_Validating(this.treeView, new CancelEventArgs());
            }
        }

        private delegate void ActionDelegate();
        /// <summary>
        /// resetCurrSearch true restarts at the first match, and false advances one match. Example
        /// with matches [X, Y]: typing selects X, Next selects Y, and the next Next finds MoveNext
        /// false, restarts the enumerator and selects X.
        /// </summary>
        private void Search(bool resetCurrSearch)
        {
            try
            {
                if (resetCurrSearch)
                    currSearch = null;
                // Empty text clears the selection and resets the colour.
                if (string.IsNullOrEmpty(this.tbSearch.Text))
                {
                    this.SelectedTreeNode = null;
                    this.tbSearch.BackColor = Color.White;
                    RaiseSelectionChanged();
                }
                else
                {
                    if (this.currSearch == null)
                    {
                        // Display names are matched in the translator's language, ignoring case.
                        this.currSearchEnumerable = this.taxonomyDatabase.FindNodesMatching(this.tbSearch.Text, this.translator.Language, CompareOptions.IgnoreCase).Select(a => a.Node);
                        this.currSearch = this.currSearchEnumerable.GetEnumerator();
                    }
                    if (this.currSearch != null)
                    {
                        bool foundAny = true;
                        if (!this.currSearch.MoveNext())
                        {
                            // At the end of the matches the enumerator restarts once; if that is
                            // empty too, nothing matches.
                            this.currSearch = this.currSearchEnumerable.GetEnumerator();
                            foundAny = this.currSearch.MoveNext();
                        }
                        if (foundAny)
                        {
                            this.SelectedTreeNode = this.FindTreeNode(this.currSearch.Current);
                            this.tbSearch.BackColor = Color.White;
                            RaiseSelectionChanged();
                            return;
                        }
                    }
                    // Reached only when the query yields no node.
                    this.SelectedTreeNode = null;
                    this.tbSearch.BackColor = badSearchColor;
                    RaiseSelectionChanged();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void tbSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter and Return are the same key value. These keys and F3 are ignored, and any
            // other key restarts the search from the first match.
            if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.Return || e.KeyCode == System.Windows.Forms.Keys.F3)
            {
                e.Handled = true;
                return;
            }
            this.Search(true);
        }

        private void SearchNext_Button_Click(object sender, EventArgs e)
        {
            this.SearchNext();
        }

        /// <summary>
        /// Lets the host step to the next match, as the Next button does.
        /// </summary>
        public void SearchNext()
        {
            this.Search(false);
        }
        /// <summary>
        /// Keeps the label at the left, puts the button at the right edge, stretches the box
        /// between them and fills the space below with the tree. Example at 218x245 with label 69
        /// and button 74x24: box left 75, button left 144, box width 63, tree height 215, tree top
        /// 30.
        /// </summary>
        private void HandleResizing()
        {
            var size = this.ClientSize;

            this.tbSearch.Left = SearchTree_Label.Width + distanceBetweenLabelAndTextBox;
            this.SearchNext_Button.Left = size.Width - SearchNext_Button.Width;
            this.tbSearch.Width = size.Width - this.tbSearch.Left - SearchNext_Button.Width - distanceBetweenLabelAndTextBox;

            treeView.Width = size.Width;
            treeView.Height = size.Height - SearchNext_Button.Height - distanceBetweenTreeViewAndButton;
            treeView.Top = size.Height - treeView.Height;
        }
        /// <summary>
        /// Both overrides relayout, so resize and size-change paths end in the same layout.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.HandleResizing();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.HandleResizing();
        }

        /// <summary>
        /// The node last painted with highlight colours, which
        /// TreeView_AfterSelect_HandleBackground restores.
        /// </summary>
        TreeNode lastNodeSelected;
        /// <summary>
        /// Paints the selected node in system highlight colours by hand and records it for later
        /// restoring, even when the selection is null.
        /// </summary>
        private void treeView_Validating(object sender, CancelEventArgs e)
        {
            TreeNode node = SelectedTreeNode;
            if (node != null)
            {
                node.BackColor = SystemColors.Highlight;
                    node.ForeColor = Color.White;
            }
            lastNodeSelected = node;

        }

        /// <summary>
        /// Returns the previously highlighted node to the tree's own colours after the selection
        /// moves.
        /// </summary>
        private void TreeView_AfterSelect_HandleBackground()
        {
            if(!afterLoadEvent)
            //But the node is also set during the loading of the form, so we don't want to change the back color then!
                return;
            if (this.lastNodeSelected != null)
            {                
                this.lastNodeSelected.BackColor = this.treeView.BackColor;
                this.lastNodeSelected.ForeColor = this.treeView.ForeColor;
            }            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the translator before the components and the worker are
                // disposed.
                TeardownTranslation();
                if (components != null)
                    components.Dispose();
                if (this.labelChangingWorker != null)
                {
                    this.labelChangingWorker.Dispose();
                    this.labelChangingWorker = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaxonomyTreeView));
            this.treeView = new System.Windows.Forms.TreeView();
            this.contextMenuStripTreeView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ExpandAll_Item = new System.Windows.Forms.ToolStripMenuItem();
            this.CollapseAll_Item = new System.Windows.Forms.ToolStripMenuItem();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.loadingCircle = new MRG.Controls.UI.LoadingCircle();
            this.SearchTree_Label = new System.Windows.Forms.Label();
            this.SearchNext_Button = new System.Windows.Forms.Button();
            this.contextMenuStripTreeView.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.ContextMenuStrip = this.contextMenuStripTreeView;
            this.treeView.Location = new System.Drawing.Point(0, 30);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(218, 215);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.treeView.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this.treeView.Validating += new System.ComponentModel.CancelEventHandler(this.treeView_Validating);
            // 
            // contextMenuStripTreeView
            // 
            this.contextMenuStripTreeView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ExpandAll_Item,
            this.CollapseAll_Item});
            this.contextMenuStripTreeView.Name = "contextMenuStripTreeView";
            this.contextMenuStripTreeView.Size = new System.Drawing.Size(137, 48);
            this.contextMenuStripTreeView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTreeView_Opening);
            // 
            // ExpandAll_Item
            // 
            this.ExpandAll_Item.Name = "ExpandAll_Item";
            this.ExpandAll_Item.Size = new System.Drawing.Size(136, 22);
            this.ExpandAll_Item.Text = "Expand All";
            this.ExpandAll_Item.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // CollapseAll_Item
            // 
            this.CollapseAll_Item.Name = "CollapseAll_Item";
            this.CollapseAll_Item.Size = new System.Drawing.Size(136, 22);
            this.CollapseAll_Item.Text = "Collapse All";
            this.CollapseAll_Item.Click += new System.EventHandler(this.collapseAllToolStripMenuItem_Click);
            // 
            // tbSearch
            // 
            this.tbSearch.Enabled = false;
            this.tbSearch.Location = new System.Drawing.Point(75, 3);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new System.Drawing.Size(63, 20);
            this.tbSearch.TabIndex = 2;
            this.tbSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbSearch_KeyUp);
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loadingCircle.Color = System.Drawing.Color.DarkGray;
            this.loadingCircle.InnerCircleRadius = 5;
            this.loadingCircle.Location = new System.Drawing.Point(0, 0);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 12;
            this.loadingCircle.OuterCircleRadius = 11;
            this.loadingCircle.RotationSpeed = 80;
            this.loadingCircle.Size = new System.Drawing.Size(218, 245);
            this.loadingCircle.SpokeThickness = 2;
            this.loadingCircle.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            this.loadingCircle.TabIndex = 3;
            this.loadingCircle.Text = "loadingCircle1";
            this.loadingCircle.Visible = false;
            // 
            // SearchTree_Label
            // 
            this.SearchTree_Label.AutoSize = true;
            this.SearchTree_Label.Location = new System.Drawing.Point(0, 6);
            this.SearchTree_Label.Name = "SearchTree_Label";
            this.SearchTree_Label.Size = new System.Drawing.Size(69, 13);
            this.SearchTree_Label.TabIndex = 4;
            this.SearchTree_Label.Text = "Search Tree:";
            // 
            // SearchNext_Button
            // 
            this.SearchNext_Button.AutoSize = true;
            this.SearchNext_Button.Image = ((System.Drawing.Image)(resources.GetObject("SearchNext_Button.Image")));
            this.SearchNext_Button.Location = new System.Drawing.Point(144, 0);
            this.SearchNext_Button.Name = "SearchNext_Button";
            this.SearchNext_Button.Size = new System.Drawing.Size(74, 24);
            this.SearchNext_Button.TabIndex = 5;
            this.SearchNext_Button.Text = "Next";
            this.SearchNext_Button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SearchNext_Button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SearchNext_Button.UseVisualStyleBackColor = true;
            this.SearchNext_Button.Click += new System.EventHandler(this.SearchNext_Button_Click);
            // 
            // TaxonomyTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loadingCircle);
            this.Controls.Add(this.tbSearch);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.SearchTree_Label);
            this.Controls.Add(this.SearchNext_Button);
            this.Name = "TaxonomyTreeView";
            this.Size = new System.Drawing.Size(218, 245);
            this.Load += new System.EventHandler(this.TaxonomyView_Load);
            this.contextMenuStripTreeView.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Orders nodes by display name in CsvTranslations.CurrentLanguage, ignoring case, with the
        /// invariant culture.
        /// </summary>
        private class TaxonomyNodeDisplayNameComparer : IComparer<TaxonomyNode>
        {
            public static TaxonomyNodeDisplayNameComparer Default = new TaxonomyNodeDisplayNameComparer();
            public int Compare(TaxonomyNode x, TaxonomyNode y)
            {
                // Read on every comparison, so one sort uses whichever language is current at that
                // moment.
                var currentLang = CsvTranslations.CurrentLanguage;

                string a = x?.GetDisplayName(currentLang);
                string b = y?.GetDisplayName(currentLang);
                // A null node gives a null name, which this comparer sorts before any string.
                return StringComparer.InvariantCultureIgnoreCase.Compare(a, b);
            }
        }
    }
}
