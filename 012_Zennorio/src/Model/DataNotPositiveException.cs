/*
 * Argument exception naming a parameter whose value had to be positive.
 */
using System;

namespace Zennorio.Model
{
    internal class DataNotPositiveException : ArgumentException
    {
        public DataNotPositiveException(string arg_name) : base("Not positive.", arg_name)
        {
        }
    }
}
