/*
 * Exposes the application root folder, the executable path and a writable folder.
 */
namespace Zennorio.OldCommon
{
    internal interface IApplicationPaths
    {
        string AppRootDir { get; }
        string AppExecutable { get; }
        string WritableDir { get; }
    }
}
