/*
 * Builds dot-separated key strings through chained properties: the static ID starts an empty path,
 * and each instance property appends its own name and returns the same object, so
 * Reportable.ID.Tree.Layers.LayerName gives "Tree.Layers.LayerName". ToString or the implicit
 * conversion turns a chain into that string, so it can be passed wherever a string key is
 * expected. Nothing restricts which names follow which, so any order of properties yields a path.
 */
using Zennorio.Utils;

namespace Zennorio.Report.InterProcess
{
    /// <summary>
    /// Instances are mutable: reading a property changes the object it is read from instead of
    /// copying it, so after r = Reportable.ID.Tree, reading r.Layers leaves r itself at
    /// "Tree.Layers"; keep chains short-lived rather than stored.
    /// </summary>
    public class Reportable
    {
        /// <summary>
        /// Being private, the constructor leaves ID as the only way in, so every chain starts from
        /// an empty path.
        /// </summary>
        private Reportable()
        {
        }

        /// <summary>
        /// Starts empty so the first name is written without a leading dot; Reportable.ID alone
        /// therefore converts to an empty string.
        /// </summary>
        private string path = string.Empty;
        /// <summary>
        /// Adds a dot only when the path already has content: "Tree" then "Layers" gives "Tree" and
        /// then "Tree.Layers". Returning this rather than a new object is what makes chaining work
        /// and also what makes each getter mutate.
        /// </summary>
        private Reportable Append(string str)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = str;
            }
            else
            {
                path += "." + str;
            }

