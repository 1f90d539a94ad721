/*
 * Resolves a dot-separated path below a reportable by descending through list items one segment at
 * a time; ReportableDictionary.TryGetValue uses it for everything after the first key.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Validation;
using System.Globalization;

namespace Zennorio.Report.ObjectModel
{
    public static class ReportableHelper
    {
        public const char PathSeparator = '.';
        private static readonly char[] PathSplitCharacters = new[] { PathSeparator };

        /// <summary>
        /// Each segment is first tried as an invariant-culture integer index, then as a child ID;
        /// for example, "2.title" takes item 2, then the child with ID "title" inside it. Returns
        /// false at any non-list step, missing ID or out-of-range index.
        /// </summary>
        public static bool TryGetChild(IReportable parent, string pathToChild, out IReportable child)
        {
            Ensure.IsNotNull(parent, "parent");
            Ensure.IsNotNullOrEmpty(pathToChild, "pathToChild");

            // Empty segments are dropped, so "a..b" acts as "a.b", and a path made only of dots
            // returns the parent itself.
            string[] childIDs = pathToChild.Split(PathSplitCharacters, StringSplitOptions.RemoveEmptyEntries);
            foreach (string childID in childIDs)
            {
                switch (parent.Type)
                {
                    case ReportableType.Text:
                    case ReportableType.Header:
                    case ReportableType.Choice:
                    case ReportableType.Image:
                    {
                        child = null;
                        return false;
                    }
                    case ReportableType.List:
                    {
                        ListReportable list = (ListReportable)parent;

                        int index;
                        if (!int.TryParse(childID, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                        {
                            index = list.IndexOf(childID);
                        }

                        // Also rejects negative numbers such as "-1", and the -1 that IndexOf
                        // returns for an unknown ID.
                        if (0 > index || index >= list.Count)
                        {
                            child = null;
                            return false;
                        }
                        parent = list[index];
                        break;
                    }
                    case ReportableType.Table:
                    {
                        // A table on the path throws rather than returning false.
                        throw new NotImplementedException();
                    }
                    default: throw new NotImplementedException("Unrecognized reportable type!");
                }
            }

            child = parent;
            return true;
        }
    }
}
