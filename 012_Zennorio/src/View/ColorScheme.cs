using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.View
{
	/// <summary>
	/// Describes the colors the Arbor will be rendered in.
	/// </summary>
	public class ColorScheme : ISettingSerializable
	{
		/// <summary>
		/// Constructs a color scheme to be filled with <seealso cref="ColorScheme.AddPoint"/>.
		/// </summary>
		public ColorScheme()
		{
			// Points is a read-only view of this same list, so it reflects every later AddPoint
			// and never needs to be rebuilt.
			points = new List<GradientPoint>();
			Points = points.AsReadOnly();
		}
		/// <summary>
		/// Contructs a color scheme with a name to be filled with <seealso cref="ColorScheme.AddPoint"/>.
		/// </summary>
		/// <param name="name">The name of the color scheme.</param>
		public ColorScheme(string name)
			: this()
		{
			Name = name;
		}

		/// <summary>
		/// Gets or sets the name of the color scheme.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets the name of the color scheme.
		/// </summary>
		/// <returns>The name of the color scheme</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Wraps a collection of the color points.
		/// </summary>
		public IList<GradientPoint> Points { get; private set; }
		private readonly List<GradientPoint> points;
		/// <summary>
		/// A color point of the scheme.
		/// </summary>
		public class GradientPoint
		{
			/// <summary>
			/// Gets the color of the gradient point.
			/// </summary>
			public Color Color { get; private set; }
			/// <summary>
			/// Gets the relative position of the gradient point.
			/// </summary>
			public double RelativePosition { get; private set; }
			/// <summary>
			/// Constructs a gradient point.
			/// </summary>
			/// <param name="color">The color of the gradient point.</param>
			/// <param name="rel_pos">The relative position of the gradient point.</param>
			internal GradientPoint(Color color, double rel_pos)
			{
				Color = color;
				RelativePosition = rel_pos;
			}
		}

		/// <summary>
		/// Adds a color point to the color scheme.
		/// </summary>
		/// <param name="color">The color of the point.</param>
		/// <param name="relative_pos">The relative position of the point.</param>
		public ColorScheme AddPoint(Color color, double relative_pos)
		{
			int i = 0;
			// Finds the first point whose position is not less than relative_pos, keeping the list
			// sorted ascending; an equal position is inserted before the existing ones.
			for (; i < points.Count && points[i].RelativePosition < relative_pos; ++i) ;
			points.Insert(i, new GradientPoint(color, relative_pos));
			return this;
		}
		/// <summary>
		/// Gets the color point with the lowest value (which is evaluated first).
		/// </summary>
		public GradientPoint LowestPoint
		{
			// Throws while the scheme has no points; this holds for all four of these accessors
			// and for Evaluate.
			get { return points[0]; }
		}
		/// <summary>
		/// Gets the color point with the highest value (which is evaluated last).
		/// </summary>
		public GradientPoint HighestPoint
		{
			get { return points[points.Count - 1]; }
		}
		/// <summary>
		/// Gets the lowest relative position.
		/// </summary>
		public double LowestPosition
		{
			get { return points[0].RelativePosition; }
		}
		/// <summary>
		/// Gets the highest relative position.
		/// </summary>
		public double HighestPosition
		{
			get { return points[points.Count - 1].RelativePosition; }
		}

		/// <summary>
		/// Interpolates a color from the color points that belongs to the supplied relative position.
		/// </summary>
		/// <param name="value">The relative position to be examined.</param>
		/// <returns>The interpolated color.</returns>
		public Color Evaluate(double value)
		{
			// Values outside the range are clamped to the end colors; with a single point every
			// value returns that point's color.
			if (value <= points[0].RelativePosition)
			{
				return points[0].Color;
			}
			else if (value >= points[points.Count - 1].RelativePosition)
			{
				return points[points.Count - 1].Color;
			}
			int i = 1;
			// Stops at the first point at or above value; because of the clamp above, i always
			// lands between 1 and Count - 1.
			for (; value > points[i].RelativePosition && i < points.Count - 1; ++i) ;
			// Fraction within the segment: points at 0.2 and 0.6 with value 0.3 give exact 0.25,
			// i.e. 75% of the lower color.
			float exact = (float)((value - points[i - 1].RelativePosition) / (points[i].RelativePosition - points[i - 1].RelativePosition));
			Color c1 = points[i - 1].Color;
			Color c2 = points[i].Color;
			return Color.FromRGBA(
				(1.0f - exact) * c1.R + exact * c2.R,
				(1.0f - exact) * c1.G + exact * c2.G,
				(1.0f - exact) * c1.B + exact * c2.B,
				(1.0f - exact) * c1.A + exact * c2.A);
		}

		/// <summary>
		/// Gets the <see cref="ISettingNode"/> describing the state of the <see cref="ColorScheme"/>.
		/// </summary>
		public ISettingNode SerializedState
		{
			get
			{
				SettingObject so = new SettingObject();
				so.AddValue(SettingNames.Name).Write(Name);
				SettingArrayOfObjects sao = so.AddArrayOfObjects(SettingNames.Points);
				// Checks that the node was created before points are written into it.
				Ensure.IsNotNull(sao, "spoints");
				foreach (GradientPoint pt in points)
				{
					SettingObject spt = sao.Add();
					Ensure.IsNotNull(spt, "spoint");
					spt.AddValue(SettingNames.RelativePosition).Write(pt.RelativePosition);
					spt.AddValue(SettingNames.Color).Write(pt.Color.ToString());
				}
				return so;
			}
			set
			{
                // A null value is ignored and leaves the scheme unchanged.
                if (value != null)
                {
                    Ensure.IsTrue(value.IsObject, "value.IsObject");
                    SettingObject so = (SettingObject)value;

                    Name = so.GetValue(SettingNames.Name).ReadString();
                    // Points are cleared and re-added through AddPoint, so a stored list that is
                    // out of order comes back sorted.
                    points.Clear();
                    foreach (SettingObject spt in so.GetOrSetArrayOfObjects(SettingNames.Points))
                    {
                        AddPoint(Color.FromString(spt.GetValue(SettingNames.Color).ReadString()), spt.GetValue(SettingNames.RelativePosition).ReadDouble());
                    }
                }
            }
		}
		/// <summary>
		/// These key strings make up the stored settings format; renaming one breaks reading of
		/// previously saved schemes.
		/// </summary>
		private struct SettingNames
		{
			public const string Name = "Name";
			public const string Points = "Points";
			public const string Color = "Color";
			public const string RelativePosition = "RelPos";
		}
	}
}
