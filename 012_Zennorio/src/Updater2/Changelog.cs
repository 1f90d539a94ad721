/*
 * Downloads the release notes as CSV text and parses them into version, date and text entries.
 * ToText then lists the entries newer than a given version. TryDownloadFrom logs a failure and
 * returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zennorio.Updater2
{
    /// <summary>
    /// The release notes from the update server: a CSV file, one line per change,
    /// "version,date,text" (the text may be quoted and hold commas).
    /// </summary>
    internal class Changelog
    {
        private Changelog(List<(Version version, string date, string text)> entries)
        {
            Entries = entries;
        }

        public IReadOnlyList<(Version version, string date, string text)> Entries { get; }

        public static bool TryDownloadFrom(string metadataFileUrl, IUpdaterIntegration updaterIntegration, out Changelog result)
        {
            try
            {
                // Any exception is caught, whether it comes from the download or from parsing.
                result = Parse(LatestAppInstaller.DownloadString(metadataFileUrl));
                return true;
            }
            catch (Exception ex)
            {
                // With a null updaterIntegration the failure is not logged.
                updaterIntegration?.LogWarning("Failed to download changelog from " + metadataFileUrl, ex);
                result = null;
                return false;
            }
        }

        internal static Changelog Parse(string csv)
        {
            var entries = new List<(Version, string, string)>();
            using (var reader = new StringReader(csv))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Splitting into at most three parts keeps commas inside the text. For
                    // example, 2.1,d,"Faster, smaller" gives "2.1", "d" and "Faster, smaller" in
                    // quotes.
                    var parts = line.Split(new[] { ',' }, 3);
                    // the header line and blank lines have no version
                    if (parts.Length < 3 || !Version.TryParse(parts[0].Trim(), out var version))
                        continue;
                    string text = parts[2].Trim();
                    if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                        text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                    entries.Add((version, parts[1].Trim(), text));
                }
            }
            return new Changelog(entries);
        }

        /// <summary>The changes after <paramref name="currentVersion"/>, newest first, as text.</summary>
        public string ToText(Version currentVersion)
        {
            // A null currentVersion lists every entry. An equal version is left out, so for
            // current 2.0 and entries 1.9, 2.0 and 2.1, only 2.1 is listed.
            return string.Join(Environment.NewLine, Entries
                .Where(e => currentVersion == null || e.version > currentVersion)
                .OrderByDescending(e => e.version)
                .Select(e => e.version + " (" + e.date + "): " + e.text));
        }
    }
}
