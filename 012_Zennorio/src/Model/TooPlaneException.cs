/*
 * Argument exception for points judged too close to planar.
 */
using System;

namespace Zennorio.Model
{
    internal class TooPlaneException : ArgumentException
    {
        public TooPlaneException() : base("Too plane.")
        {
        }
    }
}
