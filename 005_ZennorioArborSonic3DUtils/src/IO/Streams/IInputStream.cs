namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a input stream.
    /// </summary>
    /// <typeparam name="T">Input type.</typeparam>
    public interface IInputStream<T>
        : IInputStreamBase
    {
        /// <summary>
        /// Read the next value from input.
        /// </summary>
        /// <param name="obj">Value read.</param>
        void Read(out T obj);
    }
}
