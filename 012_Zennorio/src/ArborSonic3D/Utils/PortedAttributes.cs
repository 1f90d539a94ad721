using System;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// Source languages that ported code is named after.
    /// </summary>
    public static class LanguageNames
    {
        public const string CPlusPlusCli = "C++/CLI";
    }

    /// <summary>
    /// Marks code that was ported from another source and changed on the way.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class PortedWithModificationsAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the language, project and file that a changed port was taken from.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class PortedFromModifiedAttribute : Attribute
    {
        public PortedFromModifiedAttribute(string language, string project, string file)
        {
            Language = language;
            Project = project;
            File = file;
        }

        public string Language { get; }

        public string Project { get; }

        public string File { get; }
    }

    /// <summary>
    /// String.Format with the current or with the invariant culture.
    /// </summary>
    public static class StringHelper
    {
        public static string FormatCurrent(string format, params object[] args)
            => string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args);

        public static string FormatInvariant(string format, params object[] args)
            => string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
    }
}
