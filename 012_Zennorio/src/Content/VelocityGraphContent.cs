/*
 * Dataflow content that turns distance and regularized time matrices into a velocity graph. Once
 * links connect, a change to Distances, RegularizedTimes or MinRawLineVelocityInMps sends both the
 * Regular and Full matrices through GetClampedVelocityMatrix. That method divides distance by time
 * after unit scaling and raises each entry below the minimum line velocity to that minimum. The
 * result is published read-only with the full sensor list from the times. When a link is invalid
 * or matrix shapes disagree, Graph becomes null.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model.Math;

namespace Zennorio.Content
{
    public class VelocityGraphContent : Content
    {
        #region Datalink

        /// <summary>
        /// Output slot written only by UpdateGraph and exposed as Graph.
        /// </summary>
        DataInput<BlindMatrices> graph_out;
        public IDataLink<BlindMatrices> Distances { get; private set; }
        public IDataLink<BlindMatrices> RegularizedTimes { get; private set; }

        public IDataProvider<BlindMatrices> Graph { get { return graph_out; } }

        public IDataLink<TreeContent.MineLineVelocityInfo> MinRawLineVelocityInMps { get; }

        protected internal VelocityGraphContent(VelocityGraphContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(Distances = new DataLink<BlindMatrices>());
            RegisterDataFlowProperty(RegularizedTimes = new DataLink<BlindMatrices>());
            RegisterDataFlowProperty(graph_out = new DataInput<BlindMatrices>());
            RegisterDataFlowProperty(MinRawLineVelocityInMps = new DataLink<TreeContent.MineLineVelocityInfo>());
        }

        /// <summary>
        /// Calling RaiseChanged right after each subscription computes the graph from values
        /// already present, so it is recomputed once per link here.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            Distances.Changed += OnGraphDepsChanged;
            Distances.RaiseChanged();
            RegularizedTimes.Changed += OnGraphDepsChanged;
            RegularizedTimes.RaiseChanged();
            MinRawLineVelocityInMps.Changed += OnGraphDepsChanged;
            MinRawLineVelocityInMps.RaiseChanged();
        }

        private void OnGraphDepsChanged(object sender, EventArgs e)
        {
            UpdateGraph();
        }

        public static IMatrix GetClampedVelocityMatrix(IMatrix regTimes, IMatrix distances, double minLineVelocityMps)
        {
            double FromCmToM(double cm)
            {
                return cm / 100.0;
            }
            double FromUSecToSec(double usec)
            {
                return usec * 1e-6;
            }
            // Mismatched shapes yield null, which makes UpdateGraph clear the output.
            if (regTimes.ColumnCount != distances.ColumnCount || regTimes.RowCount != distances.RowCount)
            {
                return null;
            }
            else
            {
                var m = new GeneralMatrix(distances.ColumnCount, distances.RowCount);
                for (int row = 0; row != distances.RowCount; row++)
                {
                    for (int col = 0; col != distances.ColumnCount; col++)
                    {
                        // Example: a distance of 50 over a time of 200 becomes 0.5 / 0.0002 =
                        // 2500. A zero time gives infinity, or NaN for 0 / 0. NaN fails the
                        // comparison below and is kept as is.
                        m[row, col] = (FromCmToM(distances[row, col]) / FromUSecToSec(regTimes[row, col]));
                        // Example: with a minimum of 300, a computed 120 is stored as 300, while
                        // 2500 is left unchanged.
                        if (m[row, col] < minLineVelocityMps)
                        {
                            m[row, col] = minLineVelocityMps;
                        }
                    }
                }
                return m;
            }
        }

        private void UpdateGraph()
        {
            if (Distances.IsValid && RegularizedTimes.IsValid
                && MinRawLineVelocityInMps.IsValid)
            {
                var gr = GetClampedVelocityMatrix(RegularizedTimes.Value.Regular, Distances.Value.Regular, MinRawLineVelocityInMps.Value.ValueMps);
                var full = GetClampedVelocityMatrix(RegularizedTimes.Value.Full, Distances.Value.Full, MinRawLineVelocityInMps.Value.ValueMps);
                // Both the Regular and Full results must exist; one shape mismatch clears the
                // whole output.
                if (gr != null && full != null)
                {
                    graph_out.Value = new BlindMatrices(gr, full, RegularizedTimes.Value.FullSensors).AsReadOnly();
                    return;
                }
            }
            graph_out.Value = null;
        }

        #endregion

        /// <summary>
        /// Nothing is saved: the getter returns an empty SettingObject and the setter ignores its
        /// value.
        /// </summary>
        public override ISettingNode SerializedState {
            get {
                return new SettingObject();
            }
            set {
            }
        }
    }
}
