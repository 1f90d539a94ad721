namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides an output stream.
    /// </summary>
    /// <typeparam name="T">Output type.</typeparam>
    public interface IOutputStream<T>
        : IOutputStreamBase
    {
        /// <summary>
        /// Write the a value to the stream.
        /// </summary>
        /// <param name="obj">Value to write.</param>
        void Write(T obj);
    }
}
