/*
 * Turns raw 2D sensor coordinates, a plane and an angle into derived layout geometry, all
 * published as data-flow inputs. When data links connect, change handlers are wired and fired once
 * each. Raw coordinates feed the distance matrices and the rotated plane coordinates. The rotated
 * coordinates feed the bounding rectangle and maximum radius, which feed the 3D bounding box
 * together with the plane. Each derived value is rebuilt in full on change and set to Empty, NaN
 * or null when its inputs are invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zennorio.Model;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.Content
{
    public abstract class SpatialContent : Content
    {
        // ReSharper restore InconsistentNaming
        public Zennorio.DataFlow.IDataProvider<Plane> Plane { get { return this.plane; } }

        public Zennorio.DataFlow.IDataProvider<double> PenetrationDepth { get { return this.penetration_depth; } }

        public Zennorio.DataFlow.IDataProvider<double> BarkThickness { get { return this.bark_thickness; } }

        public Zennorio.DataFlow.IDataProvider<double> MaxRadius { get { return this.max_radius; } }

        public Zennorio.DataFlow.IDataProvider<BlindMatrices> Distances { get { return this.distances; } }

        public Zennorio.DataFlow.IDataProvider<Zennorio.Model.Math.Box> BoundingBox { get { return this.bounding_box; } }

        public Zennorio.DataFlow.IDataProvider<Zennorio.Model.Math.Rectangle> PlaneBoundingRect { get { return this.bounding_rect; } }

        public Zennorio.DataFlow.IDataProvider<IList<Zennorio.Model.OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>>> PlaneCoordinates { get { return this.plane_coords; } }

        public Zennorio.DataFlow.IDataInput<double> AngleToNorth { get { return this.angle_to_north; } }


        // ReSharper disable InconsistentNaming
        protected readonly Zennorio.DataFlow.DataInput<Plane> plane;

        /// <summary>
        /// Unrotated sensor coordinates; unlike the other inputs it is not passed to
        /// RegisterDataFlowProperty, and its Changed handler drives both UpdateDistances and
        /// UpdateOrientedPlaneCoordinates.
        /// </summary>
        protected Zennorio.DataFlow.DataInput<IList<Zennorio.Model.OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>>> raw_plane_coords;

        protected readonly Zennorio.DataFlow.DataInput<double> penetration_depth;

        protected Zennorio.DataFlow.DataInput<double> bark_thickness;


        private Zennorio.DataFlow.DataInput<IList<Zennorio.Model.OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>>> plane_coords;

        private Zennorio.DataFlow.DataInput<double> max_radius;

        private Zennorio.DataFlow.DataInput<Zennorio.Model.Math.Box> bounding_box;

        private Zennorio.DataFlow.DataInput<Zennorio.Model.Math.Rectangle> bounding_rect;

        private readonly Zennorio.DataFlow.DataInput<BlindMatrices> distances;

        private Zennorio.DataFlow.DataInput<double>  angle_to_north;

        public Zennorio.DataFlow.IDataLink<Zennorio.F3DModel.ProjectOptions> ProjectOptions { get; }

        // ReSharper restore InconsistentNaming

        public double DefaultPenetrationDepth => this.ProjectOptions.Value.Sensors == F3DModel.SensorParameters.Concrete ? 0 : 1;

        public const double MaxOtherParameter = 4000;             // in cm, not in metres, yes...

        public static double MaxPD = 12;     // in cm

        /// <summary>
        /// Computed once from MaxPD when the type is initialized, so assigning MaxPD later leaves
        /// MaxBT at 11 unless it is assigned too.
        /// </summary>
        public static double MaxBT = MaxPD - 1;     // in cm

        /// <summary>
        /// Null when any of the three inputs is invalid, false for concrete sensors, otherwise true
        /// when depth does not exceed bark thickness: PD 2 with BT 2 gives true, PD 2.5 with BT 2
        /// gives false.
        /// </summary>
        public bool? HasTooSmallPD
        {
            get
            {
                if (!this.PenetrationDepth.IsValid || !this.BarkThickness.IsValid || !this.ProjectOptions.IsValid)
                {
                    return null;
                }
                if (this.ProjectOptions.Value.Sensors == F3DModel.SensorParameters.Concrete)
                {
                    return false;
                }
                return this.PenetrationDepth.Value <= this.BarkThickness.Value;
            }
        }

        /// <summary>
        /// Same null and concrete rules as HasTooSmallPD; otherwise PD 12 with BT 11 gives false,
        /// while PD 12 with BT 11.5 gives true.
        /// </summary>
        public bool? HasTooLargePD_BT
        {
            get
            {
                if (!this.PenetrationDepth.IsValid || !this.BarkThickness.IsValid || !this.ProjectOptions.IsValid)
                {
                    return null;
                }
                if (this.ProjectOptions.Value.Sensors == F3DModel.SensorParameters.Concrete)
                {
                    return false;
                }
                return this.PenetrationDepth.Value > MaxPD || this.BarkThickness.Value > MaxBT;
            }
        }

        /// <summary>
        /// Validators bound each input: depths non-negative, radius positive, box and rectangle not
        /// Empty, coordinate lists non-null and non-empty, angle from 0 to 2π inclusive.
        /// </summary>
        protected SpatialContent(SpatialContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(this.ProjectOptions = new DataFlow.DataLink<F3DModel.ProjectOptions>());

            RegisterDataFlowProperty(this.distances = new DataFlow.DataInput<BlindMatrices>());

            RegisterDataFlowProperty(this.penetration_depth = new DataFlow.DataInput<double>() { Validator = DataFlow.Validators.Double.NonNegative });
            RegisterDataFlowProperty(this.bark_thickness = new DataFlow.DataInput<double>() { Validator = DataFlow.Validators.Double.NonNegative });
            RegisterDataFlowProperty(this.max_radius = new DataFlow.DataInput<double>() { Validator = DataFlow.Validators.Double.Positive });
            RegisterDataFlowProperty(this.plane = new DataFlow.DataInput<Plane>(), true);
            RegisterDataFlowProperty(this.bounding_box = new DataFlow.DataInput<Zennorio.Model.Math.Box>()
            { 
                Validator = (bb) => bb != Zennorio.Model.Math.Box.Empty,
            });
            RegisterDataFlowProperty(this.bounding_rect = new DataFlow.DataInput<Zennorio.Model.Math.Rectangle>()
            { 
                Validator = (br) => br != Zennorio.Model.Math.Rectangle.Empty,
            });
            this.raw_plane_coords = new DataFlow.DataInput<IList<Zennorio.Model.OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>>>() { Validator = (pc) => (pc != null && pc.Count > 0) };
            RegisterDataFlowProperty(this.plane_coords = new DataFlow.DataInput<IList<Zennorio.Model.OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>>>() { Validator = (pc) => (pc != null && pc.Count > 0) }, true);
            RegisterDataFlowProperty(this.angle_to_north = new DataFlow.DataInput<double>() { Validator = (a) => (a >= 0 && a <= 2 * Math.PI) }, autoUpdate: false);
        }

        /// <summary>
        /// Each handler is attached before its RaiseChanged so initial values are computed on
        /// connection, and the order matters because later handlers read what earlier ones produce.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            // Overwrites any earlier depth with 0 for concrete sensors or 1 otherwise, reading
            // ProjectOptions.Value, so ProjectOptions must be linked by now.
            this.penetration_depth.Value = this.DefaultPenetrationDepth;

            this.plane.Changed += (s, e) => this.UpdateBoundingBox();
            // A box built here before the rectangle is valid stays Empty only until the
            // PlaneCoordinates handler below rebuilds it.
            this.plane.RaiseChanged();

            this.raw_plane_coords.Changed += (s, e) =>
            {
                UpdateDistances();
                UpdateOrientedPlaneCoordinates();
            };
            // Writes plane_coords before its handler is attached; the explicit RaiseChanged below
            // processes that value.
            this.raw_plane_coords.RaiseChanged();

            // The rectangle is updated first because UpdateBoundingBox reads PlaneBoundingRect.
            this.PlaneCoordinates.Changed += (s, e) => {
                this.UpdatePlaneBoundingRectAndMaxRadius();
                this.UpdateBoundingBox();
            };
            this.PlaneCoordinates.RaiseChanged();
            this.angle_to_north.Changed += (s, e) => {
                UpdateOrientedPlaneCoordinates();
            };
            // An angle change rewrites plane_coords and cascades to rectangle, radius and box;
            // distances come from unrotated coordinates and are not recomputed.
            this.angle_to_north.RaiseChanged();
        }

        /// <summary>
        /// Scans the rotated points once for extremes and the longest vector: (1,2) and (-3,4) give
        /// left -3, right 1, bottom 2, top 4 and radius 5. The MaxValue/MinValue seeds cannot
        /// survive because the validator requires at least one point.
        /// </summary>
        private void UpdatePlaneBoundingRectAndMaxRadius()
        {
            if (this.PlaneCoordinates.IsValid)
            {
                var (left, right, bottom, top, maxRadius) = (double.MaxValue, double.MinValue, double.MaxValue, double.MinValue, 0d);
                foreach (var lv in this.PlaneCoordinates.Value)
                {
                    if (lv.Value.X < left) left = lv.Value.X;
                    if (lv.Value.X > right) right = lv.Value.X;
                    if (lv.Value.Y < bottom) bottom = lv.Value.Y;
                    if (lv.Value.Y > top) top = lv.Value.Y;
                    if (lv.Value.Length > maxRadius) maxRadius = lv.Value.Length;
                }

                this.bounding_rect.Value = new Zennorio.Model.Math.Rectangle(left, bottom, right, top);
                this.max_radius.Value = maxRadius;
            }
            else
            {
                this.bounding_rect.Value = Zennorio.Model.Math.Rectangle.Empty;
                this.max_radius.Value = double.NaN;
            }
        }

        /// <summary>
        /// Builds a zero-height box whose X and Y span the plane rectangle and whose corners both
        /// sit at the plane centre's Z.
        /// </summary>
        private void UpdateBoundingBox()
        {
            if (this.Plane.IsValid && this.PlaneBoundingRect.IsValid)
            {
                Zennorio.Model.Math.Rectangle planeBoundingRect = this.PlaneBoundingRect.Value;
                this.bounding_box.Value = new Zennorio.Model.Math.Box(
                    new Zennorio.Model.Math.Vector3D(planeBoundingRect.Left, planeBoundingRect.Bottom, this.Plane.Value.Center.Z),
                    new Zennorio.Model.Math.Vector3D(planeBoundingRect.Right, planeBoundingRect.Top, this.Plane.Value.Center.Z)
                );
            }
            else
            {
                this.bounding_box.Value = Zennorio.Model.Math.Box.Empty;
            }
        }

        private void UpdateDistances()
        {
            // Fills only cells with r<c and mirrors each value to c,r, giving a symmetric
            // count×count matrix.
            IMatrix GetDistanceMatrix_Release(IList<LayoutValue<Vector2D>> coords, bool isFull)
            {
                int count = coords.Count;
                GeneralMatrix distanceMatrix = new GeneralMatrix(count, count);

                void CalculateEucledianMatrix()
                {
                    for (int r = 0; r != distanceMatrix.RowCount; ++r)
                    {
                        for (int c = r + 1; c != distanceMatrix.ColumnCount; ++c)
                            distanceMatrix[r, c] = distanceMatrix[c, r] = (coords[r].Value - coords[c].Value).Length;
                    }
                }
                try
                {
                    var polygon = new PolygonLib.Polygon(coords.Select(lv => new PolygonLib.Vector(lv.Value.X, lv.Value.Y)).ToArray());
                    // In a concave outline a straight segment between two sensors can leave the
                    // polygon, so the visibility-graph shortest path is used; convex layouts use
                    // straight-line lengths.
                    if (polygon.IsConcave())
                    {
                        var visibilityGraph = polygon.GetVisibilityGraph();
                        for (int r = 0; r < distanceMatrix.RowCount; r++)
                        {
                            for (int c = r + 1; c < distanceMatrix.ColumnCount; c++)
                            {
                                var results = visibilityGraph.GetShortestPath(c, r);                                
                                if (!results.IsPathAvailable)
                                    throw new Exception("No path available!");
                                distanceMatrix[r, c] = distanceMatrix[c, r] = results.Distance;
                            }
                        }

                    }
                    else
                    {
                        CalculateEucledianMatrix();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing path, is logged and the whole matrix is
                    // refilled with straight-line distances, overwriting cells already set.
                    Log.FLog.Error("Failed to calculate distance matrix!", ex);
                    CalculateEucledianMatrix();
                }

                return distanceMatrix;
            }
            // Builds one matrix over all sensors and one over sensors whose Kind is not
            // BlindSensor, then combines them; five sensors with one blind give 5×5 and 4×4.
            if (this.raw_plane_coords.IsValid)
            {
                // Get distance matrix for all sensors:
                var distanceMatrix = GetDistanceMatrix_Release(this.raw_plane_coords.Value, true);

                // Get distance matrix for working sensors only:
                var distanceMatrixWithoutBlinds = GetDistanceMatrix_Release(this.raw_plane_coords.Value.Where(lv => lv.Kind != RawDataKind.BlindSensor).ToArray(), false);

                this.distances.Value = BlindMatrices.From(distanceMatrixWithoutBlinds, distanceMatrix, this.raw_plane_coords.Value).AsReadOnly();
            }
            else
            {
                this.distances.Value = null;
            }
        }

        private void UpdateOrientedPlaneCoordinates()
        {
            // Each entry is rotated by angle_to_north and copied with WithValue, keeping the list
            // order of raw_plane_coords.
            if (this.raw_plane_coords.IsValid)
            {
                var rotatedCoords = new List<LayoutValue<Vector2D>>();

                for (int i = 0; i < this.raw_plane_coords.Value.Count; i++)
                    rotatedCoords.Add(this.raw_plane_coords.Value[i].WithValue(this.raw_plane_coords.Value[i].Value.Rotate(this.angle_to_north.Value)));

                this.plane_coords.Value = rotatedCoords.AsReadOnly();
            }
            else
            {
                this.plane_coords.Value = null;
            }
        }
    }
}
