using System;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents a complete hierarchy of setting nodes (values, objects, or arrays)
    /// to be written out to a file (or stream).
    /// </summary>
    public interface ISettingOutputFile
        : ISettingFileBase
        , IDisposableObject
    {
        /// <summary>
        /// Writes the whole tree out using DefaultEncoding.
        /// </summary>
        void WriteFile();

        /// <summary>
        /// Writes the tree using the given encoding.
        /// </summary>
        void WriteFile(Encoding encoding);

        /// <summary>
        /// Raised before writing starts.
        /// </summary>
        event EventHandler Saving;

        /// <summary>
        /// Raised after writing has finished.
        /// </summary>
        event EventHandler Saved;
    }
}
