namespace NetTopologySuite.Algorithm.Distance
{
    using GeoAPI.Geometries;
    using NetTopologySuite.IO;

    /// <summary>
    /// Contains a pair of points and the distance between them.
    /// Provides methods to update with a new point pair with either maximum or minimum distance.
    /// </summary>
    internal class PointPairDistance
    {
        /// <summary>
        /// Both coordinates are overwritten in place by value. Arrays returned from Coordinates or
        /// the indexer keep showing the latest pair.
        /// </summary>
        private readonly Coordinate[] _pt = new Coordinate[] { new Coordinate(), new Coordinate()};
        /// <summary>
        /// Stays NaN until the first pair is set. Initialize() only clears the flag and leaves the
        /// last distance readable.
        /// </summary>
        private double _distance = double.NaN;
        /// <summary>
        /// While true, the next SetMinimum or SetMaximum accepts its pair without comparing.
        /// </summary>
        private bool _isNull = true;

        public void Initialize()
        {
            _isNull = true;
        }

        public void Initialize(Coordinate p0, Coordinate p1)
        {
            _pt[0].CoordinateValue = p0;
            _pt[1].CoordinateValue = p1;
            _distance = p0.Distance(p1);
            _isNull = false;
        }

        /// <summary>
        /// Takes the distance already computed by the caller, so it is not computed twice.
        /// </summary>
        private void Initialize(Coordinate p0, Coordinate p1, double distance)
        {
            _pt[0].CoordinateValue = p0;
            _pt[1].CoordinateValue = p1;
            _distance = distance;
            _isNull = false;
        }

        public double Distance
        {
            get
            {
                return _distance;
            }
        }

        public Coordinate[] Coordinates
        {
            get
            {
                return _pt;
            }
        }

        public Coordinate this[int i]
        {
            get
            {
                return _pt[i];
            }
        }

        /// <summary>
        /// Updates the pair of points and distance, if the input points have greater distance.
        ///  - or has not been loaded with any points yet; update the pair of points and distance.
        /// </summary>
        /// <remarks>
        /// In geometry parlance, this computes the diameter of the point-set.
        /// </remarks>
        /// <param name="ptDist">The pointDistancePair value to compare with this value.</param>
        public void SetMaximum(PointPairDistance ptDist)
        {
            // The other pair's distance is recomputed from its two points rather than copied.
            SetMaximum(ptDist._pt[0], ptDist._pt[1]);
        }

        public void SetMaximum(Coordinate p0, Coordinate p1)
        {
            if(_isNull) {
                Initialize(p0, p1);
                return;
            }
            var dist = p0.Distance(p1);
            // Strict comparison: a pair at exactly the same distance keeps the earlier pair.
            if (dist > _distance) {
                Initialize(p0, p1, dist);
            }
        }

        /// <summary>
        ///  Updates the pair of points and distance, if the input point-pair distance has less distance.
        ///  - or has not been loaded with any points yet; update the pair of points and distance.
        /// </summary>
        /// <param name="ptDist">The pointDistancePair value to compare with this value.</param>
        public void SetMinimum(PointPairDistance ptDist)
        {
            SetMinimum(ptDist._pt[0], ptDist._pt[1]);
        }

        public void SetMinimum(Coordinate p0, Coordinate p1)
        {
            if (_isNull) {
                Initialize(p0, p1);
                return;
            }
            var dist = p0.Distance(p1);
            // Strict comparison: on ties the first pair found stays.
            if (dist < _distance) {
                Initialize(p0, p1, dist);
            }
        }

        /// <summary>
        /// Gets a text display of the coordinates.
        /// </summary>
        /// <returns>A string representing the two coordinates.</returns>
        public override string ToString()
        {
            return WKTWriter.ToLineString(_pt[0], _pt[1]);
        }
    }
}
