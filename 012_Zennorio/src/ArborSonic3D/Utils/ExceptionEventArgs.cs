using System;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    ///     EventArgs capable of storing any CLS exception.
    /// </summary>
    internal class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is stored as given; null is not rejected.
        /// </summary>
        public ExceptionEventArgs(Exception ex) => Exception = ex;

        public Exception Exception
        {
            get; private set;
        }
    }
}
