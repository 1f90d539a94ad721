/*
 * Resolves the directory the application runs from and the directory it writes to. When the new
 * writable directory is created, it is seeded with data files shipped next to the executable. The
 * constructor falls back to a folder under the local application data directory when no writable
 * path is given, and reports the final choice back through the ref parameter. Copying reads a
 * knownFiles.txt hash list beside the assembly to decide which existing destination files may be
 * overwritten.
 */
namespace Zennorio.OldCommon {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using Zennorio.OldCommon.Module;

	class AppPaths : ServiceBase, IApplicationPaths {
		public static readonly String DefaultWritableDir = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			"Zennorio ArborSonic3D"
		);
		public enum AppDataFileConflictOption {
			PreserveDestinationFileIfItExists,
			UpdateKnownFilesOnly,
		}

		public AppPaths(String app_executable, ref string writableDir, Action<string, Exception?> logWarn, bool disableCopyDataFiles = false) {
			AppExecutable = app_executable;
			AppRootDir = Path.GetDirectoryName(AppExecutable);
			if (String.IsNullOrEmpty(writableDir)) {
				writableDir = DefaultWritableDir;
			}
			WritableDir = writableDir;

			if (!Directory.Exists(writableDir)) {
				Directory.CreateDirectory(writableDir);
				if (!disableCopyDataFiles) {
					CopyDataFilesFromAppDirToWritableDir(logWarn);
				}
			}

		}

		public String AppRootDir { [return: NotNull] get; private set; }
		public String AppExecutable { [return: NotNull] get; private set; }
		public String WritableDir { [return: NotNull] get; private set; }

		public void CopyDataFilesFromAppDirToWritableDir(Action<string, Exception?> logWarn) {
			#region Copy specific AppSettings and TreeProperties/.. files:
			var updaterDirPath = System.IO.Path.GetDirectoryName(typeof(AppPaths).Assembly.Location);
			var knownFilesListPath = System.IO.Path.Combine(updaterDirPath, "knownFiles.txt");
			var knownFiles = KnownFilesList.LoadFrom(knownFilesListPath);

			bool CopySingleFile(string fileName, bool preserveDestination) {
				try {
					var sourceFilePath = Path.Combine(AppRootDir, fileName);
					var destinationPath = Path.Combine(WritableDir, fileName);
					// A missing source counts as success, since there is nothing to copy.
					if (!File.Exists(sourceFilePath)) {
						return true;
					}

					// A destination is written when it is absent. Otherwise it is written only
					// when overwriting is allowed and its current content matches a listed hash,
					// so a file whose content matches no listed hash is left as it is.
					if (!File.Exists(destinationPath) || (!preserveDestination && knownFiles.IsKnownFilePath(destinationPath))) {
						Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);
						File.Copy(sourceFilePath, destinationPath, true);
						RemoveReadOnlyAttribute(destinationPath);
					}

					return true;
				} catch (Exception ex) {
					logWarn?.Invoke("Failed to copy file: " + fileName + "!", ex);
					return false;
				}
			}

			// AppSettings.xml is never replaced once present. TreeProperties files may be
			// refreshed through the known-hash check.
			CopySingleFile("AppSettings.xml", true);
			if (Directory.Exists(Path.Combine(AppRootDir, "TreeProperties"))) {
				var tp_files = Directory.GetFiles(Path.Combine(AppRootDir, "TreeProperties"));
				foreach (var fn in tp_files) {
					CopySingleFile(Path.Combine("TreeProperties", Path.GetFileName(fn)), false);
				}
			}
			#endregion
		}

		static void RemoveReadOnlyAttribute(string filePath) {
			FileAttributes attributes = File.GetAttributes(filePath);
			if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
				// The bit is known to be set at this point, so XOR clears it and keeps every other
				// attribute unchanged.
				File.SetAttributes(filePath, attributes ^ FileAttributes.ReadOnly);
			}
		}
	}
}
