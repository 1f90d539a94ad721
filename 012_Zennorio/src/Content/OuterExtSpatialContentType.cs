using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model;
using System;

namespace Zennorio.Content
{
    /// <summary>
    /// Content type for objects of type SpatialContent.
    /// </summary>
    public class OuterExtSpatialContentType : SpatialContentType
    {
        /// <summary>
        /// Path for whether to use software rendering and no OpenGL.
        /// </summary>
        public const string SoftwareRenderOnlySettingsPath = "/Gui/SoftwareRenderOnly";
        /// <summary>
        /// Default value for whether to use software rendering and no openGL.
        /// </summary>
        public const bool DefaultSoftwareRenderOnly = false;

        /// <summary>
        /// Read once per process and static, so registering more instances does not re-read a
        /// changed setting; the value stays as it was at startup.
        /// </summary>
        static bool? startedWithSoftwareRendering;

        IApplicationSettings settings;

        /// <summary>
        /// Gets whether or not Arbor Sonic 3D was started with software rendering and no OpenGL.
        /// </summary>
        public static bool StartedWithSoftwareRendering
        {
            get
            {
                // Reading the value before any instance has been registered throws instead of
                // returning a default.
                if (!startedWithSoftwareRendering.HasValue) 
                    throw new InvalidOperationException("Property not yet initialized!");

                return startedWithSoftwareRendering.Value;
            }
        }
        
        /// <summary>
        /// Called after this object has been registered. Use this to initialize derived classes.
        /// </summary>
        /// <param name="registry">The TypeRegistry the type has been registered with.</param>
        public override void OnRegister(Zennorio.OldCommon.Module.IRegistry registry)
        {
            base.OnRegister(registry);

            // The settings come from the registry and must be in place before Create is called,
            // because new content is built from them.
            settings = Registry.GetOne<IApplicationSettings>();

            if (!startedWithSoftwareRendering.HasValue)
            {
                startedWithSoftwareRendering = settings.ReadBoolean(SoftwareRenderOnlySettingsPath, DefaultSoftwareRenderOnly);
            }
        }


        /// <summary>
        /// Called when this object has been unregistered. Use this to clean up derived classes.
        /// </summary>
        public override void OnUnregister()
        {
            base.OnUnregister();
        }

        /// <summary>
        /// Creates a new instance of SpatialContent.
        /// </summary>
        /// <returns>The new instance.</returns>
        public override Content Create()
        {
            // Each new content starts with empty sensor positions created from the application
            // settings.
            return new OuterExtSpatialContent(this, OuterExtSensorPositions.CreateEmpty(settings));
        }
    }
}
