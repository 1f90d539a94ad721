// Stand-in for Zennorio.Utils.CloudFilesApiHelper, the wrapper of the Windows Cloud Files API
// (cldapi.dll: OneDrive-style placeholder files), for systems without that API. Every existing
// file is reported as "not a cloud file" (no placeholder states), so nothing is ever hydrated.
using System;
using System.IO;
using static Vanara.PInvoke.CldApi;

namespace Zennorio.Utils
{
    public static class CloudFilesApiHelper
    {
        public enum HydrationCompletionOptions
        {
            Success,
            Cancelled,
            Incomplete,
            Error
        }

        public sealed class ProviderInfo
        {
            public string ProviderName { get; set; }

            public string ProviderVersion { get; set; }

            public uint ProviderStatus { get; set; }
        }

        /// <summary>
        /// A hydration request; without the API there is nothing to hydrate, so it completes at once.
        /// </summary>
        public sealed class AsyncFileHydrationCall : IDisposable
        {
            private AsyncFileHydrationCall()
            {
            }

            public static AsyncFileHydrationCall CreateFromFile(string filePath)
            {
                if (!File.Exists(filePath))
                    throw new FileNotFoundException("File not found.", filePath);
                return new AsyncFileHydrationCall();
            }

            public bool IsDisposed { get; private set; }

            public void BeginHydration()
            {
            }

            public bool CheckProgress(out uint bytesCompleted, out int hresult, out HydrationCompletionOptions result)
            {
                bytesCompleted = 0;
                hresult = 0;
                result = HydrationCompletionOptions.Success;
                return true;
            }

            public bool BeginCancel(out int hresult)
            {
                hresult = 0;
                return true;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }

        public static bool IsSupportedOS(out string osVersionInfo)
        {
            osVersionInfo = Environment.OSVersion.VersionString;
            return false;
        }

        /// <summary>
        /// Null for a file that cannot be found; else no placeholder states.
        /// </summary>
        public static void CheckFileStatus(string filePath, out CF_PLACEHOLDER_STATE? fileStatus)
        {
            fileStatus = File.Exists(filePath) ? CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_NO_STATES : (CF_PLACEHOLDER_STATE?)null;
        }

        public static bool IsInvalid(CF_PLACEHOLDER_STATE state) => state == CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_INVALID;

        public static bool IsPartial(CF_PLACEHOLDER_STATE state) => (state & CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PARTIAL) != 0;

        public static ProviderInfo GetProviderInfo(string filePath)
        {
            throw new PlatformNotSupportedException("No cloud files provider on this system.");
        }

        public static string ToErrorName(int hresult) => "0x" + hresult.ToString("X8");
    }
}
