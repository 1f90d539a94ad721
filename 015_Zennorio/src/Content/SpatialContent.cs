using DijkstraNET;
using Zennorio.DataFlow;
using Zennorio.DataFlow.Validators;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorPositions;
using PolygonLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Double = Zennorio.DataFlow.Validators.Double;

namespace Zennorio.Content
{
	/// <summary>
	/// Represents a type of spatial content.
	/// </summary>
	public abstract class SpatialContentType : ContentType
	{
		/// <summary>
		/// Creates a spatial content object instance.
		/// </summary>
		/// <returns>A spatial content object instance.</returns>
		public abstract override Content Create();
	}
	
	/// <summary>
	/// Represents a spatial content.
	/// </summary>
	public abstract class SpatialContent : Content
	{
		/// <summary>
		/// Gets the plane.
		/// </summary>
		public IDataProvider<Plane> Plane => plane;
		/// <summary>
		/// Gets the penetration depth.
		/// </summary>
		public IDataProvider<double> PenetrationDepth => penetration_depth;
		/// <summary>
		/// Gets the bark thickness.
		/// </summary>
		public IDataProvider<double> BarkThickness => bark_thickness;
		/// <summary>
		/// Gets the max radius.
		/// </summary>
		public IDataProvider<double> MaxRadius => max_radius;
		/// <summary>
		/// Gets the distances of the sensors.
		/// </summary>
		public IDataProvider<BlindMatrices> Distances => distances;
		/// <summary>
		/// Gets the bounding box.
		/// </summary>
		public IDataProvider<Box> BoundingBox => bounding_box;
		/// <summary>
		/// Gets the plane bounding rect.
		/// </summary>
		public IDataProvider<Model.Math.Rectangle> PlaneBoundingRect => bounding_rect;
		/// <summary>
		/// Gets the plane coordinates.
		/// </summary>
		public IDataProvider<IList<LayoutValue<Vector2D>>> PlaneCoordinates => plane_coords;
		/// <summary>
		/// Gets the angle to north in radian.
		/// </summary>
		public IDataInput<double> AngleToNorth => angle_to_north;

		/// <summary>
		/// Gets the <see cref="ProjectOptions"/> object.
		/// </summary>
		public IDataLink<ProjectOptions> ProjectOptions { get; }

		/// <summary>
		/// Gets the default penetration depth.
		/// <para>
		/// If the sensors are made of concrete then it is <c>0</c>; otherwise it is <c>1</c>.
		/// </para>
		/// </summary>
		public double DefaultPenetrationDepth => ProjectOptions.Value.Sensors == SensorParameters.Concrete ? 0 : 1;

