namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Denotes that a class can be serialized/deserialized to/from a setting node.
    /// </summary>
    public interface ISettingSerializable
    {
        /// <summary>
        /// Setting node the object's state is written to, and read back from when the property is
        /// set.
        /// </summary>
        ISettingNode SerializedState
        {
            get; set;
        }
    }
}
