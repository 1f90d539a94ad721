/*
 * Feeds the derived spatial values of its base from two user-facing inputs. PlaneHeight becomes a
 * horizontal plane at that z value, and the sensor-position object supplies penetration depth,
 * bark thickness and raw plane coordinates. Both are wired in OnDataLinksConnected, which
 * subscribes and fires each change handler once so the derived values exist from the start.
 * SerializedState stores the plane, the angle to north and the sensor positions, and rebuilds the
 * height from the stored plane centre. AutoCorrectGeometry replaces out-of-range sensor parameters
 * with fixed or derived values.
 */
using System;
using System.Linq;

using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model;
using Zennorio.Model.Math;

namespace Zennorio.Content
{

    /// <summary>
    /// <see cref="SpatialContent"/> that is able to be used to calculate visualizable physical data from the 
    /// 'Ext' (extended by localid) input files, which include PenetrationDepth (PD) and BarkThickness (BT).
    /// </summary>
    public class OuterExtSpatialContent : SpatialContent
    {
        protected internal OuterExtSpatialContent(OuterExtSpatialContentType type, OuterExtSensorPositions geometry)
            : base(type)
        {
            // The starting value -1.0 does not pass the NonNegative validator, so the height
            // starts out invalid until 0.0 is written after registration.
            var no_nans = new DataInput<Double>
            {
                Validator = Validators.Double.NonNegative,
                Value = -1.0
            };
            PlaneHeight = no_nans;
            RegisterDataFlowProperty(no_nans);
            PlaneHeight.Value = 0.0;

            // A sensor-position value counts as valid only when it is non-null and reports IsValid
            // itself.
            var sensor_positions = new DataInput<OuterExtSensorPositions>
            {
                Validator = sp => sp != null && sp.IsValid
            };
            SensorPositions = sensor_positions;
            RegisterDataFlowProperty(sensor_positions, mandatory: true, trunkChange: true);
            // A null geometry throws ArgumentNullException before any value is stored, although
            // the input is already registered at this point.
            SensorPositions.Value = geometry ?? throw new ArgumentNullException(nameof(geometry));
        }

        /// <summary>
        /// Each handler is fired right after subscribing, so plane, depth, thickness and
        /// coordinates are computed from the current inputs as soon as links exist.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            base.OnDataLinksConnected();
            PlaneHeight.Changed += PlaneHeightChanged;
            PlaneHeight.RaiseChanged();
            SensorPositions.Changed += SensorPositionsChanged;
            SensorPositions.RaiseChanged();
        }
        private void PlaneHeightChanged(object sender, EventArgs e)
        {
            if(PlaneHeight.IsValid)
            {
                // Builds a plane with centre (0, 0, h), normal +Z and spin 0; for example, a
                // height of 1.5 gives a horizontal plane through z = 1.5.
                plane.Value = new Plane(new Vector3D(0.0, 0.0, PlaneHeight.Value), new Vector3D(0.0, 0.0, 1.0), 0.0);
            }
            else
            {
                plane.Value = null;
            }
        }

        /// <summary>
        /// Copies the values carried by valid sensor positions into the base inputs; invalid
        /// positions reset depth to its default, thickness to NaN and coordinates to null.
        /// </summary>
        private void SensorPositionsChanged(object sender, EventArgs e)
        {
            if(SensorPositions.IsValid)
            {
                penetration_depth.Value = SensorPositions.Value.PenetrationDepth;
                bark_thickness.Value = SensorPositions.Value.BarkThickness;

                raw_plane_coords.Value = SensorPositions.Value.PlaneCoordinates;
            }
            else
            {
                penetration_depth.Value = DefaultPenetrationDepth;
                bark_thickness.Value = Double.NaN;
                raw_plane_coords.Value = null;
            }
        }

        /// <remarks>
        /// User set height of the plane. Not to be mistaken with <see cref="Content.Plane"/>, 
        /// which is the calculated height of the plane.
        /// </remarks>
        public IDataInput<Double> PlaneHeight
        {
            get;
            private set;
        }

        /// <summary>
        /// See also <see cref="OuterExtSensorPositions.GetSensorPositions"/>
        /// </summary>
        public IDataInput<OuterExtSensorPositions> SensorPositions
        {
            get;
            private set;
        }


