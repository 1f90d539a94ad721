using System;

namespace GeoAPI.CoordinateSystems
{
    /// <summary>
    /// Holds an axis name and orientation and renders them as WKT or XML. Both properties stay
    /// mutable after construction.
    /// </summary>
    [Serializable]
    public class AxisInfo
    {
        private string _Name;
        private AxisOrientationEnum _Orientation;
        public AxisInfo(string name, AxisOrientationEnum orientation)
        {
            _Name = name;
            _Orientation = orientation;
        }

        /// <summary>
        /// Gets the name of axis
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Gets the orientation of axis
        /// </summary>
        public AxisOrientationEnum Orientation
        {
            get { return _Orientation; }
            set { _Orientation = value; }
        }

        /// <summary>
        /// Returns Well-Known Text string representation
        /// </summary>
        public string WKT
        {
            // AXIS[<axis name> { , <orientation>  }]

            get
            {
                // The orientation is written as its enum member name in upper case. The invariant
                // conversion keeps the output the same on every locale.
                return string.Format("AXIS[\"{0}\", {1}]", Name, Orientation.ToString().ToUpperInvariant());
            }
        }

        /// <summary>
        /// Gets the XML string representation
        /// </summary>
        public string XML
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "<CS_AxisInfo Name=\"{0}\" Orientation=\"{1}\"/>",
                                     Name, Orientation.ToString().ToUpperInvariant());
            }
        }
    }
}