            return this;
        }

        /// <summary>
        /// Returns a new object on each read, so separate chains started from ID never share a
        /// path.
        /// </summary>
        public static Reportable ID
        {
            get
            {
                return new Reportable();
            }
        }

        /// <summary>
        /// Each instance property below appends a segment spelled exactly like its own name and
        /// returns the same instance.
        /// </summary>
        public Reportable ProjectName
        {
            get
            {
                return Append("ProjectName");
            }
        }
        public Reportable GenerationDate
        {
            get
            {
                return Append("GenerationDate");
            }
        }
        public Reportable GenerationTime
        {
            get
            {
                return Append("GenerationTime");
            }
        }

        public Reportable Tree
        {
            get
            {
                return Append("Tree");
            }
        }

        public Reportable Layers
        {
            get
            {
                return Append("Layers");
            }
        }

        public Reportable LayerName
        {
            get
            {
                return Append("LayerName");
            }
        }

        public Reportable Evaluation
        {
            get
            {
                return Append("Evaluation");
            }
        }

        public Reportable Images
        {
            get
            {
                return Append("Images");
            }
        }

        public Reportable Height
        {
            get
            {
                return Append("Height");
            }
        }

        public Reportable SensorPositionScheme
        {
            get
            {
                return Append("SensorPositionScheme");
            }
        }

        public Reportable SensorCount
        {
            get
            {
                return Append("SensorCount");
            }
        }

        public Reportable SensorPositionData
        {
            get
            {
                return Append("SensorPositionData");
            }
        }

        /// <summary>
        /// Matrix and units properties are independent segments:
        /// Reportable.ID.Tree.VelocityMatrixUnits gives "Tree.VelocityMatrixUnits", not a path
        /// nested under VelocityMatrix.
        /// </summary>
        public Reportable AverageAbsoluteTimeMatrix
        {
            get
            {
                return Append("AverageAbsoluteTimeMatrix");
            }
        }

        public Reportable AverageRelativeTimeMatrix
        {
            get
            {
                return Append("AverageRelativeTimeMatrix");
            }
        }

        public Reportable RegularizedTimeMatrix
        {
            get
            {
                return Append("RegularizedTimeMatrix");
            }
        }

        public Reportable TimeMatrixUnits
        {
            get
            {
                return Append("TimeMatrixUnits");
            }
        }

        public Reportable VelocityMatrix
        {
            get
            {
                return Append("VelocityMatrix");
            }
        }

        public Reportable VelocityMatrixUnits
        {
            get
            {
                return Append("VelocityMatrixUnits");
            }
        }

        public Reportable SpeciesName
        {
            get
            {
                return Append("SpeciesName");
            }
        }

        public Reportable ProjectNotes
        {
            get
            {
                return Append("ProjectNotes");
            }
        }

        public Reportable TreeProperties
        {
            get
            {
                return Append("TreeProperties");
            }
        }
        public Reportable WindModel
        {
            get
            {
                return Append("WindModel");
            }
        }

        public Reportable TerrainCategory
        {
            get
            {
                return Append("TerrainCategory");
            }
        }

        public Reportable CrownModel
        {
            get
            {
                return Append("CrownModel");
            }
        }

        public Reportable Area
        {
            get
            {
                return Append("Area");
            }
        }

        public Reportable TopHeight
        {
            get
            {
                return Append("TopHeight");
            }
        }

        public Reportable CenterHeight
        {
            get
            {
                return Append("CenterHeight");
            }
        }

        public Reportable CalculatedCenterHeight
        {
            get
            {
                return Append("CalculatedCenterHeight");
            }
        }

        public Reportable BottomHeight
        {
            get
            {
                return Append("BottomHeight");
            }
        }

        public Reportable TiltAngle
        {
            get
            {
                return Append("TiltAngle");
            }
        }

        public Reportable TiltSensorDirection
        {
            get
            {
                return Append("TiltSensorDirection");
            }
        }

        public Reportable TiltDirection
        {
            get
            {
                return Append("TiltDirection");
            }
        }
        /// <summary>
        /// The underscore stays inside the segment, so this appends "WindVelocity_Name" as one
        /// piece; there is no WindVelocity property to chain Name or Value onto.
        /// </summary>
        public Reportable WindVelocity_Name
        {
            get
            {
                return Append("WindVelocity_Name");
            }
        }

        public Reportable WindVelocity_Value
        {
            get
            {
                return Append("WindVelocity_Value");
            }
        }

        public Reportable DryAirTemperature
        {
            get
            {
                return Append("DryAirTemperature");
            }
        }

        public Reportable DragFactor
        {
            get
            {
                return Append("DragFactor");
            }
        }

        public Reportable YieldStrength
        {
            get
            {
                return Append("YieldStrength");
            }
        }

        public Reportable WindLoad
        {
            get
            {
                return Append("WindLoad");
            }
        }

        public Reportable SafetyFactor
        {
            get
            {
                return Append("SafetyFactor");
            }
        }
        public Reportable Statical
        {
            get
            {
                return Append("Statical");
            }
        }

        public Reportable Moment
        {
            get
            {
                return Append("Moment");
            }
        }
        public Reportable DecayedAreaRatio
        {
            get
            {
                return Append("DecayedAreaRatio");
            }
        }

        public Reportable WeightAboveLayer
        {
            get
            {
                return Append("WeightAboveLayer");
            }
        }

        public Reportable AvgWallThickness
        {
            get
            {
                return Append("AvgWallThickness");
            }
        }

        public Reportable MaxStressValue
        {
            get
            {
                return Append("MaxStressValue");
            }
        }

        public Reportable LayerSafetyFactor
        {
            get
            {
                return Append("LayerSafetyFactor");
            }
        }

        public Reportable RiskRating
        {
            get
            {
                return Append("RiskRating");
            }
        }

        /// <summary>
        /// The string is taken from the path at the moment of conversion, so properties read on the
        /// same instance afterwards do not alter a string already produced.
        /// </summary>
        public static implicit operator string(Reportable id)
        {
            return id.ToString();
        }

        /// <summary>
        /// Returns the stored path directly, which is the empty string until a property has been
        /// read.
        /// </summary>
        public override string ToString()
        {
            return path;
        }
    }
}