        private struct SettingNames
        {
            public const string Plane_IsValid = "Plane_IsValid";
            public const string Plane_Normal = "Plane_Normal";            
            public const string Plane_Center = "Plane_Center";
            public const string Plane_Spin = "Plane_Spin";

            public const string AngleToNorth = "AngleToNorth";
        }

        public override ISettingNode SerializedState
        {
            get
            {
                var os = new SettingObject();

                // The validity flag is always written, and the centre, normal and spin only when
                // the plane is valid; spin is always stored as 0.
                os.AddValue(SettingNames.Plane_IsValid).Write(Plane.IsValid);
                if(Plane.IsValid)
                {
                    os.Add(SettingNames.Plane_Center, Plane.Value.Center.AsSettingObject);
                    os.Add(SettingNames.Plane_Normal, Plane.Value.Normal.AsSettingObject);
                    os.AddValue(SettingNames.Plane_Spin).Write(0);
                }

                os.AddValue(SettingNames.AngleToNorth).Write(AngleToNorth.Value);

                // Sensor positions are appended to the same object, or an invalid marker is
                // written instead, so the reader always finds their entries.
                if(SensorPositions.IsValid)
                {
                    SensorPositions.Value.AppendSerializedStateTo(os);
                }
                else
                {
                    OuterExtSensorPositions.AppendInvalid(os);
                }

                return os;
            }
            set
            {
                if (value != null)
                {
                    Ensure.IsTrue(value.IsObject);
                    var os = (SettingObject)value;

                    // Only the z component of the stored centre is used; the stored normal and
                    // spin are not read back, because this content always rebuilds a horizontal
                    // plane.
                    if(os.GetValue(SettingNames.Plane_IsValid).ReadBoolean())
                    {
                        //height is taken from center z
                        PlaneHeight.Value = Vector3D.FromSettingObject(os.GetObject(SettingNames.Plane_Center)).Z;
                    }
                    else
                    {
                        // NaN marks a stored plane that was invalid.
                        PlaneHeight.Value = Double.NaN;
                    }

                    if(os.TryGetValue(SettingNames.AngleToNorth, out SettingValue angle_to_north_value))
                    {
                        AngleToNorth.Value = angle_to_north_value.ReadDouble();
                    }
                    else
                    {
                        // If AngleToNorth is missing, we sub it with 0.0.
                        AngleToNorth.Value = 0.0;
                    }

                    // Sensor positions are loaded last, after the height and the angle, and
                    // assigning them refreshes the derived depth and thickness values.
                    SensorPositions.Value = OuterExtSensorPositions.LoadFrom(os);
                }
            }
        }

        /// <summary>
        /// Fixes up geometry parameters of layer content.
        /// Used mainly to correct mistakenly defined geometry settings, which may cause negative or unusually large distances.
        /// </summary>        
        public void AutoCorrectGeometry()
        {
            // barkthickness and or PenetrationDepth may be huge.
            if(HasTooLargePD_BT == true)
            {
                // Judging by the calls here, the first Clone argument is the penetration depth and
                // the second the bark thickness, with null leaving a value as it is.
                if(SensorPositions.Value.BarkThickness > MaxBT)
                {
                    //set to valid but small
                    SensorPositions.Value = SensorPositions.Value.Clone(null, 0.0);
                }
                if(SensorPositions.Value.PenetrationDepth > MaxPD)
                {
                    SensorPositions.Value = SensorPositions.Value.Clone(2, null);
                }
            }

            // it can be so that BT > PD
            if (HasTooSmallPD == true)
            {
                // Forces the depth just above the bark thickness; for example, a thickness of 3.0
                // gives a new depth of 4.0.
                SensorPositions.Value = SensorPositions.Value.Clone(BarkThickness.Value + 1.0, null);
            }

            if (HasTooLargeParameter == true)
            {
                // Each raw parameter above MaxOtherParameter becomes 0, and every other parameter
                // keeps its value.
                SensorPositions.Value = SensorPositions.Value
                    .Clone(param => param.Value > MaxOtherParameter ? 0 : param.Value);
            }
        }

        /// <summary>
        /// Returns null while the sensor positions are invalid, and false when the raw data is
        /// empty, since Any finds no entry.
        /// </summary>
        public Boolean? HasTooLargeParameter
        {
            get
            {
                if (SensorPositions.IsValid == false)
                {
                    return null;
                }

                return SensorPositions.Value.RawData.Any(d => d.Value > MaxOtherParameter);
            }
        }
     
    }
}
