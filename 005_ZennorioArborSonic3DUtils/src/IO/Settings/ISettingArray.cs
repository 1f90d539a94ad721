/*
 * Declares an array node of the settings tree, which is itself a setting node and exposes its
 * child nodes as a read-only indexed list.
 */
using Zennorio.ArborSonic3D.Utils.Collections;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// A setting array node.
    /// </summary>
    public interface ISettingArray
        : ISettingNode
          , IReadOnlyList<ISettingNode>
    {
        SettingNodeType ItemType
        {
            get;
        }

        bool IsArrayOfValues
        {
            get;
        }

        bool IsArrayOfObjects
        {
            get;
        }

        bool IsArrayOfArrays
        {
            get;
        }
    }
}
