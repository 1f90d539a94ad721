namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides the base functionnality for all output streams.
    /// </summary>
    public interface IOutputStreamBase
        : IStreamBase
    {
        /// <summary>
        /// Flush any buffered data.
        /// </summary>
        void Flush();
    }
}
