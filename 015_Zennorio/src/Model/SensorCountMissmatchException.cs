/*
 * Exception with the fixed message "Sensor count missmatch." and nothing else.
 */
using System;

namespace Zennorio.Model
{
    public class SensorCountMissmatchException : Exception
    {
        public SensorCountMissmatchException()
            : base("Sensor count missmatch.")
        {
        }
    }
}
