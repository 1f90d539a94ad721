/*
 * Turns averaged sensor-to-sensor time matrices into regularized time matrices and a
 * time-correction value for a sensor layout. TimeContent listens to its project options, sensor
 * layout, parameter A and its own averaged-times input. On each change it checks that these are
 * valid and consistently sized, then runs RegularizeTime.Irregular twice, once with blind sensors
 * and once without. The result is published as outputs, or null and NaN when the inputs are
 * unusable.
 */
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.F3DModel;
using Zennorio.Model;
using Zennorio.OldCommon.Module;
using Math = Zennorio.Model.Math;

namespace Zennorio.Content
{
	public abstract class TimeContent : Content {
		public IDataLink<OuterExtSensorPositions> SensorLayout { get; private set; }
		public IDataLink<double> A { get; private set; }
		public IDataLink<ProjectOptions> ProjectOptions { get; }

		/// <summary>
		/// Protected, so derived types can assign these matrices; only avg_times feeds the
		/// regularization.
		/// </summary>
		protected DataInput<FilteredBlindTimeRowMatrix> avg_times, std_devs, symm_diffs;
		public IDataProvider<FilteredBlindTimeRowMatrix> AvgTimes => avg_times;
		public IDataProvider<FilteredBlindTimeRowMatrix> StdDeviations => std_devs;
		public IDataProvider<FilteredBlindTimeRowMatrix> SymmDifferences => symm_diffs;

		DataInput<BlindMatrices> reg_times;
		DataInput<double> time_corr;
		public IDataProvider<BlindMatrices> RegularizedTimes => reg_times;
		public IDataProvider<double> TimeCorrection => time_corr;

		protected TimeContent(TimeContentType type)
			: base(type)
		{
			RegisterDataFlowProperty(ProjectOptions = new DataLink<ProjectOptions>(), false, false);
			RegisterDataFlowProperty(SensorLayout = new DataLink<OuterExtSensorPositions>(), false, false);
			RegisterDataFlowProperty(A = new DataLink<double>(), false, false);
			RegisterDataFlowProperty(reg_times = new DataInput<BlindMatrices>(), false, true);
			RegisterDataFlowProperty(time_corr = new DataInput<double> { Validator=Validators.Double.Regular }, false, true);
			RegisterDataFlowProperty(avg_times = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
			RegisterDataFlowProperty(std_devs = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
			RegisterDataFlowProperty(symm_diffs = new DataInput<FilteredBlindTimeRowMatrix>(), false, true);
		}

		/// <summary>
		/// Raising Changed right after each subscription recomputes the regularized times from the
		/// current values of all four dependencies when the links connect.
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

		void OnRegTimesDepsChanged(object sender, System.EventArgs e)
		{
			UpdateRegTimes();
		}

		void UpdateRegTimes()
		{
			// Local helper that is true only when the matrix is size by size.
			bool IsSquareMatrixOfSize(Math.IMatrix m, int size) { return m.RowCount == size && m.ColumnCount == size; }
			// Regular matrices must be RegularSensorCount square and Full matrices FullSensorCount
			// square, for both the AutoFiltered and the Unfiltered data, and A must lie in [0, 2].
			// Otherwise the outputs become null and NaN.
			if (SensorLayout.IsValid && SensorLayout.Value.IsValid && AvgTimes.IsValid
				&& IsSquareMatrixOfSize(AvgTimes.Value.AutoFiltered.Matrix.Regular, SensorLayout.Value.RegularSensorCount)
					&& IsSquareMatrixOfSize(AvgTimes.Value.AutoFiltered.Matrix.Full, SensorLayout.Value.FullSensorCount)
				&& IsSquareMatrixOfSize(AvgTimes.Value.Unfiltered.Matrix.Regular, SensorLayout.Value.RegularSensorCount)
					&& IsSquareMatrixOfSize(AvgTimes.Value.Unfiltered.Matrix.Full, SensorLayout.Value.FullSensorCount)
				&& A.IsValid && A.Value >= 0.0 && A.Value <= 2.0 && ProjectOptions.IsValid) {

				Math.IMatrix full, regular;
				float time_correction_reg, time_correction_full;
				// Only the AutoFiltered matrices are regularized. The full run includes blind
				// sensors, and its time correction is dropped, since only the regular run's
				// correction is published.
				full = RegularizeTimes (AvgTimes.Value.AutoFiltered.Matrix, out time_correction_full, includeBlindSensors: true);
				regular = RegularizeTimes (AvgTimes.Value.AutoFiltered.Matrix, out time_correction_reg, includeBlindSensors: false);
				// The regular and full results are combined with the layout's plane coordinates
				// into one BlindMatrices value.
				reg_times.Value = BlindMatrices.From<Math.Vector2D>(regular, full, SensorLayout.Value.PlaneCoordinates);
				time_corr.Value = time_correction_reg;
			} else {
				reg_times.Value = null;
				time_corr.Value = System.Double.NaN;
			}
		}

		Math.IMatrix RegularizeTimes(BlindMatrices avgTimes, out float timeCorrection, bool includeBlindSensors)
		{
			// Full runs pass every plane coordinate with the Full matrix, while regular runs drop
			// coordinates of kind BlindSensor and use the Regular matrix. For example, a layout of
			// 12 coordinates with 2 blind sensors passes 10 coordinates.
			var regular_layout = SensorLayout.Value.PlaneCoordinates.Select(lv => lv.Value).ToArray();
			var nonblind_coords = SensorLayout.Value.PlaneCoordinates.Where(lv => lv.Kind != OuterExtSensorPositions.RawDataKind.BlindSensor).Select(lv => lv.Value).ToArray();
			var layout_coords = includeBlindSensors ? regular_layout : nonblind_coords;
			var avg_times = includeBlindSensors ? avgTimes.Full : avgTimes.Regular;
			// A is narrowed to float, and MinT0 and MaxT0 come from the project's sensor options;
			// the result is wrapped read-only before it is published.
			return RegularizeTime.Irregular(avg_times, layout_coords, (float)A.Value, ProjectOptions.Value.Sensors.MinT0, ProjectOptions.Value.Sensors.MaxT0, out timeCorrection).AsReadOnly();
		}
	}

	public abstract class TimeContentType : ContentType {
		public override void OnRegister(IRegistry registry)
		{
			base.OnRegister(registry);
		}
	}
}