		/// <summary>
		/// Gets the value indicating that the content has too small penetration depth.
		/// <para>
		/// If the sensors are made of wood and the penetration depth is smaller than or equal to the bark thickness then the value is <c>true</c>; otherwise,
		/// if the sensors are made of wood and the condition above is not satisfied then the value is <c>false</c>;
		/// and if the sensors are made of concrete then the value is <c>false</c>; and
		/// if the value cannot be determined for other reasons then the <c>null</c> is returned.
		/// </para>
		/// </summary>
		public bool? HasTooSmallPD
		{
			get
			{
				// Null means undecided: any of the three inputs is still invalid, so the caller
				// cannot tell a good depth from a missing one.
				if (PenetrationDepth.IsValid && BarkThickness.IsValid && ProjectOptions.IsValid)
				{
					// Concrete sensors have a default depth of 0, so the bark comparison below
					// does not apply to them.
					if (ProjectOptions.Value.Sensors == SensorParameters.Concrete)
					{
						return false;
					}

					// Equality counts as too small: a tip that reaches exactly the bark thickness
					// is still reported.
					return PenetrationDepth.Value <= BarkThickness.Value;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the value indicating that the content has too large penetration depth or bark thickness.
		/// <para>
		/// If the sensors are made of wood and the penetration depth or the bark thickness is larger than <see cref="MaxPD"/> or <see cref="MaxBT"/> respectively then the value is <c>true</c>; otherwise,
		/// if the sensors are made of wood and the condition above is not satisfied then the value is <c>false</c>;
		/// and if the sensors are made of concrete then the value is <c>false</c>; and
		/// if the value cannot be determined for other reasons then the <c>null</c> is returned.
		/// </para>
		/// </summary>
		public bool? HasTooLargePD_BT
		{
			get
			{
				if (PenetrationDepth.IsValid && BarkThickness.IsValid && ProjectOptions.IsValid)
				{
					if (ProjectOptions.Value.Sensors == SensorParameters.Concrete)
					{
						return false;
					}

					// MaxBT is one less than MaxPD, so with the default of 12 a bark thickness of
					// 11.5 is flagged even if the depth is within range.
					return PenetrationDepth.Value > MaxPD || BarkThickness.Value > MaxBT;
				}

				return null;
			}
		}

		/// <summary>
		/// The maximum acceptable value for the penetration depth.
		/// </summary>
		public static double MaxPD = 12;
		/// <summary>
		/// The maximum acceptable value for the bark thickness.
		/// </summary>
		public static double MaxBT = MaxPD - 1;

		/// <summary>
		/// Gets the maximumf the other parameters.
		/// </summary>
		public const double MaxOtherParameter = 4000;

		protected readonly DataInput<Plane> plane;
		protected DataInput<IList<LayoutValue<Vector2D>>> raw_plane_coords;
		protected readonly DataInput<double> penetration_depth;
		protected DataInput<double> bark_thickness;
		private DataInput<IList<LayoutValue<Vector2D>>> plane_coords;
		private DataInput<double> max_radius;
		private DataInput<Box> bounding_box;
		private DataInput<Model.Math.Rectangle> bounding_rect;
		private readonly DataInput<BlindMatrices> distances;
		private DataInput<double> angle_to_north;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpatialContent"/> class.
		/// </summary>
		/// <param name="type">The type of the spatial content.</param>
		protected SpatialContent(SpatialContentType type) : base(type)
		{
			// Distances, depth, thickness and radius are registered with the same flags; plane and
			// plane coordinates use true as the first flag instead.
			RegisterDataFlowProperty(ProjectOptions = new DataLink<ProjectOptions>(), false, true);
			RegisterDataFlowProperty(distances = new DataInput<BlindMatrices>(), false, true);

			RegisterDataFlowProperty(
				penetration_depth = new DataInput<double>
				{
					Validator = Double.NonNegative
				},
				false, true);
			RegisterDataFlowProperty(
				bark_thickness = new DataInput<double>
				{
					Validator = Double.NonNegative
				},
				false, true);
			RegisterDataFlowProperty(
				max_radius = new DataInput<double>
				{
					Validator = Double.Positive
				},
				false, true);
			
			RegisterDataFlowProperty(plane = new DataInput<Plane>(), true, true);
			RegisterDataFlowProperty(
				bounding_box = new DataInput<Box>
				{
					Validator = (Box bb) => bb != Box.Empty
				},
				false, true);
			RegisterDataFlowProperty(
				bounding_rect = new DataInput<Model.Math.Rectangle>
				{
					Validator = (Model.Math.Rectangle br) => br != Model.Math.Rectangle.Empty
				},
				false, true);

			// The raw coordinates are not registered as a data-flow property; they are fed only by
			// derived classes and drive the distances and the rotated coordinates.
			raw_plane_coords = new DataInput<IList<LayoutValue<Vector2D>>>
			{
				Validator = (IList<LayoutValue<Vector2D>> pc) => pc != null && pc.Count > 0
			};
			RegisterDataFlowProperty(
				plane_coords = new DataInput<IList<LayoutValue<Vector2D>>>
				{
					Validator = (IList<LayoutValue<Vector2D>> pc) => pc != null && pc.Count > 0
				},
				true, true);

			// The angle is accepted only within [0, 2π], both ends included; the last flag here is
			// false, unlike the other inputs.
			RegisterDataFlowProperty(
				angle_to_north = new DataInput<double>
				{
					Validator = (double a) => a >= 0 && a <= 2 * Math.PI,
				},
				true, false);
		}

		/// <inheritdoc/>
		protected override void OnDataLinksConnected()
		{
			// The depth is reset to the sensor default each time links connect, so any earlier
			// value is overwritten.
			penetration_depth.Value = DefaultPenetrationDepth;
			// Each handler is attached and then fired once, so the derived values are computed
			// from the current inputs without waiting for a change.
			Plane.Changed += (s, e) => UpdateBoundingBox();
			Plane.RaiseChanged();

			// The distance matrices use the raw, unrotated coordinates; rotation does not change
			// distances, so only the oriented coordinates depend on the angle.
			raw_plane_coords.Changed += (s, e) => { UpdateDistances(); UpdateOrientedPlaneCoordinates(); };
			raw_plane_coords.RaiseChanged();

			// The rectangle and radius must be refreshed before the box, since UpdateBoundingBox
			// reads PlaneBoundingRect.
			PlaneCoordinates.Changed += (s, e) => { UpdatePlaneBoundingRectAndMaxRadius(); UpdateBoundingBox(); };
			PlaneCoordinates.RaiseChanged();

			angle_to_north.Changed += (s, e) => UpdateOrientedPlaneCoordinates();
			angle_to_north.RaiseChanged();
		}

		private void UpdatePlaneBoundingRectAndMaxRadius()
		{
			if (PlaneCoordinates.IsValid)
			{
				// The limits start inverted so the first point sets all four; the validator
				// guarantees at least one point.
				double left = double.MaxValue;
				double right = double.MinValue;
				double bottom = double.MaxValue;
				double top = double.MinValue;

				// The radius is the largest distance from the origin, not from the centroid; e.g.
				// a single point (3, 4) gives 5.
				double radius = 0;

				foreach (LayoutValue<Vector2D> lv in PlaneCoordinates.Value)
				{
					if (lv.Value.X < left)
					{
						left = lv.Value.X;
					}

					if (lv.Value.X > right)
					{
						right = lv.Value.X;
					}

					if (lv.Value.Y < bottom)
					{
						bottom = lv.Value.Y;
					}

					if (lv.Value.Y > top)
					{
						top = lv.Value.Y;
					}

					if (lv.Value.Length > radius)
					{
						radius = lv.Value.Length;
					}
				}
				
				bounding_rect.Value = new Model.Math.Rectangle(left, bottom, right, top);
				max_radius.Value = radius;
			}
			else
			{
				bounding_rect.Value = Model.Math.Rectangle.Empty;
				// NaN fails the Positive validator, so MaxRadius reports invalid rather than a
				// stale value.
				max_radius.Value = double.NaN;
			}
		}

		private void UpdateBoundingBox()
		{
			if (Plane.IsValid && PlaneBoundingRect.IsValid)
			{
				Model.Math.Rectangle bound_rect = PlaneBoundingRect.Value;
				// The box is flat: both corners share the plane centre's Z, so its height is zero.
				bounding_box.Value = new Box(
					new Vector3D(bound_rect.Left, bound_rect.Bottom, Plane.Value.Center.Z),
					new Vector3D(bound_rect.Right, bound_rect.Top, Plane.Value.Center.Z));
			}
			else
			{
				bounding_box.Value = Box.Empty;
			}
		}

		private void UpdateDistances()
		{
			// The isFull argument is not read inside this function.
			IMatrix GetDistanceMatrix_Release(IList<LayoutValue<Vector2D>> coords, bool isFull)
			{
				int nBlind = coords.Count;
				GeneralMatrix distance_matrix = new GeneralMatrix(nBlind, nBlind);

				void CalculateEucledianMatrix()
				{
					for (int r = 0; r != distance_matrix.RowCount; ++r)
					{
						for (int c = r + 1; c != distance_matrix.ColumnCount; ++c)
						{
							// Only the upper triangle is computed and mirrored; the diagonal keeps
							// its initial value.
							distance_matrix[r, c] = distance_matrix[c, r] = (coords[r].Value - coords[c].Value).Length;
						}
					}
				}

				try
				{
					var polygon = new Polygon(coords.Select(lv => new Vector(lv.Value.X, lv.Value.Y)).ToArray());
					// For a concave sensor outline the distance follows the shortest path through
					// the polygon's visibility graph instead of a straight chord.
					if (polygon.IsConcave())
					{
						Graph<string, string> visibilityGraph = polygon.GetVisibilityGraph();

						for (int r = 0; r < distance_matrix.RowCount; ++r)
						{
							for (int c = r + 1; c < distance_matrix.ColumnCount; ++c)
							{
								// Vertex indices are assumed to match the row and column indices
								// of the coordinate list.
								ShortestPathResult result = visibilityGraph.GetShortestPath(c, r);

								if (!result.IsPathAvailable)
								{
									// An unreachable pair aborts the whole path calculation; the
									// catch below then falls back to straight-line distances for
									// every pair.
									throw new Exception("No path available!");
								}

								distance_matrix[r, c] = distance_matrix[c, r] = result.Distance;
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
					FLog.Error("Failed to calculate distance matrix!", ex);
					// Any failure, including bad polygon input, logs and falls back to Euclidean
					// distances, so the matrix is always filled.
					CalculateEucledianMatrix();
				}

				return distance_matrix;
			}
			if (raw_plane_coords.IsValid)
			{
				IMatrix distanceMatrix = GetDistanceMatrix_Release(raw_plane_coords.Value, true);
				// The second matrix excludes blind sensors, so its size is the number of non-blind
				// points and its indices differ from the full matrix.
				IMatrix distanceBlindMatrix = GetDistanceMatrix_Release(raw_plane_coords.Value.Where(lv => lv.Kind != RawDataKind.BlindSensor).ToArray(), false);

				distances.Value = BlindMatrices.From(distanceBlindMatrix, distanceMatrix, raw_plane_coords.Value).AsReadOnly();
			}
			else
			{
				distances.Value = null;
			}
		}

		private void UpdateOrientedPlaneCoordinates()
		{
			if (raw_plane_coords.IsValid)
			{
				var rotatedCoords = new List<LayoutValue<Vector2D>>();
				for (int i = 0; i < raw_plane_coords.Value.Count; i++)
				{
					// Each point keeps its layout data; only its vector is rotated by the angle to
					// north.
					rotatedCoords.Add(raw_plane_coords.Value[i].WithValue(raw_plane_coords.Value[i].Value.Rotate(angle_to_north.Value)));
				}
				// A null value here fails the plane-coordinate validator and invalidates
				// everything derived from it.
				plane_coords.Value = rotatedCoords.AsReadOnly();
			}
			else
			{
				plane_coords.Value = null;
			}
		}
	}
}
