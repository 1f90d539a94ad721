/*
 * ArgumentException with the fixed message "Not positive." and the given ParamName.
 */
using System;

namespace Zennorio.Model
{
    public class DataNotPositiveException : ArgumentException
    {
        public DataNotPositiveException(string arg_name) : base("Not positive.", arg_name)
        {
        }
    }
}
