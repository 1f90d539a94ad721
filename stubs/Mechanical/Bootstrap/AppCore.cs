// Stands in for Mechanical.Bootstrap.AppCore of the outside library Mechanical: the process-wide
// exception routing, the UI thread handler and the event queue.
using System;
using System.Collections.Generic;
using Mechanical.Events;

namespace Mechanical.Bootstrap
{
    /// <summary>
    /// Exception sources report to <see cref="HandleException"/>, which hands the exception to
    /// every regular sink. If a regular sink throws, its exception goes to the fallback sinks.
    /// </summary>
    public abstract class AppCore
    {
        private static readonly object SyncLock = new object();
        private static readonly List<IExceptionSink> RegularSinks = new List<IExceptionSink>();
        private static readonly List<IExceptionSink> FallbackSinks = new List<IExceptionSink>();
        private static readonly EventQueue Queue = new EventQueue();
        private static IUIThreadHandler uiThreadHandler;

        protected AppCore()
        {
        }

        /// <summary>
        /// The application's event queue.
        /// </summary>
        public static IEventHandlerQueue EventQueue => Queue;

        /// <summary>
        /// The UI thread handler last registered, or null.
        /// </summary>
        internal static IUIThreadHandler UIThreadHandler
        {
            get
            {
                lock (SyncLock)
                    return uiThreadHandler;
            }
        }

        public static void Register(IExceptionSource source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            source.ExceptionCaught += HandleException;
        }

        /// <param name="isFallback">False: the sink gets every exception handled. True: the sink gets
        /// the exceptions that regular sinks throw while handling one.</param>
        public static void Register(IExceptionSink sink, bool isFallback)
        {
            if (sink == null)
                throw new ArgumentNullException(nameof(sink));

            lock (SyncLock)
                (isFallback ? FallbackSinks : RegularSinks).Add(sink);
        }

        public static void Register(IUIThreadHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            lock (SyncLock)
                uiThreadHandler = handler;
        }

        public static void HandleException(Exception exception)
        {
            if (exception == null)
                return;

            IExceptionSink[] regularSinks, fallbackSinks;
            lock (SyncLock)
            {
                regularSinks = RegularSinks.ToArray();
                fallbackSinks = FallbackSinks.ToArray();
            }

            foreach (var sink in regularSinks)
            {
                try
                {
                    sink.Handle(exception);
                }
                catch (Exception sinkException)
                {
                    foreach (var fallbackSink in fallbackSinks)
                    {
                        try
                        {
                            fallbackSink.Handle(sinkException);
                        }
                        catch
                        {
                            // nothing is left to report a failing fallback sink to
                        }
                    }
                }
            }
        }
    }
}
