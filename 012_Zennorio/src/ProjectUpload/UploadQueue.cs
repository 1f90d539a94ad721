using System;
using System.Globalization;
using System.IO;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Content;

namespace Zennorio.ProjectUpload
{
    /// <summary>
    /// Saved projects waiting for upload: copies in &lt;writable folder&gt;\uploads\queue. Uploads
    /// happen only where the ZENNORIO_UPLOAD_URL environment variable names the receiver.
    /// </summary>
    internal static class UploadQueue
    {
        internal const string UploadUrlEnvironmentVariable = "ZENNORIO_UPLOAD_URL";

        internal static string UploadUrl
            => Environment.GetEnvironmentVariable(UploadUrlEnvironmentVariable);

        internal static string QueueDirPath
            => Path.Combine(Program.AppPaths.WritableDir, "uploads", "queue");

        public static bool HasZennorioEnvironmentVariables()
        {
            return !string.IsNullOrWhiteSpace(UploadUrl)
                || !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(UploadId.CreatorIdEnvironmentVariable));
        }

        /// <summary>
        /// Copies the just saved file into the queue (named "&lt;project id&gt;_&lt;time&gt;.f3d") and
        /// wakes the upload task. Returns false when uploads are off or the project has no id.
        /// </summary>
        public static bool TryAddToQueue_AfterSave(ProjectContent project, FileLocker savedFile)
        {
            if (string.IsNullOrWhiteSpace(UploadUrl) || project == null || !project.HasProjectId)
                return false;

            string queueDir = QueueDirPath;
            Directory.CreateDirectory(queueDir);
            string stamp = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
            string queuedFilePath = Path.Combine(queueDir, project.ProjectId + "_" + stamp + ".f3d");
            string tempFilePath = queuedFilePath + ".tmp";

            using (var source = savedFile.SimulateOpen(true, SeekOrigin.Begin))
            using (var target = File.Create(tempFilePath))
                source.CopyTo(target);
            // the upload task takes only complete files
            File.Move(tempFilePath, queuedFilePath);

            UploadTask.Wake();
            return true;
        }
    }
}
