/*
 * Holds a named color gradient as a list of points kept sorted by relative position, and maps a
 * number to a color by clamping to the end points and blending linearly between the two
 * neighbouring points. Points enter the list only through AddPoint, both from callers and when
 * SerializedState is assigned, so the sorted order holds on each path. Points exposes the same
 * list read-only, and SerializedState writes the name plus each point's position and color text.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.View
{
    public class ColorScheme : ISettingSerializable
    {
        /// <summary>
        /// Keys shared by the getter and setter of SerializedState; renaming one changes which key
        /// is read, so settings stored under the old key are no longer found.
        /// </summary>
        private struct SettingNames {
            public const string Name = "Name";
            public const string Points = "Points";
            public const string Color = "Color";
            public const string RelativePosition = "RelPos";
        }

        public class GradientPoint
        {
            public Color Color { get; private set; }
            public double RelativePosition { get; private set; }

            internal GradientPoint(Color color, double rel_pos)
            {
                this.Color = color;
                this.RelativePosition = rel_pos;
            }
        }

        private readonly List<GradientPoint> points;

        /// <summary>
        /// Points wraps the private list rather than copying it, so it shows every later AddPoint
        /// call while callers cannot change the list themselves.
        /// </summary>
        public ColorScheme()
        {
            points = new List<GradientPoint>();
            Points = points.AsReadOnly();
        }

        public ColorScheme(String name) : this()
        {
            Name = name;
        }

        public String Name { get; set; }

        #region implementation of ISettingSerializable
        public ISettingNode SerializedState
        {
            get
            {
                var o = new SettingObject();
                o.AddValue(SettingNames.Name).Write(Name);

                var spoints = o.AddArrayOfObjects(SettingNames.Points);
                Ensure.IsNotNull(spoints, nameof(spoints));

                foreach (var point in this.points)
                {
                    var spoint = spoints.Add();
                    Ensure.IsNotNull(spoint, nameof(spoint));

                    spoint.AddValue(SettingNames.RelativePosition).Write(point.RelativePosition);
                    spoint.AddValue(SettingNames.Color).Write(point.Color.ToString());
                }

                return o;
            }
            set
            {
                // A null node is ignored and leaves name and points unchanged; the Clear followed
                // by the AddPoint loop replaces all points rather than merging them, and re-sorts
                // them on insertion.
                if (value != null)
                {
                    Ensure.IsTrue(value.IsObject, nameof(value) + ".IsObject");
                    var o = (SettingObject)value;
                    this.Name = o.GetValue(SettingNames.Name).ReadString();
                    this.points.Clear();
                    foreach (var spoint in o.GetOrSetArrayOfObjects(SettingNames.Points))
                    {
                        this.AddPoint(Color.FromString(spoint.GetValue(SettingNames.Color).ReadString()),
                                      spoint.GetValue(SettingNames.RelativePosition).ReadDouble());
                    }
                }
            }
        }
        #endregion


        public override String ToString()
        {
            return this.Name;
        }

        public IList<GradientPoint> Points { get; private set; }
        /// <summary>
        /// Scans for the first point whose position is not below the new one and inserts there.
        /// Example: positions 0, 0.5, 1 and a new point at 0.5 stop at index 1, so it goes before
        /// the existing 0.5. Returns this so calls can be chained.
        /// </summary>
        public ColorScheme AddPoint(Color color, double relative_pos)
        {
            int i = 0;
            while (i < points.Count && points[i].RelativePosition < relative_pos)
            {
                ++i;
            }

            points.Insert(i, new GradientPoint(color, relative_pos));

            return this;
        }

        /// <summary>
        /// These four throw ArgumentOutOfRangeException while no point has been added, as does
        /// Evaluate.
        /// </summary>
        public GradientPoint LowestPoint { get { return points[0]; } }
        public GradientPoint HighestPoint { get { return points[points.Count - 1]; } }
        public double LowestPosition { get { return points[0].RelativePosition; } }
        public double HighestPosition { get { return points[points.Count - 1].RelativePosition; } }

        
        /// <summary>
        /// Evaluates a value to the corresponding point within the color scheme.
        /// </summary>
        /// <remarks>
        /// Evaluates the value
        ///   - clamping the desired position between the lowest and highest point of the color scheme
        ///   - INTER-polating the point by using the point just below and the point just above the desired position.
        /// </remarks>
        public Color Evaluate(double value)
        {
            if (value <= points[0].RelativePosition)
            {
                return points[0].Color;
            }

            if (value >= points[points.Count - 1].RelativePosition)
            {
                return points[points.Count - 1].Color;
            }

            // After the two clamps, value lies strictly between the first and last positions, so
            // the loop stops at the first point i with position at or above value while points[i -
            // 1] is below it; the divisor below is therefore positive even with duplicate
            // positions. Example: positions 0, 0.5, 1 and value 0.75 give i = 2 and alpha = 0.25 /
            // 0.5 = 0.5.
            int i = 1;
            while (value > points[i].RelativePosition && i < points.Count - 1)
            {
                ++i;
            }


            float alpha = (float)((value - points[i - 1].RelativePosition) /
                                    (points[i].RelativePosition - points[i - 1].RelativePosition));

            Color c0 = points[i - 1].Color;
            Color c1 = points[i].Color;

            return Color.FromRGBA((1 - alpha) * c0.R + alpha * c1.R,
                                  (1 - alpha) * c0.G + alpha * c1.G,
                                  (1 - alpha) * c0.B + alpha * c1.B,
                                  (1 - alpha) * c0.A + alpha * c1.A);
        }
    }
}
