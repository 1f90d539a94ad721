namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents a setting node (value, object, or array).
    /// </summary>
    public interface ISettingNode
    {
        /// <summary>
        /// Resolve a sub-path and retrieve the resulting target. Path is interpreted as being
        /// relative to this node, not the root. This method works like Directory.Find(). It is
        /// up to every node to resolve its sub-paths. Return null if path could not be resolved.
        /// </summary>
        /// <param name="path">Element path relative to this node.</param>
        /// <returns>
        /// Element at given path if it could be resolved, null otherwise. All values will
        /// resolve to themselves only if the path is empty, or return null otherwise.
        /// </returns>
        ISettingNode GetNodeAt(SettingPath path);

        /// <summary>
        /// Whether this node is a value, an object or an array.
        /// </summary>
        SettingNodeType NodeType
        {
            get;
        }

        /// <summary>
        /// True when NodeType is Value.
        /// </summary>
        bool IsValue
        {
            get;
        }

        /// <summary>
        /// True when NodeType is Object.
        /// </summary>
        bool IsObject
        {
            get;
        }

        /// <summary>
        /// True when NodeType is Array.
        /// </summary>
        bool IsArray
        {
            get;
        }

        /// <summary>
        /// Gets the parent node. Returns null if this is the root.
        /// </summary>
        ISettingNode Parent
        {
            get;
        }

        /// <summary>
        /// Name of the node. For a value, this is its content. For an array, this
        /// is its index (if 3rd parent is an array) or the name of the object (if parent
        /// is an object). For an object, this is the name of the object (if any).
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the path to this node from root.
        /// </summary>
        SettingPath Path
        {
            // Path from the root down to this node, which can be passed to the root's GetNodeAt.
            get;
        }
    }
}
