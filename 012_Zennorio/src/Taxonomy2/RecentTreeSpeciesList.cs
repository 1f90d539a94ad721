using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.Taxonomy2 {
    /// <summary>
    /// The recently used tree species, the latest first; a species (by Id) is listed once.
    /// ListChanged is raised after every change.
    /// </summary>
    public class RecentTreeSpeciesList : IReadOnlyCollection<TaxonomyNode> {
        private readonly List<TaxonomyNode> nodes = new List<TaxonomyNode>();

        public event EventHandler ListChanged;

        public int Count => this.nodes.Count;

        /// <summary>
        /// Replaces the list; repeated ids keep their first position.
        /// </summary>
        public void Set(TaxonomyNode[] newNodes) {
            this.nodes.Clear();
            foreach (var node in newNodes) {
                if (!this.nodes.Any(n => n.Id == node.Id)) {
                    this.nodes.Add(node);
                }
            }
            this.OnListChanged();
        }

        /// <summary>
        /// Puts the species at the top, removing its earlier entry.
        /// </summary>
        public void Push(TaxonomyNode node) {
            if (node == null) {
                throw new ArgumentNullException(nameof(node));
            }

            this.nodes.RemoveAll(n => n.Id == node.Id);
            this.nodes.Insert(0, node);
            this.OnListChanged();
        }

        /// <summary>
        /// Drops the oldest entries beyond maxCount.
        /// </summary>
        public void EnforceMaxCount(int maxCount) {
            if (this.nodes.Count > maxCount) {
                this.nodes.RemoveRange(maxCount, this.nodes.Count - maxCount);
                this.OnListChanged();
            }
        }

        private void OnListChanged() {
            this.ListChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<TaxonomyNode> GetEnumerator() {
            return this.nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
    }
}
