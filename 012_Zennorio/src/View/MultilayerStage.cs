using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Math = System.Math;

namespace Zennorio.View
{
	/// <summary>
	/// Represents the most common stage type in which everything is drawn.
	/// </summary>
	internal class MultilayerStage : Stage
	{
		private double sens_label_padding = 0.1;
		private double max_radius;

		private IRasterFont unscaledSensorLabelFont;

		private Box bounding_box;

		private bool _autoLayerHeight;

		private IUnitsService units_srv;
		private IUnitMagnitudeGroup length_unit_grp;

		private IRasterFont unscaledCalibrationLabelFont;

		private bool intersection_plane_visible;
		private IntersectionPlane isec_plane;

		private CompassStageSet compass_set;

		private CalibrationBoxRenderer cb_rnd;
		private Sizer cb_plane_padding;
		private CalibrationBox.Line cb_simple_line;
		private CalibrationBox.Line cb_labeled_line;

		private LayerExteriorRenderer ext_rnd;

		private MapRenderer velo_map_rnd;

		private const double Tolerance = 1E-5;

		private double scale;

		/// <summary>
		/// Initializes a new instance of the <see cref="MultilayerStage"/> class.
		/// </summary>
		public MultilayerStage()
		{
			Layers = new List<LayerData>();

			Quality.LineSmooth = true;
			Quality.PointSmooth = true;
			Quality.PolygonSmooth = false;

			Camera.Projection = CameraProjection.Perspective;
			Camera.Position = new Vector3D(0.0, 0.0, 5.0);
			Camera.ViewDistance = 10000.0;

			SetupCalibrationBox();

			SetupVelocityMap();
			SetupExterior();

			compass_set = new CompassStageSet(this);
			compass_set.IsGrabberVisible = false;
			compass_set.IsGrabberEnabled = false;

			sens_label_padding = 0.1;

			IntersectionResolution = 10;

			MouseRotationEnabled = true;
		}

		/// <summary>
		/// Gets or sets the font of the sensor labels.
		/// Assumes that the font has full ANSI characters defined.
		/// </summary>
		/// <value>The font of the sensor labels.</value>
		public IRasterFont SensorLabelFont
		{
			get { return unscaledSensorLabelFont; }
			set
			{
				unscaledSensorLabelFont = value;
				ext_rnd.SensorNames.Font = TryGetScaledRasterFont(unscaledSensorLabelFont);
			}
		}

		/// <summary>
		/// Gets or sets the padding of the sensor labels.
		/// Valid range: 0.01 - 0.5
		/// </summary>
		/// <value>The padding of the sensor labels.</value>
		public double SensorLabelPadding
		{
			get
			{
				return sens_label_padding;
			}
			set
			{
				sens_label_padding = value;
				ext_rnd.SensorNames.ZOffset = max_radius * sens_label_padding;
			}
		}

		private double MaxRadius
		{
			set
			{
				max_radius = value;
				ext_rnd.SensorNames.ZOffset = max_radius * sens_label_padding;
			}
		}

