/*
 * Reads, edits and stores the process command line as a mutable list of strings. Lookups skip
 * index 0, which Environment.GetCommandLineArgs fills with the program path, and compare trimmed
 * arguments, ignoring case unless a comparison type is passed. The removal helpers build on
 * IndexOf. RemoveOptionValue and RemoveArgumentsHandledInMain strip an option together with the
 * value that follows it. TrySaveToFile stores the arguments one per line, and
 * TryLoadCommandLineArgs rebuilds a list with the entry assembly path in front, so a loaded list
 * has the same shape as the live one.
 */
namespace Zennorio.OldCommon {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Zennorio.ArborSonic3D.Utils.Validation;
	using Zennorio.Log;

	static class CmdLine {
		[SuppressMessage("ReSharper", "InconsistentNaming")]
		public static class Args {
			public const String WritableDir = "-writableDir";
			public const String UpdaterMetadataUrl = "-updaterMetadataUrl";
			/// <summary>
			/// Options that RemoveArgumentsHandledInMain strips from a list. For WritableDir, the
			/// value that follows is stripped as well.
			/// </summary>
			public static readonly IEnumerable<String> HandledInMain = new String[] {
				WritableDir
			};
		}

		public static List<String> ToList(String[] args) {
			List<String> result = new List<String>(args.Length);
			result.AddRange(args);
			return result;
		}

		public static List<String> ToList() {
			return ToList(Environment.GetCommandLineArgs());
		}

		public static int IndexOf(List<String> args, String sArg) {
			return IndexOf(args, sArg, StringComparison.InvariantCultureIgnoreCase);
		}

		public static int IndexOf(List<String> args, String sArg, StringComparison comparisonType) {
			Ensure.IsNotNullOrEmpty(args, nameof(args));
			Ensure.IsNotNullOrEmptyOrLengthy(sArg, nameof(sArg));

			// Starting at 1 skips the program path at index 0, so an option can never match it.
			for (int i = 1; i < args.Count; ++i) {
				if (String.Equals(args[i].Trim(), sArg, comparisonType)) {
					return i;
				}
			}

			return -1;
		}

		public static bool RemoveIfPresent(List<String> args, String sArg) {
			int n = IndexOf(args, sArg);
			if (n == -1)
				return false;
			args.RemoveAt(n);
			return true;
		}

		public static bool RemoveIfPresent(List<String> args, String sArg, StringComparison comparisonType) {
			int n = IndexOf(args, sArg, comparisonType);
			if (n == -1)
				return false;
			args.RemoveAt(n);
			return true;
		}

		public static bool RemoveIfPresent(List<String> args, String sArg, int iCnt) {
			int n = IndexOf(args, sArg);
			if (n == -1)
				return false;
			args.RemoveRange(n, iCnt);
			return true;
		}

		public static bool RemoveIfPresent(List<String> args, String sArg, StringComparison comparisonType, int iCnt) {
			int n = IndexOf(args, sArg, comparisonType);
			if (n == -1)
				return false;
			args.RemoveRange(n, iCnt);
			return true;
		}

		public static void RemoveArgumentsHandledInMain(List<String> args) {
			Ensure.IsNotNullOrEmpty(args, nameof(args));

			foreach (var option in Args.HandledInMain) {
				var i = IndexOf(args, option);
				if (i != -1) {
					args.RemoveAt(i);
					// Once the option is removed, its value has moved into slot i. For
					// ["app","-writableDir","C:\x","-v"], i is 1 and two removals leave
					// ["app","-v"]. The bound check leaves nothing more to remove when the option
					// came last.
					if (String.Equals(option, Args.WritableDir, StringComparison.Ordinal) && i < args.Count) {
						args.RemoveAt(i);
					}
				}
			}
		}

		public static string? RemoveOptionValue(List<String> args, String option) {
			var i = IndexOf(args, option, StringComparison.OrdinalIgnoreCase);
			if (i == -1) {
				return null;
			}

			args.RemoveAt(i);
			// i equal to Count means the option was the last argument, so there is no value to
			// return.
			if (i == args.Count) {
				return null;
			}

			var value = args[i];
			args.RemoveAt(i);
			return value;
		}

		public static bool HasCommandLineArgs() {
			// The first element is the program path, so more than one element means real arguments
			// were passed.
			return Environment.GetCommandLineArgs()?.Length > 1;
		}

		public static void TrySaveToFile(string filePath) {
			try {
				if (!HasCommandLineArgs()) {
					return;
				}

				var commandLineArgs = Environment
					.GetCommandLineArgs()
					.Skip(1)
					.ToArray();
				var commandLineString = String.Join(Environment.NewLine, commandLineArgs);
				File.WriteAllText(filePath, commandLineString);
			} catch (Exception ex) {
				FLog.Error("Failed to save command line parameters!", ex);
			}
		}

		public static bool TryLoadCommandLineArgs(string filePath, out List<string>? args, bool delete) {
			args = null;
			try {
				if (!File.Exists(filePath)) {
					return false;
				}

				var lines = File.ReadAllLines(filePath);
				args = new[] { Assembly.GetEntryAssembly()!.Location }
					.Concat(lines)
					.Where(str => !string.IsNullOrWhiteSpace(str))
					.ToList();
				return true;
			} catch (Exception ex) {
				FLog.Error("Failed to load command line parameters!", ex);
				return false;
			} finally {
				try {
					if (delete && File.Exists(filePath)) {
						File.Delete(filePath);
					}
				} catch {
					// Intentionally ignored.
				}
			}
		}
	}
}
