/*
 * Event data holding a selected taxonomy node, a tree property list and an evaluation panel,
 * stored by the constructor as given with no null checks and settable only inside the class.
 */
using System;
using Zennorio.Taxonomy2;
using Zennorio.TreeProperties;
using Zennorio.Gui;

namespace Zennorio.Report
{
    public class ReportArgs : EventArgs
    {
        public ReportArgs(TaxonomyNode selectedNode, TreePropertyList treeProperties, EvaluationPanel evaluationPanel)
        {
            this.SelectedNode = selectedNode;
            this.TreeProperties = treeProperties;
            this.EvaluationPanel = evaluationPanel;
        }

        public TaxonomyNode SelectedNode { get; private set; }

        public TreePropertyList TreeProperties { get; private set; }

        public EvaluationPanel EvaluationPanel { get; private set; }
    }
}
