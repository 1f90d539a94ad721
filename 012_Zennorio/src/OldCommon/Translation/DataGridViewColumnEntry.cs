/*
 * Writes looked-up text into a DataGridViewColumn's HeaderText. The column is held through a weak
 * reference, so the entry does not keep it from being garbage-collected. Update writes nothing
 * when the lookup reports NotFound or the column has been collected.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents an entry for a <see cref="DataGridViewColumn"/> instance.
	/// </summary>
	class DataGridViewColumnEntry : IEntry {
		private WeakReference control_ref = null;



		#region Constructor

		public DataGridViewColumnEntry(DataGridViewColumn column, String key) {
			Ensure.IsNotNull(column, nameof(column));

			this.control_ref = new WeakReference(column);
			this.Key = key;
		}

		/// <summary>
		/// Without an explicit key, the column's Name is used, so the column needs a name that
		/// matches a catalog key.
		/// </summary>
		public DataGridViewColumnEntry(DataGridViewColumn column)
			: this(column, column.Name) {
		}

		#endregion



		#region Properties

		public DataGridViewColumn ColumnHeader {
			get { return this.control_ref.Target as DataGridViewColumn; }
		}

		#endregion



		#region IEntry implementation

		public String Key { get; private set; }

		public void Update(Result type, String text) {
			if (this.control_ref.IsAlive && (type != Result.NotFound)) {
				(this.control_ref.Target as DataGridViewColumn).HeaderText = text;
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
