/*
 * Creates image container content, giving each new instance this type and the application settings
 * passed at construction, which must not be null.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using System;

namespace Zennorio.Content
{
    internal class ImageContainerContentType : ContentType
    {
        readonly IApplicationSettings appSettings;
 
        public ImageContainerContentType(IApplicationSettings applicationSettings)
        {
            appSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
        }
 
        public override Content Create()
        {
            return new ImageContainerContent(this, appSettings);
        }
    }
}
