using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Stream wrapping options.
    /// </summary>
    [Flags]
    public enum StreamWrappingOptions
    {
        /// <summary>
        /// No behavior.
        /// </summary>
        None = 0,
        /// <summary>
        /// Underlying stream will be closed on destruction.
        /// </summary>
        CanClose = 1,
        /// <summary>
        /// Underlying stream will be disposed on destruction.
        /// </summary>
        CanDispose = 2,
        /// <summary>
        /// Convenient shortcut.
        /// </summary>
        CanCloseAndDispose = 3
    }
}
