/*
 * Turns a rooted path of MAX_PATH characters or more into the \\?\ extended form, and strips that
 * form again; null, blank, unrooted and shorter paths pass through without the prefix.
 */
using System;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO
{
    internal static class LongPath
    {
        const int MAX_PATH = 248;

        const string Prefix = @"\\?\";

        public static string FromFullPath(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                return fullPath;
            string trimmedPath = fullPath.Trim();
            if (trimmedPath.StartsWith(Prefix, StringComparison.Ordinal))
                return trimmedPath;
            // The untrimmed input is returned here, so surrounding spaces stay on unrooted paths.
            if (!Path.IsPathRooted(trimmedPath))
                return fullPath;  // not a rooted path: returned unchanged
            // A UNC path loses one leading backslash before the prefix: \\server\share becomes
            // \\?\UNC\server\share.
            if (trimmedPath.Length >= MAX_PATH)
                return trimmedPath.StartsWith(@"\\", StringComparison.Ordinal)
                    ? Prefix + "UNC" + trimmedPath.Substring(1)
                    : Prefix + trimmedPath;
            return trimmedPath;
        }

        public static string RemovePrefix(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string trimmedPath = path.TrimStart();
            // Input without the prefix comes back as given, leading spaces included.
            if (!trimmedPath.StartsWith(Prefix, StringComparison.Ordinal))
                return path;
            return trimmedPath.Substring(Prefix.Length);
        }
    }
}
