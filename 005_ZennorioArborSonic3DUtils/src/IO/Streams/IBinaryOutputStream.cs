using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a write-only binary stream.
    /// </summary>
    public interface IBinaryOutputStream
        : IBuiltInTypesOutputStream
    {
        /// <summary>
        /// Write a byte array.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        void Write(byte[] buffer);

        /// <summary>
        /// Write a byte array.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="iOffset">Start of output range.</param>
        /// <param name="iCnt">Number of bytes to write.</param>
        void Write(byte[] buffer, int iOffset, int iCnt);
    }
}
