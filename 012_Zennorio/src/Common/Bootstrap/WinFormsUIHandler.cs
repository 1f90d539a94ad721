namespace Zennorio.Common.Bootstrap {
	using System;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	using Mechanical.Bootstrap;
	using Mechanical.Conditions;

	using static Mechanical.Core.CoreExtensions;
	using static Mechanical.Conditions.ConditionsExtensions;

	internal sealed class WinFormsUIHandler : IUIThreadHandler {
		private readonly Control control;

		public WinFormsUIHandler(Control control) {
			Ensure.That(control).NotNull();

			this.control = control;
		}

		public bool IsOnUIThread() {
			if (control.IsDisposed) {
				// We're not *sure*, but that means there no UI any more,
				// so making callbacks won't do anything anyway, so let's
				// say it's always 'true'
				return true;
			} else {
				return !control.InvokeRequired;
			}
		}

		public void Invoke(Action action) {
			if (action.NullReference()) {
				throw new ArgumentNullException().StoreFileLine();
			}

			// Some threads try this when there's no window anyway
			if (control.IsDisposed) {
				return;
			}

			// Blocks until the UI thread has run the action.
			control.Invoke(action);
		}

		public Task InvokeAsync(Action action) {
			if (action.NullReference()) {
				throw new ArgumentNullException().StoreFileLine();
			}

			// Once the control is disposed, the action never runs and the returned task is already
			// complete.
			if (control.IsDisposed) {
				return Task.FromResult<object>(null);
			} else {
				// The task completes when EndInvoke returns for the marshalled call.
				return Task.Factory.FromAsync(
					control.BeginInvoke(action),
					(asyncResult) => {
						return control.EndInvoke(asyncResult);
					});
			}
		}
	}
}
