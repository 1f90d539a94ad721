/*
 * Derives regularized time matrices from averaged times that subclasses supply. Subclasses write
 * the protected avg_times, std_devs and symm_diffs inputs. TimeContent watches avg_times together
 * with the sensor layout, A and the project options. On any change it checks the matrix shapes and
 * the range of A; when the checks pass, it regularizes the auto-filtered averages once over all
 * sensors and once without blind sensors. It then publishes both results as RegularizedTimes, plus
 * the regular-layout time correction, and otherwise publishes null and NaN.
 */
using System;
using System.Linq;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;

namespace Zennorio.Content
{
    public abstract class TimeContent : Content
    {
        private DataInput<BlindMatrices> reg_times;
        public IDataLink<OuterExtSensorPositions> SensorLayout { get; private set; }
        public IDataLink<double> A { get; private set; }
        public IDataLink<ProjectOptions> ProjectOptions { get; }
        public IDataProvider<FilteredBlindTimeRowMatrix> AvgTimes
        {
            get
            {
                return avg_times;
            }
        }

        public IDataProvider<FilteredBlindTimeRowMatrix> StdDeviations
        {
            get
            {
                return std_devs;
            }
        }

        public IDataProvider<FilteredBlindTimeRowMatrix> SymmDifferences
        {
            get
            {
                return symm_diffs;
            }
        }

        public IDataProvider<BlindMatrices> RegularizedTimes
        {
            get
            {
                return reg_times;
            }
        }

        public IDataProvider<double> TimeCorrection
        {
            get
            {
                return time_corr;
            }
        }

        private DataInput<double> time_corr;
        /// <summary>
        /// Protected so subclasses can write the averaged matrices. Changes to avg_times also
        /// trigger UpdateRegTimes through the handler attached in OnDataLinksConnected.
        /// </summary>
        protected DataInput<FilteredBlindTimeRowMatrix> avg_times;
        protected DataInput<FilteredBlindTimeRowMatrix> std_devs;
        protected DataInput<FilteredBlindTimeRowMatrix> symm_diffs;

        protected TimeContent(
            TimeContentType type
            ) : base(type)
        {
            RegisterDataFlowProperty(ProjectOptions = new DataLink<ProjectOptions>(), false, false);
            RegisterDataFlowProperty(SensorLayout = new DataLink<OuterExtSensorPositions>(), false, false);
            RegisterDataFlowProperty(A = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(reg_times = new DataInput<BlindMatrices>(), false, true);
            RegisterDataFlowProperty(time_corr = new DataInput<double>() { Validator = Validators.Double.Regular }, false, true);
            RegisterDataFlowProperty(avg_times = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
            RegisterDataFlowProperty(std_devs = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
            RegisterDataFlowProperty(symm_diffs = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
        }

        /// <summary>
        /// Raising Changed right after each subscription computes the regularized times immediately
        /// from current values. avg_times is included so that new averages from a subclass also
        /// cause a recompute.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            ProjectOptions.Changed += OnRegTimesDepsChanged;
            ProjectOptions.RaiseChanged();

            SensorLayout.Changed += OnRegTimesDepsChanged;
            SensorLayout.RaiseChanged();

            A.Changed += OnRegTimesDepsChanged;
            A.RaiseChanged();

            avg_times.Changed += OnRegTimesDepsChanged;
            avg_times.RaiseChanged();
        }

        private void OnRegTimesDepsChanged(object sender, EventArgs e)
        {
            UpdateRegTimes();
        }

        private void UpdateRegTimes()
        {
            // A matrix passes only if both of its dimensions equal the expected sensor count; with
            // 12 full sensors, only a 12×12 full matrix is accepted.
            bool IsSquareMatrixOfSize(IMatrix m, int size)
            {
                return m.RowCount == size && m.ColumnCount == size;
            }
            // Both the auto-filtered and the unfiltered matrices are checked against the layout's
            // regular and full sensor counts. A must lie in the closed range [0, 2], so A = 2.5 or
            // any negative A resets the outputs.
            if (
                SensorLayout.IsValid &&
                SensorLayout.Value.IsValid &&
                // All passed matrices of the single kind are square:
                AvgTimes.IsValid &&
                IsSquareMatrixOfSize(AvgTimes.Value.AutoFiltered.Matrix.Regular, SensorLayout.Value.RegularSensorCount) &&
                IsSquareMatrixOfSize(AvgTimes.Value.AutoFiltered.Matrix.Full, SensorLayout.Value.FullSensorCount) &&
                IsSquareMatrixOfSize(AvgTimes.Value.Unfiltered.Matrix.Regular, SensorLayout.Value.RegularSensorCount) &&
                IsSquareMatrixOfSize(AvgTimes.Value.Unfiltered.Matrix.Full, SensorLayout.Value.FullSensorCount) &&
                A.IsValid && A.Value >= 0 && A.Value <= 2 &&
                ProjectOptions.IsValid
                )
            {
                IMatrix full_times, regular_times;
                float regular_time_correction, full_time_correction;
                // Both calls use the same auto-filtered matrices; the boolean chooses the full
                // matrix with every sensor position, or the regular matrix without blind-sensor
                // positions.
                full_times = RegularizeTimes(AvgTimes.Value.AutoFiltered.Matrix, out full_time_correction, true);
                regular_times = RegularizeTimes(AvgTimes.Value.AutoFiltered.Matrix, out regular_time_correction, false);
                reg_times.Value = BlindMatrices.From(
                    full_layout: full_times,
                    regular_layout: regular_times,
                    planePositions: SensorLayout.Value.PlaneCoordinates
                    );
                // TimeCorrection reports the correction from the regular-layout regularization,
                // widened from float to double.
                time_corr.Value = regular_time_correction;
            }
            else
            {
                // Null and NaN mark both outputs as unavailable whenever a precondition fails.
                reg_times.Value = null;
                time_corr.Value = double.NaN;
            }
        }

        /// <summary>
        /// Picks the matrix and the matching positions so their sizes agree: the full matrix with
        /// every plane coordinate, or the regular matrix with blind-sensor coordinates dropped. A
        /// is narrowed to float, the project's MinT0 and MaxT0 sensor bounds are passed through,
        /// and the result is wrapped read-only before it is stored.
        /// </summary>
        IMatrix RegularizeTimes(BlindMatrices avgTimes, out float timeCorrection, bool includeBlindSensors)
        {
            var positions = includeBlindSensors ?
                SensorLayout.Value.PlaneCoordinates.Select(lv => lv.Value).ToArray() :
                SensorLayout.Value.PlaneCoordinates.Where(lv => lv.Kind != OuterExtSensorPositions.RawDataKind.BlindSensor).Select(lv => lv.Value).ToArray();

            return RegularizeTime.Irregular(
                includeBlindSensors ? avgTimes.Full : avgTimes.Regular,
                positions,
                (float)A.Value,
                ProjectOptions.Value.Sensors.MinT0,
                ProjectOptions.Value.Sensors.MaxT0,
                out timeCorrection
            ).AsReadOnly();
        }
    }

    public abstract class TimeContentType : ContentType
    {
        public override void OnRegister(OldCommon.Module.IRegistry registry)
        {
            base.OnRegister(registry);
        }
    }
}
