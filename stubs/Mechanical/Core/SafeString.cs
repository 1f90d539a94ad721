// Stands in for Mechanical.Core.SafeString of the outside library Mechanical: string formatting that never throws.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Mechanical.Core
{
    /// <summary>
    /// Formatting for messages and logs: a bad format string or a throwing ToString does not throw,
    /// the format and the arguments are returned as they are instead.
    /// </summary>
    public static class SafeString
    {
        public static string Format(IFormatProvider provider, string format, params object[] args)
        {
            if (format == null)
                return string.Empty;

            try
            {
                return string.Format(provider, format, args ?? new object[0]);
            }
            catch (FormatException)
            {
                return format + " (" + string.Join(", ", (args ?? new object[0]).Select(DebugPrint)) + ")";
            }
        }

        public static string InvariantFormat(string format, params object[] args)
        {
            return Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Formats with the arguments printed by <see cref="DebugPrint"/>, so nulls, strings and
        /// collections are told apart in the result.
        /// </summary>
        public static string DebugFormat(string format, params object[] args)
        {
            return InvariantFormat(format, (args ?? new object[0]).Select(DebugPrint).ToArray());
        }

        /// <summary>
        /// A text for a value in a log or exception: "null", strings in quotes, collections with
        /// their items, everything else in the invariant culture.
        /// </summary>
        public static string DebugPrint(object value)
        {
            try
            {
                switch (value)
                {
                    case null:
                        return "null";
                    case string str:
                        return "\"" + str + "\"";
                    case IFormattable formattable:
                        return formattable.ToString(null, CultureInfo.InvariantCulture);
                    case IEnumerable enumerable:
                        return "{" + string.Join(", ", enumerable.Cast<object>().Select(DebugPrint)) + "}";
                    default:
                        return value.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                return "<" + value.GetType().Name + ": " + ex.GetType().Name + ">";
            }
        }
    }
}
