/*
 * Assigns looked-up tooltip text to a control through a ToolTip component. Both are held through
 * typed weak references, so the entry does not keep either one from being garbage-collected. The
 * default key is the control's Name plus "_ToolTip", so a control named okButton gets
 * okButton_ToolTip.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;



	/// <summary>
	/// Represents an entry for a <see cref="Control"/> instance.
	/// </summary>
	class ToolTipEntry : IEntry {
		private readonly WeakReference<ToolTip> toolTipRef;
		private readonly WeakReference<Control> controlRef;



		#region Constructor

		public ToolTipEntry(ToolTip toolTip, Control control, String key) {
			if (toolTip == null) {
				throw new ArgumentNullException(nameof(toolTip));
			}
			if (control == null) {
				throw new ArgumentNullException(nameof(control));
			}

			this.toolTipRef = new WeakReference<ToolTip>(toolTip);
			this.controlRef = new WeakReference<Control>(control);
			this.Key = key;
		}

		public ToolTipEntry(ToolTip toolTip, Control control)
			: this(toolTip, control, control.Name + "_ToolTip") {
		}

		#endregion



		#region IEntry implementation

		public String Key { get; private set; }

		public void Update(Result type, String text) {
			// TryGetTarget returns a strong reference, so neither target can be collected between
			// this check and the SetToolTip call. Both must still exist for the text to be set.
			if (type != Result.NotFound && this.toolTipRef.TryGetTarget(out var toolTip) && this.controlRef.TryGetTarget(out var control)) {
				toolTip.SetToolTip(control, text);
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
