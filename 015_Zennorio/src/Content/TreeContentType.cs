/*
 * Content type whose Create makes TreeContent instances bound to itself; on registration it runs
 * the base step and then fetches the application settings from the registry.
 */
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model;
using Zennorio.Model.Losses;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Core;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Module.Base;
using Zennorio.Solids.Code;
using Zennorio.Solids.Code.Data;

namespace Zennorio.Content
{
    public class TreeContentType : ContentType
    {
        private IApplicationSettings settings;

        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);
            settings = Registry.GetOne<IApplicationSettings>();
        }

        public override void OnUnregister()
        {
            base.OnUnregister();
        }

        /// <summary>
        /// The type passes itself to the TreeContent constructor, which hands it on to the Content
        /// base.
        /// </summary>
        public override Content Create()
        {
            return new TreeContent(this);
        }
    }
}
