/*
 * Abstract base for velocity maps that holds the inputs: plane coordinates, regularized times,
 * resolution, distances in cm and a minimum velocity. It also holds the outputs: a map matrix and
 * two homographies that subclasses fill. The map is lazy: any input change only clears the map to
 * null and marks it stale. A caller must invoke UpdateMap, which runs the subclass's CalculateMap
 * and then marks the map up to date.
 */
using System;

using Zennorio.DataFlow;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorPositions;

using System.Collections.Generic;

namespace Zennorio.Content
{
    public abstract class VelocityMapContent : Content
    {
        public IDataLink<IList<LayoutValue<Vector2D>>> PlaneCoordinates { get; private set; }
        public IDataLink<BlindMatrices> RegularizedTimes { get; private set; }
        public IDataLink<int> MapResolution { get; private set; }

        public IDataLink<BlindMatrices> DistancesInCM { get; }
        public IDataLink<double> MinRawLineVelocityInMps { get; }

        public IDataProvider<IMatrix> Map => map;
        public IDataProvider<IMatrix> Map2PlaneHomography => map2plane;
        public IDataProvider<IMatrix> Plane2MapHomography => plane2map;

        /// <summary>
        /// Subclasses compute the map, and may set the homographies, from the protected fields and
        /// the links.
        /// </summary>
        protected abstract void CalculateMap();

        #region Implementation
        protected internal VelocityMapContent(VelocityMapContentType type) : base(type)
        {
            RegisterDataFlowProperty(PlaneCoordinates = new DataLink<IList<LayoutValue<Vector2D>>>(),
                    isPrimary: false);

            RegisterDataFlowProperty(RegularizedTimes = new DataLink<BlindMatrices>(), isPrimary: false);
            RegisterDataFlowProperty(MapResolution = new DataLink<int>(), isPrimary: false);

            RegisterDataFlowProperty(map = new DataInput<IMatrix>(), false, isDerived: true);

            RegisterDataFlowProperty(map2plane = new DataInput<IMatrix>(), false, true);

            RegisterDataFlowProperty(plane2map = new DataInput<IMatrix>(), false, true);

            RegisterDataFlowProperty(DistancesInCM = new DataLink<BlindMatrices>(), isPrimary:false);

            RegisterDataFlowProperty(MinRawLineVelocityInMps = new DataLink<double>(), isPrimary: false);
        }

        /// <summary>
        /// The immediate RaiseChanged calls run OnMapDepsChanged on connection, so the map starts
        /// out null and stale.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            PlaneCoordinates.Changed += OnMapDepsChanged;
            PlaneCoordinates.RaiseChanged();

            RegularizedTimes.Changed += OnMapDepsChanged;
            RegularizedTimes.RaiseChanged();

            MapResolution.Changed += OnMapDepsChanged;
            MapResolution.RaiseChanged();

            DistancesInCM.Changed += OnMapDepsChanged;
            DistancesInCM.RaiseChanged();

            MinRawLineVelocityInMps.Changed += OnMapDepsChanged;
            MinRawLineVelocityInMps.RaiseChanged();
        }

        /// <summary>
        /// Only invalidates; nothing is recomputed here, and the two homographies are left as they
        /// were.
        /// </summary>
        protected void OnMapDepsChanged(object sender, EventArgs e)
        {
            map_uptodate = false;
            map.Value = null;
        }
        #endregion

        #region Map

        protected readonly DataInput<IMatrix> map;
        protected readonly DataInput<IMatrix> map2plane;
        protected readonly DataInput<IMatrix> plane2map;

        /// <summary>
        /// False until the first UpdateMap, and reset by every input change.
        /// </summary>
        private bool map_uptodate = false;
        public bool IsMapUpToDate => map_uptodate;

        /// <summary>
        /// The flag is set after CalculateMap returns, whether or not it assigned a map; if
        /// CalculateMap throws, the flag stays false.
        /// </summary>
        public void UpdateMap()
        {
            CalculateMap();
            map_uptodate = true;
        }

        #endregion
    }
}
