/*
 * Runs actions on the thread that owns a WinForms control, either synchronously through Invoke or
 * as a Task wrapped around BeginInvoke and EndInvoke. Once the control is disposed, it reports
 * being on the UI thread and silently skips actions, and InvokeAsync returns an already completed
 * task.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mechanical.Bootstrap;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Common.Bootstrap
{
	public sealed class WinFormsUIHandler : IUIThreadHandler
	{
		private readonly Control control;

		public WinFormsUIHandler(Control control)
		{
			Ensure.That(control).NotNull();

			this.control = control;
		}

		public Boolean IsOnUIThread()
		{
			if (control.IsDisposed)
				return true;

			return !control.InvokeRequired;
		}

		public void Invoke(Action action)
		{
			if (action.NullReference())
				throw new ArgumentNullException().StoreFileLine();

			if (control.IsDisposed)
				return;

			control.Invoke(action);
		}

		// the async method uses the APM's BeginInvoke
		public Task InvokeAsync(Action action)
		{
			if (action.NullReference())
				throw new ArgumentNullException().StoreFileLine();

			if (control.IsDisposed)
				return Task.FromResult<Object>(null);

			return Task.Factory.FromAsync(control.BeginInvoke(action), asyncResult => control.EndInvoke(asyncResult));
		}
	}
}
