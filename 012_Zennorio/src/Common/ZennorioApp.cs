namespace Zennorio.Common {
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Threading;

	using Zennorio.Common.Bootstrap;

	using Mechanical.Bootstrap;
	using Mechanical.Common.Bootstrap;
	using Mechanical.Core;
	using Mechanical.Events;

	using static Mechanical.Conditions.ConditionsExtensions;

	/// <summary>
	/// Main <see cref="AppCore"/> for a BrabeLor application.
	/// </summary>
	internal sealed class ZennorioApp : AppCore {
		private static readonly object InitializationSync = new object();
		private static bool safeModeInitialized = false;
		private static bool fullyInitialized = false;

		private static WindowOrFormEventsSubscriber windowOrFormSubscriber;

		private ZennorioApp() {
		}

		/// <summary>
		/// Only one window or form per process can be linked. A second link of either kind throws.
		/// </summary>
		private static void LinkWindowToEventQueue(Window window) {
			if (window.NullReference()) {
				throw new ArgumentNullException().StoreFileLine();
			}

			if (windowOrFormSubscriber.NotNullReference()) {
				throw new InvalidOperationException().StoreFileLine();
			}

			windowOrFormSubscriber = new WindowOrFormEventsSubscriber(window, null);

			// The event queue is in charge of closing a window/form if a closing event is received.
			// One of the OnWindowClosing()/OnFormClosing() methods will be called when the event queue
			// requests to close the window/form (ie. the event queue sends close message to main dispatcher).
			AppCore.EventQueue.Subscribe(windowOrFormSubscriber);
		}
		private static void LinkFormToEventQueue(System.Windows.Forms.Form form) {
			if (form.NullReference()) {
				throw new ArgumentNullException().StoreFileLine();
			}

			if (windowOrFormSubscriber.NotNullReference()) {
				throw new InvalidOperationException().StoreFileLine();
			}

			windowOrFormSubscriber = new WindowOrFormEventsSubscriber(null, form);

			// The event queue is in charge of closing a window/form if a closing event is received.
			// One of the OnWindowClosing()/OnFormClosing() methods will be called when the event queue
			// requests to close the window/form (ie. the event queue sends close message to main dispatcher).
			AppCore.EventQueue.Subscribe(windowOrFormSubscriber);
		}

		/// <summary>
		/// Double-checked: the unlocked read skips the lock after the first success, and the locked
		/// re-check stops two threads from both registering. Returns true only for the call that
		/// did the work.
		/// </summary>
		public static bool InitializeSafeMode() {
			if (safeModeInitialized) {
				return false;
			}

			lock (InitializationSync) {
				if (!safeModeInitialized) {
					// Exception sources
					Register(new AppDomainExceptionSource());
					Register(new UnobservedTaskExceptionSource());
					// Exception sinks
					var breakPointExceptionSink = new BreakpointExceptionSink();
					// Each sink is registered once for each value of the flag.
					Register(breakPointExceptionSink, false);
					Register(breakPointExceptionSink, true);

					var logExceptionSink = new LogExceptionSink();
					Register(logExceptionSink, false);
					Register(logExceptionSink, true);

					safeModeInitialized = true;
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// For runs without a UI: work goes to the default task scheduler instead of a UI thread.
		/// </summary>
		public static bool InitializeService(string logDirectory = null, string logFilePrefix = "log") {
			if (fullyInitialized) {
				return false;
			}

			// Safe mode comes first, so the exception sinks exist before anything below can fail.
			InitializeSafeMode();

			lock (InitializationSync) {
				if (!fullyInitialized) {
					Register(new TaskSchedulerUIHandler(TaskScheduler.Default));

					fullyInitialized = true;

					return true;
				}

				return false;
			}
		}

		public static bool InitializeWindow(System.Windows.Application app, Window window, string logDirectory = null, string logFilePrefix = "log") {
			if (fullyInitialized) {
				return false;
			}

			InitializeSafeMode();

			lock (InitializationSync) {
				if (!fullyInitialized) {
					Register(new DispatcherExceptionSource(app));

					// CurrentDispatcher belongs to the calling thread, so this must run on the
					// window's UI thread.
					var dispatcher = Dispatcher.CurrentDispatcher;
					Register(new DispatcherUIHandler(dispatcher, DispatcherPriority.Normal));
					LinkWindowToEventQueue(window);

					fullyInitialized = true;

					return true;
				}

				return false;
			}
		}

		public static bool InitializeForm(System.Windows.Forms.Form form, string logDirectory = null, string logFilePrefix = "log") {
			if (fullyInitialized) {
				return false;
			}

			InitializeSafeMode();

			lock (InitializationSync) {
				if (!fullyInitialized) {
					Register(new WinFormsExceptionSource());

					Register(new WinFormsUIHandler(form));
					LinkFormToEventQueue(form);

					fullyInitialized = true;

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// The window is held as an object and touched only in its own methods, so the form path
		/// never loads WPF (Mono has none).
		/// </summary>
		private class WindowOrFormEventsSubscriber : IEventHandler<EventQueueShutDownEvent> {
			private readonly object window;
			private readonly System.Windows.Forms.Form form;

			private bool canWindowOrFormClose;

			/// <summary>
			/// Exactly one of the window and the form must be given.
			/// </summary>
			internal WindowOrFormEventsSubscriber(object wnd, System.Windows.Forms.Form frm) {
				if (wnd.NullReference() == frm.NullReference()) {
					throw new ArgumentException().Store(nameof(wnd), wnd).Store(nameof(frm), frm);
				}

				this.window = wnd;
				this.form = frm;

				if (window.NotNullReference()) {
					this.SubscribeWindowClosing();
				} else {
					form.FormClosing += this.OnFormClosing;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SubscribeWindowClosing() {
				((Window)window).Closing += this.OnWindowClosing;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void CloseWindow() {
				((Window)window).Close();
			}

			/// <summary>
			/// The first close request is cancelled and turned into a queue shutdown. The window
			/// closes only once the shutdown event has arrived.
			/// </summary>
			private void OnWindowClosing(object sender, CancelEventArgs e) {
				if (!canWindowOrFormClose) {
					e.Cancel = true;
					AppCore.EventQueue.BeginShutdown();
				}
			}

			private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
				if (!canWindowOrFormClose) {
					e.Cancel = true;
					AppCore.EventQueue.TryBeginShutdown();
				}
			}

			public Task Handle(EventQueueShutDownEvent evnt, IEventHandlerQueue queue) {
				// Set before Close, so that the Closing handler it raises lets the close through
				// instead of cancelling it again.
				canWindowOrFormClose = true;
				// Close invokes OnWindowClosing() again, but this time the event is not canceled.
				Mechanical.MVVM.UI.Invoke(() => {
					if (window.NotNullReference()) {
						this.CloseWindow();
					} else {
						form.Close();
					}
				});
				return null;
			}
		}
	}
}
