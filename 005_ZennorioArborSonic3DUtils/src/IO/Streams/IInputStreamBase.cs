namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides the base functionnality for all input streams.
    /// </summary>
    public interface IInputStreamBase
        : IStreamBase
    {
        /// <summary>
        /// Gets a value indicating whether the current position is at the end of the input.
        /// </summary>
        bool IsAtEnd
        {
            // Checked before reading, since no more values follow once it is true.
            get;
        }
    }
}
