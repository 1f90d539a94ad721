namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// A setting file that can be both read and written.
    /// </summary>
    public interface ISettingIOFile
        : ISettingInputFile
        , ISettingOutputFile
    {
    }
}
