/*
 * Abstract content type that, on registration, binds an integer proxy to the
 * /VelocityMap/Resolution application setting for subclasses to read.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;

namespace Zennorio.Content
{
	public abstract class VelocityMapContentType : ContentType
	{
		#region Setting proxy's
		protected IntSettingValueProxy map_resolution;
		#endregion

		public override void OnRegister(OldCommon.Module.IRegistry registry)
		{
			base.OnRegister(registry);

			var settings = Registry.GetOne<IApplicationSettings>();
			map_resolution = new IntSettingValueProxy(settings["/VelocityMap/Resolution"], 101, true);
		}
	}
}
