/*
 * Computes one value per column of the distance matrix from four data-link inputs and publishes
 * the list through Cracks. Once the links are connected, the content subscribes to each input's
 * Changed event and raises it right away, so every input change leads to a full recomputation in
 * UpdateCracks. If any input is invalid or the two matrices differ in shape, the output is set to
 * null instead of a list. The content keeps no serialized state of its own.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Module;
using System;
using System.Collections.Generic;

namespace Zennorio.Content
{  
    /// <summary>
    /// Computes the cracks from the distances and the regularized times
    /// </summary>
    public class CracksContent : Content
    {
        protected internal CracksContent(CracksContentType type) : base(type)
        {
            this.RegisterDataFlowProperty(this.Distances = new DataLink<BlindMatrices>(), false, false);
            this.RegisterDataFlowProperty(this.RegularizedTimes = new DataLink<BlindMatrices>(), false, false);
            this.RegisterDataFlowProperty(this.ReferenceVelocity = new DataLink<double>(), false, false);
            this.RegisterDataFlowProperty(this.RelativeThreshold = new DataLink<double>(), false, false);

            this.RegisterDataFlowProperty(this.cracks = new DataInput<IList<double>>(), false, true);
        }

        #region Output

        private DataInput<IList<double>> cracks;

        #endregion

        #region Input

        public IDataLink<BlindMatrices> Distances { get; private set; }
        public IDataLink<BlindMatrices> RegularizedTimes { get; private set; }
        public IDataLink<double> ReferenceVelocity { get; private set; }
        public IDataLink<double> RelativeThreshold { get; private set; }

        #endregion

        #region Output

        public IDataProvider<IList<double>> Cracks { get { return this.cracks; } }

        #endregion

        #region DataFlowNode override
        protected override void OnDataLinksConnected()
        {
            this.Distances.Changed += OnCracksDepsChanged;
            // Raising Changed right after subscribing computes the output from values already
            // present, without waiting for a later change; with four inputs, UpdateCracks runs up
            // to four times here.
            this.Distances.RaiseChanged();

            this.RegularizedTimes.Changed += OnCracksDepsChanged;
            this.RegularizedTimes.RaiseChanged();

            this.ReferenceVelocity.Changed += OnCracksDepsChanged;
            this.ReferenceVelocity.RaiseChanged();

            this.RelativeThreshold.Changed += OnCracksDepsChanged;
            this.RelativeThreshold.RaiseChanged();
        }
        #endregion
        #region Event Handling

        private void OnCracksDepsChanged(object sender, EventArgs e)
        {
            UpdateCracks();
        }

        private void UpdateCracks()
        {
            // Regular is read only from valid inputs; the && chain below tests validity before
            // ColumnCount, so these nulls are never dereferenced.
            IMatrix regularized_times = this.RegularizedTimes.IsValid ? this.RegularizedTimes.Value.Regular : null;
            IMatrix distances = this.Distances.IsValid ? this.Distances.Value.Regular : null;
            if (this.ReferenceVelocity.IsValid && this.RelativeThreshold.IsValid && this.Distances.IsValid && this.RegularizedTimes.IsValid && regularized_times.ColumnCount == distances.ColumnCount && regularized_times.RowCount == distances.RowCount)
            {
                //Compute the cracks
                List<double> cracks = new List<double>(distances.ColumnCount);

                // Column i is paired with the next column, wrapping around: with 4 columns, i = 3
                // reads entry [3, 0].
                for (int i = 0; i < distances.ColumnCount; ++i)
                {
                    // The radius of the virtual probe
                    double r = distances[i, (i + 1) % distances.ColumnCount] / 2;

                    // The virtual time of flight
                    double t = Math.Sqrt(Math.Pow(this.ReferenceVelocity.Value * regularized_times[i, (i + 1) % regularized_times.ColumnCount] * 1e-4 / 2.0, 2) - Math.Pow(r, 2.0));

                    //Handle invalid values
                    if (double.IsNaN(t) || t < r * 2 * this.RelativeThreshold.Value)
                    {
                        // A NaN, which comes from a squared half path shorter than r², or a value
                        // under 2·r·threshold becomes 0. Example: distance 6 gives r = 3; a half
                        // path of 5 gives t = √(25 − 9) = 4; with threshold 0.5 the limit is 3, so
                        // 4 is kept.
                        cracks.Add(0);
                    }
                    else cracks.Add(t);
                }

                // Published as a read-only wrapper so consumers cannot change the list that was
                // computed.
                this.cracks.Value = cracks.AsReadOnly();
            }
            else
            {
                // Null marks that no result can be computed from the current inputs.
                this.cracks.Value = null;
            }
        }

        #endregion

        #region ISettingSerializable

        /// <summary>
        /// The getter always returns a new empty SettingObject and the setter discards its value,
        /// so nothing of this content is stored or restored.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                return new SettingObject();
            }
            set
            {

            }
        }
        #endregion
    }
}
