using System;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// Thrown when something tries to change an object after it has been frozen.
    /// </summary>
    internal class ObjectFrozenException : InvalidOperationException
    {
        /// <summary>
        /// The parameterless form supplies a fixed default message.
        /// </summary>
        public ObjectFrozenException() : base("Object can not be altered. It's frozen.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectFrozenException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public ObjectFrozenException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectFrozenException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="inner_exception">
        /// The inner_exception.
        /// </param>
        public ObjectFrozenException(string message, Exception inner_exception) : base(message, inner_exception)
        {
        }
    }
}
