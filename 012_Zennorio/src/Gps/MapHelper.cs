/*
 * Converts between WGS 84 longitude/latitude degrees and spherical "Google" Mercator metres, the
 * world coordinates a SharpMap Map uses. FromGps and SetLocation go forward through a
 * transformation built once and cached in _wgs84ToGoogle. ToGps uses its inverse, which is derived
 * from that same transformation the first time it is needed and cached in inverseWgs84ToGoogle.
 */
using GeoAPI.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using SharpMap;
using System.Collections.Generic;
using Zennorio.F3DModel;

namespace Zennorio.Gps
{
    internal static class MapHelper
    {
        private static MathTransform inverseWgs84ToGoogle;
        private static ICoordinateTransformation _wgs84ToGoogle;

        internal static void SetLocation(Map map, GpsCoordinate gps)
        {
            // The map is centred in projected metres, so the GPS position must be converted first.
            map.Center = FromGps(gps);
        }

        internal static Coordinate FromGps(GpsCoordinate gps)
        {
            var transform = Wgs84toGoogleMercator.MathTransform;
            // Longitude is passed as x and latitude as y. The result is easting then northing in
            // metres, e.g. longitude 0 and latitude 0 give (0, 0).
            var (x, y) = transform.Transform(gps.Longitude, gps.Latitude);
            return new Coordinate(x, y);
        }

        internal static GpsCoordinate? ToGps(Coordinate point)
        {
            // Reading the inverse property can build the forward transformation first, so this
            // works even if FromGps was never called.
            var (longitude, latitude) = InverseWgs84toGoogleMercator.Transform(point.X, point.Y);
            try
            {
                return new GpsCoordinate(latitude, longitude);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The inverse is computed from the forward MathTransform once and reused on later calls.
        /// </summary>
        private static MathTransform InverseWgs84toGoogleMercator => inverseWgs84ToGoogle ?? (inverseWgs84ToGoogle = Wgs84toGoogleMercator.MathTransform.Inverse());

        private static ICoordinateTransformation Wgs84toGoogleMercator
        {
            get
            {
                if (_wgs84ToGoogle == null)
                {
                    var cFac = new CoordinateSystemFactory();
                    var tFac = new CoordinateTransformationFactory();
                    var gcs = cFac.CreateGeographicCoordinateSystem("WGS 84",
                        AngularUnit.Degrees,
                        HorizontalDatum.WGS84,
                        PrimeMeridian.Greenwich,
                        new AxisInfo("north", AxisOrientationEnum.North),
                        new AxisInfo("east", AxisOrientationEnum.East));

                    // The proj projection parameters for "Google Mercator"
                    var parameters = new List<ProjectionParameter>();
                    // Equal semi-major and semi-minor axes make the ellipsoid a sphere of radius
                    // 6378137 m, the spherical form this projection uses.
                    parameters.Add(new ProjectionParameter("semi_major", 6378137));
                    parameters.Add(new ProjectionParameter("semi_minor", 6378137));
                    parameters.Add(new ProjectionParameter("latitude_of_origin", 0));
                    parameters.Add(new ProjectionParameter("central_meridian", 0));
                    parameters.Add(new ProjectionParameter("scale_factor", 1));
                    parameters.Add(new ProjectionParameter("false_easting", 0));
                    parameters.Add(new ProjectionParameter("false_northing", 0));

                    // mercator_1sp with origin and central meridian at 0 and scale 1 puts (0°, 0°)
                    // at (0 m, 0 m) with no false offsets.
                    var projection = cFac.CreateProjection("Google Mercator", "mercator_1sp", parameters);

                    var pcs = cFac.CreateProjectedCoordinateSystem(
                        "Google Mercator",
                        gcs,
                        projection,
                        LinearUnit.Metre,
                        new AxisInfo("East", AxisOrientationEnum.East),
                        new AxisInfo("North", AxisOrientationEnum.North));

                    ((CoordinateSystem)pcs).DefaultEnvelope = new[]
                    {
                        -20037508.3427892, -20037508.3427892, 20037508.3427892, 20037508.3427892
                    };

                    // The result is kept in the static field, so the factories above run only on
                    // the first access.
                    _wgs84ToGoogle = tFac.CreateFromCoordinateSystems(gcs, pcs);
                }
                return _wgs84ToGoogle;
            }
        }
    }
}
