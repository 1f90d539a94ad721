/*
 * Fallback editor for Content that only shows a centered italic label naming the content and its
 * type, or "No content" when none is set. It never edits: changes count as auto-applied, none are
 * ever pending, and apply and discard do nothing. Disposal raises Disposing once and then, on the
 * explicit Dispose path, releases the label.
 */
using Zennorio.ArborSonic3D.Utils;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zennorio.Content
{
	/// <exclude/>
	internal sealed class UnknownContentEditor : IDataEditor<Content>
	{
		#region Initialization

		public UnknownContentEditor() {
			label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Font = new Font(label.Font, FontStyle.Italic);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs on every Data assignment, so the label always matches the current content.
		/// </summary>
		private void Update() {
			if (content != null) {
				label.Text = "No editor for '" + content.Name + "' content (" + content.Type.ShortName + ").";
			} else {
				label.Text = "No content";
			}
		}

		#endregion

		#region Properties

		public Content Data {
			get { return content; }
			set {
				content = value;
				Update();
			}
		}

		public bool ReadOnly
		{
			get { return true; }
			// Any assignment throws, even an assignment of true.
			set { throw new NotSupportedException(); }
		}

		public bool ModifiesOriginalData { get { return false; } }

		public bool AutoApplyChanges { get {return true; } set { /*do nothing*/ } }

		public bool HasPendingChanges { get { return false; } }

		public void ApplyChanges() { /*do nothing*/ }

		public void DiscardChanges() { /*do nothing*/ }

		public Control Control { get { return label; } }

		object IEditor.Data {
			get { return Data; }
			// A null object maps to null, and any value that is not Content fails the cast with
			// InvalidCastException.
			set { Data = (value == null ? null : (Content)value); }
		}

		#endregion

		#region IDisposable

		/// <inheritdoc/>
		public event EventHandler DataChanged;

		/// <inheritdoc/>
		public event DisposingEventHandler Disposing;

		/// <inheritdoc/>
		public bool IsDisposed { get; private set; }

		/// <exclude/>~UnknownContentEditor() { Validation.Ensure.IsNotDisposed(this); Dispose(false); }

		/// <inheritdoc/>
		public void Dispose() {
			ArborSonic3D.Utils.Validation.Ensure.IsNotDisposed(this, "this");
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// IsDisposed makes repeat calls do nothing. The label is released only when disposing is
		/// true, not on the finalizer path.
		/// </summary>
		private void Dispose(bool disposing) {
			if (!IsDisposed) {
				if (Disposing != null) Disposing(this, new DisposingEventArgs(disposing));
				if (disposing) {
					label.Dispose();
					label = null;
				}
				IsDisposed = true;
			}
		}

		#endregion

		private Content content;
		private Label label;
	}
}
