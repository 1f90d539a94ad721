using Color = Zennorio.View.Color;
using Vector3D = Zennorio.Model.Math.Vector3D;
using Dim = Zennorio.Model.Math.Dim;
using System;
using System.Collections.Generic;
using Font = System.Drawing.Font;

namespace Zennorio.View
{
	/// <summary>
	/// Calibration box element.
	/// </summary>
	public class CalibrationBox
	{
		#region Construction

		/// <summary>
		/// Creates a CalibrationBox with default configuration.
		/// </summary>
		public CalibrationBox()
		{
			// setup axes
			axes = new Axis[3];
			for (int i = 0; i != 3; ++i)
			{
				axes[i] = new Axis();
			}
			// set names by index
			X.Name = "X";
			Y.Name = "Y";
			Z.Name = "Z";
		
			// default initialize planes
			planes = new Plane[6];
			for (int i = 0; i != 6; ++i)
			{
				planes[i] = new Plane();
			}

			LabelsVisible = true;
		}

		#endregion

		#region BoxSize

		/// <summary>
		/// Gets the size of box without padding.
		/// </summary>
		public Vector3D BoxSize { get; set; }

		/// <summary>
		/// Gets the bounding box (size of the box + padding).
		/// </summary>
		public Vector3D GetBoundingBox()
		{
			// Each axis is padded on both sides. The second padding is calculated from the already
			// padded length, so with 10% on each side a length of 100 becomes 110 and then 121.
			double x = this.BoxSize.X;
			double y = this.BoxSize.Y;
			double z = this.BoxSize.Z;

			// Plane indices: 0 bottom and 1 top pad Z, 2 front and 3 back pad Y, 4 left and 5
			// right pad X.
			z += planes[1].Padding.Calculate(z);
			z += planes[0].Padding.Calculate(z);
			
			x += planes[4].Padding.Calculate(x);
			x += planes[5].Padding.Calculate(x);

			y += planes[2].Padding.Calculate(y);
			y += planes[3].Padding.Calculate(y);

			return new Vector3D(x, y, z);
		}

		/// <summary>
		/// Gets padding values of box planes.
		/// </summary>
		public double[] GetCurrentPadding()
		{
			// Unlike GetBoundingBox, every padding here is calculated from the unpadded size, so
			// 10% on both sides of 100 gives 10 and 10.
			double[] paddings = new double[6];

			// z
			paddings[1] = planes[1].Padding.Calculate(BoxSize.Z);
			paddings[0] = planes[0].Padding.Calculate(BoxSize.Z);

			// x 
			paddings[4] = planes[4].Padding.Calculate(BoxSize.X);
			paddings[5] = planes[5].Padding.Calculate(BoxSize.X);

			// y
			paddings[2] = planes[2].Padding.Calculate(BoxSize.Y);
			paddings[3] = planes[3].Padding.Calculate(BoxSize.Y);

			return paddings;
		}

		#endregion

		#region Axis

		/// <summary>
		/// Gets or sets whether to render planes with labels.
		/// </summary>
		public bool LabelsVisible { get; set; }

		/// <summary>
		/// Gets the axis by index of dimension.
		/// </summary>
		/// <param name="dim"></param>
		/// <returns></returns>
		public Axis GetAxis(Dim dim)
		{
			// Relies on Dim casting to 0, 1 and 2 for X, Y and Z; any other value throws
			// IndexOutOfRangeException.
			return axes[(int)dim];
		}

		/// <summary>
		/// Gets the X axis.
		/// </summary>
		public Axis X { get { return axes[0]; } }
		/// <summary>
		/// Gets the Y axis.
		/// </summary>
		public Axis Y { get { return axes[1]; } }
		/// <summary>
		/// Gets the Z axis.
		/// </summary>
		public Axis Z { get { return axes[2]; } }

		/// <summary>
		/// Line on an Axis.
		/// </summary>
		public class Line : ICloneable
		{
			/// <summary>
			/// Gets or sets whether the Line is visible.
			/// </summary>
			public bool Visible { get; set; }

			/// <summary>
			/// Gets or sets the step of repeat.
			/// </summary>
			public double Step { get; set; }

			private float _unscaledWidth;
			public float UnscaledWidth
			{
				get
				{
					return _unscaledWidth;
				}

				set
				{
					_unscaledWidth = value;
					// Setting the unscaled width resets the scaled width to it until the next text
					// scale change rescales it.
					ScaledWidth = value;
				}
			}

