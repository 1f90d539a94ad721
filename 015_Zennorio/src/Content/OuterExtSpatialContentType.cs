/*
 * Creates OuterExtSpatialContent instances, each with empty sensor positions built from the
 * application settings captured at registration. On the first registration in the process it also
 * reads the software-render-only flag and caches it in a static field for
 * StartedWithSoftwareRendering. Create depends on the settings captured in OnRegister, so
 * registration has to come before it.
 */
using System;

using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model;
using Zennorio.OldCommon.Module;

namespace Zennorio.Content
{
    /// <summary>
    /// Child content type for <see cref="OuterExtSpatialContent"/>.
    /// </summary>
    /// <remarks>
    /// To avoid calling <see cref="Ensure"/> parameter validation too often,
    /// some classes (e.g. OuterExtSpatialContent,...) trust that the passed content type is <see cref="OuterExtSpatialContentType"/>.
    /// </remarks>
    public class OuterExtSpatialContentType : SpatialContentType
    {
        public const string SoftwareRenderOnlySettingsPath = "/Gui/SoftwareRenderOnly";
        public const Boolean DefaultSoftwareRenderOnly = false;

        /// <summary>
        /// Throws until some instance of this type has been registered, because only OnRegister
        /// fills the cached value.
        /// </summary>
        public static Boolean StartedWithSoftwareRendering
        {
            get
            {
                if (startedWithSoftwareRendering.HasValue == false)
                {
                    throw new InvalidOperationException("Property not yet initialized!");
                }
                return startedWithSoftwareRendering.Value;
            }
        }

        /// <summary>
        /// Static and written once, so it holds the value read at the first registration for all
        /// instances and for the rest of the process.
        /// </summary>
        private static Boolean? startedWithSoftwareRendering;
        private IApplicationSettings settings;

        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);
            settings = Registry.GetOne<IApplicationSettings>();
            if (startedWithSoftwareRendering.HasValue == false)
            {
                // Falls back to DefaultSoftwareRenderOnly, which is false, when the path holds no
                // value.
                startedWithSoftwareRendering = settings.ReadBoolean((SettingPath)SoftwareRenderOnlySettingsPath, DefaultSoftwareRenderOnly);
            }
        }
        public override void OnUnregister()
        {
            base.OnUnregister();
        }

        public override Content Create()
        {
            // Uses the settings stored by OnRegister to build the empty sensor positions that the
            // constructor requires.
            return new OuterExtSpatialContent(this, OuterExtSensorPositions.CreateEmpty(settings));
        }
    }
}
