using System;

namespace Zennorio.TimeRowReaders
{
    /// <summary>
    /// Exception class used for reporting that no time row reader has been found.
    /// </summary>
    internal class NoTimeRowReaderException : Exception
    {
        public NoTimeRowReaderException()
        {
        }

        public NoTimeRowReaderException(string message)
            : base(message)
        {
        }

        public NoTimeRowReaderException(string message, Exception inner_ex)
            : base(message, inner_ex)
        {
        }
    }
}
