/*
 * Axis-aligned box in 3D space, held as a lower and an upper corner. The edge accessors each read
 * one coordinate from one corner, and equality compares both corners. BoundingBox folds any number
 * of boxes into the smallest box that holds them all.
 */
using System.Collections.Generic;
using System;

namespace Zennorio.Model.Math
{
    public struct Box : IEquatable<Box>
    {
        /// <summary>
        /// Default struct value, with both corners left at the default Vector3D; BoundingBox
        /// returns it for an empty sequence.
        /// </summary>
        public static Box Empty;

        /// <summary>
        /// Corners are stored as given and never reordered, so a lower corner above the upper one
        /// gives negative Size components.
        /// </summary>
        public Box(Vector3D lower_corner, Vector3D upper_corner) : this()
        {
            LowerCorner = lower_corner;
            UpperCorner = upper_corner;
        }

        public Vector3D LowerCorner { get; set; }

        public Vector3D UpperCorner { get; set; }

        public double Left => LowerCorner.X;

        public double Right => UpperCorner.X;

        public double Bottom => LowerCorner.Y;

        public double Top => UpperCorner.Y;

        public double Back => LowerCorner.Z;

        public double Front => UpperCorner.Z;

        public Vector3D Size => UpperCorner - LowerCorner;

        public static bool operator ==(Box left, Box right)
        {
            return left.LowerCorner == right.LowerCorner
                && left.UpperCorner == right.UpperCorner;
        }

        public static bool operator !=(Box left, Box right)
        {
            return left.LowerCorner != right.LowerCorner
                || left.UpperCorner != right.UpperCorner;
        }

        /// <summary>
        /// Keeps running minima of the lower-corner coordinates and running maxima of the
        /// upper-corner ones. Example: (0,0,0)-(1,1,1) and (2,-1,0)-(3,0,5) give (0,-1,0)-(3,1,5).
        /// </summary>
        public static Box BoundingBox(IEnumerable<Box> boxes)
        {
            double min_x, min_y, min_z, max_x, max_y, max_z;
            min_x = min_y = min_z = double.MaxValue;
            max_x = max_y = max_z = double.MinValue;
            // Records whether the loop ran at all, since otherwise the MaxValue and MinValue seeds
            // would come back as an inverted box.
            bool isempty = true;
            foreach (Box box in boxes)
            {
                if (box.Left < min_x) min_x = box.Left;
                if (box.Bottom < min_y) min_y = box.Bottom;
                if (box.Back < min_z) min_z = box.Back;

                if (box.Right > max_x) max_x = box.Right;
                if (box.Top > max_y) max_y = box.Top;
                if (box.Front > max_z) max_z = box.Front;
                isempty = false;
            }
            if (isempty)
            {
                return Box.Empty;
            }
            return new Box(new Vector3D(min_x, min_y, min_z), new Vector3D(max_x, max_y, max_z));
        }

        public bool Equals(Box other)
        {
            return LowerCorner == other.LowerCorner && UpperCorner == other.UpperCorner;
        }

        public override bool Equals(object obj)
        {
            if (obj is Box) return Equals((Box)obj);
            return false;
        }

        public override int GetHashCode()
        {
            return LowerCorner.GetHashCode() ^ UpperCorner.GetHashCode();
        }

        public static bool Equals(Box left, Box right)
        {
            return left.Equals(right);
        }
    }
}
