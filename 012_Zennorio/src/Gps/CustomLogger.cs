/*
 * Routes library log output into three static events instead of writing it anywhere. Setup makes
 * Adapter.Default the Common.Logging adapter, and every logger it hands out is the single Logger
 * instance. That Logger sorts each entry by the exception attached to it, or by its message text,
 * and raises WebExceptionCaught, XBlockedExceptionCaught or OtherExceptionCaught. Handlers run
 * synchronously on whichever thread wrote the log entry. Entries with no exception and no matching
 * text are dropped.
 */
using Zennorio.ArborSonic3D.Utils;
using Common.Logging;
using Common.Logging.Simple;
using System;
using System.Net;

namespace Zennorio.Gps
{
    /// <summary>
    /// Simple custom logger implementation to catch exceptions.
    /// </summary>
    internal static class CustomLogger
    {
        public static void Setup()
        {
            // Only entries logged after this call are routed, so subscribers should attach to the
            // events before tile loading starts.
            LogManager.Adapter = Adapter.Default;
        }
        public class Adapter : ILoggerFactoryAdapter
        {

            public static readonly Adapter Default = new Adapter();

            private Adapter()
            {
            }
            public ILog GetLogger(Type type)
            {
                // Type and key are ignored: all callers share one logger and therefore one routing
                // rule.
                return Logger.Default;
            }

            public ILog GetLogger(string key)
            {
                return Logger.Default;
            }
        }
        private class Logger : AbstractSimpleLogger
        {
            internal static readonly Logger Default = new Logger();

            /// <summary>
            /// LogLevel.All lets entries of every level reach WriteInternal, where they are sorted
            /// only by exception and message.
            /// </summary>
            private Logger()
                : base("LogName", LogLevel.All, true, false, false, "yyyy-MM-dd'T'HH:mm:ssK")
            {
            }

            protected override void WriteInternal(LogLevel level, object message, Exception exception)
            {
                string messageStr = ToString(message);

                // The checks are ordered, so an entry matching several cases raises only the first
                // event that matches; a WebException wins over a blocked-tile exception found in
                // the same chain.
                var webException = ExceptionHelper.FindFirst<WebException>(exception);
                if (webException != null)
                {
                    WebExceptionCaught?.Invoke(messageStr, exception);                  
                }
                else if (ExceptionHelper.FindFirst<HttpTileSource.XBlockedException>(exception) != null)
                {
                    XBlockedExceptionCaught?.Invoke(messageStr, exception);
                }
                else if (Contains(messageStr, "GetTileOnThread Exception"))
                {
                    WebExceptionCaught?.Invoke(messageStr, exception);
                }
                else if (exception != null)
                {
                    OtherExceptionCaught?.Invoke(messageStr, exception);
                }
            }

            private bool Contains(string message, string partToFind)
            {
                // A null message gives -1, so the result is false rather than an exception; the
                // match ignores case.
                return (message?.IndexOf(partToFind, StringComparison.OrdinalIgnoreCase) ?? -1) != -1;
            }

            private static string ToString(object obj)
            {
                // A null message stays null, which Contains then treats as no match.
                if (obj == null)
                {
                    return null;
                }
                
                string str = (obj as string);
                if (str != null)
                {
                    return str;
                }
                
                return obj.ToString();
            }
        }

        public static event Action<string, Exception> WebExceptionCaught;
        public static event Action<string, Exception> XBlockedExceptionCaught;
        public static event Action<string, Exception> OtherExceptionCaught;
    }
}
