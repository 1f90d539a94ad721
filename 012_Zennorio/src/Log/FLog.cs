namespace Zennorio.Log {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;


	/// <summary>
	/// The application's CSV log. Every record goes to the log file in DirPath once
	/// AllowCreatingLogFiles is set; records that cannot go to a file (before that, while file
	/// logging is disabled, or after the file was closed on an error) are kept in memory.
	/// </summary>
	static class FLog {
		static readonly object sync = new object();
		static readonly StringBuilder memoryLog = new StringBuilder();
		static CsvFileWriter file;
		static int fileLoggingDisabledCount;
		static bool allowCreatingLogFiles = true;

		/// <summary>
		/// Until this is true no log file is created; records stay in memory.
		/// </summary>
		public static bool AllowCreatingLogFiles {
			get { lock (sync) return allowCreatingLogFiles; }
			set { lock (sync) allowCreatingLogFiles = value; }
		}

		/// <summary>
		/// The folder of the log files.
		/// </summary>
		public static string? DirPath { get; set; }

		/// <summary>
		/// Placed before the timestamp in each log file name.
		/// </summary>
		public static string FileNamePrefix { get; set; } = "";

		/// <summary>
		/// Turns a logged exception into the text of its CSV field.
		/// </summary>
		public static Func<Exception, string>? ExceptionFormatter { get; set; }

		/// <summary>
		/// Raised with the file path and its start date each time a log file is opened.
		/// </summary>
		public static event Action<string, DateTime>? LogFileOpened;

		/// <summary>
		/// The start date of the log file in use (or of the last one opened).
		/// </summary>
		public static DateTime CurrentLogFileStartDate { get; private set; }

		public static void Debug(string message, Exception? exception = null, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
			=> Write("DEBUG", message, exception, file, member, line);

		public static void Warn(string message, Exception? exception = null, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
			=> Write("WARN", message, exception, file, member, line);

		public static void Error(string message, Exception? exception = null, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
			=> Write("ERROR", message, exception, file, member, line);

		/// <summary>
		/// Compresses the CSV files of earlier days in DirPath into ".zst" files.
		/// </summary>
		public static void CompressCsvFiles() {
			string? dirPath = DirPath;
			if (string.IsNullOrEmpty(dirPath)) {
				return;
			}

			Zstd.CompressFilesInDir(dirPath, skipFileNamesWithCurrentDayTimestamp: true);
		}

		/// <summary>
		/// Closes the log file (it may be held by another process) and keeps the error in memory.
		/// The next record opens the file again.
		/// </summary>
		public static void CloseFileAndLogErrorToMemory(string message, Exception? exception = null, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0) {
			lock (sync) {
				CloseFile();
				memoryLog.Append(FormatRecord("ERROR", message, exception, file, member, line));
			}
		}

		/// <summary>
		/// Returns the CSV records that were kept in memory, and forgets them when clear is true.
		/// </summary>
		public static string FlushMemoryLogToString(bool clear) {
			lock (sync) {
				string text = memoryLog.ToString();
				if (clear) {
					memoryLog.Clear();
				}
				return text;
			}
		}

		/// <summary>
		/// While the action runs the log file is closed and records are kept in memory, so that
		/// the log files can be read or packed meanwhile.
		/// </summary>
		public static async Task DisableFileLoggingWhileAsync(Func<Task> action) {
			lock (sync) {
				fileLoggingDisabledCount++;
				CloseFile();
			}

			try {
				await action().ConfigureAwait(false);
			} finally {
				lock (sync) {
					fileLoggingDisabledCount--;
				}
			}
		}

		static void Write(string level, string message, Exception? exception, string file, string member, int line) {
			string record = FormatRecord(level, message, exception, file, member, line);
			lock (sync) {
				if (!TryWriteToFile(record)) {
					memoryLog.Append(record);
				}
			}
		}

		static bool TryWriteToFile(string record) {
			if (!allowCreatingLogFiles || fileLoggingDisabledCount > 0 || string.IsNullOrEmpty(DirPath)) {
				return false;
			}

			try {
				if (file == null || file.StartDate.Date != DateTime.Now.Date) {
					OpenFile();
				}
				file.WriteRecord(record);
				return true;
			} catch (Exception ex) {
				CloseFile();
				memoryLog.Append(FormatRecord("ERROR", "Writing the log file failed!", ex, "", nameof(TryWriteToFile), 0));
				return false;
			}
		}

		static void OpenFile() {
			CloseFile();

			DateTime startDate = DateTime.Now;
			Directory.CreateDirectory(DirPath);
			string filePath = Path.Combine(DirPath, FileNamePrefix + LogFilesDir.ToFileNameTimestamp(startDate) + ".csv");
			file = new CsvFileWriter(filePath, startDate);
			CurrentLogFileStartDate = startDate;

			LogFileOpened?.Invoke(filePath, startDate);
		}

		static void CloseFile() {
			if (file != null) {
				try {
					file.Dispose();
				} catch {
					// The file is given up in any case.
				}
				file = null;
			}
		}

		static string FormatRecord(string level, string message, Exception? exception, string file, string member, int line) {
			string exceptionText = "";
			if (exception != null) {
				try {
					exceptionText = ExceptionFormatter?.Invoke(exception) ?? exception.ToString();
				} catch (Exception formatterException) {
					exceptionText = exception + Environment.NewLine + "(exception formatter failed: " + formatterException.Message + ")";
				}
			}

			var record = new StringBuilder();
			AppendField(record, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false);
			AppendField(record, level, true);
			AppendField(record, Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture), true);
			AppendField(record, message ?? "", true);
			AppendField(record, exceptionText, true);
			AppendField(record, Path.GetFileName(file ?? ""), true);
			AppendField(record, member ?? "", true);
			AppendField(record, line.ToString(CultureInfo.InvariantCulture), true);
			record.Append(CsvFileWriter.RecordNewLine);
			return record.ToString();
		}

		static void AppendField(StringBuilder record, string field, bool separator) {
			if (separator) {
				record.Append(',');
			}
			record.Append(CsvFileWriter.Quote(field));
		}


		/// <summary>
		/// Appends CSV records to one log file; each record is flushed to disk at once.
		/// </summary>
		sealed class CsvFileWriter : ICsvWriter {
			public const string RecordNewLine = "\r\n";

			readonly StreamWriter writer;
			bool fieldWritten;

			public CsvFileWriter(string filePath, DateTime startDate) {
				// Another instance of the program may write the same file at the same time.
				var stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
				writer = new StreamWriter(stream, new UTF8Encoding(false));
				StartDate = startDate;
			}

			public DateTime StartDate { get; }

			public string NewLine => RecordNewLine;

			public void WriteField(string field) {
				if (fieldWritten) {
					writer.Write(',');
				}
				writer.Write(Quote(field));
				fieldWritten = true;
			}

			public void NextRecord() {
				writer.Write(NewLine);
				fieldWritten = false;
			}

			/// <summary>
			/// Writes one record that is already CSV text, ending with NewLine.
			/// </summary>
			public void WriteRecord(string record) {
				writer.Write(record);
				FlushToDisk();
			}

			public void FlushToDisk() {
				writer.Flush();
				((FileStream)writer.BaseStream).Flush(true);
			}

			public void Dispose() => writer.Dispose();

			public static string Quote(string field) => "\"" + field.Replace("\"", "\"\"") + "\"";
		}
	}


	/// <summary>
	/// The timestamps in the names of the log files: one file per day.
	/// </summary>
	static class LogFilesDir {
		public static string ToFileNameTimestamp(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

		public static string GetCurrentFileNameTimestamp() => ToFileNameTimestamp(DateTime.Now);
	}
}
