/*
 * Holds one named numeric value of a projection as a mutable name/value pair; the constructor sets
 * both fields and the properties read or replace them without any checks.
 */
using System;

namespace GeoAPI.CoordinateSystems
{
    /// <summary>
    /// A single parameter in projection
    /// </summary>
    [Serializable]
    internal class Parameter
    {
        private string _Name;
        private double _Value;
        public Parameter(string name, double value)
        {
            _Name = name;
            _Value = value;
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public double Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
