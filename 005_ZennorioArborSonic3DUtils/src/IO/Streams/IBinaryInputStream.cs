using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a read-only binary stream.
    /// </summary>
    public interface IBinaryInputStream
        : IBuiltInTypesInputStream
    {
        /// <summary>
        /// Read more than one byte.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="iOffset">Start of output range.</param>
        /// <param name="iCnt">Number of bytes to read.</param>
        /// <returns>Returns the number of bytes read.</returns>
        int Read(byte[] buffer, int iOffset, int iCnt);
    }
}
