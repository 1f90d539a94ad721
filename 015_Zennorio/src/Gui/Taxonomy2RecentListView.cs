/*
 * A user control that lists recently used tree species in a drop-down and tracks which one is
 * selected. Setting SelectedNode, whether from code or when the user picks an entry, records
 * species in the shared RecentTreeSpecies list and rebuilds the box through UpdateComboBoxContent.
 * That method detaches the index-changed handler while it works, so a rebuild never loops back
 * into the setter. RecentTreeSpecies must be assigned before SelectedNode is set. An optional
 * translator supplies the language for display names and triggers a rebuild when the language
 * changes; the search button only raises FindTreeSpeciesClicked for the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Drawing;

using Zennorio.Taxonomy2;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Taxonomy2.WinForms
{
    /// <summary>
    /// Provides a list with the most recent tree species.
    /// </summary>
    public partial class Taxonomy2RecentListView: UserControl
    {
        /// <summary>
        /// Chooses which species UpdateComboBoxContent puts at index 0 and selects.
        /// </summary>
        public enum SelectedIndexOptions
        {
            /// <summary>
            /// Nothing is selected: the box lists up to ten recent species with index -1.
            /// </summary>
            None,
            /// <summary>
            /// Keeps the current SelectedNode at the top and selected.
            /// </summary>
            PreserveLast,
            /// <summary>
            /// Selects whatever the recent list yields first.
            /// </summary>
            SelectFirst
        }

        #region Attributes

        #region Fields

        /// <summary>
        /// Set only through RecentTreeSpecies, which rejects null, so once assigned it stays
        /// non-null.
        /// </summary>
        private RecentTreeSpeciesList _recentTreeSpecies = null;

        /// <summary>
        /// Optional; while null, display names are requested with a null language.
        /// </summary>
        private ITranslator translator = null;


        #endregion
        #region Properties


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RecentTreeSpeciesList RecentTreeSpecies {
            get { return _recentTreeSpecies; }
            set {
                // Replacing the list rebuilds the box at once and keeps the current selection at
                // the top.
                _recentTreeSpecies = value ?? throw new ArgumentNullException(nameof(value));
                UpdateComboBoxContent(SelectedIndexOptions.PreserveLast);
            }
        }

        private TaxonomyNode _selectedTreeSpecies = null;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TaxonomyNode SelectedNode
        {
            get { return _selectedTreeSpecies;}
            set
            {
                // Both branches below rebuild from the recent list, so it must already be
                // assigned.
                if(RecentTreeSpecies == null)
                {
                    throw new InvalidOperationException();
                }

                // A null value fails this pattern and takes the clearing branch.
                if (value is TaxonomyNode newSelection)
                {

                    var currentSpecies = SelectedNode;

                    if(currentSpecies != null)
                    {
                        // The previous species is recorded before the new one, so the new one is
                        // pushed last.
                        RecentTreeSpecies.Push(currentSpecies);
                    }

                    RecentTreeSpecies.Push(newSelection);

                    UpdateComboBoxContent(SelectedIndexOptions.SelectFirst);
                    // A valid selection restores the normal background; the clearing branch below
                    // marks the box Salmon.
                    RecentSpecies_ComboBox.BackColor = SystemColors.Window;
                }
                else
                {
                    // Clearing the index with the handler detached keeps the resulting
                    // SelectedIndexChanged from re-entering this setter and raising
                    // SelectedNodeChanged a second time.
                    SuppressIndexChanged(() => RecentSpecies_ComboBox.SelectedIndex = -1);
                    // With None the items follow the recent order and nothing is selected.
                    UpdateComboBoxContent(SelectedIndexOptions.None);
                    RecentSpecies_ComboBox.BackColor = Color.Salmon;
                }

                // The field is assigned last, so during UpdateComboBoxContent above
                // SelectedNode still returns the previous species; the SelectFirst option
                // avoids depending on it.
                _selectedTreeSpecies = value;

            }
        }


        #endregion
        #region Events

        #region SelectedNodeChanged

        public event EventHandler SelectedNodeChanged;

        #endregion
        #region FindTreeSpeciesClicked

        public event EventHandler FindTreeSpeciesClicked;

        #endregion

        #endregion
        #endregion

        #region Constructors and [de]serializers...

        public Taxonomy2RecentListView()
        {
            InitializeComponent();
        }

        public void SetupTranslation(ITranslator t)
        {
            // Dispose removes this subscription through ReleaseTranslation.
            this.translator = t ?? throw new ArgumentNullException(nameof(t));
            this.translator.LanguageChanged += OnLanguageChanged;
            // Rebuilds immediately so names appear in the translator's language.
            UpdateComboBoxContent(SelectedIndexOptions.PreserveLast);
        }

        private void ReleaseTranslation()
        {
            if(this.translator == null)
            {
                return;
            }
            this.translator.LanguageChanged -= OnLanguageChanged;
            this.translator = null;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // A disposed control is not rebuilt.
            if(this.IsDisposed)
            {
                return;
            }
            UpdateComboBoxContent(SelectedIndexOptions.PreserveLast);
        }

        public void UpdateComboBoxContent(SelectedIndexOptions options)
        {
            // Pairs each node with its translated name; DisplayMember later points the box at
            // Item1, so the name is shown while Item2 carries the node.
            System.Tuple<string, TaxonomyNode> toComboBoxItem(TaxonomyNode node)
                => Tuple.Create(node.GetDisplayName(translator?.Language), node);

            try
            {
                // The handler is detached while items are replaced and the index is set, so
                // rebuilding the list never writes back into SelectedNode or raises
                // SelectedNodeChanged.
                SuppressIndexChanged(true);
                this.RecentSpecies_ComboBox.SuspendLayout();
                var selectedSpecies = default(TaxonomyNode);
                if(options == SelectedIndexOptions.None)
                {
                    selectedSpecies = null;
                }
                else if (options == SelectedIndexOptions.PreserveLast)
                {
                    selectedSpecies = SelectedNode;
                }
                else if(options == SelectedIndexOptions.SelectFirst)
                {
                    // Null when the recent list is unset or empty.
                    selectedSpecies = RecentTreeSpecies?.FirstOrDefault();
                }
                else
                {
                    // Reached only for an undefined enum value cast from an integer; the finally
                    // block still reattaches the handler.
                    throw new ArgumentException($"Invalid {nameof(SelectedIndexOptions)} value: {options}!");
                }

                this.RecentSpecies_ComboBox.Items.Clear();


                if(RecentTreeSpecies?.Count > 0)
                {
                    Tuple<string, TaxonomyNode>[] items;
                    // Both branches cap the box at ten entries. Example: recent list A, B, C with
                    // PreserveLast and B selected gives B, A, C; the Id filter keeps B from
                    // appearing twice.
                    if(selectedSpecies == null)
                    {
                        items = RecentTreeSpecies
                            .Take(10)
                            .Select(toComboBoxItem)
                            .ToArray();
                    }
                    else
                    {
                        items = new[] { toComboBoxItem(selectedSpecies) }
                            .Concat(RecentTreeSpecies
                            .Where(node => node.Id != selectedSpecies.Id)
                            .Take(9)
                            .Select(toComboBoxItem))
                            .ToArray();
                    }

                    this.RecentSpecies_ComboBox.Items.AddRange(items);

                    this.RecentSpecies_ComboBox.DisplayMember = nameof(Tuple<string, TaxonomyNode>.Item1);
                }


                // Index 0 holds the selected species because it was placed first above.
                this.RecentSpecies_ComboBox.SelectedIndex = (selectedSpecies != null) ? 0 : -1;


            }
            finally
            {
                // Runs even when an exception escapes, so the handler is reattached exactly once
                // per rebuild.
                this.RecentSpecies_ComboBox.ResumeLayout();
                SuppressIndexChanged(false);
            }

        }


        /// <summary>
        /// Rebuilds the box from the recent list, keeping the selected species.
        /// </summary>
        public void ReloadItemsWhilePreservingSelection()
        {
            UpdateComboBoxContent(SelectedIndexOptions.PreserveLast);
        }

        /// <summary>
        /// Clears the selection. With defaultNodeToPortion0 the box is marked as missing a species;
        /// without it (e.g. concrete sensors, which need none) it keeps its normal colour.
        /// </summary>
        public void ClearSelectedNode(bool defaultNodeToPortion0)
        {
            // Goes through the setter, so the box is cleared, rebuilt and turned Salmon; it throws
            // if RecentTreeSpecies is unset.
            SelectedNode = null;
            if(!defaultNodeToPortion0)
            {
                RecentSpecies_ComboBox.BackColor = SystemColors.Window;
            }
        }

        #endregion

        #region Other members

        #region Non-virtual and non-static

        #region Event...

        private void RecentSpecies_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(this.IsDisposed)
            {
                return;
            }

            // SelectedItem is null at index -1, and the null-conditional turns that into clearing
            // the selection.
            var typedItem = (Tuple<string, TaxonomyNode>)RecentSpecies_ComboBox.SelectedItem;
            // The setter rebuilds the box with this handler detached, so the assignment does not
            // fire the handler again.
            SelectedNode = typedItem?.Item2;


            // Raised after SelectedNode and the box are updated, so subscribers read the new
            // selection.
            SelectedNodeChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Private

        /// <summary>
        /// Every call with true must be matched by one call with false: an extra += attaches the
        /// handler twice, and a missing one leaves user selections ignored.
        /// </summary>
        private void SuppressIndexChanged(bool suppress)
        {
            if(suppress)
            {
                RecentSpecies_ComboBox.SelectedIndexChanged -= RecentSpecies_ComboBox_SelectedIndexChanged;
            }
            else
            {
                RecentSpecies_ComboBox.SelectedIndexChanged += RecentSpecies_ComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// The finally block reattaches the handler even if the action throws.
        /// </summary>
        private void SuppressIndexChanged(Action action)
        {
            try
            {
                SuppressIndexChanged(true);
                action();
            }
            finally
            {
                SuppressIndexChanged(false);
            }
        }

        #endregion

        #endregion

        #region Virtual and/or static

        private void FindTreeSpecies_Button_Click(object sender, EventArgs e)
        {
            // The control performs no search itself; the host handles this event.
            FindTreeSpeciesClicked?.Invoke(this, EventArgs.Empty);
        }

        private void RecentSpecies_ComboBox_SizeChanged(object sender, EventArgs e)
        {
            // Repaints the box after it is resized.
            RecentSpecies_ComboBox.Refresh();
        }

        #endregion

        #endregion
        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the translator first, so its LanguageChanged no longer reaches
                // this control.
                ReleaseTranslation();

                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
