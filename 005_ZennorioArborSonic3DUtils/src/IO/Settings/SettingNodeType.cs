using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Setting node type.
    /// </summary>
    public enum SettingNodeType : byte
    {
        /// <summary>
        /// Value node.
        /// </summary>
        Value = 0,
        /// <summary>
        /// Object node.
        /// </summary>
        Object,
        /// <summary>
        /// Array node.
        /// </summary>
        Array
    }
}
