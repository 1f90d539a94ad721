using System;
using System.Runtime.ConstrainedExecution;
using System.IO;
using Zennorio.Log;

namespace Zennorio.View.PlatformBinding {

	/// <summary>
	/// A marker file that stays present while it is created before risky driver work and deleted
	/// afterwards. Finding it at the next start suggests a crash.
	/// </summary>
	public static class OpenGLCrashFlag {
		private const string FileName = "opengl_crash_flag";

		private static readonly object syncLock = new object();

		/// <summary>
		/// Members marked _Unlocked must only be called while holding syncLock.
		/// </summary>
		private static bool IsInitialized_Unlocked => !(appDataDirPath is null);
		private static string FilePath_Unlocked => Path.Combine(appDataDirPath, FileName);

		private static string appDataDirPath = null;
		/// <summary>
		/// Sets the directory of the OpenGL crash flag file. If called multiple times, subsequent calls have no effect.
		/// </summary>
		/// <param name="appDataPath">The path of the directory of the OpenGL crash flag file.</param>
		public static void Initialize(string appDataPath) {
			if (string.IsNullOrEmpty(appDataPath))
				throw new ArgumentException("Invalid path!");
			lock (syncLock) {
				if (IsInitialized_Unlocked)
					return;
				appDataDirPath = appDataPath;
			}
		}
		
		/// <summary>
		/// Indicates whether the directory of the OpenGL crash flag file has been set or not. When it is not, the file cannot be created.
		/// </summary>
		public static bool IsInitialized {
			get {
				lock (syncLock) {
					return IsInitialized_Unlocked;
				}
			}
		}

		/// <summary>
		/// Ensures that the OpenGL crash flag file exists.
		/// </summary>
		/// <param name="newFileCreated">The flag for the operation to indicate, whether the file existed beforehand or it has had to be created</param>
		public static void EnsureFileExists(out bool newFileCreated) {
			// The flag also stays true when creation fails, because the exception is only logged.
			newFileCreated = true;

			lock (syncLock) {
				try {
					// Before Initialize the path is null, Path.Combine throws, and the failure is
					// only logged.
					string filePath = FilePath_Unlocked;
					if (File.Exists(filePath)) {
						newFileCreated = false;
						return;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
					using (File.Create(filePath)) {
					}
				} catch (Exception e) {
					FLog.Warn("Failed to create opengl crash flag file!", e);
				}
			}
		}
		
		/// <summary>
		/// Deletes the OpenGL crash flag file, if it exists.
		/// </summary>
		public static void DeleteFileIfExists() {
			lock (syncLock) {
				try {
					string filePath = FilePath_Unlocked;
					// File.Delete does not throw when the file is missing, so no existence check
					// is needed.
					File.Delete(filePath);
				} catch(Exception e) {
					FLog.Warn("Failed to delete opengl crash flag file!", e);
				}
			}
		}
	}
}
