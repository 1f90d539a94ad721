/*
 * Compresses CSV log files into Zstandard .zst files beside them, and can delete each source after
 * it is compressed. The flag overload builds a file-name filter that skips names containing
 * today's file-name timestamp or the timestamp of the current FLog file, then hands off to the
 * general overload. That overload walks the directory and calls Compress for each file. Compress
 * does the stream copy and, when writing fails, removes the partial output file and rethrows.
 */
namespace Zennorio.Log {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Runtime.CompilerServices;
	using ZstdSharp;


	static class Zstd {
		public static void CompressFilesInDir(string dirPath,
			bool skipFileNamesWithCurrentDayTimestamp,
			SearchOption dirSearchOption = SearchOption.TopDirectoryOnly,
			bool deleteSourceFilesOnceCompressed = true,
			int compressionLevel = 3) {
			Func<string, bool>? skipFileNameAndExt = null;
			if (skipFileNamesWithCurrentDayTimestamp) {
				var timestampToday = LogFilesDir.GetCurrentFileNameTimestamp();
				var timestampFLogCurrent = LogFilesDir.ToFileNameTimestamp(FLog.CurrentLogFileStartDate);
				skipFileNameAndExt = fileNameAndExt =>
					Contains(fileNameAndExt, timestampToday)
					|| Contains(fileNameAndExt, timestampFLogCurrent);
			}

			CompressFilesInDir(dirPath, dirSearchOption, deleteSourceFilesOnceCompressed, compressionLevel, skipFileNameAndExt);
		}

		public static void CompressFilesInDir(string dirPath,
			SearchOption dirSearchOption = SearchOption.TopDirectoryOnly,
			bool deleteSourceFilesOnceCompressed = true,
			int compressionLevel = 3,
			Func<string, bool>? skipFileNameAndExt = null) {
			if (!Directory.Exists(dirPath)) {
				return;
			}

			// Only names ending in .csv are matched, so the .csv.zst outputs written here are not
			// picked up again on a later pass.
			foreach (var csvFilePath in Directory.GetFiles(dirPath, "*.csv", dirSearchOption)) {
				if (skipFileNameAndExt?.Invoke(Path.GetFileName(csvFilePath)) == true) {
					continue;
				}

				try {
					Compress(csvFilePath, csvFilePath + ".zst", out _, compressionLevel);
				} catch (Exception ex) {
					var fileName = Path.GetFileName(csvFilePath);
					FLog.CloseFileAndLogErrorToMemory("File compression failed on: " + fileName + "! (not unexpected when multiple process instances are active)", ex);
					continue;
				}

				// The source is deleted only once compression has completed without an exception.
				if (deleteSourceFilesOnceCompressed) {
					File.Delete(csvFilePath);
				}
			}
		}

		/// <summary>
		/// A missing file or directory is reported through inputNotFound rather than as an
		/// exception; other open errors, such as denied access, still throw.
		/// </summary>
		public static void Compress(string inputFilePath, string outputFilePath, out bool inputNotFound, int compressionLevel = 3) {
			FileStream sourceStream;

			try {
				sourceStream = File.OpenRead(inputFilePath);
				inputNotFound = false;
			} catch (DirectoryNotFoundException) {
				inputNotFound = true;
				return;
			} catch (FileNotFoundException) {
				inputNotFound = true;
				return;
			}

			try {
				using (sourceStream) {
					using var destinationStream = File.Create(outputFilePath);
					using var outStream = new CompressionStream(destinationStream, compressionLevel);
					sourceStream.CopyTo(outStream);
					// Claim: Streams get flushed and sync'ed for OS buffer via using.
				}
			} catch {
				// Clean incomplete or otherwise incorrect output file.
				try {
					if (File.Exists(outputFilePath)) {
						File.Delete(outputFilePath);
					}
				} catch (Exception ex) {
					FLog.Warn("Failed to clean up after compression error!", ex);
				}

				throw;
			}
		}

		public static int MinCompressionLevel => Compressor.MinCompressionLevel;
		public static int MaxCompressionLevel => Compressor.MaxCompressionLevel;

		/// <summary>
		/// An empty or null part never matches, so a missing timestamp cannot cause every file to
		/// be skipped.
		/// </summary>
		static bool Contains(string? source, string? part) =>
			!string.IsNullOrEmpty(part) && (source?.IndexOf(part, StringComparison.OrdinalIgnoreCase) ?? -1) != -1;
	}
}
