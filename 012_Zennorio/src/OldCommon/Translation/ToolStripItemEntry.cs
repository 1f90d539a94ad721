/*
 * Writes looked-up text into a ToolStripItem's Text, such as a menu or toolbar entry. The item is
 * held through a weak reference, so the entry does not keep it from being garbage-collected.
 * Update changes nothing when the lookup reports NotFound or the item is gone.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents an entry for a <see cref="ToolStripItem"/> instance.
	/// </summary>
	class ToolStripItemEntry : IEntry
	{
		private WeakReference item_ref = null;



		#region Constructor

		public ToolStripItemEntry(ToolStripItem item, String key)
		{
			Ensure.IsNotNull(item, "control");

			item_ref = new WeakReference(item);
			Key = key;
		}

		/// <summary>
		/// Without an explicit key, the item's Name is used, the same key a tooltip entry builds on
		/// with its "_ToolTip" suffix.
		/// </summary>
		public ToolStripItemEntry(ToolStripItem item)
			: this(item, item.Name) { }

		#endregion



		#region Properties

		public ToolStripItem? ToolStripItem
		{
			get { return item_ref.Target as ToolStripItem; }
		}

		#endregion



		#region IEntry implementation

		public String Key { [return: NotNull] get; private set; }

		public void Update(Result type, String? text)
		{
			if (item_ref.IsAlive && (type != Result.NotFound))
			{
				(item_ref.Target as ToolStripItem)!.Text = text;
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
