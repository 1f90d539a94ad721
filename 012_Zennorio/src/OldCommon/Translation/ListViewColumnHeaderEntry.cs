/*
 * Writes looked-up text into a ListView ColumnHeader's Text. The header is held through a weak
 * reference, so the entry does not keep it from being garbage-collected. Update changes nothing
 * when the lookup reports NotFound or the header has already been collected.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents an entry for a <see cref="ColumnHeader"/> instance.
	/// </summary>
	class ListViewColumnHeaderEntry : IEntry {
		private WeakReference control_ref = null;



		#region Constructor

		public ListViewColumnHeaderEntry(ColumnHeader column_header, String key) {
			Ensure.IsNotNull(column_header, nameof(column_header));

			this.control_ref = new WeakReference(column_header);
			this.Key = key;
		}

		/// <summary>
		/// Without an explicit key, the header's Name is used, so headers meant for translation
		/// need a Name that matches a catalog key.
		/// </summary>
		public ListViewColumnHeaderEntry(ColumnHeader column_header)
			: this(column_header, column_header.Name) {
		}

		#endregion



		#region Properties

		public ColumnHeader ColumnHeader {
			get { return this.control_ref.Target as ColumnHeader; }
		}

		#endregion



		#region IEntry implementation

		public String Key { [return: NotNull] get; private set; }

		public void Update(Result type, String? text) {
			if (this.control_ref.IsAlive && (type != Result.NotFound)) {
				(this.control_ref.Target as ColumnHeader)!.Text = text;
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
