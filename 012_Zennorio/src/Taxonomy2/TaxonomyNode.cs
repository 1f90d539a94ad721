using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Zennorio.Taxonomy2 {
    /// <summary>
    /// One node of the taxonomy (order, family, genus or species): its Latin names, its common
    /// names per language and its wood constants. Nodes are immutable; callers compare them by Id.
    /// </summary>
    public class TaxonomyNode {
        /// <summary>
        /// The ParentId of a root node.
        /// </summary>
        public const int NoParentId = 0;

        internal TaxonomyNode(int id, int parentId, string[] latinNames, IDictionary<CultureInfo, string[]> translations, IDictionary<string, double> constants) {
            this.Id = id;
            this.ParentId = parentId;
            this.LatinNames = Array.AsReadOnly(latinNames);
            this.Translations = new ReadOnlyDictionary<CultureInfo, string[]>(translations);
            this.Constants = new ReadOnlyDictionary<string, double>(constants);
        }

        public int Id { get; }
        public int ParentId { get; }
        public bool IsRoot => this.ParentId == NoParentId;

        public IReadOnlyList<string> LatinNames { get; }
        public string FirstLatin => this.LatinNames[0];
        public string AllLatin => string.Join(", ", this.LatinNames);

        /// <summary>
        /// Common names per language; the first name of a language is its main name.
        /// </summary>
        public IReadOnlyDictionary<CultureInfo, string[]> Translations { get; }

        /// <summary>
        /// Wood constants by name, e.g. "A", "Density (kg/m3)" or "Wessolly MOR N/mm2".
        /// </summary>
        public IReadOnlyDictionary<string, double> Constants { get; }

        public double A => this.Constants["A"];
        public double GreenWoodDensityKgPerM3 => this.Constants["Density (kg/m3)"];
        public double YieldStrength => this.Constants["Wessolly MOR N/mm2"];
        public double DragFactor_Wessolly => this.Constants["Wessolly Drag Factor"];

        public bool HasRadialReferenceVelocity => this.Constants.ContainsKey("Radial Reference Velocity (m/s)");
        public double RadialReferenceVelocity => this.Constants["Radial Reference Velocity (m/s)"];

        /// <summary>
        /// The common names in the given language; a language is matched by its name first, then by
        /// its two-letter language, so "de-AT" finds the "de-DE" names. Null when there are none.
        /// </summary>
        public string[] GetTranslationsOrNull(CultureInfo language) {
            if (language == null) {
                return null;
            }

            string[] names;
            if (this.Translations.TryGetValue(language, out names)) {
                return names;
            }

            return this.Translations
                .Where(pair => string.Equals(pair.Key.TwoLetterISOLanguageName, language.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair.Value)
                .FirstOrDefault();
        }

        public string GetFirstTranslationOrNull(CultureInfo language) {
            return this.GetTranslationsOrNull(language)?.FirstOrDefault();
        }

        /// <summary>
        /// All common names in the language, comma separated. Without any, the English names are
        /// used if fallbackToEnglish is set, otherwise null is returned.
        /// </summary>
        public string GetAllTranslationsOrNull(CultureInfo language, bool fallbackToEnglish) {
            var names = this.GetTranslationsOrNull(language);
            if (names == null && fallbackToEnglish) {
                names = this.GetTranslationsOrNull(CultureInfo.GetCultureInfo("en-US"));
            }

            return names == null ? null : string.Join(", ", names);
        }

        /// <summary>
        /// The first Latin name, followed by the first common name of the language in brackets, e.g.
        /// "Quercus robur (English oak)". A null language, or one without names, gives the Latin name.
        /// </summary>
        public string GetDisplayName(CultureInfo language) {
            var translation = this.GetFirstTranslationOrNull(language);
            return string.IsNullOrEmpty(translation) ? this.FirstLatin : this.FirstLatin + " (" + translation + ")";
        }

        public override string ToString() {
            return this.FirstLatin;
        }
    }
}
