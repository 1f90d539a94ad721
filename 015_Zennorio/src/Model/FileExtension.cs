/*
 * Describes a named group of file extensions, stored lower-cased without the dot, for matching
 * file names and building file-dialog filter strings. The first stored extension is the default,
 * and a default of "*" makes every name match. The instance ToFilterString produces one "Label
 * (*.a;*.b)|*.a;*.b" entry, the static overload joins several entries with "|", and Combine merges
 * the extensions of several groups under one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Model
{
    public class FileExtension
    {
        public static FileExtension Any()
        {
            // Gives "Any file (*.*)|*.*" as its filter and matches every file name.
            return new FileExtension("any", "*") { DisplayName = "Any file" };
        }

        public FileExtension(string name, string ext)
        {
            Ensure.IsNotNullOrEmptyOrHollow(ext, "ext");
            Name = name;
            extensions = new[] { ext.ToLower() };
        }

        public FileExtension(string name, ICollection<string> extensions)
        {
            Ensure.IsNotEmpty(extensions, "extensions");
            Name = name;
            // Extensions keep the collection's enumeration order, so the first one enumerated
            // becomes DefaultExtension.
            this.extensions = new string[extensions.Count];
            int index = 0;
            foreach (var ext in extensions)
            {
                Ensure.IsNotNullOrEmptyOrHollow(ext, "ext");
                this.extensions[index] = ext.ToLower();
                index++;
            }
        }

        public static FileExtension Combine(string name, IEnumerable<FileExtension> extensions)
        {
            // Extensions are concatenated in order with duplicates kept, and the first group's
            // first extension becomes the default.
            List<string> all_extensions = new List<string>();
            foreach (FileExtension ext in extensions)
            {
                all_extensions.AddRange(ext.Extensions);
            }

            return new FileExtension(name, all_extensions);
        }

        public string Name { get; private set; }
        public string DisplayName { get; set; }
        private string[] extensions;
        public IList<string> Extensions
        {
            get { return extensions; }
        }
        public string DefaultExtension
        {
            get { return extensions[0]; }
        }

        public bool MatchFileName(string file_name)
        {
            if (DefaultExtension == "*")
            {
                return true;
            }
            else
            {
                foreach (string ext in Extensions)
                {
                    // GetExtension includes the dot: "Report.PDF" gives ".PDF", which becomes
                    // "pdf" to match the stored form. A name without an extension yields an empty
                    // string.
                    if (Path.GetExtension(file_name).ToLower().TrimStart('.') == ext)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Appends the label, the semicolon-joined patterns in parentheses, then "|" and the same
        /// patterns. No trailing "|" is written, so the static overload can put separators between
        /// entries.
        /// </summary>
        private void ToFilterString(StringBuilder sb)
        {
            sb.Append(string.IsNullOrEmpty(DisplayName) ? Name : DisplayName).Append(" (");
            bool is_first = true;
            foreach (string ext in Extensions)
            {
                if (is_first)
                {
                    is_first = false;
                }
                else
                {
                    sb.Append(";");
                }
                sb.Append("*.").Append(ext);
            }
            sb.Append(")|");
            is_first = true;
            foreach (string ext in Extensions)
            {
                if (is_first)
                {
                    is_first = false;
                }
                else
                {
                    sb.Append(";");
                }
                sb.Append("*.").Append(ext);
            }
        }

        public string ToFilterString()
        {
            if (Extensions.Count == 1)
            {
                // One extension builds the string directly: name "Text" with "txt" gives "Text
                // (*.txt)|*.txt". DisplayName is used instead of Name when it is set.
                return string.Format("{0} (*.{1})|*.{1}", string.IsNullOrEmpty(DisplayName) ? Name : DisplayName, DefaultExtension);
            }

            StringBuilder sb = new StringBuilder();
            ToFilterString(sb);
            return sb.ToString();
        }

        public static string ToFilterString(ICollection<FileExtension> extensions)
        {
            // An empty collection gives an empty string.
            if (extensions.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            bool is_first = true;
            foreach (var ext in extensions)
            {
                if (is_first)
                {
                    is_first = false;
                }
                else
                {
                    sb.Append("|");
                }
                ext.ToFilterString(sb);
            }
            return sb.ToString();
        }
    }
}
