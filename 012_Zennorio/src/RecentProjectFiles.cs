/*
 * Keeps a list of recently opened project paths in the application settings, under a fixed key.
 * Reading and writing both pass through GetFullPathsOfExistingFiles, which makes paths absolute,
 * drops files that no longer exist and case-insensitive duplicates, and keeps at most ten. Append
 * puts the new path in front of the stored list and rewrites the whole list, so the newest path
 * comes first and an older copy of it is filtered out.
 */
using System;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio
{
    static class RecentProjectFiles
    {
        const int MaxRecentProjectFileCount = 10;
        const string SettingKey_RecentProjectFiles = "RecentProjectFiles";

        /// <summary>
        /// Returns an empty array when the settings, their root or the key are missing; entries
        /// that are null or not strings are skipped rather than failing the read.
        /// </summary>
        internal static string[] ReadFromSettings() {
            var appSettings = Program.AppSettings;
            var root = appSettings?.Root;
            if (root == null)
                return System.Array.Empty<string>();

            if (!root.ContainsKey(SettingKey_RecentProjectFiles))
                return System.Array.Empty<string>();

            var settingArray = root.GetArrayOfValues(SettingKey_RecentProjectFiles);
            var paths = settingArray
                .ToArray
                .Where(x => x != null && x.ValueType == SettingValueType.String)
                .Select(settingValue => settingValue.ReadString())
                .ToArray();

            return GetFullPathsOfExistingFiles(paths);
        }

        internal static void WriteToSettings(string[] filePaths, bool flush) {
            var pathsOfExistingFiles = GetFullPathsOfExistingFiles(filePaths);

            var appSettings = Program.AppSettings;
            // Creates the array under the key if it is absent; nothing is written when the
            // settings or their root are null.
            var settingArray = appSettings?.Root?.GetOrSetArrayOfValues(SettingKey_RecentProjectFiles);
            if (settingArray == null)
                return;

            // Clearing first makes the write replace the stored list instead of extending it.
            settingArray.Clear();
            foreach (var path in pathsOfExistingFiles) {
                var settingValue = settingArray.AddToBack();
                settingValue.Write(path);
            }

            if (flush)
                appSettings?.FlushToFile();
        }

        internal static void Append(string path, bool flush) {
            var existing = ReadFromSettings();
            // Example: stored [B, A] with A appended gives [A, B, A], which the filter reduces to
            // [A, B].
            var next = (new[] { path }).Concat(existing).ToArray();
            WriteToSettings(next, flush);
        }

        /// <summary>
        /// Order is kept, and Distinct keeps the first occurrence. Take runs after the existence
        /// check, so up to ten existing files survive even when earlier entries are missing.
        /// </summary>
        static string[] GetFullPathsOfExistingFiles(string[] filePaths) {
            if (filePaths == null || filePaths.Length == 0)
                return System.Array.Empty<string>();

            return filePaths
                .Where(path => !string.IsNullOrEmpty(path))
                .Select(path => System.IO.Path.GetFullPath(path))
                .Where(path => System.IO.File.Exists(path))
                .Distinct(System.StringComparer.OrdinalIgnoreCase)
                .Take(MaxRecentProjectFileCount)
                .ToArray();
        }
    }
}
