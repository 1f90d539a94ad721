using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;
using System;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    /// <summary>
    /// Spatial content for outer sensors.
    /// </summary>
    public class OuterExtSpatialContent : SpatialContent
    {
        /// <summary>
        /// Key names in the saved state; renaming one breaks loading of previously saved geometry.
        /// </summary>
        private struct SettingNames
        {
            public const string Plane_IsValid = "Plane_IsValid";
            public const string Plane_Normal = "Plane_Normal";
            public const string Plane_Center = "Plane_Center";
            public const string Plane_Spin = "Plane_Spin";

            public const string AngleToNorth = "AngleToNorth";
        }

        /// <summary>
        /// Create a new OuterExtSpatialContent.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="geometry">The geometry.</param>
        protected internal OuterExtSpatialContent(OuterExtSpatialContentType type, OuterExtSensorPositions geometry)
            : base(type)
        {
            DataInput<double> planeHeight;
            // The initial value -1 fails the non-negative check and is replaced with 0 just after
            // registration, so the height starts valid.
            PlaneHeight = planeHeight = new DataInput<double>() { Validator = Validators.Double.NonNegative, Value = -1 };
            // Registered with false flags so the height stays hidden from the project section.
            RegisterDataFlowProperty(planeHeight, false, false); //so it won't be listed in project section
            PlaneHeight.Value = 0;

            DataInput<OuterExtSensorPositions> sensorPositions;
            SensorPositions = sensorPositions = new DataInput<OuterExtSensorPositions>()
            {
                Validator = sp => sp != null && sp.IsValid
            };
            RegisterDataFlowProperty(sensorPositions, true, true);
            // The geometry passed in must not be null; an invalid geometry is stored but fails
            // validation.
            SensorPositions.Value = geometry ?? throw new ArgumentNullException(nameof(geometry));
        }

        /// <summary>
        /// Called when data links are connected.
        /// Derived classes should override this so that connections can be established.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            base.OnDataLinksConnected();

            // Subscribing and then raising once right away brings the derived plane and depth
            // values in line with the current inputs.
            PlaneHeight.Changed += PlaneHeightChanged;
            PlaneHeight.RaiseChanged();

            SensorPositions.Changed += SensorPositionsChanged;
            SensorPositions.RaiseChanged();
        }

        void PlaneHeightChanged(object sender, EventArgs e)
        {
            if (PlaneHeight.IsValid)
            {
                // The plane is horizontal at height z with a +Z normal and zero spin; for example,
                // a height of 1.5 gives center (0, 0, 1.5).
                plane.Value = new Plane(new Vector3D(0, 0, PlaneHeight.Value), new Vector3D(0, 0, 1), 0);
            }
            else
            {
                plane.Value = null;
            }
        }

        void SensorPositionsChanged(object sender, EventArgs e)
        {
            if (SensorPositions.IsValid)
            {
                penetration_depth.Value = SensorPositions.Value.PenetrationDepth;
                bark_thickness.Value = SensorPositions.Value.BarkThickness;
                raw_plane_coords.Value = SensorPositions.Value.PlaneCoordinates;
            }
            else
            {
                // With invalid positions, penetration depth falls back to the default while bark
                // thickness becomes NaN and the plane coordinates become null.
                penetration_depth.Value = base.DefaultPenetrationDepth;
                bark_thickness.Value = double.NaN;
                raw_plane_coords.Value = null;
            }
        }

        /// <summary>
        /// Gets the height of the plane on which the sensors are found.
        /// </summary>
        public IDataInput<double> PlaneHeight { get; private set; }
        /// <summary>
        /// Gets or sets the sensor positions.
        /// The sensor positions are in the coordinate system where 
        /// X is in the plane and is parallel to the default rotation axis,
        /// Y is in the plane, 
        /// and Z is parallel to the trunk's inverse rotation axis.
        /// </summary>
        public IDataInput<OuterExtSensorPositions> SensorPositions { get; private set; }

        /// <summary>
        /// Gets the serialized state.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                SettingObject so = new SettingObject();
                so.AddValue(SettingNames.Plane_IsValid).Write(Plane.IsValid);
                if (Plane.IsValid)
                {
                    so.Add(SettingNames.Plane_Center, Plane.Value.Center.AsSettingObject);
                    so.Add(SettingNames.Plane_Normal, Plane.Value.Normal.AsSettingObject);
                    // Spin is written as 0 so the key stays present for readers that expect it.
                    so.AddValue(SettingNames.Plane_Spin).Write(0); //no longer needed, so we can just write 0
                }
                so.AddValue(SettingNames.AngleToNorth).Write(AngleToNorth.Value);
                if (SensorPositions.IsValid)
                {
                    SensorPositions.Value.AppendSerializedStateTo(so);
                }
                else
                {
                    OuterExtSensorPositions.AppendInvalid(so);
                }

                return so;
            }
            set
            {
                if (value != null)
                {
                    Ensure.IsTrue(value.IsObject, "value.IsObject");
                    SettingObject so = (SettingObject)value;

                    if (so.GetValue(SettingNames.Plane_IsValid).ReadBoolean())
                    {
                        // Only the Z value of the saved center is used; the plane is always
                        // rebuilt as a horizontal plane at that height.
                        PlaneHeight.Value = Vector3D.FromSettingObject(so.GetObject(SettingNames.Plane_Center)).Z;
                    }
                    else
                    {
                        // NaN is set when the saved plane is invalid; a NaN height is then
                        // reported as invalid and the plane becomes null.
                        PlaneHeight.Value = double.NaN;
                    }

                    // Older saved states without this key load with an angle of 0.
                    if (so.TryGetValue(SettingNames.AngleToNorth, out var att))
                    {
                        AngleToNorth.Value = att.ReadDouble();
                    }
                    else
                    {
                        AngleToNorth.Value = 0;
                    }

                    SensorPositions.Value = OuterExtSensorPositions.LoadFrom(so);
                }
            }
        }

    /// <summary>
    /// Auto corrects the geometry.
    /// </summary>
    public void AutoCorrectGeometry()
        {
            // Each correction replaces the value with a clone, so each change raises a change
            // event; the order matters because the too-small depth check runs after any bark
            // thickness reset.
            if (HasTooLargePD_BT == true)
            {
                if (SensorPositions.Value.BarkThickness > MaxBT)
                {
                    SensorPositions.Value = SensorPositions.Value.Clone(bt: 0);
                }
                if (SensorPositions.Value.PenetrationDepth > MaxPD)
                {
                    SensorPositions.Value = SensorPositions.Value.Clone(pd: 2);
                }
            }

            if (HasTooSmallPD == true)
            {
                // A depth that is too small is set to bark thickness plus 1, for example a bark
                // thickness of 3 gives a depth of 4.
                SensorPositions.Value = SensorPositions.Value.Clone(pd: BarkThickness.Value + 1);
            }

            if (HasTooLargeParameter == true)
            {
                // Any raw parameter above the limit is set to 0, and the rest keep their value.
                SensorPositions.Value = SensorPositions.Value.Clone(param => param.Value > MaxOtherParameter ? 0 : param.Value);
            }
        }

        /// <summary>
        /// Returns whether or not the given parameter has a too-large value.
        /// </summary>
        public bool? HasTooLargeParameter
        {
            get
            {
                // Null means the question cannot be answered because the sensor positions are
                // invalid.
                if (!SensorPositions.IsValid)
                {
                    return null;
                }
                return SensorPositions.Value.RawData
                    .Any(d => d.Value > MaxOtherParameter);
            }
        }
    }
}
