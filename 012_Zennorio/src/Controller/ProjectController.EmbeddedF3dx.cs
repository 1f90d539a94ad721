using System;
using System.IO;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Content;
using Zennorio.F3DModel;
using Zennorio.Log;
using Zennorio.OldCommon.Module;

namespace Zennorio.Controller {
	public partial class ProjectController {

		/// <summary>
		/// Reads the creation date of the .f3dx that an imported project keeps in its extraction
		/// folder (source.f3dx). False when there is none or it holds no date.
		/// </summary>
		private static bool TryLoadEmbeddedF3dxCreationDate(IRegistry registry, ProjectContent cnt, out DateTime? date) {
			date = null;
			try {
				string embeddedF3dxPath = Path.Combine(cnt.ExtractionDirectoryPath, EmbeddedF3dxFileName);
				if (!File.Exists(embeddedF3dxPath))
					return false;

				string inputDirPath = ProjectContent.CreateNewExtractionDirPath(registry);
				try {
					using (FileLocker embeddedF3dx = FileLocker.Lock(embeddedF3dxPath, System.IO.FileMode.Open)) {
						ExtractLockedFile(embeddedF3dx, inputDirPath);
					}
					var extractedFiles = new ProjectFiles(inputDirPath, false, true);
					var project = Project.LoadFrom(extractedFiles, Zennorio.Common.Application.DefaultValues, false);
					date = project.CreationDate;
					return date != null;
				} finally {
					if (Directory.Exists(inputDirPath))
						Directory.Delete(inputDirPath, true);
				}
			} catch (Exception ex) {
				FLog.Warn("Failed to read the creation date of the embedded .f3dx!", ex);
				date = null;
				return false;
			}
		}
	}
}
