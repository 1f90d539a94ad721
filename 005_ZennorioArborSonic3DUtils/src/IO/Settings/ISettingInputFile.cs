/*
 * Declares a readable settings file over the ISettingFileBase node tree, with an encoding overload
 * of ReadFile plus Loading and Loaded events.
 */
using System;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    public interface ISettingInputFile
        : ISettingFileBase
        , IDisposableObject
    {
        void ReadFile();

        void ReadFile(Encoding encoding);

        event EventHandler Loading;

        event EventHandler Loaded;
    }
}
