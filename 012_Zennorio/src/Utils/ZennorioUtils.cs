using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;

namespace Zennorio.Utils
{
    /// <summary>
    /// An error that was caught and dealt with, reported to whoever listens to
    /// <see cref="ZennorioUtils.SilentErrorLog"/>.
    /// </summary>
    public sealed class SilentError
    {
        public SilentError(string message, Exception exception, string filePath, string memberName, int line)
        {
            Message = message;
            Exception = exception;
            FilePath = filePath;
            MemberName = memberName;
            Line = line;
        }

        public string Message { get; }

        public Exception Exception { get; }

        public string FilePath { get; }

        public string MemberName { get; }

        public int Line { get; }

        /// <summary>
        /// The reporting member with the name of its source file, e.g. "WinFormsUtils.FindMainForm".
        /// </summary>
        public string Member => Path.GetFileNameWithoutExtension(FilePath ?? "") + "." + MemberName;
    }

    public static class ZennorioUtils
    {
        /// <summary>
        /// Receives the errors that the code catches and does not show.
        /// </summary>
        public static event Action<SilentError> SilentErrorLog;

        /// <summary>
        /// Caller info is filled in by the compiler at the call site. A throwing listener is
        /// ignored, since this runs on error paths.
        /// </summary>
        public static void RaiseSilentErrorLog(string message, Exception exception = null, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            try
            {
                SilentErrorLog?.Invoke(new SilentError(message, exception, file, member, line));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Searches the exception, its inner exceptions and those of aggregate exceptions, depth
        /// first; null when none is a T.
        /// </summary>
        public static T FindFirstException<T>(Exception exception) where T : Exception
        {
            if (exception == null)
                return null;
            if (exception is T found)
                return found;
            if (exception is AggregateException aggregate)
            {
                foreach (Exception inner in aggregate.InnerExceptions)
                {
                    T innerFound = FindFirstException<T>(inner);
                    if (innerFound != null)
                        return innerFound;
                }
                return null;
            }
            return FindFirstException<T>(exception.InnerException);
        }

        /// <summary>
        /// Windows 7 offers only SSL 3 and TLS 1.0 to .NET by default; this adds TLS 1.1 and 1.2.
        /// Other systems are left as they are.
        /// </summary>
        public static bool TryApplyWin7TlsFix(out Exception exception)
        {
            exception = null;
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT || os.Version.Major != 6 || os.Version.Minor != 1)
                return true;
            try
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Windows 11 lists only common Bluetooth devices unless discovery is set to "Advanced".
        /// Nothing to do on other systems.
        /// </summary>
        public static bool TrySetWin11BluetoothDiscoveryModeToAdvanced(out Exception exception)
        {
            exception = null;
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT || os.Version.Major < 10 || os.Version.Build < 22000)
                return true;
            // The setting's place in the registry is not known to this code.
            exception = new NotSupportedException("Setting the Bluetooth discovery mode is not supported.");
            return false;
        }
    }
}
