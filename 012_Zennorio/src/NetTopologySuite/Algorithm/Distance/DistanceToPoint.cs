namespace NetTopologySuite.Algorithm.Distance
{
    using GeoAPI.Geometries;
    using NetTopologySuite.Geometries;

    /// <summary>
    /// Each overload only lowers ptDist through SetMinimum. One ptDist can therefore collect the
    /// nearest pair over several geometries, and it must be reset before a fresh search.
    /// </summary>
    internal static class DistanceToPoint
    {
        /// <summary>Computes the distance and closest points from a geometry to a point.</summary>
        /// <remarks>May be called with GeometryCollections.</remarks>
        /// <param name="geom">A geometry.</param>
        /// <param name="pt">A point.</param>
        /// <param name="ptDist">A <see cref="PointPairDistance"/>because the reference argument is overwritten.</param>
        public static void ComputeDistance(IGeometry geom, Coordinate pt, PointPairDistance ptDist)
        {
            // The concrete types are tested before the collection case. Anything matching none of
            // them is measured from its Coordinate alone.
            if (geom is ILineString) {
                ComputeDistance((ILineString)geom, pt, ptDist);
            }
            else if (geom is IPolygon) {
                ComputeDistance((IPolygon)geom, pt, ptDist);
            }
            else if (geom is IGeometryCollection) {
                var gc = (IGeometryCollection)geom;
                // Members are handled by recursion, so nested collections work. An empty
                // collection leaves ptDist unchanged.
                for (var i = 0; i < gc.NumGeometries; i++) {
                    ComputeDistance(gc.GetGeometryN(i), pt, ptDist);
                }
            }
            else { // assume geom is Point
                ptDist.SetMinimum(geom.Coordinate, pt);
            }
        }

        /// <summary>Computes the distance and closest points from a linestring to a point.</summary>
        /// <param name="line">A geometry.</param>
        /// <param name="pt">A point.</param>
        public static void ComputeDistance(ILineString line, Coordinate pt, PointPairDistance ptDist)
        {
            var coords = line.Coordinates;
            var tempSegment = new LineSegment();
            // Fewer than two coordinates gives no segment, and ptDist stays unchanged.
            for (var i = 0; i < coords.Length - 1; i++) {
                tempSegment.SetCoordinates(coords[i], coords[i + 1]);
                var closestPt = tempSegment.ClosestPoint(pt);
                ptDist.SetMinimum(closestPt, pt);
            }
        }

        public static void ComputeDistance(LineSegment segment, Coordinate pt, PointPairDistance ptDist)
        {
            var closestPt = segment.ClosestPoint(pt);
            ptDist.SetMinimum(closestPt, pt);
        }

        /// <summary>Computes the distance and closest points from a polygon to a point.</summary>
        /// <param name="poly">A geometry.</param>
        /// <param name="pt">A point.</param>
        /// <remarks>The polygon is assumed to be correctly closed.</remarks>
        public static void ComputeDistance(IPolygon poly, Coordinate pt, PointPairDistance ptDist)
        {
            // Only the rings are measured, so a point inside the polygon gets its distance to the
            // nearest ring, not zero.
            ComputeDistance(poly.ExteriorRing, pt, ptDist);
            for (var i = 0; i < poly.NumInteriorRings; i++) {
                ComputeDistance(poly.GetInteriorRingN(i), pt, ptDist);
            }
        }
    }
}
