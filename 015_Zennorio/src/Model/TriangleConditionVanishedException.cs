/*
 * Exception naming three values that break the triangle condition. It keeps the names in Data1Name
 * to Data3Name and builds them into the message, e.g. "a, b and c values vanish the triangle
 * condition."
 */
using System;

namespace Zennorio.Model
{
    public class TriangleConditionVanishedException : Exception
    {
        public TriangleConditionVanishedException(string data1_name, string data2_name, string data3_name)
            : base(string.Format("{0}, {1} and {2} values vanish the triangle condition.", data1_name, data2_name, data3_name))
        {
            Data1Name = data1_name;
            Data2Name = data2_name;
            Data3Name = data3_name;
        }

        public string Data1Name { get; private set; }
        public string Data2Name { get; private set; }
        public string Data3Name { get; private set; }
    }
}
