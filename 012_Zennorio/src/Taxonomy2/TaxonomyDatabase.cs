using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zennorio.Taxonomy2 {
    /// <summary>
    /// The tree of taxonomy nodes, with lookups by id and by name. Nodes keep the order of the
    /// file, parents before their children.
    /// </summary>
    public class TaxonomyDatabase {
        private readonly List<TaxonomyNode> nodes;
        private readonly Dictionary<int, TaxonomyNode> nodesById;

        public TaxonomyDatabase(IEnumerable<TaxonomyNode> nodes) {
            this.nodes = nodes.ToList();
            this.nodesById = this.nodes.ToDictionary(node => node.Id);
        }

        /// <summary>
        /// Reads the XML form: nested Node elements with an Id attribute and Latin, Name (with a
        /// Language attribute) and Constant (with a Name attribute) children. A node without a
        /// constant of its own takes its parent's value.
        /// </summary>
        public static TaxonomyDatabase LoadFromXml(Stream stream) {
            var root = XDocument.Load(stream).Root;
            var nodes = new List<TaxonomyNode>();
            foreach (var element in root.Elements("Node")) {
                AddNode(element, TaxonomyNode.NoParentId, new Dictionary<string, double>(), nodes);
            }
            return new TaxonomyDatabase(nodes);
        }

        private static void AddNode(XElement element, int parentId, Dictionary<string, double> parentConstants, List<TaxonomyNode> nodes) {
            int id = int.Parse(element.Attribute("Id").Value, NumberStyles.Integer, CultureInfo.InvariantCulture);

            var latinNames = element.Elements("Latin").Select(e => e.Value.Trim()).ToArray();

            var translations = element.Elements("Name")
                .GroupBy(e => CultureInfo.GetCultureInfo(e.Attribute("Language").Value))
                .ToDictionary(g => g.Key, g => g.Select(e => e.Value.Trim()).ToArray());

            var constants = new Dictionary<string, double>(parentConstants);
            foreach (var constant in element.Elements("Constant")) {
                constants[constant.Attribute("Name").Value] = double.Parse(constant.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            nodes.Add(new TaxonomyNode(id, parentId, latinNames, translations, constants));

            foreach (var child in element.Elements("Node")) {
                AddNode(child, id, constants, nodes);
            }
        }

        public IReadOnlyList<TaxonomyNode> Nodes => this.nodes;

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public TaxonomyNode FindNode(int id) {
            TaxonomyNode node;
            return this.nodesById.TryGetValue(id, out node) ? node : null;
        }

        /// <summary>
        /// Older settings and projects stored the Latin name instead of the id. Any Latin name of a
        /// node matches, ignoring case; an unknown name gives null.
        /// </summary>
        public TaxonomyNode FindNodeByLegacyName(string latinName) {
            return this.nodes.FirstOrDefault(node => node.LatinNames.Any(name => string.Equals(name, latinName, StringComparison.OrdinalIgnoreCase)));
        }

        public IEnumerable<TaxonomyNode> GetRoots() {
            return this.nodes.Where(node => node.IsRoot);
        }

        public IEnumerable<TaxonomyNode> GetChildren(TaxonomyNode node) {
            return this.nodes.Where(child => child.ParentId == node.Id);
        }

        /// <summary>
        /// Null for a root node.
        /// </summary>
        public TaxonomyNode GetParent(TaxonomyNode node) {
            return node.IsRoot ? null : this.FindNode(node.ParentId);
        }

        /// <summary>
        /// Finds the nodes that have a Latin name, or a common name in the given language, containing
        /// the text. Whitespace and '-' are ignored on both sides (as the result table does when it
        /// marks the match), so "robur" and "quercusrob" both find "Quercus robur". Each node is
        /// returned once, with the first name that matched (Latin names first).
        /// </summary>
        public IEnumerable<SearchResult> FindNodesMatching(string text, CultureInfo language, CompareOptions options) {
            var comparer = new LanguageComparer(language ?? CultureInfo.InvariantCulture, options);
            var part = Normalize(text);

            foreach (var node in this.nodes) {
                var latin = node.LatinNames.FirstOrDefault(name => comparer.Contains(Normalize(name), part));
                if (latin != null) {
                    yield return new SearchResult(node, true, latin);
                    continue;
                }

                var translation = node.GetTranslationsOrNull(language)?.FirstOrDefault(name => comparer.Contains(Normalize(name), part));
                if (translation != null) {
                    yield return new SearchResult(node, false, translation);
                }
            }
        }

        private static string Normalize(string str) {
            return str == null ? null : new string(str.Where(ch => !char.IsWhiteSpace(ch) && ch != '-').ToArray());
        }

        /// <summary>
        /// A node found by FindNodesMatching, with the name that matched.
        /// </summary>
        public readonly struct SearchResult {
            public SearchResult(TaxonomyNode node, bool isLatinMatch, string matchedName) {
                this.Node = node;
                this.IsLatinMatch = isLatinMatch;
                this.MatchedName = matchedName;
            }

            public TaxonomyNode Node { get; }
            public bool IsLatinMatch { get; }
            public string MatchedName { get; }

            /// <summary>
            /// The Latin names (null language) or the common names in the language: all of them comma
            /// separated, or only the first one. With matchedNameFirst the name that matched comes
            /// first. Empty when the node has no name in that language.
            /// </summary>
            public string GetDisplayString(CultureInfo language, bool allNames, bool matchedNameFirst) {
                IEnumerable<string> names = language == null ? this.Node.LatinNames : this.Node.GetTranslationsOrNull(language);
                if (names == null) {
                    return string.Empty;
                }

                string matched = this.MatchedName;
                if (matchedNameFirst && (language == null) == this.IsLatinMatch && names.Contains(matched)) {
                    names = new[] { matched }.Concat(names.Where(name => name != matched));
                }

                return allNames ? string.Join(", ", names) : names.FirstOrDefault() ?? string.Empty;
            }
        }
    }
}