			public float ScaledWidth { get; private set; }

			/// <summary>
			/// Gets or sets the color of line.
			/// </summary>
			public Color Color { get; set; }

			/// <summary>
			/// Gets or sets wether labels should be visible besides the box.
			/// </summary>
			public bool Labeled { get; set; }

			/// <summary>
			/// Gets or sets wether to show unit of axis on labels.
			/// </summary>
			public bool ShowUnit { get; set; }

			/// <summary>
			/// Gets or sets the font of the Line labels.
			/// </summary>
			public Font Font { get; set; }

			/// <summary>
			/// Gets or sets the color of the Line labels.
			/// </summary>
			public Color LabelColor { get; set; }

			/// <summary>
			/// Gets or sets the number of decimals in labels.
			/// </summary>
			public int Decimals { get; set; }

			/// <summary>
			/// Creates a default Line.
			/// </summary>
			public Line()
			{
				Visible = false;
				Step = 1.0;
				UnscaledWidth = 1;
				Color = new Color();
				Labeled = false;
				ShowUnit = false;
				LabelColor = new Color();
				Decimals = 0;
			}

			/// <summary>
			/// Creates a Line.
			/// </summary>
			public Line(double step, float width, Color color, Font font, Color label_color)
			{
				this.Visible = true;
				this.Step = step;
				this.UnscaledWidth = width;
				this.Color = color;
				this.Labeled = true;
				this.ShowUnit = true;
				this.Font = font;
				this.LabelColor = label_color;
				this.Decimals = 0;
			}

			/// <summary>
			/// Creates a Line.
			/// </summary>
			public Line(double step, float width, Color color)
				: this(step, width, color, null, new Color())
			{
				// Without a font this constructor turns labels off, but ShowUnit stays true from
				// the chained constructor.
				this.Labeled = false;
			}

			#region ICloneable Members

			public object Clone()
			{
				// Clone copies Labeled, LabelColor, Font, Visible, ShowUnit and Decimals. The
				// Font instance is shared with the original, not copied.
				Line line = new Line(this.Step, this.UnscaledWidth, this.Color);
				line.Labeled = Labeled;
				line.ShowUnit = ShowUnit;
				line.Decimals = Decimals;
				line.LabelColor = LabelColor;
				line.Font = Font;
				line.Visible = Visible;
				return line;
			}

			#endregion

			public void OnCustomTextScaleFactorChanged(Stage currentStage)
			{
				// Only the drawn width follows the text scale; UnscaledWidth keeps the configured
				// value so repeated changes never compound.
				ScaledWidth = UnscaledWidth * currentStage.CurrentCustomTextScaleFactor;
			}
		}

		/// <summary>
		/// Axies on the Calibration Box.
		/// </summary>
		public class Axis
		{
			/// <summary>
			/// Gets the list of Lines on the axis.
			/// </summary>
			public List<Line> Lines { get; private set; }

			/// <summary>
			/// Gets or sets the name of the axis.
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// Gets or sets the unit of the axis.
			/// </summary>
			public string Unit { get; set; }

			/// <summary>
			/// Gets or sets the length which describes one unit on the axis.
			/// </summary>
			public double UnitScale { get; set; }

			/// <summary>
			/// Gets or sets the value in units at the start of the axis.
			/// </summary>
			public double UnitOffset { get; set; }

			/// <summary>
			/// Creates a default Axis.
			/// </summary>
			public Axis()
			{
				Lines = new List<Line>();
				UnitScale = 1.0;
				UnitOffset = 0.0;
			}

			public void OnCustomTextScaleFactorChanged(Stage currentStage)
			{
				foreach (Line line in Lines)
				{
					line.OnCustomTextScaleFactorChanged(currentStage);
				}
			}
		}

		#endregion

		#region Planes

		/// <summary>
		/// Gets the plane by index.
		/// </summary>
		public Plane GetPlane(int plane_index)
		{
			return planes[plane_index];
		}

		/// <summary>
		/// Gets the plane specified with BoxPlanes enum.
		/// Only one flag should be set on plane.
		/// </summary>
		public Plane GetPlane(BoxPlanes plane)
		{
			// BoxPlaneIndex.ToIndex expects a single flag, as the summary says.
			return GetPlane(BoxPlaneIndex.ToIndex(plane));
		}

		/// <summary>
		/// Gets wether a plane is visible.
		/// </summary>
		public bool IsPlaneVisible(BoxPlanes plane)
		{
			return planes[BoxPlaneIndex.ToIndex(plane)].Visible;
		}

