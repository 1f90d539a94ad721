/*
 * Forwards each non-null exception to the handler given at construction, letting only one handler
 * call run at a time. An atomic flag marks a report in progress, and an exception that arrives
 * meanwhile is logged as an error instead of being handled.
 */
namespace Zennorio.Common.Bootstrap {
	using System;
	using System.Threading;

	using Zennorio.Log;
	using Mechanical.Bootstrap;

	/// <summary>
	/// A simple exception sink that delegates exceptions to a handler supplied
	/// in constructor. This class doesn't guarantee the order of the items in
	/// multithreaded scenarios.
	/// </summary>
	internal class DelegateExceptionSink : IExceptionSink {
		private const int TRUE = 1;
		private const int FALSE = 0;

		private readonly Action<Exception> handler;
		private int isHandlingException = FALSE;

		public DelegateExceptionSink(Action<Exception> onException) {
			handler = onException ?? throw new ArgumentNullException(nameof(onException));
		}

		private void SetIsHandlingExceptions(bool newValue, out bool oldValue) {
			int realNewValue = newValue ? TRUE : FALSE;
			int realOldValue = !newValue ? TRUE : FALSE;

			// CompareExchange writes the new value only when the flag holds its opposite, and
			// returns the prior value. So trying to claim the flag while it is already set yields
			// oldValue true.
			int i = Interlocked.CompareExchange(ref isHandlingException, realNewValue, realOldValue);
			oldValue = (i == TRUE);
		}

		private void BeginExceptionHandling(Exception exception) {
			try {
				SetIsHandlingExceptions(true, out bool oldValue);

				if (oldValue) {
					FLog.Error("An error report is already being sent, a new report will NOT be created for this new one");
				} else {
					handler(exception);
				}
			} finally {
				SetIsHandlingExceptions(false, out bool _);
			}
		}

		public void Handle(Exception exception) {
			if (exception == null) {
				return;
			}

			this.BeginExceptionHandling(exception);
		}
	}
}
