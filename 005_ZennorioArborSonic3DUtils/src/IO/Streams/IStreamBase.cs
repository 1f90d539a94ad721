namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Core stream functionality.
    /// </summary>
    public interface IStreamBase
        : IDisposableObject
    {
        /// <summary>
        /// Gets a value indicating whether the IStreamBase is open.
        /// </summary>
        bool IsOpen
        {
            // Becomes false once Close has been called.
            get;
        }

        /// <summary>
        /// Closes the IStreamBase instance.
        /// </summary>
        void Close();
    }
}
