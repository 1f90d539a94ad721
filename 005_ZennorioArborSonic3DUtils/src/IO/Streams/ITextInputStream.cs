using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a read-only text stream.
    /// </summary>
    public interface ITextInputStream
        : IInputStream<string>
        , IInputStream<char>
    {
        /// <summary>
        /// Read a range of charactesr.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="iOffset">Start of output range.</param>
        /// <param name="iCnt">Number of characters to read.</param>
        /// <returns>Returns the number of characters read.</returns>
        int Read(char[] buffer, int iOffset, int iCnt);

        /// <summary>
        /// Read the entire text.
        /// </summary>
        /// <returns>Entire text.</returns>
        string ReadToEnd();
    }
}
