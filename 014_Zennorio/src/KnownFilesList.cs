/*
 * Keeps an in-memory list of MD5 hashes of file contents, so a file can be recognised by its exact
 * bytes whatever its name. File paths are turned into lowercase hex hashes and compared, trimmed
 * and case-insensitively, against the list. The list is read from and written to a text file with
 * one hash per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Security.Cryptography;

namespace Zennorio
{
    public class KnownFilesList
    {
        private readonly List<string> knownHashes = new List<string>();

        public KnownFilesList()
        {
        }

        /// <summary>
        /// Trimming and ignoring case lets hashes read from a hand-edited or uppercase list match
        /// computed ones; two nulls compare equal.
        /// </summary>
        private static bool HashEquals(string h1, string h2)
        {
            return String.Equals(h1?.Trim(), h2?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static string CalculateMD5(string filePath)
        {
            // Produces 32 lowercase hex digits: BitConverter gives the 16 hash bytes as
            // dash-separated pairs, and the dashes are removed. FileShare.Read lets other readers
            // keep the file open meanwhile.
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty).ToLowerInvariant();
        }

        public static string CreateHashFromFilePath(string filePath)
        {
            // A missing file yields null, which IsKnownHash never matches against stored hashes
            // and AddIfUnknownHash rejects as blank.
            if (!File.Exists(filePath))
                return null;

            return CalculateMD5(filePath);
        }

        public bool IsKnownHash(string hash)
        {
            return knownHashes.Any(kh => HashEquals(kh, hash));
        }

        public bool IsKnownFilePath(string filePath)
        {
            string hash = CreateHashFromFilePath(filePath);

            return IsKnownHash(hash);
        }

        public bool AddIfUnknownHash(string hash)
        {
            if (String.IsNullOrWhiteSpace(hash))
                return false;

            if (IsKnownHash(hash))
                return false;

            knownHashes.Add(hash?.Trim());

            return true;
        }

        public bool AddIfUnknownFilePath(string filePath)
        {
            string hash = CreateHashFromFilePath(filePath);

            return AddIfUnknownHash(hash);
        }

        public void Clear()
        {
            knownHashes.Clear();
        }

        public void SaveTo(string filePath)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
                foreach (string hash in knownHashes)
                    sw.WriteLine(hash.ToLowerInvariant());
        }

        public static KnownFilesList LoadFrom(string filePath)
        {
            KnownFilesList knownFiles = new KnownFilesList();

            if (File.Exists(filePath))
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                        knownFiles.AddIfUnknownHash(line);
                }

            return knownFiles;
        }
    }
}
