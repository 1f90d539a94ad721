/*
 * Builds a velocity map for a layer from regularized travel times and sensor distances, and
 * persists measurement rulers. CalculateMap checks that every input is valid and that the matrix
 * shapes agree. It then rebuilds the times from clamped velocities and runs an inverse Radon
 * pipeline. The results are the map and the homographies between map and plane. Rulers live in a
 * plain list saved as an array of point strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Taxonomy2;

namespace Zennorio.Content
{
    internal class StdVelocityMapContent : VelocityMapContent
    {
        public override Zennorio.ArborSonic3D.Utils.IO.Settings.ISettingNode SerializedState
        {
            get
            {
                var result = new Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject();

                var rulers = result.AddArrayOfObjects("Rulers");

                foreach (var ruler in this.Rulers)
                {
                    ruler.SaveTo(rulers);
                }

                return result;
            }
            set
            {
                // Rulers are cleared first, so a null value or a missing "Rulers" key leaves the
                // list empty; a node that is not a SettingObject makes the cast throw.
                this.Rulers.Clear();
                if (value == null) return;
                var obj = (Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject)value;
                if (obj.ContainsKey("Rulers"))
                {
                    var rulers = obj.GetArrayOfObjects("Rulers");
                    foreach (var rulerObj in rulers)
                    {
                        this.Rulers.Add(Ruler.LoadFrom(rulerObj));
                    }
                }
            }
        }

        private readonly List<Ruler> _rulers = new List<Ruler>();
        public IList<Ruler> Rulers => this._rulers;

        /// <summary>
        /// Rulers is a plain list with no change notification; this raises the base class hard-data
        /// change on demand.
        /// </summary>
        public void MarkContentAsChanged()
        {
            this.OnHardDataChanged();
        }

        public Zennorio.DataFlow.IDataLink<Zennorio.F3DModel.ProjectOptions> ProjectOptions { get; private set; }

        public Zennorio.DataFlow.IDataLink<TaxonomyNode> TreeSpecies { get; private set; }

        protected internal StdVelocityMapContent(StdVelocityMapContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(this.ProjectOptions = new DataFlow.DataLink<Zennorio.F3DModel.ProjectOptions>());

            RegisterDataFlowProperty(this.TreeSpecies = new DataFlow.DataLink<TaxonomyNode>());
        }

        protected override void OnDataLinksConnected()
        {
            base.OnDataLinksConnected();
        }

        protected override void CalculateMap()
        {
            var timesInMicroSec = this.RegularizedTimes.IsValid ? this.RegularizedTimes.Value.Full : null;
            var distancesInCm = this.DistancesInCM.IsValid ? this.DistancesInCM.Value.Full : null;
            // Short-circuiting checks validity before reading ColumnCount, so the null matrices
            // taken from invalid inputs are never dereferenced. The times must be square, match
            // the sensor count and match the distance matrix's shape. TreeSpecies must be
            // non-null.
            if (this.PlaneCoordinates.IsValid && this.RegularizedTimes.IsValid && this.MapResolution.IsValid && this.DistancesInCM.IsValid && this.MinRawLineVelocityInMps.IsValid && this.ProjectOptions.IsValid
                && timesInMicroSec.ColumnCount == this.PlaneCoordinates.Value.Count && timesInMicroSec.RowCount == this.PlaneCoordinates.Value.Count && timesInMicroSec.RowCount == distancesInCm.RowCount && timesInMicroSec.ColumnCount == distancesInCm.ColumnCount && this.TreeSpecies.IsValid && this.TreeSpecies.Value != null)
            {
                var modifiedTimeMatrix = GetClampedTimeMatrix(timesInMicroSec, distancesInCm);

                var radon = new Zennorio.Model.InverseRadon(this.PlaneCoordinates.Value.Select(lv => lv.Value).ToList(), this.MapResolution.Value);

                radon.RegularizedTimes = modifiedTimeMatrix;

                // The steps run in a fixed sequence, each working on the radon object's state from
                // the previous one; InvertMap takes the sensor type's maximum velocity.
                radon.RadonTransform();

                radon.Filtering();
                radon.BackProject(1.025);
                radon.Blur(1);
                radon.Rescale();
                radon.InvertMap(this.ProjectOptions.Value.Sensors.MaxVelocityMps);

                this.map.Value = radon.VelocityMap.AsReadOnly();
                this.map2plane.Value = radon.Map2PlaneHomography.AsReadOnly();
                // plane2map is the matrix inverse of map2plane, so the two always map in opposite
                // directions.
                this.plane2map.Value = ((GeneralMatrix)radon.Map2PlaneHomography).Inverse().AsReadOnly();
            }
            else
            {
                this.map.Value = null;
                this.map2plane.Value = null;
                this.plane2map.Value = null;
            }
        }

        /// <summary>
        /// The diagonal is copied unchanged. Each other cell becomes the distance over the clamped
        /// velocity in microseconds: 50 cm at 500 m/s gives 0.5/500 = 0.001 s, stored as 1000.
        /// </summary>
        private IMatrix GetClampedTimeMatrix(IMatrix unclampedTime, IMatrix distances)
        {
            double FromCmToM(double cm) => cm / 100;
            double FromSecToUSec(double sec) => sec * 1000000;

            var clampedVelocity = VelocityGraphContent.GetClampedVelocityMatrix(unclampedTime, distances, this.MinRawLineVelocityInMps.Value.ValueMps);

            var result = new GeneralMatrix(unclampedTime.RowCount, unclampedTime.ColumnCount);

            for (int i = 0; i < unclampedTime.RowCount; i++)
            {
                for (int j = 0; j < unclampedTime.ColumnCount; j++)
                {
                    if (i == j)
                        result[i, j] = unclampedTime[i, j];
                    else
                    {
                        var time = FromCmToM(distances[i, j]) / clampedVelocity[i, j];
                        result[i, j] = FromSecToUSec(time);
                    }

                }
            }

            return result.AsReadOnly();
        }

        public class Ruler
        {
            public Vector2D Point1Cm { get; set; }
            public Vector2D Point2Cm { get; set; }

            static string ToString(Vector2D v)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:R};{1:R}", v.X, v.Y);
            }

            /// <summary>
            /// Splits at the first ';': "1.5;-2" gives (1.5,-2), while "1;2;3" fails because "2;3"
            /// is not a number. Null or a string without ';' also fails.
            /// </summary>
            static bool TryParse(string str, out Vector2D v)
            {
                int index = str?.IndexOf(';') ?? -1;
                if (index == -1)
                {
                    v = default(Vector2D);
                    return false;
                }
                string xStr = str.Substring(0, index);
                string yStr = str.Substring(index + 1);

                if (!double.TryParse(xStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double x) || !double.TryParse(yStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double y))
                {
                    v = default(Vector2D);
                    return false;
                }
                v = new Vector2D(x, y);
                return true;
            }

            /// <summary>
            /// Throws FormatException instead of returning a default point, so LoadFrom fails on
            /// the first bad point.
            /// </summary>
            static Vector2D ParsePoint(string str)
            {
                if (TryParse(str, out var v))
                    return v;
                throw new FormatException("Failed to parse ruler point: \"" + str + "\"!");
            }

            public void SaveTo(Zennorio.ArborSonic3D.Utils.IO.Settings.SettingArrayOfObjects array)
            {
                var ruler = array.Add();
                ruler.AddValue("Point1").Write(ToString(this.Point1Cm));
                ruler.AddValue("Point2").Write(ToString(this.Point2Cm));
            }

            /// <summary>
            /// Both Point1 and Point2 must be present and parse, or loading this ruler fails.
            /// </summary>
            public static Ruler LoadFrom(Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject obj)
            {
                var point1 = obj.GetValue("Point1").ReadString();
                var point2 = obj.GetValue("Point2").ReadString();

                var p1 = ParsePoint(point1);
                var p2 = ParsePoint(point2);

                return new Ruler() { Point1Cm = p1, Point2Cm = p2 };
            }
        }
    }
}
