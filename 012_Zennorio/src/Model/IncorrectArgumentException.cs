using System;

namespace Zennorio.Model
{
    /// <summary>
    /// Raised when an argument is invalid for a reason not covered by a more specific type.
    /// </summary>
    internal class IncorrectArgumentException : ArgumentException
    {
        public IncorrectArgumentException(string arg_name) : base($"{arg_name} incorrect.", arg_name)
        {
        }
    }
}
