/*
 * Raises ExceptionCaught for exceptions that WinForms reports on its UI thread. The static
 * Initialize must run first: it switches WinForms to catching unhandled exceptions, and the
 * constructor refuses to run until that has happened.
 */
namespace Zennorio.Common.Bootstrap {
	using System;
	using System.Threading;
	using System.Windows.Forms;

	using Mechanical.Bootstrap;

	using static Mechanical.Core.CoreExtensions;
	using static Mechanical.Conditions.ConditionsExtensions;

	/// <summary>WinForms dispatcher exception source.</summary>
	internal class WinFormsExceptionSource : IExceptionSource {
		private const int TRUE = 1;
		private const int FALSE = 0;

		private static int alreadyInitialized = FALSE;

		public static void Initialize() {
			// Only the first caller, which wins the exchange from FALSE to TRUE, changes the
			// unhandled exception mode; later calls do nothing.
			var oldValue = Interlocked.CompareExchange(ref alreadyInitialized, TRUE, FALSE);

			if (oldValue == FALSE) {
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			}
		}

		/// <summary>Initializes a new instance of the <see cref="WinFormsExceptionSource"/> class.</summary>
		public WinFormsExceptionSource() {
			if (alreadyInitialized == FALSE) {
				throw new InvalidOperationException("Please call Initialize() before creating an instance of this class!").StoreFileLine();
			}

			Application.ThreadException += this.OnThreadException;
		}

		private void OnThreadException(object sender, ThreadExceptionEventArgs e) {
			// Copied to a local so that an unsubscribe between the check and the call cannot leave
			// a null delegate.
			var handler = ExceptionCaught;
			if (handler.NotNullReference()) {
				handler(e.Exception);
			}
		}

		/// <summary>Occurs when an exception is caught in WinForms.</summary>
		public event Action<Exception> ExceptionCaught;
	}
}
