/*
 * Builds an error report as one zip. Callers fill Info and add entries, each either a file on disk
 * or in-memory text under a unique zip path. WriteTo then copies every entry into the archive and
 * writes the generated info.txt last. Both the entry list and Info's lists are locked, so items
 * can be added from several threads. A failed attachment is recorded in Info rather than thrown,
 * and it therefore shows up in info.txt. Print renders an exception recursively with indentation,
 * for the main exception and for those recorded errors alike.
 */
namespace Zennorio.ErrorReport {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Collects the report text (<see cref="Info"/>) and the files to attach; <see cref="WriteTo"/>
	/// writes both into one zip: "info.txt" at the root, the files under their zip paths.
	/// </summary>
	public class ErrorReportBuilder {
		/// <summary>
		/// Add refuses this path, compared without case, so an added entry can never clash with the
		/// generated text.
		/// </summary>
		internal const string InfoFileName = "info.txt";

		/// <summary>
		/// filePath is null exactly for text entries, and WriteTo uses that to choose the source.
		/// When alreadyCompressed is true, the data is stored with no compression.
		/// </summary>
		private readonly List<(string zipPath, string filePath, string text, bool alreadyCompressed)> entries = new List<(string, string, string, bool)>();

		public ErrorReportBuilder(string appName, Version appVersion, string platform, string appDataDirPath, bool preferAnonymity = false) {
			if (string.IsNullOrWhiteSpace(appName)) throw new ArgumentException("Invalid application name!", nameof(appName));

			// A null version becomes new Version(), which prints as "0.0".
			Info = new InfoBuilder(appName, appVersion ?? new Version(), platform, appDataDirPath, preferAnonymity);
		}

		public InfoBuilder Info { get; }

		/// <summary>
		/// ErrorReportDirectory puts this name into the saved report's file name.
		/// </summary>
		internal string AppName => Info.AppName;

		/// <summary>
		/// The exception with its type, message, data, stack trace (in the enhanced form when
		/// <see cref="InfoBuilder.DemystifyStackTraceCallback"/> is set) and inner exceptions.
		/// </summary>
		public static string Print(Exception ex) {
			// A null exception yields empty text, so callers can append the result without
			// checking.
			if (ex == null) return string.Empty;

			var sb = new StringBuilder();
			Print(ex, sb, 0);
			return sb.ToString();
		}

		private static void Print(Exception ex, StringBuilder sb, int depth) {
			// Each nesting level adds two spaces. At depth 2 the header gets four spaces, and its
			// data and stack lines get six.
			string indent = new string(' ', depth * 2);
			sb.Append(indent).Append(ex.GetType().FullName).Append(": ").AppendLine(ex.Message);

			// A null value in Exception.Data is printed as an empty string.
			foreach (DictionaryEntry entry in ex.Data)
				sb.Append(indent).Append("  [").Append(entry.Key).Append("] = ").AppendLine(Convert.ToString(entry.Value, CultureInfo.InvariantCulture));

			string stackTrace;
			try {
				// A missing callback, or one that returns null, falls back to the plain trace. If
				// the callback throws, the catch falls back as well, so the trace is never lost.
				stackTrace = InfoBuilder.DemystifyStackTraceCallback?.Invoke(ex) ?? ex.StackTrace;
			}
			catch {
				stackTrace = ex.StackTrace;
			}
			// The trace is split on CRLF or LF, blank lines are dropped, and every line is trimmed
			// and indented two spaces past the header.
			if (!string.IsNullOrEmpty(stackTrace))
				foreach (string line in stackTrace.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
					sb.Append(indent).Append("  ").AppendLine(line.Trim());

			// Every inner exception is printed, because InnerException exposes only the first one.
			// The else branch keeps that first exception from being printed twice.
			if (ex is AggregateException aggregate) {
				foreach (var inner in aggregate.InnerExceptions) {
					sb.Append(indent).AppendLine("Inner exception:");
					Print(inner, sb, depth + 1);
				}
			}
			else if (ex.InnerException != null) {
				sb.Append(indent).AppendLine("Inner exception:");
				Print(ex.InnerException, sb, depth + 1);
			}
		}

		/// <summary>
		/// compressAsZst does not compress anything. It only marks the file as already compressed,
		/// so WriteTo stores it as-is.
		/// </summary>
		public void AddFile(string filePath, string zipPath, bool throwIfAlreadyAdded = false, bool compressAsZst = false) {
			if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));

