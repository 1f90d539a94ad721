using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Zennorio.Common.Bootstrap;
using Mechanical.Bootstrap;
using Mechanical.Common.Bootstrap;
using Mechanical.Conditions;
using Mechanical.Core;
using Mechanical.Events;
using Mechanical.MVVM;
using WinFormsForm = System.Windows.Forms.Form;

namespace Zennorio.Common
{
	public sealed class ZennorioApp : AppCore
	{
		#region Fields

		/// <summary>
		/// Guards both initialization flags. Each Initialize method checks its flag again inside
		/// the lock, so concurrent callers run the body once.
		/// </summary>
		private static readonly object InitializationSync = new object();
		private static bool safeModeInitialized = false;
		private static bool fullyInitialized = false;
		private static WindowOrFormEventsSubscriber windowOrFormSubscriber;

		#endregion // :: Fields

		#region Constructors

		private ZennorioApp()
		{
		}

		#endregion // :: Constructors

		#region Initialization

		/// <summary>
		/// Only one window or form can ever be linked. A second link throws
		/// InvalidOperationException because the subscriber is never cleared.
		/// </summary>
		private static void LinkWindowToEventQueue(Window window)
		{
			if (window.NullReference())
				throw new ArgumentNullException().StoreFileLine();
			if (windowOrFormSubscriber.NotNullReference())
				throw new InvalidOperationException().StoreFileLine();

			windowOrFormSubscriber = new WindowOrFormEventsSubscriber(window, null);
			EventQueue.Subscribe(windowOrFormSubscriber);
		}

		private static void LinkFormToEventQueue(WinFormsForm form)
		{
			if (form.NullReference())
				throw new ArgumentNullException().StoreFileLine();
			if (windowOrFormSubscriber.NotNullReference())
				throw new InvalidOperationException().StoreFileLine();

			windowOrFormSubscriber = new WindowOrFormEventsSubscriber(null, form);
			EventQueue.Subscribe(windowOrFormSubscriber);
		}

