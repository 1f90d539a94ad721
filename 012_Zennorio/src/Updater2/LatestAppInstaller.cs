/*
 * Fetches and parses the update server's metadata, which names the latest installer, its MD5 and
 * the installed versions to downgrade from. DownloadLatestInfo picks the override URL or the given
 * one and fetches the text with DownloadString, which has 15-second timeouts. Parse turns the root
 * element's attributes into an instance. Any failure on that path yields null with a logged
 * warning. OfferDowngrade matches the installed version against the parsed list, CalculateMD5
 * serves the installer check, and MetadataFileUrl builds the default URL with client details as a
 * query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Zennorio.Updater2
{
    /// <summary>
    /// The newest installer as the update server describes it, in a metadata file like
    /// &lt;latest version="5.4.1" url="…/setup.exe" md5="…" downgradeFrom="5.4.2;5.4.3" /&gt;.
    /// downgradeFrom lists the installed versions for which an older online version is offered.
    /// </summary>
    internal class LatestAppInstaller
    {
        /// <summary>
        /// Parse always supplies an array, which is empty when the attribute is absent.
        /// </summary>
        private readonly Version[] downgradeFrom;

        private LatestAppInstaller(Version version, string installerUrl, string installerMD5, Version[] downgradeFrom)
        {
            Version = version;
            InstallerUrl = installerUrl;
            InstallerMD5 = installerMD5;
            this.downgradeFrom = downgradeFrom;
        }

        public Version Version { get; }
        public string InstallerUrl { get; }
        public string InstallerMD5 { get; }

        public bool OfferDowngrade(Version currentVersion)
        {
            return currentVersion != null && downgradeFrom.Contains(currentVersion);
        }

        /// <summary>
        /// Returns null when the metadata can't be had or read (offline, no server); the reason is
        /// logged as a warning. A non-empty <paramref name="overrideMetadataUrl"/> replaces
        /// <paramref name="metadataFileUrl"/>.
        /// </summary>
        public static LatestAppInstaller DownloadLatestInfo(string metadataFileUrl, Dictionary<string, string> clientInfo, IUpdaterIntegration updaterIntegration, string writableDir, string overrideMetadataUrl)
        {
            string url = string.IsNullOrEmpty(overrideMetadataUrl) ? metadataFileUrl : overrideMetadataUrl;
            try
            {
                string text = DownloadString(url);
                // Network, timeout, XML and version-format errors all land in the catch below.
                return Parse(text);
            }
            catch (Exception ex)
            {
                updaterIntegration?.LogWarning("Failed to download update information from " + url, ex);
                return null;
            }
        }

        internal static LatestAppInstaller Parse(string metadataText)
        {
            var root = XDocument.Parse(metadataText).Root;
            // Only the local name is compared, so a namespace on the root element is accepted.
            if (root == null || root.Name.LocalName != "latest")
                throw new FormatException("Invalid update metadata!");

            // A missing attribute makes Version.Parse throw, as does a single-part value like "5",
            // since it needs two to four parts.
            var version = Version.Parse((string)root.Attribute("version"));
            // "5.4.2; 5.4.3," splits into "5.4.2", " 5.4.3" and a dropped empty entry, then trims
            // to two versions. One malformed entry fails the whole parse.
            var downgradeFrom = ((string)root.Attribute("downgradeFrom") ?? string.Empty)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => Version.Parse(v.Trim()))
                .ToArray();
            // url and md5 are null when their attributes are missing. The dialog skips the MD5
            // check for a null md5, but a null url fails when it builds a Uri.
            return new LatestAppInstaller(version, (string)root.Attribute("url"), (string)root.Attribute("md5"), downgradeFrom);
        }

        internal static string DownloadString(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Timeout bounds GetResponse and ReadWriteTimeout bounds reading the body, each 15
            // seconds.
            request.Timeout = 15000;
            request.ReadWriteTimeout = 15000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>Lower-case hex MD5 of a file.</summary>
        public static string CalculateMD5(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }

        public static class MetadataFileUrl
        {
            /// <summary>The update server's metadata file when no setting or option names another.</summary>
            private const string ArborSonic3DBaseUrl = "https://updates.example/arborsonic3d/latest.xml";

            public static Dictionary<string, string> GetClientInfoDict(Version appVersion, string writableDir)
            {
                // A null version becomes an empty string, and x64 is lowered from "True" to "true"
                // or "false".
                return new Dictionary<string, string>
                {
                    { "version", appVersion?.ToString() ?? string.Empty },
                    { "os", Environment.OSVersion.VersionString },
                    { "x64", Environment.Is64BitOperatingSystem.ToString().ToLowerInvariant() },
                };
            }

            public static string GetArborSonic3D(Dictionary<string, string> clientInfo)
            {
                // Keys and values are percent-encoded, so an OS string with spaces is sent with
                // %20, e.g. "?version=5.4.1&os=Microsoft%20Windows%20NT...&x64=true".
                return ArborSonic3DBaseUrl + "?" + string.Join("&", clientInfo.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
        }
    }
}
