/*
 * Describes one file type as a name plus a list of lower-cased extensions without dots. It can
 * test whether a file name carries one of those extensions. It also renders itself, or a
 * collection of such types, as a file dialog filter string of the form "Label (*.a;*.b)|*.a;*.b".
 * Entries with several parts are joined with "|". A first extension of "*" turns the type into a
 * match-anything wildcard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Model
{
    public class FileExtension
    {
        /// <summary>
        /// Wildcard type: "*" matches every name in MatchFileName and renders as "Any file
        /// (*.*)|*.*".
        /// </summary>
        public static FileExtension Any()
        {
            return new FileExtension("any", "*")
            {
                DisplayName = "Any file"
            };
        }

        public FileExtension(string name, string ext)
        {
            // The extension is given without a leading dot, since MatchFileName strips the dot
            // from file names before comparing.
            Ensure.IsNotNullOrEmptyOrHollow(ext, "ext");

            Name = name;
            // Stored lower-cased so that matching ignores case; "JPG" is kept as "jpg".
            extensions = new string[] { ext.ToLower() };
        }

        public FileExtension(string name, ICollection<string> extensions)
        {
            Ensure.IsNotEmpty(extensions, "extensions");

            Name = name;
            // Order is kept, so the first item of the collection becomes DefaultExtension.
            this.extensions = new string[extensions.Count];
            int i = 0;
            foreach (string s in extensions)
            {
                Ensure.IsNotNullOrEmptyOrHollow(s, "ext");
                this.extensions[i] = s.ToLower();
                ++i;
            }
        }

        /// <summary>
        /// Concatenates the extension lists of all parts in order, keeping duplicates; the first
        /// part's first extension becomes the default.
        /// </summary>
        public static FileExtension Combine(string name, IEnumerable<FileExtension> extensions)
        {
            var exts = new List<string>();
            foreach (var fe in extensions)
            {
                exts.AddRange(fe.Extensions);
            }

            return new FileExtension(name, exts);
        }

        public string Name { get; private set; }
        public string DisplayName { get; set; }

        public IList<string> Extensions
        {
            get { return extensions; }
        }

        /// <summary>
        /// Index 0 always exists because both constructors fill at least one slot.
        /// </summary>
        public string DefaultExtension
        {
            get { return extensions[0]; }
        }

        public bool MatchFileName(string file_name)
        {
            // The wildcard applies only when "*" is the first entry; a "*" stored later in the
            // list matches nothing.
            if (DefaultExtension == "*")
            {
                return true;
            }
            // GetExtension includes the dot, so "Photo.JPG" yields ".JPG", which becomes "jpg"
            // below and matches a stored "jpg".
            string file_ext = System.IO.Path.GetExtension(file_name);
            if (string.IsNullOrEmpty(file_ext))
            {
                return false;
            }
            foreach (var filter in Extensions)
            {
                if (file_ext.ToLower().Substring(1) == filter)
                {
                    return true;
                }
            }
            return false;
        }

        private void ToFilterString(StringBuilder sb)
        {
            // Label is DisplayName when set, else Name; the extension list is written twice, once
            // for display and once as the pattern.
            sb.Append(string.IsNullOrEmpty(DisplayName) ? Name : DisplayName).Append(" (");
            var first = true;
            foreach (var s in Extensions)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(";");
                }
                sb.Append("*.").Append(s);
            }
            sb.Append(")|");
            first = true;
            foreach (var s in Extensions)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(";");
                }
                sb.Append("*.").Append(s);
            }
        }

        public string ToFilterString()
        {
            // Shortcut for one extension; it produces the same text as the builder path.
            if (Extensions.Count == 1)
            {
                return $"{(string.IsNullOrEmpty(DisplayName) ? Name : DisplayName)} (*.{DefaultExtension})|*.{DefaultExtension}";
            }

            var sb = new StringBuilder();
            ToFilterString(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string for an empty collection; otherwise the parts are joined with
        /// "|", e.g. "A (*.a)|*.a|B (*.b)|*.b".
        /// </summary>
        public static string ToFilterString(ICollection<FileExtension> extensions)
        {
            if (extensions.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            var first = true;
            foreach (var fe in extensions)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append("|");
                }
                fe.ToFilterString(sb);
            }
            return sb.ToString();
        }

        private string[] extensions;
    }
}
