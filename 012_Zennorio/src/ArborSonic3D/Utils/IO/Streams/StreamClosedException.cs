/*
 * An IOException subtype thrown by the StreamConditions.IsOpen check when a stream is used after
 * it was closed or before it was opened.
 */
using System;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class StreamClosedException : IOException
    {
        public StreamClosedException()
            : base()
        {
        }

        public StreamClosedException(string sMessage)
            : base(sMessage)
        {
        }

        public StreamClosedException(string sMessage, Exception innerException)
            : base(sMessage, innerException)
        {
        }
    }
}
