/*
 * Writes looked-up text into a FileDialog's Title and holds the dialog weakly, so registering the
 * entry does not keep it alive. Update skips the write when the lookup result is NotFound or the
 * dialog has been collected. There is no name-based default key, so every caller supplies one.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	class DialogTitleEntry : IEntry
	{
		private WeakReference item_ref = null;



		#region Constructor
		public DialogTitleEntry(FileDialog item, String key)
		{
			Ensure.IsNotNull(item, nameof(item));

			item_ref = new WeakReference(item);
			Key = key;
		}
		#endregion


		#region Properties
		public FileDialog? Dialog {
			get { return item_ref.Target as FileDialog; }
		}
		#endregion


		#region IEntry implementation
		public String Key { [return: NotNull] get; private set; }

		public void Update(Result type, String? text)
		{
			if (item_ref.IsAlive && (type != Result.NotFound) )
			{
				Dialog!.Title = text;
			}
		}
		#endregion
	}
}
#pragma warning restore CS1591
