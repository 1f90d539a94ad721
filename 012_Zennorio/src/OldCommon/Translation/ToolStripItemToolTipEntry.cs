/*
 * Writes looked-up text into a ToolStripItem's ToolTipText. The item is held through a weak
 * reference, so the entry does not keep it from being garbage-collected. Update changes nothing
 * when the lookup reports NotFound or the item has been collected.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents an entry for a <see cref="ToolStripItem"/> ToolTipText instance.
	/// </summary>
	class ToolStripItemToolTipEntry : IEntry {
		private WeakReference control_ref = null;



		#region Constructor

		public ToolStripItemToolTipEntry(ToolStripItem item, String key) {
			Ensure.IsNotNull(item, nameof(item));

			this.Key = key;
			this.control_ref = new WeakReference(item);
		}

		/// <summary>
		/// The default key appends "_ToolTip" to the item's Name. An item named saveItem gets
		/// saveItem_ToolTip, which keeps it apart from the key of the item's own text.
		/// </summary>
		public ToolStripItemToolTipEntry(ToolStripItem item)
			: this(item, item.Name + "_ToolTip") {
		}

		#endregion



		#region Properties

		public ToolStripItem Control {
			get { return this.control_ref.Target as ToolStripItem; }
		}

		#endregion



		#region IEntry implementation

		public String Key { get; private set; }

		public void Update(Result type, String text) {
			if (this.control_ref.IsAlive && (type != Result.NotFound)) {
				(this.control_ref.Target as ToolStripItem).ToolTipText = text;
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
