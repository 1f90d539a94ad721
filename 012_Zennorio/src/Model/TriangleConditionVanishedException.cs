/*
 * Raised when three named values break the triangle condition; it keeps each name so callers can
 * report which inputs failed.
 */
using System;

namespace Zennorio.Model
{
    internal class TriangleConditionVanishedException : Exception
    {
        /// <summary>
        /// Names are stored in the order given and also appear in the message text.
        /// </summary>
        public string Data1Name { get; private set; }
        public string Data2Name { get; private set; }
        public string Data3Name { get; private set; }
       
        public TriangleConditionVanishedException(string data1_name, string data2_name, string data3_name) :
            base($"{data1_name}, {data2_name} and {data3_name} values vanish the triangle condition.")
        {
            Data1Name = data1_name;
            Data2Name = data2_name;
            Data3Name = data3_name;
        }
    }
}
