namespace Zennorio.OldCommon.Translation {
	using System.Collections.Generic;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents a group of translation entries (<see cref="IEntry"/>) for the same <see cref="ICatalog"/> instance.
	/// </summary>
	class EntryGroup {
		private List<IEntry> entries = null;



		#region Constructor

		/// <summary>
		/// Entries added through the group are also added to this catalog, which keeps the
		/// catalog's entries a superset of the group's.
		/// </summary>
		public EntryGroup(ICatalog catalog) {
			Ensure.IsNotNull(catalog, nameof(catalog));

			this.Catalog = catalog;
			this.entries = new List<IEntry>();
			this.Entries = entries.AsReadOnly();
		}

		#endregion



		#region Properties

		/// <summary>
		/// Gets the <see cref="ICatalog"/> instance the entries are for.
		/// </summary>
		public ICatalog Catalog { get; private set; }

		/// <summary>
		/// Gets a collection of translation entries for the <see cref="ICatalog"/> instance.
		/// </summary>
		public IList<IEntry> Entries { get; private set; }

		#endregion



		#region Methods

		/// <summary>
		/// Adds a translation entry to <see cref="Entries"/> and also to the <see cref="Catalog"/>.
		/// </summary>
		public void Add(IEntry entry) {
			Ensure.IsNotNull(entry, nameof(entry));
			this.entries.Add(entry);
			Catalog.Add(entry);
		}

		/// <summary>
		/// Adds a range of translation entries to <see cref="Entries"/> and also to the <see cref="Catalog"/>.
		/// </summary>
		public void Add(IEnumerable<IEntry> entries) {
			// Each entry is added to the catalog individually, so each one gets its text
			// immediately.
			foreach (var entry in entries) {
				Add(entry);
			}
		}

		/// <summary>
		/// Removes a translation entry from both <see cref="Entries"/> and the <see cref="Catalog"/>.
		/// </summary>
		public void Remove(IEntry entry) {
			// Only entries owned by this group are removed from the catalog.
			if (this.entries.Remove(entry)) {
				this.Catalog.Remove(entry);
			}
		}

		/// <summary>
		/// Clears <see cref="Entries"/> and also unlinks all translation entries from the <see cref="Catalog"/>. Does not clear the catalog itself though.
		/// </summary>
		public void Clear() {
			// Catalog entries that were added directly rather than through this group stay in
			// place.
			foreach (var entry in this.entries) {
				this.Catalog.Remove(entry);
			}
			this.entries.Clear();
		}

		#endregion
	}
}
