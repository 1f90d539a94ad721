/*
 * Raised when two sets of sensors differ in size.
 */
using System;

namespace Zennorio.Model
{
    internal class SensorCountMissmatchException : Exception
    {
        public SensorCountMissmatchException()
            : base("Sensor count missmatch.")
        {
        }
    }
}
