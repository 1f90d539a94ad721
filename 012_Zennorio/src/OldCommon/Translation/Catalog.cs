#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using Zennorio.ArborSonic3D.Utils;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents a catalog of text entries for the <see cref="Translator"/>.
	/// </summary>
	class Catalog : ICatalog {
		/// <summary>
		/// Entries are grouped per key so that duplicate registrations of one entry are ignored.
		/// </summary>
		private Translator owner = null;
		private string[]? allKeys = null;
		private Dictionary<string, List<IEntry>> entries = null;
		private List<IEntry> ent_list = null;
		private IList<IEntry> ent_coll = null;



		#region Constructor

		internal Catalog(Translator owner, string name) {
			this.owner = owner;
			this.Name = name;
			this.entries = new Dictionary<string, List<IEntry>>();
			this.ent_list = new List<IEntry>();
			this.ent_coll = ent_list.AsReadOnly();
		}

		#endregion



		#region Properties

		public String Name { [return: NotNull] get; private set; }
		public String[] AllKeys {
			[return: NotNull]
			get {
				// Key array is built lazily and without a lock; if two threads race, the first
				// stored array wins and both return it.
				var result = Interlocked.CompareExchange(ref allKeys, null, null);
				if (result is null) {
					// The array is never rebuilt, so translations loaded later do not appear in
					// AllKeys.
					var tmp = CsvTranslations.CurrentTranslations.Keys.Where(pair => CsvTranslations.CatKeyComparer.Equals(pair.Category, Name)).Select(pair => pair.Key).ToArray();
					result = Interlocked.CompareExchange(ref allKeys, tmp, null) ?? tmp;
				}
				return result;
			}
		}

		#endregion



		#region Public methods

		/// <summary>
		/// Gets the text of the entry for the given key in the current language.
		/// </summary>
		/// <param name="key">Text key.</param>
		/// <returns>The text of the entry for the given key in the current language.</returns>
		public String GetText(String key) {
			owner.Lookup(Name, key, out var text);
			return text;
		}

		/// <summary>
		/// Gets the text of the entry for the given key in the given language.
		/// </summary>
		/// <param name="key">Text key.</param>
		/// <param name="language">Language.</param>
		/// <returns>The text of the entry for the given key in the given language.</returns>
		public String GetTextWithFallback(String key, CultureInfo language) {
			owner.Lookup(Name, language, true, key, out var text);
			return text;
		}

		public String GetTextWithoutFallback(String key, CultureInfo language) {
			owner.Lookup(Name, language, false, key, out var text);
			return text;
		}

		public Result GetText(String key, out String text) {
			return owner.Lookup(Name, key, out text);
		}

		public Result GetText(String key, CultureInfo language, out String text) {
			return owner.Lookup(Name, language, true, key, out text);
		}

		#endregion



		#region ICatalog implementation

		public ICollection<IEntry> Entries {
			get { return this.ent_coll; }
		}

		/// <summary>
		/// Entries are unlinked but their texts are not reset.
		/// </summary>
		public void Clear() {
			this.entries.Clear();
			this.ent_list.Clear();
		}

		public void Add(IEntry entry) {
			Ensure.IsNotNull(entry, nameof(entry));

			if (!this.entries.TryGetValue(entry.Key, out var list)) {
				list = new List<IEntry>();
				this.entries.Add(entry.Key, list);
			}

			// The text is applied immediately, so a newly added control shows its translation
			// right away.
			if (!list.Contains(entry)) {
				list.Add(entry);
				this.ent_list.Add(entry);
				this.UpdateEntry(entry);
			}
		}

		public void Remove(IEntry entry) {
			Ensure.IsNotNull(entry, nameof(entry));

			if (this.ent_list.Remove(entry)) {
				// The per-key list is left in the dictionary even when it becomes empty.
				this.entries[entry.Key].Remove(entry);
			}
		}

		public void UpdateAll() {
			foreach (var entry in this.Entries) {
				this.UpdateEntry(entry);
			}
		}

		#endregion



		#region Private methods

		void UpdateEntry(IEntry entry) {
			var type = this.owner.Lookup(Name, entry.Key, out string text);
			entry.Update(type, text);
		}

		#endregion
	}
}
#pragma warning restore CS1591
