/*
 * ArgumentException whose message is the argument name followed by "incorrect.", e.g. "width
 * incorrect.".
 */
using System;

namespace Zennorio.Model
{
    public class IncorrectArgumentException : ArgumentException
    {
        public IncorrectArgumentException(string arg_name)
            : base(string.Format("{0} incorrect.", arg_name), arg_name)
        {
        }
    }
}