			Add(zipPath, filePath, null, compressAsZst, throwIfAlreadyAdded);
		}

		public void AddFileToRoot(string filePath, bool throwIfAlreadyAdded = false) {
			// Only the file name is kept. So "a/log.txt" added after "b/log.txt" is skipped, or
			// throws when throwIfAlreadyAdded is true.
			AddFile(filePath, Path.GetFileName(filePath), throwIfAlreadyAdded);
		}

		public void AddTextFile(string zipPath, string content, bool throwIfAlreadyAdded = false) {
			// Null content becomes empty text, so WriteTo can encode it; the null filePath marks
			// this entry as text.
			Add(zipPath, null, content ?? string.Empty, false, throwIfAlreadyAdded);
		}

		private void Add(string zipPath, string filePath, string text, bool alreadyCompressed, bool throwIfAlreadyAdded) {
			if (string.IsNullOrWhiteSpace(zipPath)) throw new ArgumentException("Invalid zip path!", nameof(zipPath));

			// Backslashes are normalised first, so "logs\x.txt" and "logs/x.txt" count as the same
			// entry in the duplicate check below.
			zipPath = zipPath.Replace('\\', '/');
			lock (entries) {
				if (string.Equals(zipPath, InfoFileName, StringComparison.OrdinalIgnoreCase)
				 || entries.Any(e => string.Equals(e.zipPath, zipPath, StringComparison.OrdinalIgnoreCase))) {
					if (throwIfAlreadyAdded) throw new InvalidOperationException("File already added: " + zipPath);
					return;
				}
				entries.Add((zipPath, filePath, text, alreadyCompressed));
			}
		}

