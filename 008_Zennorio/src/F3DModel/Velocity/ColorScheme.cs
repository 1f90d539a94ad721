/*
 * Maps a number to a color by linear interpolation between gradient points kept sorted by relative
 * position, and holds named labels at positions on the same scale. AddPoint and AddLabel insert in
 * position order, so the lists stay sorted without a separate sort step. Evaluate clamps values
 * outside the first and last point to the colors at those ends. The static Detailed scheme is
 * built once, with seven points from -1 to 3 and three labels.
 */
using Mechanical.Collections.ReadOnlyList;
using Mechanical.Conditions;
using System.Collections.Generic;
using static Mechanical.Conditions.Ensure;

namespace Zennorio.F3DModel.Velocity
{
	class ColorScheme
	{
		internal static readonly ColorScheme Detailed;

		static ColorScheme()
		{
			Detailed = new ColorScheme("Detailed");
			Detailed.AddPoint(FloatColor.FromString("afeeeeFF"), -1.0);
			Detailed.AddPoint(FloatColor.FromString("1e90ffFF"), -0.5);
			Detailed.AddPoint(FloatColor.FromString("FF0000FF"), 0.0);
			Detailed.AddPoint(FloatColor.FromString("FFFF00FF"), 0.5);
			Detailed.AddPoint(FloatColor.FromString("00FF00FF"), 1.0);
			Detailed.AddPoint(FloatColor.FromString("008000FF"), 2.0);
			Detailed.AddPoint(FloatColor.FromString("004000FF"), 3.0);
			Detailed.AddLabel("Hollow", -0.5);
			Detailed.AddLabel("Decayed", 0.0);
			Detailed.AddLabel("Intact", 1.0);
		}

		public ColorScheme()
		{
			points = new List<GradientPoint>();
			// Points and Labels are built once here around the private lists; AddPoint and
			// AddLabel change the lists, never these properties.
			Points = new Wrapper<GradientPoint>(points);
			labels = new List<Label>();
			Labels = new Wrapper<Label>(labels);
		}

		public ColorScheme(string name)
			: this()
		{
			Name = name;
		}

		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}

		internal class GradientPoint
		{
			internal GradientPoint(FloatColor color, double rel_pos)
			{
				Color = color;
				RelativePosition = rel_pos;
			}

			public FloatColor Color { get; private set; }
			public double RelativePosition { get; private set; }
		}

		private readonly List<GradientPoint> points;
		internal Base<GradientPoint> Points { get; private set; }

		public ColorScheme AddPoint(FloatColor color, double relative_pos)
		{
			int i = 0;

			// A linear scan finds the first point not below the new position. A point whose
			// position is already present therefore goes in before the existing ones.
			while (i < points.Count && points[i].RelativePosition < relative_pos)
				++i;

			points.Insert(i, new GradientPoint(color, relative_pos));

			return this;
		}

		/// <summary>
		/// These four members need at least one point; on an empty scheme the index throws.
		/// </summary>
		public GradientPoint LowestPoint { get { return points[0]; } }
		public GradientPoint HighestPoint { get { return points[points.Count - 1]; } }
		public double LowestPosition { get { return points[0].RelativePosition; } }
		public double HighestPosition { get { return points[points.Count - 1].RelativePosition; } }

		/// <summary>
		/// Needs at least one point, since both clamps index the list directly.
		/// </summary>
		internal FloatColor Evaluate(double value)
		{
			if (value <= points[0].RelativePosition)
				return points[0].Color;

			if (value >= points[points.Count - 1].RelativePosition)
				return points[points.Count - 1].Color;

			// We know point[0].RelativePosition < value < points[last].RelativePosition

			int higher = 1;

			// Stops at the first point whose position is not below the value. Because of the
			// clamps above, that point is reached no later than the last one, and the count bound
			// keeps the index inside the list.
			while (value > points[higher].RelativePosition &&
				higher < points.Count - 1)
				++higher;

			// We know points[higher - 1].RelativePosition < value <= points[higher].RelativePosition

			float weight_higher =
				(float)((value - points[higher - 1].RelativePosition) /
				(points[higher].RelativePosition - points[higher - 1].RelativePosition));

			FloatColor lower = points[higher - 1].Color;
			var upper = points[higher].Color;

			// Each channel mixes the two neighbours by weight_higher, which is the value's
			// fraction of the way from the lower position to the upper one. For example, with
			// neighbours at 0.0 and 0.5, a value of 0.25 gives a weight of 0.5, so every channel
			// lies midway between the two colors.
			return FloatColor.FromRGBA(
				(1.0f - weight_higher) * lower.R + weight_higher * upper.R,
				(1.0f - weight_higher) * lower.G + weight_higher * upper.G,
				(1.0f - weight_higher) * lower.B + weight_higher * upper.B,
				(1.0f - weight_higher) * lower.A + weight_higher * upper.A);
		}

		internal class Label
		{
			internal Label(string name, double rel_pos)
			{
				// A label name must not be null, empty or whitespace.
				That(name).NotNullOrWhiteSpace();

				Name = name;
				RelativePosition = rel_pos;
			}

			public string Name { get; private set; }
			public double RelativePosition { get; private set; }
		}

		private readonly List<Label> labels;
		internal Base<Label> Labels { get; private set; }

		public ColorScheme AddLabel(string name, double relative_position)
		{
			int i = 0;

			// Same ordered insertion as AddPoint: a label at a repeated position goes before the
			// existing ones.
			while (i < labels.Count && labels[i].RelativePosition < relative_position)
				++i;

			labels.Insert(i, new Label(name, relative_position));

			return this;
		}
	}
}
