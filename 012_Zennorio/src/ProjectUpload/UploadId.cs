using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Zennorio.Content;

namespace Zennorio.ProjectUpload
{
    /// <summary>
    /// The ids stamped into projects: the creator id (the ZENNORIO_CREATOR_ID environment variable,
    /// else an id made once per user and kept in creator_id.txt of the default writable folder) and
    /// a project id derived from the project's creator, creation date and name.
    /// </summary>
    internal static class UploadId
    {
        internal const string CreatorIdEnvironmentVariable = "ZENNORIO_CREATOR_ID";
        private static readonly object creatorIdLock = new object();
        private static string creatorId;

        private static string CreatorIdFilePath
            => Path.Combine(OldCommon.AppPaths.DefaultWritableDir, "creator_id.txt");

        public static string GetCreatorId()
        {
            string fromEnvironment = Environment.GetEnvironmentVariable(CreatorIdEnvironmentVariable);
            if (!string.IsNullOrWhiteSpace(fromEnvironment))
                return fromEnvironment.Trim();

            lock (creatorIdLock)
            {
                if (creatorId != null)
                    return creatorId;

                string filePath = CreatorIdFilePath;
                if (File.Exists(filePath))
                    creatorId = File.ReadAllText(filePath).Trim();

                if (string.IsNullOrEmpty(creatorId))
                {
                    creatorId = Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture);
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    File.WriteAllText(filePath, creatorId);
                }
                return creatorId;
            }
        }

        /// <summary>32 hex digits; the same project content gives the same id.</summary>
        public static string GenerateProjectIdFrom(ProjectContent project)
        {
            if (project == null) throw new ArgumentNullException(nameof(project));

            string source = string.Join("|",
                project.HasCreatorId ? project.CreatorId : GetCreatorId(),
                project.CreationDate?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) ?? Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture),
                project.ProjectName ?? string.Empty);
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(source)).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }
    }
}
