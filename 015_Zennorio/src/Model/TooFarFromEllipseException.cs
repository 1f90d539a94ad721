/*
 * ArgumentException with the fixed message "Too far from ellipse." and no ParamName.
 */
using System;

namespace Zennorio.Model
{
    public class TooFarFromEllipseException : ArgumentException
    {
        public TooFarFromEllipseException() : base("Too far from ellipse.")
        {
        }
    }
}
