/*
 * Helpers for reading and editing command-line arguments held as a list whose element 0 is the
 * program path, which every search skips. Options are found by trimmed, case-insensitive match and
 * removed alone, with a count, or together with their following value;
 * RemoveArgumentsHandledInMain strips the options listed in HandledInMain. The arguments after the
 * program path can also be written to a file, one per line, and read back later with the entry
 * assembly's path prepended, keeping the index-0 convention.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;
using System.Reflection;
using System.IO;

namespace Zennorio.OldCommon
{
    public static class CmdLine
    {
        public static class Args
        {
            public const string WritableDir = "-writableDir";
            public const string UpdaterMetadataUrl = "-updaterMetadataUrl";

            public static readonly IEnumerable<string> HandledInMain = new[]
            {
                WritableDir
            };
        }

        /// <summary>
        /// Copies into a new list so later removals leave the source array untouched.
        /// </summary>
        public static List<string> ToList(string[] args)
        {
            var cmdList = new List<string>(args.Length);

            cmdList.AddRange(args);

            return cmdList;
        }

        public static List<string> ToList()
        {
            return ToList(Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Returns index of the "sArg" if present or -1, by searching the "args"
        /// starting from the element at index 1!
        /// </summary>
        public static int IndexOf(List<string> args, string sArg)
        {
            return IndexOf(args, sArg, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns index of the "sArg" if present or -1, by searching the "args" starting from the element at index 1!
        /// </summary>
        public static int IndexOf(List<string> args, string sArg, StringComparison comparisonType)
        {
            // Index 0 is taken as the program path and never matched; only the list items are
            // trimmed, so sArg must be given without surrounding spaces.
            Ensure.IsNotNullOrEmpty(args, nameof(args));
            Ensure.IsNotNullOrEmptyOrLengthy(sArg, nameof(sArg));

            for (int index = 1; index < args.Count; ++index)
            {
                if (String.Equals(args[index].Trim(), sArg, comparisonType))
                {
                    return index;
                }
            }

            return -1;
        }

        public static bool RemoveIfPresent(List<string> args, string sArg)
        {
            int index = IndexOf(args, sArg);

            if (index == -1)
            {
                return false;
            }

            args.RemoveAt(index);

            return true;
        }

        public static bool RemoveIfPresent(List<string> args, string sArg, StringComparison comparisonType)
        {
            int index = IndexOf(args, sArg, comparisonType);

            if (index == -1)
            {
                return false;
            }

            args.RemoveAt(index);

            return true;
        }

        /// <summary>
        /// iCnt counts the option itself: with ["app.exe","-x","v"], an iCnt of 2 removes both "-x"
        /// and "v".
        /// </summary>
        public static bool RemoveIfPresent(List<string> args, string sArg, int iCnt)
        {
            int index = IndexOf(args, sArg);

            if (index == -1)
            {
                return false;
            }

            args.RemoveRange(index, iCnt);

            return true;
        }

        public static bool RemoveIfPresent(List<string> args, string sArg, StringComparison comparisonType, int iCnt)
        {
            int index = IndexOf(args, sArg, comparisonType);

            if (index == -1)
            {
                return false;
            }

            args.RemoveRange(index, iCnt);

            return true;
        }


        public static void RemoveArgumentsHandledInMain(List<string> args)
        {
            Ensure.IsNotNullOrEmpty(args, nameof(args));

            foreach (string option in CmdLine.Args.HandledInMain)
            {
                int index = IndexOf(args, option);

                if (index != -1)
                {
                    args.RemoveAt(index);

                    // After the option is removed its value has shifted into the same index, so
                    // this second RemoveAt takes the value.
                    if (String.Equals(option, CmdLine.Args.WritableDir, StringComparison.Ordinal))
                    {
                        args.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the "option" and its "value" from the "args" list and returns the value
        /// if option+value pair is present, else returns null!
        /// </summary>
        public static string RemoveOptionValue(List<string> args, string option)
        {
            // Unlike IndexOf(args, sArg), this matches ordinally ignoring case. Example:
            // ["app.exe","-writableDir","D:\data"] finds index 1; removing it leaves
            // ["app.exe","D:\data"], so the value is now at index 1 and is returned after being
            // removed too.
            int index = IndexOf(args, option, StringComparison.OrdinalIgnoreCase);

            if (index == -1)
                return null;

            args.RemoveAt(index);

            // The option was the last item, so there is no value; the option stays removed and
            // null is returned.
            if (index == args.Count)
                return null;

            string value = args[index];

            args.RemoveAt(index);

            return value;
        }


        /// <summary>
        /// Returns true if the command line has any parameter, except the program name!
        /// </summary>
        public static bool HasCommandLineArgs()
        {
            // Length 1 means only the program path is present; the null-conditional makes a null
            // array count as no arguments.
            return (Environment.GetCommandLineArgs()?.Length > 1);
        }

        /// <summary>
        /// Saves command line parameters (except the program name) to the given filepath!
        /// </summary>
        public static void TrySaveToFile(string filePath)
        {
            try
            {
                // With no arguments nothing is written, so any earlier file at filePath is left as
                // it was.
                if (!HasCommandLineArgs())
                    return;

                string[] args = Environment.GetCommandLineArgs().Skip(1).ToArray();
                string text = string.Join(Environment.NewLine, args);
                File.WriteAllText(filePath, text);
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to save command line parameters!", ex);
            }
        }

        /// <summary>
        /// If selected, deletes the file after reading it!
        /// If the file does not exist, returns false and sets the args parameter to null!
        /// </summary>
        public static bool TryLoadCommandLineArgs(string filePath, out List<string> args, bool delete)
        {
            // args stays null on every failure path, since it is assigned only after the whole
            // list has been built.
            args = null;

            try
            {
                if (!File.Exists(filePath))
                    return false;

                string[] lines = File.ReadAllLines(filePath);

                // The entry assembly path goes at index 0 so the loaded list matches
                // Environment.GetCommandLineArgs and IndexOf's skip of index 0. Blank lines are
                // dropped, so an empty saved argument does not survive the round trip.
                args = new[] { Assembly.GetEntryAssembly().Location }
                    .Concat(lines)
                    .Where(str => !String.IsNullOrWhiteSpace(str))
                    .ToList();
                
                return true;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to load command line parameters!", ex);
                return false;
            }
            finally
            {
                try
                {
                    // Runs whether loading succeeded or threw, so with delete set the file is read
                    // at most once; errors while deleting are ignored.
                    if (delete && File.Exists(filePath))
                        File.Delete(filePath);
                }
                catch
                {

                }
            }
        }
    }
}
