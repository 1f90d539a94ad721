using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents a complete hierarchy of setting nodes (values, objects, and arrays).
    /// </summary>
    public interface ISettingFileBase
        : IDisposableObject
    {
        /// <summary>
        /// The root node of the tree.
        /// </summary>
        ISettingNode Root
        {
            get;
        }

        /// <summary>
        /// Resolves path starting from the root node.
        /// </summary>
        ISettingNode GetNodeAt(SettingPath path);

        /// <summary>
        /// Encoding used when read or write is called without one.
        /// </summary>
        Encoding DefaultEncoding
        {
            get; set;
        }
    }
}
