/*
 * ArgumentException with the fixed message "Too plane." and no ParamName.
 */
using System;

namespace Zennorio.Model
{
    public class TooPlaneException : ArgumentException
    {
        public TooPlaneException() : base("Too plane.")
        {
        }
    }
}