		/// <summary>
		/// Sets the visibility of planes.
		/// </summary>
		/// <param name="planes"></param>
		/// <param name="visible"></param>
		public void SetPlanesVisiblity(BoxPlanes planes, bool visible)
		{
			for (int i = 0; i != 6; ++i)
			{
				// Every plane whose flag is present in the mask is changed; planes not named keep
				// their visibility.
				if ((planes & BoxPlaneIndex.ToPlane(i)) != 0)
				{
					this.planes[i].Visible = visible;
				}
			}
		}

		/// <summary>
		/// Shows planes.
		/// </summary>
		public void ShowPlanes(BoxPlanes planes)
		{
			SetPlanesVisiblity(planes, true);
		}

		/// <summary>
		/// Hides planes.
		/// </summary>
		public void HidePlanes(BoxPlanes planes)
		{
			SetPlanesVisiblity(planes, false);
		}

		/// <summary>
		/// Shows or hides planes by current rotation.
		/// </summary>
		/// <param name="rot">Rotation in degree [-180; 180]</param>
		public void ShowPlanesByRotation(double rot)
		{
			// All four side planes are hidden first so exactly two of them, the two far from the
			// viewer, stay visible for each quadrant of rotation.
			HidePlanes(BoxPlanes.Front | BoxPlanes.Back | BoxPlanes.Left | BoxPlanes.Right);
			if (-180 < rot && rot <= -90)
			{
				ShowPlanes(BoxPlanes.Front | BoxPlanes.Left);
			}
			else if (-90 < rot && rot <= 0)
			{
				ShowPlanes(BoxPlanes.Back | BoxPlanes.Left);
			}
			else if (0 < rot && rot <= 90)
			{
				ShowPlanes(BoxPlanes.Back | BoxPlanes.Right);
			}
			else
			{
				// This branch also catches exactly -180 and any value outside [-180; 180].
				ShowPlanes(BoxPlanes.Front | BoxPlanes.Right);
			}
		}

		/// <summary>
		/// Updates line widths and paddings to the current text scale factor.
		/// </summary>
		public void OnCustomTextScaleFactorChanged(Stage currentStage)
		{
			foreach (Axis axis in axes)
			{
				axis.OnCustomTextScaleFactorChanged(currentStage);
			}
			foreach (Plane plane in planes)
			{
				// Paddings are rescaled together with the line widths so that labels placed in the
				// padding keep room for the resized text.
				plane.Padding.OnCustomTextScaleFactorChanged(currentStage);
			}
		}
		
		/// <summary>
		/// Plane on the box.
		/// </summary>
		public class Plane
		{
			#region Construction

			/// <summary>
			/// Creates a basic plane with padding 0% and color white with 0 alpha.
			/// </summary>
			public Plane()
				: this(true, false, Color.FromRGBA(1, 1, 1, 0), new Sizer())
			{ }

			/// <summary>
			/// Creates plane with specified visibility, fill option, color and padding.
			/// </summary>
			public Plane(bool visible, bool fill_plane, Color color, Sizer padding)
			{
				this.Visible = visible;
				this.FillPlane = fill_plane;
				this.Color = color;
				this.Padding = padding;
			}

			/// <summary>
			/// Creates a filled plane with specified color.
			/// </summary>
			public Plane(Color color)
				: this(true, true, color, new Sizer())
			{ }

			/// <summary>
			/// Creates a platne with given padding.
			/// </summary>
			public Plane(Sizer padding)
				: this(true, false, new Color(), padding)
			{ }

			/// <summary>
			/// Creates a filled plane with specified color and padding.
			/// </summary>
			public Plane(Color color, Sizer padding)
				: this(true, true, color, padding)
			{ }

			#endregion

			#region Visibility

			/// <summary>
			/// Gets or sets whether the plane is visible.
			/// </summary>
			public bool Visible { get; set; }

			#endregion

			#region Fill

			/// <summary>
			/// Gets or sets wether to fill the plane with Color.
			/// </summary>
			public bool FillPlane { get; set; }

			#endregion

			#region Color

			/// <summary>
			/// Gets or sets the color of plane.
			/// </summary>
			public Color Color { get; set; }

			#endregion

			#region Resizing

			/// <summary>
			/// Gets or sets the padding of plane.
			/// </summary>
			public Sizer Padding { get; set; }

			#endregion
		}

		#endregion

		private Axis[] axes;
		private Plane[] planes;
	}

}
