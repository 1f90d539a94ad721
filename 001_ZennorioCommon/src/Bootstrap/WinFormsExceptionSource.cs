/*
 * Turns exceptions thrown on the WinForms UI thread into ExceptionCaught events. The static
 * Initialize switches Application to catch-exception mode at most once, and it must run before any
 * instance is created, since each instance subscribes to Application.ThreadException.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Mechanical.Bootstrap;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Common.Bootstrap
{
	public class WinFormsExceptionSource : IExceptionSource
	{
		private const int TRUE = 1;
		private const int FALSE = 0;

		private static int alreadyInitialized = FALSE;

		public static void Initialize()
		{
			if (Interlocked.CompareExchange(ref alreadyInitialized, TRUE, FALSE) == FALSE)
			{
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			}
		}

		public WinFormsExceptionSource()
		{
			if (alreadyInitialized == FALSE)
				throw new InvalidOperationException("Please call Initialize() before creating an instance of this class!").StoreFileLine();

			Application.ThreadException += OnThreadException;
		}

		private void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// Copying the delegate first means a subscriber removed between the check and the call
			// cannot cause a call on null.
			var handler = ExceptionCaught;
			if (handler.NotNullReference())
				handler(e.Exception);
		}

		public event Action<Exception> ExceptionCaught;
	}
}
