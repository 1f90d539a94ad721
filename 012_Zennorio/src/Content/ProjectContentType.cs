/*
 * Content type for projects: the parameterless Create is refused, so projects are built only
 * through CreateNew or CreateFromFile, which pass this type to ProjectContent.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO;

namespace Zennorio.Content
{
    internal class ProjectContentType : ContentType
    {
        public override Zennorio.Content.Content Create()
            => throw new NotSupportedException();

        public ProjectContent CreateNew(string extractionDir)
            => ProjectContent.CreateNew(this, extractionDir);

        public ProjectContent CreateFromFile(FileLocker projectFile, string extractionDir)
            => ProjectContent.CreateFromFile(this, projectFile, extractionDir);
    }
}
