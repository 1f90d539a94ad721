/*
 * On registration, binds map_resolution to the "/VelocityMap/Resolution" application setting,
 * passing 101 and true to the proxy, for use by velocity map subclasses.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;

namespace Zennorio.Content
{
	public abstract class VelocityMapContentType : ContentType
	{
        protected IntSettingValueProxy map_resolution;

        public override void OnRegister(OldCommon.Module.IRegistry registry)
        {
            base.OnRegister(registry);
            var sett = Registry.GetOne<IApplicationSettings>();
            map_resolution = new IntSettingValueProxy(sett["/VelocityMap/Resolution"], 101, true);
        }
    }
}