		/// <summary>
		/// Should be called as soon as a program entry point is reached.
		/// This method initializes the minimum (safe mode) functionality of this SDK.
		/// <para>
		/// This method can only be called once, any subsequent calls are ignored and false is returned.
		/// </para>
		/// </summary>
		/// <returns>True if initialization logic ran, otherwise false.</returns>
		public static bool InitializeSafeMode()
		{
			// Unlocked fast path. The flag is checked again under the lock because another thread
			// may be initializing right now.
			if (safeModeInitialized)
				return false;

			lock (InitializationSync)
			{
				if (!safeModeInitialized)
				{
					Register(new AppDomainExceptionSource());
					Register(new UnobservedTaskExceptionSource());
					// Debug sink for exceptions.
					var breakpointSink = new BreakpointExceptionSink();
					Register(breakpointSink, false);
					Register(breakpointSink, true);
					// Writes exceptions in the log.
					var logSink = new LogExceptionSink();
					Register(logSink, false);
					Register(logSink, true);

					// Set only after every registration, so a throwing Register leaves the flag
					// false and a later call runs the body again.
					safeModeInitialized = true;
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Should be called as soon as a <b>service</b> entry point is reached, and before any controller/view can be instantiated.
		/// This method initializes the full SDK functionality for a service and calls <see cref="InitializeSafeMode"/> if this wasn't done before.
		/// <para>
		/// This method can only be called once, any subsequent calls are ignored and false is returned.
		/// </para>
		/// </summary>
		/// <returns>True if initialization logic ran, otherwise false.</returns>
		public static bool InitializeService(string logDirectory = null, string logFilePrefix = "log")
		{
			// InitializeService, InitializeWindow and InitializeForm share this flag, so whichever
			// runs first wins and the other two return false.
			if (fullyInitialized)
				return false;

			// Safe mode always comes first. Its result is ignored because it returns false when
			// already done.
			InitializeSafeMode();
			lock (InitializationSync)
			{
				if (!fullyInitialized)
				{
					Register(new TaskSchedulerUIHandler(TaskScheduler.Default));

					fullyInitialized = true;
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Should be called as soon as a <b>Window</b> entry point is reached, and before any controller/view can be instantiated.
		/// This method initializes the full SDK functionality for a window and calls <see cref="InitializeSafeMode"/> if this wasn't done before.
		/// <para>
		/// This method can only be called once, any subsequent calls are ignored and false is returned.
		/// </para>
		/// </summary>
		/// <returns>True if initialization logic ran, otherwise false.</returns>
		public static bool InitializeWindow(System.Windows.Application app, Window window, string logDirectory = null, string logFilePrefix = "log")
		{
			if (fullyInitialized)
				return false;

			InitializeSafeMode();
			lock (InitializationSync)
			{
				if (!fullyInitialized)
				{
					Register(new DispatcherExceptionSource(app));
					Register(new DispatcherUIHandler(Dispatcher.CurrentDispatcher, DispatcherPriority.Normal));
					LinkWindowToEventQueue(window);

					fullyInitialized = true;
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Should be called as soon as a <b>Form</b> entry point is reached, and before any controller/view can be instantiated.
		/// This method initializes the full SDK functionality for a form and calls <see cref="InitializeSafeMode"/> if this wasn't done before.
		/// <para>
		/// This method can only be called once, any subsequent calls are ignored and false is returned.
		/// </para>
		/// </summary>
		/// <returns>True if initialization logic ran, otherwise false.</returns>
		public static bool InitializeForm(WinFormsForm form, string logDirectory = null, string logFilePrefix = "log")
		{
			if (fullyInitialized)
				return false;

			InitializeSafeMode();
			lock (InitializationSync)
			{
				if (!fullyInitialized)
				{
					Register(new WinFormsExceptionSource());
					Register(new WinFormsUIHandler(form));
					LinkFormToEventQueue(form);

					fullyInitialized = true;
					return true;
				}

				return false;
			}
		}

		#endregion // :: Initialization

		#region Private Types

		/// <summary>
		/// Turns the first close request into an orderly queue shutdown: the close is cancelled,
		/// shutdown begins, and the shutdown event then closes the window or form for real.
		/// </summary>
		private class WindowOrFormEventsSubscriber : IEventHandler<EventQueueShutDownEvent>
		{
			private readonly Window window;
			private readonly WinFormsForm form;
			private bool canWindowOrFormClose;

			internal WindowOrFormEventsSubscriber(Window wnd, WinFormsForm frm)
			{
				// Exactly one of wnd and frm must be non-null. Both null or both set throws
				// ArgumentException.
				if (wnd.NullReference() == frm.NullReference())
					throw new ArgumentException().Store(nameof(wnd), wnd).Store(nameof(frm), frm);

				window = wnd;
				form = frm;
				if (window.NotNullReference())
					window.Closing += OnWindowClosing;
				else
					form.FormClosing += OnFormClosing;
			}

			private void OnWindowClosing(object sender, CancelEventArgs e)
			{
				// Until the queue has shut down, every close attempt is cancelled and only
				// requests shutdown.
				if (!canWindowOrFormClose)
				{
					e.Cancel = true;
					AppCore.EventQueue.BeginShutdown();
				}
			}

			private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
			{
				if (!canWindowOrFormClose)
				{
					e.Cancel = true;
					AppCore.EventQueue.TryBeginShutdown();
				}
			}
			public Task Handle(EventQueueShutDownEvent evnt, IEventHandlerQueue queue)
			{
				// Set before closing so the Closing handler lets this close through instead of
				// cancelling it again.
				canWindowOrFormClose = true;
				UI.Invoke(() =>
					{
						if (window.NotNullReference())
							window.Close();
						else
							form.Close();
					});
				return null;
			}
		}

		#endregion // :: Private Types
	}
}
