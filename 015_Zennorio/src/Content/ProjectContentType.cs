/*
 * Builds ProjectContent through its two factories, for an empty project or from a locked file; the
 * parameterless Create always throws NotSupportedException.
 */
using Zennorio.ArborSonic3D.Utils.IO;

namespace Zennorio.Content
{
    public class ProjectContentType : ContentType
    {
        public override Content Create()
        {
            throw new System.NotSupportedException();
        }

        public ProjectContent CreateNew(string extractionDir)
        {
            return ProjectContent.CreateNew(this, extractionDir);
        }

        public ProjectContent CreateFromFile(FileLocker projectFile, string extractionDir)
        {
            return ProjectContent.CreateFromFile(this, projectFile, extractionDir);
        }
    }
}
