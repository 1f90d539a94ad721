// Stand-in for ClipperLib (the old Clipper library, not served on NuGet): integer polygons and
// their boolean operations, handed on to the served Clipper2.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum PolyType
    {
        ptSubject,
        ptClip,
    }

    public enum ClipType
    {
        ctIntersection,
    }

    public enum PolyFillType
    {
        pftNonZero,
    }

    public class Clipper
    {
        private readonly Paths64 subjects = new Paths64();
        private readonly Paths64 clips = new Paths64();

        public bool AddPolygon(List<IntPoint> polygon, PolyType polyType)
        {
            var path = new Path64(polygon.Count);
            foreach (var point in polygon)
            {
                path.Add(new Point64(point.X, point.Y));
            }
            (polyType == PolyType.ptSubject ? subjects : clips).Add(path);
            return true;
        }

        /// <summary>
        /// Fills solution with the resulting polygons. Clipper2 takes one fill rule for subject and
        /// clip; non-zero is the only one offered here.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            solution.Clear();
            Paths64 result = Clipper2Lib.Clipper.Intersect(subjects, clips, FillRule.NonZero);
            foreach (var path in result)
            {
                var polygon = new List<IntPoint>(path.Count);
                foreach (var point in path)
                {
                    polygon.Add(new IntPoint(point.X, point.Y));
                }
                solution.Add(polygon);
            }
            return true;
        }
    }
}
