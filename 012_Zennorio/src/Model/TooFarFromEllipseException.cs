/*
 * Argument exception for input that lies too far from an ellipse.
 */
using System;
using System.Linq;

namespace Zennorio.Model
{
    internal class TooFarFromEllipseException : ArgumentException
    {
        public TooFarFromEllipseException() : base("Too far from ellipse.")
        {
        }
    }
}
