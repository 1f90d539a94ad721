/*
 * Get returns a new GeneralTimeContentEditor on each call, built from the preferred ITranslator
 * and IApplicationSettings found in the module registry.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Content
{
    /// <inheritdoc/>
    internal class GeneralTimeContentEditorFactory : ServiceBase, IObjectProvider<IDataEditor<TimeContent>>
    {
        /// <inheritdoc/>
        public IDataEditor<TimeContent> Get()
        {
            return new GeneralTimeContentEditor(Registry.GetPrefered<ITranslator>(), Registry.GetPrefered<IApplicationSettings>());
        }
    }
}
