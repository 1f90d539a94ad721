/*
 * Normalises command-line switch names passed between cooperating processes. The constants name
 * the switches, CleanUp strips a leading prefix, and Equals compares what remains, ignoring case.
 */
using System;

namespace Zennorio.Report.InterProcess
{
    public static class ProcessArgument
    {
        public const string Template = "template";
        public const string Reportables = "reportables";
        public const string Report = "report";
        public const string Results = "results";
        public const string Culture = "culture";
        public const string MeasurementSystem = "units";

        /// <summary>
        /// Strips "--" first, otherwise one leading '-' or '/'; so "---x" becomes "-x" and "/x"
        /// becomes "x".
        /// </summary>
        private static string CleanUp(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            if (str.StartsWith("--", StringComparison.Ordinal))
            {
                return str.Substring(2);
            }

            if (str[0] == '-' || str[0] == '/')
            {
                return str.Substring(1);
            }

            return str;
        }

        public static bool Equals(string a, string b)
        {
            a = CleanUp(a);
            b = CleanUp(b);

            // An argument that is empty after stripping, such as "--", never matches anything, not
            // even itself.
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return false;
            }

            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
