/*
 * Passes each non-null exception to a delegate supplied by the caller, letting only one report run
 * at a time. An exception that arrives while the delegate is still running, from another thread or
 * from within the delegate, is logged as an error and dropped.
 */
using System;
using System.Threading;
using Zennorio.Log;
using Mechanical.Bootstrap;

namespace Zennorio.Common.Bootstrap
{
	public class DelegateExceptionSink : IExceptionSink
	{
		private const int TRUE = 1;
		private const int FALSE = 0;

		private readonly Action<Exception> handler;

		private int isHandlingException;

		public DelegateExceptionSink(Action<Exception> onException)
		{
			handler = onException ?? throw new ArgumentNullException(nameof(onException));
		}

		private void SetIsHandlingExceptions(Boolean newValue, out Boolean oldValue)
		{
			var newField = newValue ? TRUE : FALSE;
			var oldField = !newValue ? TRUE : FALSE;
			// Swaps only when the flag holds the opposite value and returns the earlier value, so
			// setting true while already true changes nothing and reports true.
			var oldFieldValue = Interlocked.CompareExchange(ref isHandlingException, newField, oldField);
			oldValue = oldFieldValue == TRUE ? true : false;
		}

		private void BeginExceptionHandling(Exception exception)
		{
			SetIsHandlingExceptions(true, out var oldValue);
			if (oldValue)
			{
				FLog.Error("An error report is already being sent, a new report will NOT be created for this new one");
				return;
			}

			try
			{
				// Proceed if a report is not being sent yet.
				handler(exception);
			}
			finally
			{
				SetIsHandlingExceptions(false, out var tmp);
			}
		}

		public void Handle(Exception exception)
		{
			if (exception == null)
				return;

			BeginExceptionHandling(exception);
		}
	}
}
