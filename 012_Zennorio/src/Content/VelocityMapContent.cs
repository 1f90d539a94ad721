/*
 * Abstract base for velocity map content. It declares input links for plane coordinates,
 * regularized times, map resolution, distances and minimum line velocity. It also declares output
 * slots for the map and for the homographies between map and plane, which a subclass fills in
 * CalculateMap. Recalculation is never automatic: any input change clears Map to null and marks it
 * stale, and only an explicit UpdateMap call recomputes it.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.Content
{
    public abstract class VelocityMapContent : Content
    {
        protected DataInput<IMatrix> map;
        protected DataInput<IMatrix> map2plane;
        protected DataInput<IMatrix> plane2map;
        /// <summary>
        /// False after any input change; true only after UpdateMap has completed CalculateMap.
        /// </summary>
        private bool map_uptodate;

        public IDataLink<IList<LayoutValue<Vector2D>>> PlaneCoordinates { get; private set; }
        public IDataLink<BlindMatrices> RegularizedTimes { get; private set; }
        public IDataLink<int> MapResolution { get; private set; }
        public IDataLink<BlindMatrices> DistancesInCM { get; }
        public IDataLink<TreeContent.MineLineVelocityInfo> MinRawLineVelocityInMps { get; }

        public IDataProvider<IMatrix> Map { get { return map; } }
        public IDataProvider<IMatrix> Map2PlaneHomography { get { return map2plane; } }
        public IDataProvider<IMatrix> Plane2MapHomography { get { return plane2map; } }
        public bool IsMapUpToDate { get { return map_uptodate; } }

        /// <summary>
        /// The flag is set only after CalculateMap returns, so if it throws, the map stays marked
        /// stale.
        /// </summary>
        public void UpdateMap()
        {
            CalculateMap();
            map_uptodate = true;
        }

        protected abstract void CalculateMap();

        protected internal VelocityMapContent(VelocityMapContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(PlaneCoordinates = new DataLink<IList<LayoutValue<Vector2D>>>());
            RegisterDataFlowProperty(RegularizedTimes = new DataLink<BlindMatrices>());
            RegisterDataFlowProperty(MapResolution = new DataLink<int>());
            RegisterDataFlowProperty(map = new DataInput<IMatrix>());
            RegisterDataFlowProperty(map2plane = new DataInput<IMatrix>());
            RegisterDataFlowProperty(plane2map = new DataInput<IMatrix>());
            RegisterDataFlowProperty(DistancesInCM = new DataLink<BlindMatrices>());
            RegisterDataFlowProperty(MinRawLineVelocityInMps = new DataLink<TreeContent.MineLineVelocityInfo>());
        }

        /// <summary>
        /// Raising each link right after subscribing runs OnMapDepsChanged at once, so a newly
        /// connected map starts cleared and stale.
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
        /// Only Map is cleared; the homography outputs keep their last values until the next
        /// CalculateMap.
        /// </summary>
        protected void OnMapDepsChanged(object sender, EventArgs e)
        {
            map_uptodate = false;
            map.Value = null;
        }
    }
}