		/// <summary>
		/// Gets the layers of the stage.
		/// </summary>
		/// <value>The layers of the stage.</value>
		public List<LayerData> Layers { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="Layers"/> list has been changed.
		/// </summary>
		/// <value><c>true</c> if <see cref="Layers"/> has changed; otherwise, <c>false</c>.</value>
		public bool LayerSpatialsChanged { get; set; }

		private void UpdateBoxSize()
		{
			List<Box> boxes = new List<Box>();

			foreach (LayerData layer in Layers)
			{
				boxes.Add(layer.BoundingBox);
			}

			bounding_box = Box.BoundingBox(boxes);

			// Makes the calibration box 5% larger than the union of all layer boxes.
			cb_rnd.CalibrationBox.BoxSize = 1.05 * bounding_box.Size;

			if (units_srv != null && length_unit_grp != null)
			{
				// Converts 0.01 from SI into the display unit, so the Z axis labels start at an
				// offset that matches the chosen unit.
				double back_offset = length_unit_grp.ConvertToUnit(units_srv.MeasurementSystem, 0.01);
				cb_rnd.CalibrationBox.GetAxis(Dim.Z).UnitOffset = bounding_box.Back * back_offset;
			}
			else
			{
				cb_rnd.CalibrationBox.GetAxis(Dim.Z).UnitOffset = bounding_box.Back;
			}

			// Pads each plane by 20% of the larger of the box's X and Y sizes.
			cb_plane_padding.UnscaledValue = 0.2 * Math.Max(cb_rnd.CalibrationBox.BoxSize.X, cb_rnd.CalibrationBox.BoxSize.Y);

			// Fits the diagonal of the padded box into 3 view units. For example, a diagonal of
			// 200 gives 3 / (1.05 * 200) ≈ 0.0143.
			scale = 3.0 / (1.05 * bounding_box.Size.Length);
		}

		/// <summary>
		/// Gets or sets a value indicating whether to compute and render layers with their heights set automatically.
		/// </summary>
		/// <value><c>true</c> if layer heights set automatically; otherwise, <c>false</c>.</value>
		public bool AutoLayerHeight
		{
			get { return _autoLayerHeight; }
			set
			{
				// Returning early on an unchanged value avoids forcing a needless recompute of the
				// layer layout.
				if (_autoLayerHeight == value)
					return; 

				_autoLayerHeight = value;
				LayerSpatialsChanged = true;
				// Z labels are hidden while heights are automatic, because they would not show
				// measured heights.
				CalibrationBox_ZAxis_LabelsVisible = !_autoLayerHeight;
			}
		}

		/// <summary>
		/// Gets or sets the color scheme used to render the active velocity map.
		/// </summary>
		/// <remarks>This property also sets the <see cref="Zennorio.View.MapRenderer.ColorScheme"/> property.</remarks>
		/// <value>The color scheme.</value>
		public ColorScheme ColorScheme
		{
			get { return velo_map_rnd.ColorScheme; }
			set
			{
				velo_map_rnd.ColorScheme = value;

				if (IntersectionPlaneVisible)
				{
					foreach (LayerData layer in Layers)
					{
						if (layer.HasIntersection)
						{
							// Only existing interpolation colours are refreshed. When the plane is
							// hidden, they are rebuilt on the next show.
							layer.UpdateInterpolationColors(velo_map_rnd.ColorScheme);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="ColorSchemeBar"/> that will be
		/// the part of this stage and will be rendered in 2D.
		/// </summary>
		/// <value>The color scheme stage renderer.</value>
		public ColorSchemeBar ColorSchemeStageRenderer { get; set; }

		/// <summary>
		/// Gets/sets the font used for the labels of the calibration box.
		/// </summary>
		public IRasterFont CalibrationLabelFont
		{
			get { return unscaledCalibrationLabelFont; }
			set
			{
				if (CalibrationLabelFont != value)
				{
					unscaledCalibrationLabelFont = value;
					UpdateCalibrationLabelFont();
				}
			}
		}

		private void UpdateCalibrationLabelFont()
		{
			IRasterFont scaledFont = TryGetScaledRasterFont(unscaledCalibrationLabelFont);

			cb_labeled_line.Font = scaledFont;
			// Labels are drawn only when a scaled font is available.
			cb_labeled_line.Labeled = (scaledFont != null);
		}

		/// <summary>
		/// Gets or sets the unit group to use when determining the calibration box label measurements.
		/// </summary>
		/// <value>The group of the unit used to display the measurements on the calibration box.</value>
		public IUnitMagnitudeGroup LengthUnitGroup
		{
			get { return length_unit_grp; }
			set
			{
				length_unit_grp = value;

				UpdateCalibration();
				UpdateBoxSize();
			}
		}

		/// <summary>
		/// Gets or sets the units service used to determine the calibration box label measurements.
		/// </summary>
		/// <value>The units service used to determine the calibration box measurements.</value>
		public IUnitsService UnitsService
		{
			get { return units_srv; }
			set
			{
				// The handler is removed from the old service so only the current service triggers
				// updates.
				if (units_srv != null)
				{
					units_srv.MeasurementSystemChanged -= MeasurementSystemChanged;
				}

				units_srv = value;

				if (units_srv != null)
				{
					units_srv.MeasurementSystemChanged += MeasurementSystemChanged;
				}

				UpdateCalibration();
				UpdateBoxSize();
			}
		}

		private void MeasurementSystemChanged(object sender, EventArgs e)
		{
			UpdateCalibration();
			UpdateBoxSize();
		}

		/// <summary>
		/// Gets or sets the resolution of the interpolation by the intersection plane.
		/// </summary>
		public int IntersectionResolution { get; set; }

		/// <summary>
		/// Gets or sets a value indicating wheter to render the intersection plane.
		/// </summary>
		/// <value> <c>true</c> if intersection plane is rendered; otherwise, <c>false</c>.</value>
		public bool IntersectionPlaneVisible
		{
			get { return intersection_plane_visible; }
			set
			{
				if (value)  ShowIntersectionPlane();
				else        HideIntersectionPlane();
			}
		}

		/// <summary>
		/// Hides the intersection plane.
		/// </summary>
		public void HideIntersectionPlane()
		{
			if (intersection_plane_visible)
			{
				intersection_plane_visible = false;
				velo_map_rnd.Transparency = Transparency.Opacque;
			}
		}

		/// <summary>
		/// Shows the intersection plane.
		/// </summary>
		public void ShowIntersectionPlane()
		{
			if (!intersection_plane_visible)
			{
				// This check throws before the flag is set, so a missing plane leaves the plane
				// hidden.
				Ensure.IsNotNull(IntersectionPlane, nameof(IntersectionPlane));

				intersection_plane_visible = true;
				UpdateIntersectionPlane();

				// Half transparency lets the cutting plane show through the layer maps.
				velo_map_rnd.Transparency = Transparency.Fixed;
				velo_map_rnd.FixedTransparency = 0.5f;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IntersectionPlane"/> object.
		/// </summary>
		/// <value>The intersection plane.</value>
		/// <remarks>Setting this value will not fire events on <see cref="Stage.ActualContentChanged"/>.</remarks>
		public IntersectionPlane IntersectionPlane
		{
			get { return isec_plane; }
			set
			{
				if (isec_plane != value)
				{
					// Assigning null hides the plane, because it cannot be drawn without one.
					if (value != null)
					{
						isec_plane = value;

						if (intersection_plane_visible)
						{
							UpdateIntersectionPlane();
						}
					}
					else
					{
						isec_plane = null;
						HideIntersectionPlane();
					}
				}
			}
		}

		/// <summary>
		/// Gets the compass stage set of this stage.
		/// </summary>
		public CompassStageSet CompassStageSet
		{
			get { return compass_set; }
		}

		protected override void OnCustomTextScaleFactorChanged()
		{
			// Assigning the font back to itself re-runs the setter, which builds a font scaled to
			// the new factor.
			SensorLabelFont = SensorLabelFont;
			UpdateCalibrationLabelFont();

			if (ColorSchemeStageRenderer != null)
			{
				ColorSchemeStageRenderer.OnCustomTextScaleFactorChanged(this);
			}

			cb_rnd.OnCustomTextScaleFactorChanged(this);
			cb_simple_line.OnCustomTextScaleFactorChanged(this);
			cb_labeled_line.OnCustomTextScaleFactorChanged(this);

			ext_rnd.OnCustomTextScaleFactorChanged(this);

			cb_plane_padding.OnCustomTextScaleFactorChanged(this);
		}

		private void SetupCalibrationBox()
		{
			this.cb_rnd = new CalibrationBoxRenderer();
			cb_rnd.CalibrationBox = new CalibrationBox();

			cb_rnd.CalibrationBox.HidePlanes(BoxPlanes.All);
			cb_rnd.CalibrationBox.ShowPlanes(BoxPlanes.Bottom | BoxPlanes.Right | BoxPlanes.Back);

			cb_plane_padding = new Sizer(SizerMode.FixSize, 1.0);
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Bottom).Padding = cb_plane_padding;
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Top).Padding = cb_plane_padding;
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Left).Padding = cb_plane_padding;
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Right).Padding = cb_plane_padding;
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Back).Padding = cb_plane_padding;
			cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Front).Padding = cb_plane_padding;

			cb_simple_line = new CalibrationBox.Line(2.0, 1.0f, Color.FromRGBA(0.7f, 0.7f, 0.7f, 1.0f));
			cb_labeled_line = new CalibrationBox.Line(10.0, 1.0f, Color.Black);
			cb_labeled_line.LabelColor = Color.Black;

			CalibrationBox.Axis x_axis = cb_rnd.CalibrationBox.GetAxis(Dim.X);
			x_axis.Name = "X";
			x_axis.Unit = "cm";
			x_axis.Lines.Add(cb_simple_line);
			x_axis.Lines.Add(cb_labeled_line);

			CalibrationBox.Axis y_axis = cb_rnd.CalibrationBox.GetAxis(Dim.Y);
			y_axis.Name = "Y";
			y_axis.Unit = "cm";
			y_axis.Lines.Add(cb_simple_line);
			y_axis.Lines.Add(cb_labeled_line);

			CalibrationBox.Axis z_axis = cb_rnd.CalibrationBox.GetAxis(Dim.Z);
			z_axis.Name = "Z";
			z_axis.Unit = "cm";
			z_axis.Lines.Add(cb_simple_line);
			z_axis.Lines.Add(cb_labeled_line);

			UpdateCalibration();
		}

		private bool CalibrationBox_ZAxis_LabelsVisible
		{
			get
			{
				CalibrationBox.Axis z_axis = cb_rnd.CalibrationBox.GetAxis(Dim.Z);

				return (z_axis.Lines.Count == 2);
			}
			set
			{
				CalibrationBox.Axis z_axis = cb_rnd.CalibrationBox.GetAxis(Dim.Z);

				// The labelled line is always the last one added, so removing the last line
				// removes the labels and adding it back restores them.
				int new_count = (value ? 2 : 1);
				int old_count = z_axis.Lines.Count;

				if (new_count < old_count)
				{
					z_axis.Lines.RemoveAt(z_axis.Lines.Count - 1);
				}
				else if (new_count > old_count)
				{
					z_axis.Lines.Add(cb_labeled_line);
				}
			}
		}

		private void UpdateCalibration()
		{
			if (units_srv != null && length_unit_grp != null)
			{
				string unit_symbol = units_srv.GetSymbol(length_unit_grp);

				cb_rnd.CalibrationBox.GetAxis(Dim.X).Unit = unit_symbol;
				cb_rnd.CalibrationBox.GetAxis(Dim.Y).Unit = unit_symbol;
				cb_rnd.CalibrationBox.GetAxis(Dim.Z).Unit = unit_symbol;

				// UnitScale is the number of centimetres in one display unit. For example, an inch
				// is 0.0254 m * 100 = 2.54.
				double scale = length_unit_grp.ConvertToSI(units_srv.MeasurementSystem, 1) * 100;

				cb_rnd.CalibrationBox.GetAxis(Dim.X).UnitScale = scale;
				cb_rnd.CalibrationBox.GetAxis(Dim.Y).UnitScale = scale;
				cb_rnd.CalibrationBox.GetAxis(Dim.Z).UnitScale = scale;
			}
		}
		
		private void SetupExterior()
		{
			ext_rnd = new LayerExteriorRenderer();
			ext_rnd.DefaultNodeStyle = new NodeStyle
			{
				Color = Color.Black,
				UnscaledSize = 7.5f
			};
			ext_rnd.NodesVisible = true;

			ext_rnd.EdgeStyle = new LineStyle
			{
				Color = Color.Black,
				Width = 2.0f,
			};

			ext_rnd.SensorNames.ZOffset = 1;
		}

		private void SetupVelocityMap()
		{
			velo_map_rnd = new MapRenderer();
			velo_map_rnd.FlatMode = true;
			velo_map_rnd.Transparency = Transparency.Opacque;
			velo_map_rnd.Surface = SurfaceType.Filled;
		}

		/// <summary>
		/// Updates the intersection plane.
		/// </summary>
		public void UpdateIntersectionPlane()
		{
			// A band needs two neighbouring layers. With fewer, the existing intersection data is
			// left untouched.
			if (Layers.Count < 2)
			{
				return;
			}

			foreach (LayerData layer in Layers)
			{
				layer.UpdateIntersection(isec_plane.Plane);
			}

			for (int i = 1; i < Layers.Count; i++)
			{
				LayerData layer0 = Layers[i - 1];
				LayerData layer1 = Layers[i];

				// Layers are paired only when both have two hits, because SwapIntersectionPoints
				// and IntersectionPoints both need exactly two.
				if (layer0.IntersectionPointCount == 2 && layer1.IntersectionPointCount == 2)
				{
					Vector3D p00 = layer0.IntersectionPoints[0];
					Vector3D p01 = layer0.IntersectionPoints[1];
					Vector3D p10 = layer1.IntersectionPoints[0];
					Vector3D p11 = layer1.IntersectionPoints[1];

					// Keeps the strip between two layers from crossing itself. Each layer's first
					// point should lie nearer the previous layer's first point than its second
					// point, and the same for the second points. If either check fails, this
					// layer's pair is swapped. Layers are visited in list order, so every layer is
					// lined up against the previous one after its own swap has been settled.
					if ((p00 - p10).Length <= (p00 - p11).Length && (p01 - p11).Length <= (p01 - p10).Length)
						continue;

					layer1.SwapIntersectionPoints();
				}
			}

			foreach (LayerData layer in Layers)
			{
				if (layer.HasIntersection)
				{
					layer.UpdateInterpolation(IntersectionResolution);
					layer.UpdateInterpolationColors(ColorScheme);
				}
			}
		}

		public override bool IsReady()
		{
			return ColorScheme != null;
		}

		public override void Render()
		{
			base.Render();

			if (ColorSchemeStageRenderer != null)
			{
				ColorSchemeStageRenderer.Render();
			}
		}

		protected override void RenderActualContent()
		{
			// Layout is rebuilt at most once per frame after a change, and the flag is cleared
			// only after the rebuild.
			if (LayerSpatialsChanged)
			{
				UpdateBoxSize();

				if (intersection_plane_visible)
				{
					UpdateIntersectionPlane();
				}

				LayerSpatialsChanged = false;
			}

			if (Layers.Count == 0)
			{
				return;
			}

			// Scales first, then moves the box so its centre sits at the origin.
			Transformation.Scale(scale);
			Transformation.Translate(cb_rnd.CalibrationBox.BoxSize / -2.0);
			cb_rnd.CalibrationBox.ShowPlanesByRotation(HorizontalRotation);
			cb_rnd.Render();

			// Moves to the box's X/Y centre, where the layer centres are placed. Z is measured
			// from the box's back.
			Transformation.Translate(cb_rnd.CalibrationBox.BoxSize.X / 2.0, cb_rnd.CalibrationBox.BoxSize.Y / 2.0, 0.0);

			if (IntersectionPlaneVisible)
			{
				Transformation.Store();
				// Shifts by Back so the strip lines up with the layers, which are offset the same
				// way.
				Transformation.Translate(0, 0, -bounding_box.Back);
				for (int i = 1; i < Layers.Count; i++)
				{
					LayerData layer0 = Layers[i - 1];
					LayerData layer1 = Layers[i];

					int point_count = layer0.IntersectionPointCount + layer1.IntersectionPointCount;

					// The total is the sum of both layers' hit counts, so 3 or more means at least
					// one layer has two hits.
					if (point_count >= 3) // point_count==2 means one triangle at most - not interesting at all
					{
						for (int j = 0; j != 3; j++)
						{
							IList<LayerData.InterpolationPoint> points0 = layer0.InterpolationSections[j];
							IList<LayerData.InterpolationPoint> points1 = layer1.InterpolationSections[j];

							int max_count = Math.Max(points0.Count, points1.Count);

							// A single point on both sides cannot form a triangle.
							if (max_count != 1) // only one point means no triangle - not interesting at all
							{
								// A section with no points on one side gives nothing to connect.
								if (points0.Count != 0 && points1.Count != 0)
								{
									int ii = 0, jj = 0;

									Draw.BeginTriangleStrip();

									// The loop runs to the longer list. The shorter list's index
									// stops at its last point, so that point repeats and fans out
									// the remaining triangles.
									for (int k = 0; k != max_count; k++)
									{
										DrawInterpolationPoint(points0[ii]);
										DrawInterpolationPoint(points1[jj]);

										if (k < points0.Count - 1)
											ii++;
										if (k < points1.Count - 1)
											jj++;
									}

									Draw.End();
								}
							}
						}
					}
				}
				Transformation.Restore();
			}

			for (int i = Layers.Count - 1; i >= 0; i--)
			{
				LayerData layer = Layers[i];

				Transformation.Store();
				Transformation.Translate(layer.Plane.Center.X, layer.Plane.Center.Y, layer.Plane.Center.Z - bounding_box.Back);

				if (layer.VelocityMap != null)
				{
					// The single map renderer is shared by all layers, so it is pointed at each
					// layer's map in turn.
					velo_map_rnd.Map = layer.VelocityMap;
					velo_map_rnd.ValueStandardizer = layer.VelocityStandardizer;

					Transformation.Store();
					Transformation.Scale(layer.Map2WorldScale.X, layer.Map2WorldScale.Y, 1.0);
					// Centres the map on the layer. Integer division rounds odd counts down, so 5
					// columns gives -2.
					Transformation.Translate(layer.VelocityMap.ColumnCount / -2, layer.VelocityMap.RowCount / -2, 0.0);

					velo_map_rnd.Render();

					Transformation.Restore();

					// Sensor edges are drawn only when there is no map to outline the layer.
					ext_rnd.EdgesVisible = false;
				}
				else
				{
					ext_rnd.EdgesVisible = true;
				}

				if (layer.PlaneCoordinates != null)
				{
					ext_rnd.PlaneCoordinates = layer.PlaneCoordinates;
					// The MaxRadius setter recomputes the label Z offset for this layer before the
					// ring is drawn.
					MaxRadius = layer.MaxRadius;

					ext_rnd.Render();
				}

				Transformation.Restore();
			}

			compass_set.Render();
		}

		private void DrawInterpolationPoint(LayerData.InterpolationPoint point)
		{
			point.Color.Use();
			Draw.Vertex(point.Point);
		}

		/// <summary>
		/// Represents the data related to one layer.
		/// </summary>
		public class LayerData
		{
			private readonly MultilayerStage parent;

			private Plane _plane;
			private Box _boundingBox;

			private List<Vector2D> isec_points;
			private List<Vector2D> ref_points;

			private List<IList<InterpolationPoint>> interpol_sections;

			/// <summary>
			/// Initializes a new instance of the <see cref="LayerData"/> class.
			/// </summary>
			/// <param name="parentStage"></param>
			/// <exception cref="ArgumentNullException"></exception>
			public LayerData(MultilayerStage parentStage)
			{
				// Each layer reads the automatic height setting and its own index from the parent
				// stage.
				parent = parentStage ?? throw new ArgumentNullException(nameof(parentStage));

				isec_points = new List<Vector2D>(2);

				ref_points = new List<Vector2D>(4);
				for (int i = 0; i != 4; i++)
					ref_points.Add(Vector2D.Null);

				interpol_sections = new List<IList<InterpolationPoint>>(3);
				for (int i = 0; i != 3; i++)
					interpol_sections.Add(new List<InterpolationPoint>());
			}

			private static Plane WithHeight(Plane plane, double height)
			{
				if (plane == null) return null;
				// Returns the same instance when the height already matches. Otherwise it returns
				// a copy, and the stored plane is never changed.
				if (plane.Center.Z == height) return plane;
				var center = plane.Center;
				return new Plane(new Vector3D(center.X, center.Y, height), plane.Normal, plane.Spin);
			}

			/// <summary>
			/// Both corners get the same height, so the returned box has no depth along Z.
			/// </summary>
			private static Box WithHeight(Box box, double height)
			{
				var lowerCorner = box.LowerCorner;
				var upperCorner = box.UpperCorner;
				return new Box(new Vector3D(lowerCorner.X, lowerCorner.Y, height), new Vector3D(upperCorner.X, upperCorner.Y, height));
			}

			private double GetAutoHeight()
			{
				int layerCount = parent.Layers.Count;
				if (layerCount <= 1)
					return 0;

				int i = parent.Layers.IndexOf(this);
				// Spreads the layers evenly from 100 for the first down to 0 for the last. For
				// example, three layers get heights 100, 50 and 0. A single layer gets 0.
				double factor = i / (double)(layerCount - 1);

				return 100d * (1d - factor);
			}

			/// <summary>
			/// Gets/sets a <see cref="Plane"/> object defining this layer plane.
			/// </summary>
			public Plane Plane
			{
				get
				{
					if (!parent.AutoLayerHeight) return _plane;
					return WithHeight(_plane, GetAutoHeight());
				}
				set
				{
					_plane = value;
				}
			}

			/// <summary>
			/// Gets/sets the sensor coordinates.
			/// It is assumed that the coordinates are listed counterclockwise.
			/// </summary>
			public IList<OuterExtSensorPositions.LayoutValue<Vector2D>> PlaneCoordinates { get; set; }

			public double MaxRadius { get; set; }

			/// <summary>
			/// Gets/sets a <see cref="Box"/> object defining the
			/// bounding box of the layer in its local coordinate system.
			/// </summary>
			public Box BoundingBox
			{
				get
				{
					if (!parent.AutoLayerHeight) return _boundingBox;
					return WithHeight(_boundingBox, GetAutoHeight());
				}
				set
				{
					_boundingBox = value;
				}
			}

			/// <summary>
			/// Gets/sets a <see cref="IMatrix"/> object representing the
			/// velocity map on the layer with the velocities
			/// also expressed in the local coordinate system of the layer.
			/// </summary>
			public IMatrix VelocityMap { get; set; }

			/// <summary>
			/// Gets/sets a <see cref="Zennorio.Model.VelocityStandardizer"/> object that
			/// will transform the velocities of the <see cref="VelocityMap"/>
			/// property to a scale between 0 and 1. Also holds information
			/// about the unit used to express the velocities.
			/// </summary>
			public VelocityStandardizer VelocityStandardizer { get; set; }

			/// <summary>
			/// Gets/sets a <see cref="IMatrix"/> object representing a matrix
			/// that transforms 2D world coordinates into the coordinate system
			/// of the <see cref="VelocityMap"/> property.
			/// </summary>
			public IMatrix World2Map { get; set; }

			/// <summary>
			/// Gets/sets a <see cref="Vector2D"/> object representing the
			/// scale of transformation from the coordinate system of the
			/// <see cref="VelocityMap"/> property to the local layer coordinate
			/// system.
			/// </summary>
			public Vector2D Map2WorldScale { get; set; }

			private bool TryGetVelocityMap(int row, int column, out double result)
			{
				if (0 <= row && row < VelocityMap.RowCount
				&& 0 <= column && column < VelocityMap.ColumnCount)
				{
					result = VelocityMap[row, column];
					return true;
				}
				// Out-of-range cells report false with 0, so callers skip them.
				result = 0;
				return false;
			}

			internal void UpdateIntersection(Plane intersection_plane)
			{
				isec_points.Clear();
				FindIntersectionPoints(intersection_plane);
			}

			/// <summary>
			/// Swapping requires exactly two hits.
			/// </summary>
			internal void SwapIntersectionPoints()
			{
				Verify.IsEqualTo(IntersectionPointCount, nameof(IntersectionPointCount), 2, "2");

				Vector2D swap = isec_points[0];
				isec_points[0] = isec_points[1];
				isec_points[1] = swap;
			}

			internal void UpdateInterpolation(int resolution)
			{
				// Both the hit count and the resolution must be positive before interpolating.
				Verify.IsPositive(IntersectionPointCount, nameof(IntersectionPointCount));
				Verify.IsPositive(resolution, nameof(resolution));

				FindReferencePoints();
				DoUpdateInterpolation(resolution);
			}

			internal bool HasIntersection
			{
				get { return isec_points.Count != 0; }
			}

			internal int IntersectionPointCount
			{
				get { return isec_points.Count; }
			}

			internal IList<Vector3D> IntersectionPoints
			{
				get
				{
					// This indexes two points, so it must only be read when there are two hits.
					return new[]
					{
						new Vector3D(isec_points[0].X, isec_points[0].Y, Plane.Center.Z),
						new Vector3D(isec_points[1].X, isec_points[1].Y, Plane.Center.Z),
					};
				}
			}

			internal IList<IList<InterpolationPoint>> InterpolationSections
			{
				get { return interpol_sections; }
			}

			internal void UpdateInterpolationColors(ColorScheme color_scheme)
			{
				foreach (IList<InterpolationPoint> points in interpol_sections)
				{
					foreach (InterpolationPoint point in points)
					{
						double velo;
						if (TryGetVelocityMap(point.Row, point.Column, out velo))
						{
							// Velocities are standardized before the colour scheme is evaluated.
							point.Color = color_scheme.Evaluate(VelocityStandardizer.Standardize(velo));
						}
					}
				}
			}

			private bool FindIntersectionPoints(Plane intersection_plane)
			{
				if (PlaneCoordinates == null || Plane == null || VelocityMap == null || World2Map == null || VelocityStandardizer == null)
					return false;

				Vector3D hit0, hit1, truehit;
				Intersection.Result ires = Intersection.PlaneWithPlane(
					intersection_plane.Center, intersection_plane.Normal,
					Plane.Center, Plane.Normal, out hit0, out hit1, out truehit, Tolerance
				);
				// A parallel plane, or any result that is not exact, gives no hits.
				if (ires != Intersection.Result.Exact)
					return false;

				// The modulo joins the last sensor to the first, closing the ring. The search
				// stops after two hits.
				for (int i = 0; i != PlaneCoordinates.Count && isec_points.Count < 2; i++)
				{
					Vector2D ihit;
					Vector2D origo = Plane.Center.Project(Dim.X, Dim.Y);
					ires = Intersection.Line2DWithSection2D(
						hit0.Project(Dim.X, Dim.Y), truehit.Project(Dim.X, Dim.Y).Normalize(),
						PlaneCoordinates[i].Value - origo,
						PlaneCoordinates[(i + 1) % PlaneCoordinates.Count].Value - origo,
						out ihit, Tolerance
					);
					if (ires == Intersection.Result.Exact)
					{
						isec_points.Add(ihit);
					}
				}

				return isec_points.Count != 0;
			}

			private void FindReferencePoints()
			{
				if (IntersectionPointCount == 2)
				{
					ref_points[0] = isec_points[0];

					// The number of steps is the map diagonal in cells, rounded up. For example, a
					// 30 x 40 map gives 50 steps.
					int steps = (int)Math.Ceiling(Math.Sqrt(Math.Pow(VelocityMap.RowCount, 2) + Math.Pow(VelocityMap.ColumnCount, 2)));
					Vector2D step = (isec_points[1] - isec_points[0]) / steps;
					double max = double.MinValue;
					double min = double.MaxValue;
					for (int i = 0; i != steps; i++)
					{
						Vector2D p = World2Map.Transform(ref_points[0] + i * step);
						int row = (int)Math.Round(p.Y);
						int column = (int)Math.Round(p.X);

						double velo;
						if (TryGetVelocityMap(column, row, out velo) && velo > 0)
						{
							if (max < velo)
							{
								max = velo <= VelocityStandardizer.HighBound ? velo : VelocityStandardizer.HighBound;
							}
							if (min > velo)
							{
								min = velo >= VelocityStandardizer.LowBound ? velo : VelocityStandardizer.LowBound;
							}
						}
					}
					// The threshold is halfway between the highest and lowest positive velocities
					// sampled along the segment.
					double level = (max + min) / 2;

					Vector2D rp;
					rp = isec_points[0];
					FindRefPoint(level, steps, step, ref rp);
					ref_points[1] = rp;

					rp = isec_points[1];
					// The search runs back from the second endpoint toward the first.
					FindRefPoint(level, steps, -1 * step, ref rp);
					ref_points[2] = rp;

					ref_points[3] = isec_points[1];
				}
				else
				{
					// With a single hit, all four reference points collapse onto it, so each
					// section holds one point.
					ref_points[0] = ref_points[1] = ref_points[2] = ref_points[3] = isec_points[0];
				}
			}

			private void FindRefPoint(double velocity_level, int step_count, Vector2D step, ref Vector2D point)
			{
				Vector2D orig = point;
				bool found = false;
				for (int i = 0; i != step_count && !found; i++)
				{
					point = point + step;
					Vector2D p = World2Map.Transform(point);
					int row = (int)Math.Round(p.Y);
					int column = (int)Math.Round(p.X);

					double velo;
					if (TryGetVelocityMap(column, row, out velo) && velo > 0 && velo <= velocity_level)
						found = true;
				}

				if (found)
				{
					Vector2D p1 = World2Map.Transform(point);
					Vector2D p2 = World2Map.Transform(orig);
					// If the hit rounds to the same map cell as the start, the start is kept.
					if (Math.Round(p1.X) == Math.Round(p2.X) && Math.Round(p1.Y) == Math.Round(p2.Y))
						point = orig;
				}
				else
				{
					// When no cell reaches the level, the reference point stays at its endpoint.
					point = orig;
				}
			}

			private void DoUpdateInterpolation(int resolution)
			{
				for (int i = 1; i < ref_points.Count; i++)
				{
					IList<InterpolationPoint> points = interpol_sections[i - 1];
					points.Clear();

					// Matching endpoints give one point, so no division by resolution takes place.
					if (ref_points[i] == ref_points[i - 1])
					{
						points.Add(Interpolate(ref_points[i]));
					}
					else
					{
						Vector2D dir = (ref_points[i] - ref_points[i - 1]) / resolution;
						Vector2D pos = ref_points[i - 1];
						// This takes resolution + 1 samples including both ends. Samples outside
						// the map, or with a velocity of zero or less, are dropped.
						for (int j = 0; j <= resolution; j++)
						{
							InterpolationPoint ipoint = Interpolate(pos);

							double velo;
							if (TryGetVelocityMap(ipoint.Row, ipoint.Column, out velo) && velo > 0)
							{
								points.Add(ipoint);
							}

							pos += dir;
						}
					}
				}
			}

			private InterpolationPoint Interpolate(Vector2D at)
			{
				var ipoint = new InterpolationPoint();

				Vector2D p = World2Map.Transform(at);
				ipoint.Column = (int)Math.Round(p.Y);
				ipoint.Row = (int)Math.Round(p.X);
				ipoint.Point = new Vector3D(at.X, at.Y, Plane.Center.Z);

				return ipoint;
			}

			/// <summary>
			/// Gets a value indicating whether this instance is valid for rendering.
			/// </summary>
			public bool IsValid
			{
				get
				{
					// A layer is drawable only with at least six sensor positions, a map, a
					// standardizer and a non-zero map scale.
					return Plane != null
					&& PlaneCoordinates != null && PlaneCoordinates.Count >= 6
					&& VelocityMap != null
					&& VelocityStandardizer != null
					&& Map2WorldScale.Length != 0d;
				}
			}

			internal class InterpolationPoint
			{
				public Vector3D Point;
				public int Column, Row;
				public Color Color;
			}
		}
	}
}