		/// <summary>
		/// A file that can't be read any more is left out; the reason is written into the report text.
		/// </summary>
		internal void WriteTo(Stream stream) {
			List<(string zipPath, string filePath, string text, bool alreadyCompressed)> snapshot;
			// The copy is taken under the lock so that concurrent Add calls can't break the loop.
			// Entries added after this point are not in this zip.
			lock (entries) snapshot = entries.ToList();

			// leaveOpen leaves the caller's stream open, and disposing the archive writes its
			// central directory.
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true)) {
				foreach (var e in snapshot) {
					try {
						var entry = zip.CreateEntry(e.zipPath, e.alreadyCompressed ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
						using (var entryStream = entry.Open()) {
							if (e.filePath == null) {
								var bytes = Encoding.UTF8.GetBytes(e.text);
								entryStream.Write(bytes, 0, bytes.Length);
							}
							else {
								// logs are still open for writing by this process
								using (var file = new FileStream(e.filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
									file.CopyTo(entryStream);
							}
						}
					}
					catch (Exception ex) {
						// Errors are caught one entry at a time, so the remaining entries are
						// still written.
						Info.SetErrorReportInternalException("Attach " + e.zipPath, ex);
					}
				}

				// info.txt is written last so that it includes any attach errors recorded above.
				// UTF8Encoding(false) writes the text without a BOM.
				var infoEntry = zip.CreateEntry(InfoFileName, CompressionLevel.Optimal);
				using (var writer = new StreamWriter(infoEntry.Open(), new UTF8Encoding(false)))
					writer.Write(Info.ToString());
			}
		}

		/// <summary>
		/// The report text: application, environment, the custom fields by group, the exception
		/// and the errors met while building the report.
		/// </summary>
		public class InfoBuilder {
			/// <summary>Set once per process by the program (Ben.Demystifier's enhanced stack trace).</summary>
			public static Func<Exception, string> DemystifyStackTraceCallback { get; set; }

			private readonly string platform;
			private readonly string appDataDirPath;
			private readonly bool preferAnonymity;
			/// <summary>
			/// Kept in UTC. ErrorReportDirectory converts it to local time for the file name.
			/// </summary>
			private readonly DateTime creationDate = DateTime.UtcNow;
			private readonly List<(string group, string key, string value)> custom = new List<(string, string, string)>();
			private readonly List<(string source, Exception exception)> internalExceptions = new List<(string, Exception)>();

			internal InfoBuilder(string appName, Version appVersion, string platform, string appDataDirPath, bool preferAnonymity) {
				AppName = appName;
				AppVersion = appVersion;
				this.platform = platform;
				this.appDataDirPath = appDataDirPath;
				this.preferAnonymity = preferAnonymity;
			}

			internal string AppName { get; }
			internal Version AppVersion { get; }
			internal DateTime CreationDate => creationDate;

			public CultureInfo AppLanguage { get; set; }
			public string Email { get; set; }
			public Exception Exception { get; set; }
			public bool UserClickedSend { get; set; }
			public bool IsSilentReport { get; set; }

			public void AddCustom(string group, string key, string value) {
				// Nulls are stored as empty strings. Duplicate keys are kept, and every line is
				// printed in the order added.
				lock (custom) custom.Add((group ?? string.Empty, key ?? string.Empty, value ?? string.Empty));
			}

			public void SetErrorReportInternalException(string source, Exception exception) {
				lock (internalExceptions) internalExceptions.Add((source ?? string.Empty, exception));
			}

			public override string ToString() {
				var sb = new StringBuilder();
				sb.AppendLine("[Application]");
				sb.AppendLine("Name: " + AppName);
				sb.AppendLine("Version: " + AppVersion);
				sb.AppendLine("Platform: " + platform);
				sb.AppendLine("Language: " + AppLanguage?.Name);
				sb.AppendLine("E-mail: " + Email);
				sb.AppendLine("User clicked send: " + UserClickedSend);
				sb.AppendLine("Silent report: " + IsSilentReport);
				sb.AppendLine("Created (UTC): " + creationDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
				sb.AppendLine();
				sb.AppendLine("[Environment]");
				sb.AppendLine("OS: " + Environment.OSVersion);
				sb.AppendLine("64-bit process: " + Environment.Is64BitProcess);
				sb.AppendLine("CLR: " + Environment.Version);
				sb.AppendLine("Culture: " + CultureInfo.CurrentCulture.Name);
				if (!preferAnonymity) {
					sb.AppendLine("Machine: " + Environment.MachineName);
					sb.AppendLine("User: " + Environment.UserName);
					sb.AppendLine("App data: " + appDataDirPath);
				}

				List<(string group, string key, string value)> fields;
				lock (custom) fields = custom.ToList();
				// GroupBy keeps groups in order of first appearance. Adding (A,x), (B,y), (A,z)
				// prints [A] with x then z, followed by [B] with y.
				foreach (var group in fields.GroupBy(f => f.group)) {
					sb.AppendLine();
					sb.AppendLine("[" + group.Key + "]");
					foreach (var f in group)
						sb.AppendLine(f.key + ": " + f.value);
				}

				sb.AppendLine();
				sb.AppendLine("[Exception]");
				sb.AppendLine(Exception == null ? "(none)" : Print(Exception));

				List<(string source, Exception exception)> errors;
				lock (internalExceptions) errors = internalExceptions.ToList();
				// The section appears only when some step of building the report failed.
				if (errors.Count > 0) {
					sb.AppendLine();
					sb.AppendLine("[Error report internal exceptions]");
					foreach (var e in errors)
						sb.AppendLine(e.source + ": " + Print(e.exception));
				}
				return sb.ToString();
			}
		}
	}
}
