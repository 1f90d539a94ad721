/*
 * Builds CracksContent instances whose RelativeThreshold input is wired to a single
 * application-setting proxy created during OnRegister. Every created content shares that proxy, so
 * Create relies on OnRegister having run first.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Content;
using Zennorio.DataFlow;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Module;
using System;

namespace Zennorio.Content
{
    /// <summary>
    /// Creates the contents that compute the cracks, connected to the stored relative threshold setting.
    /// </summary>
    public class CracksContentType : ContentType
    {
        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);

            IApplicationSettings settings = this.Registry.GetOne<IApplicationSettings>();

            // The proxy falls back to 0.5 and accepts only positive values.
            relative_threshold = new DoubleSettingValueProxy(settings[(SettingPath)"/LastUsedData/CracksContent/RelativeThreshold"], 0.5, true) { Validator = Validators.Double.Positive };
        }

        DoubleSettingValueProxy relative_threshold;

        public override Content Create()
        {
            CracksContent content = new CracksContent(this);

            content.RelativeThreshold.Connect(relative_threshold);

            return content;
        }
    }

}
