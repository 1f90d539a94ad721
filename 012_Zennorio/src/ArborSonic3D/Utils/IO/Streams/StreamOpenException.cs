/*
 * An IOException subtype thrown by the StreamConditions.IsClosed check when a stream that must be
 * closed is still open.
 */
using System;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class StreamOpenException : IOException
    {
        public StreamOpenException()
            : base()
        {
        }

        public StreamOpenException(string sMessage)
            : base(sMessage)
        {
        }

        public StreamOpenException(string sMessage, Exception innerException)
            : base(sMessage, innerException)
        {
        }
    }
}
