/*
 * Writes looked-up text into a WinForms control's Text property. The control is held through a
 * weak reference, so a registered entry does not keep it from being garbage-collected. Update does
 * nothing once the control is gone or when the lookup reports NotFound. Without an explicit key,
 * the control's Name is used.
 */
#pragma warning disable CS1591
namespace Zennorio.OldCommon.Translation {
	using System;
	using System.Windows.Forms;
	using Zennorio.ArborSonic3D.Utils.Validation;


	/// <summary>
	/// Represents a translatable text for a <see cref="Control"/> instance.
	/// </summary>
	class ControlEntry : IEntry {
		private WeakReference control_ref = null;



		#region Constructor

		public ControlEntry(Control control, String key) {
			Ensure.IsNotNull(control, nameof(control));

			this.control_ref = new WeakReference(control);
			this.Key = key;
		}

		public ControlEntry(Control control)
			: this(control, control.Name) {
		}

		#endregion



		#region Properties

		public Control Control {
			get { return this.control_ref.Target as Control; }
		}

		#endregion



		#region IEntry implementation

		public String Key { get; private set; }

		public void Update(Result type, String text) {
			if (this.control_ref.IsAlive && (type != Result.NotFound)) {
				(this.control_ref.Target as Control).Text = text;
			}
		}

		#endregion
	}
}
#pragma warning restore CS1591
