/*
 * Turns recorded time rows into averaged, standard-deviation and symmetric-difference time
 * matrices, and saves those rows to settings and loads them back. Rows arrive through a public
 * data input, and a private TimeRowInfos built over them tracks per-sensor good-row counts. Once
 * data links are connected, any change to project options, sensor layout or A updates the regular
 * sensor count, then recomputes every output. If any precondition fails, all three outputs are set
 * to null rather than left stale.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Core;
using Zennorio.OldCommon.Module;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IMatrix = Zennorio.Model.Math.IMatrix;

namespace Zennorio.Content
{
	/// <summary>
	/// Registers its two data-flow inputs on construction, but builds the row infos and subscribes
	/// to dependencies only in OnDataLinksConnected, because that step needs ProjectOptions.Value.
	/// </summary>
	public class RowBasedTimeContent : TimeContent
	{
		private readonly ChangedPropagatorDataInput<TimeRows> time_rows;
		private readonly ChangedPropagatorDataInput<TimeRowInfos> row_infos;

		protected internal RowBasedTimeContent(RowBasedTimeContentType type)
			: base(type)
		{
			// Outside code can read, replace or disconnect the rows input.
			this.RegisterDataFlowProperty(time_rows = new ChangedPropagatorDataInput<TimeRows>(), publicAccess: true, disconnectable: true);
			time_rows.Value = new TimeRows();
			// Forwards in-place row edits as a Changed notification on the input, so consumers
			// react without the TimeRows object itself being replaced.
			time_rows.Value.RowsChanged += time_rows.ProxyChanged;

			this.RegisterDataFlowProperty(row_infos = new ChangedPropagatorDataInput<TimeRowInfos>(), publicAccess: false, disconnectable: false);
		}

		protected override void OnDataLinksConnected()
		{
			base.OnDataLinksConnected();

			// Built here, before any handler is attached, because every handler below dereferences
			// row_infos.Value.
			row_infos.Value = new TimeRowInfos(time_rows.Value, ProjectOptions.Value);
			row_infos.Value.StatesChanged += OnTimeDataDepsChanged;

			ProjectOptions.Changed += delegate(object s, EventArgs e)
			{
				if (ProjectOptions.IsValid)
				{
					row_infos.Value.SetProjectOptions(ProjectOptions.Value);
				}
				OnTimeDataDepsChanged(s, e);
			};
			// Each RaiseChanged runs the handler at once, so outputs are computed from the current
			// state without waiting for a real change.
			ProjectOptions.RaiseChanged();

			SensorLayout.Changed += OnTimeDataDepsChanged;
			SensorLayout.RaiseChanged();

			A.Changed += OnTimeDataDepsChanged;
			A.RaiseChanged();
		}

		/// <summary>
		/// The sensor count must be updated first, because UpdateTimeData reads
		/// HasValidRegularSensorCount and RegularSensorCount from the row infos.
		/// </summary>
		private void OnTimeDataDepsChanged(object sender, EventArgs e)
		{
			UpdateTimeRowInfos_SensorCount();
			UpdateTimeData();
		}
		private void UpdateTimeRowInfos_SensorCount()
		{
			try
			{
				if (SensorLayout?.Value != null)
				{
					row_infos.Value.SetRegularSensorCount(SensorLayout.Value.RegularSensorCount);
				}
				else
				{
					// Calling without arguments resets the count; the catch below does the same if
					// reading the layout throws for any reason.
					row_infos.Value.SetRegularSensorCount();
				}
			}
			catch
			{
				row_infos.Value.SetRegularSensorCount();
			}
		}

		private void UpdateTimeData()
		{
			bool proceed = true;
			// Each input must be present and valid, and the row infos must hold a valid regular
			// sensor count; otherwise the method falls through to clearing all outputs.
			if (!ProjectOptions.IsValid || !SensorLayout.IsValid || !SensorLayout.Value.IsValid || !TimeRowInfos.IsValid || !TimeRowInfos.Value.HasValidRegularSensorCount)
			{
				proceed = false;
			}
			bool hasBlindSensors = proceed && SensorLayout.Value.HasBlindSensors;
			// A is required only when the layout has blind sensors.
			if (hasBlindSensors && !A.IsValid)
			{
				proceed = false;
			}
			if (proceed)
			{
				int minGoodRowCount = ProjectOptions.Value.MinGoodRowCount;
				for (int i = 0; proceed && i != TimeRowInfos.Value.RegularSensorCount; i++)
				{
					// Each sensor needs at least MinGoodRowCount good rows, and blind rows too
					// when blind sensors exist. Example: with a minimum of 3, a sensor with only 2
					// good regular rows stops the computation and nulls the outputs.
					if (TimeRowInfos.Value.GetGoodRegularRowCount(i) < minGoodRowCount || (hasBlindSensors && TimeRowInfos.Value.GetGoodBlindRowCount(i) < minGoodRowCount))
					{
						proceed = false;
						break;
					}
				}
			}
			if (proceed)
			{
				TimeRows.NullableRow[][] rows_all_and_good;
				TimeRows.NullableRow[][] rows_all;
				FilteredBlindTimeRowMatrix matrices;
				if (!hasBlindSensors)
				{
					// Without blind sensors, both halves of each data pair and both matrices
					// (Regular and Full) are the same regular-sensor objects.
					SelectRows(out rows_all_and_good, out rows_all, useRegularSensors: true);
					IMatrix averageTimeMatrix = TimeProcessor.GetAverageTimeMatrix(rows_all_and_good);
					IMatrix averageTimeMatrix2 = TimeProcessor.GetAverageTimeMatrix(rows_all);
					matrices = new FilteredBlindTimeRowMatrix(new BlindTimeRowMatrix(new BlindDataPair<TimeRows.NullableRow[][]>(rows_all_and_good, rows_all_and_good),
						BlindMatrices.From(averageTimeMatrix, averageTimeMatrix, SensorLayout.Value.PlaneCoordinates)),
						new BlindTimeRowMatrix(new BlindDataPair<TimeRows.NullableRow[][]>(rows_all, rows_all),
							BlindMatrices.From(averageTimeMatrix2, averageTimeMatrix2, SensorLayout.Value.PlaneCoordinates)));
				}
				else
				{
					SelectRows(out var goodRegularTimeRows, out var fullRegularTimeRows, useRegularSensors: true);
					SelectRows(out var goodBlindTimeRows, out var fullBlindTimeRows, useRegularSensors: false);
					IMatrix regularAvgMatrix = TimeProcessor.GetAverageTimeMatrix(goodRegularTimeRows);
					IMatrix regularAvgMatrix2 = TimeProcessor.GetAverageTimeMatrix(fullRegularTimeRows);
					IMatrix goodBlindTimeMatrix;
					TimeRows.NullableRow[][] goodBlindCorrTimeRows;
					// Blind rows are corrected against the regular rows and their average matrix;
					// the same steps are repeated for the auto-filtered and unfiltered row sets.
					goodBlindTimeMatrix = GetBlindTimeMatrix(goodRegularTimeRows, goodBlindTimeRows, regularAvgMatrix, out rows_all_and_good, out goodBlindCorrTimeRows);
					IMatrix fullBlindTimeMatrix;
					TimeRows.NullableRow[][] fullBlindCorrTimeRows;
					fullBlindTimeMatrix = GetBlindTimeMatrix(fullRegularTimeRows, fullBlindTimeRows, regularAvgMatrix2, out rows_all, out fullBlindCorrTimeRows);
					matrices = new FilteredBlindTimeRowMatrix(new BlindTimeRowMatrix(new BlindDataPair<TimeRows.NullableRow[][]>(goodRegularTimeRows, goodBlindCorrTimeRows),
						BlindMatrices.From(regularAvgMatrix, goodBlindTimeMatrix, SensorLayout.Value.PlaneCoordinates)),
						new BlindTimeRowMatrix(new BlindDataPair<TimeRows.NullableRow[][]>(fullRegularTimeRows, fullBlindCorrTimeRows),
							BlindMatrices.From(regularAvgMatrix2, fullBlindTimeMatrix, SensorLayout.Value.PlaneCoordinates)));
				}

				// Runs four times: regular and full, each for the auto-filtered and unfiltered
				// sets. Each call yields an average matrix and a per-entry deviation array.
				TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, matrices.AutoFiltered.TimeRows.Regular, matrices.AutoFiltered.Matrix.Regular, out IMatrix autoRegularMatrix_avg, out double[] autoRegularMatrix2_sd);
				TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, rows_all_and_good, matrices.AutoFiltered.Matrix.Full, out IMatrix autoFullMatrix_avg, out double[] autoFullMatrix2_sd);
				TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, matrices.Unfiltered.TimeRows.Regular, matrices.Unfiltered.Matrix.Regular, out IMatrix unfilteredRegularMatrix_avg, out double[] unfilteredRegularMatrix2_sd);
				TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, rows_all, matrices.Unfiltered.Matrix.Full, out IMatrix unfilteredFullMatrix_avg, out double[] unfilteredFullMatrix2_sd);
				IMatrix autoRegularMatrix_sd = ToSymmDiffMatrix(autoRegularMatrix2_sd);
				IMatrix autoFullMatrix_sd = ToSymmDiffMatrix(autoFullMatrix2_sd);
				IMatrix unfilteredRegularMatrix_sd = ToSymmDiffMatrix(unfilteredRegularMatrix2_sd);
				IMatrix unfilteredFullMatrix_sd = ToSymmDiffMatrix(unfilteredFullMatrix2_sd);
				FilteredBlindTimeRowMatrix std_devs = new FilteredBlindTimeRowMatrix(new BlindTimeRowMatrix(matrices.AutoFiltered.TimeRows, BlindMatrices.From(autoRegularMatrix_avg, autoFullMatrix_avg, SensorLayout.Value.PlaneCoordinates)),
					new BlindTimeRowMatrix(matrices.Unfiltered.TimeRows, BlindMatrices.From(unfilteredRegularMatrix_avg, unfilteredFullMatrix_avg, SensorLayout.Value.PlaneCoordinates)));
				FilteredBlindTimeRowMatrix symm_diffs = new FilteredBlindTimeRowMatrix(new BlindTimeRowMatrix(matrices.AutoFiltered.TimeRows, BlindMatrices.From(autoRegularMatrix_sd, autoFullMatrix_sd, SensorLayout.Value.PlaneCoordinates)),
					new BlindTimeRowMatrix(matrices.Unfiltered.TimeRows, BlindMatrices.From(unfilteredRegularMatrix_sd, unfilteredFullMatrix_sd, SensorLayout.Value.PlaneCoordinates)));
				// All three outputs are published read-only; the return skips the null assignments
				// below.
				avg_times.Value = matrices.AsReadOnly();
				this.std_devs.Value = std_devs.AsReadOnly();
				this.symm_diffs.Value = symm_diffs.AsReadOnly();
				return;

				// Wraps a deviation array of length n as an n-by-1 column matrix. For example,
				// {0.5, 0.7} becomes a 2×1 matrix.
				IMatrix ToSymmDiffMatrix(double[] sd)
				{
					IMatrix column = new GeneralMatrix(sd.Length, 1);
					for (int k = 0; k != sd.Length; k++)
					{
						column[k, 0] = sd[k];
					}
					return column;
				}
			}
			avg_times.Value = null;
			std_devs.Value = null;
			symm_diffs.Value = null;
		}

		private void SelectRows(out TimeRows.NullableRow[][] autoFiltered, out TimeRows.NullableRow[][] unfiltered, bool useRegularSensors)
		{
			// The auto-filtered set applies the project's AutoFilterLimit, while the unfiltered
			// set passes double.MaxValue as the limit. Both calls use the same row infos and the
			// constant 30.
			autoFiltered = AutoRowFilter.SelectRows(TimeRowInfos.Value, ProjectOptions.Value.AutoFilterLimit, 30, useRegularSensors);
			unfiltered = AutoRowFilter.SelectRows(TimeRowInfos.Value, double.MaxValue, 30, useRegularSensors);
		}

		private IMatrix GetBlindTimeMatrix(TimeRows.NullableRow[][] regularRows, TimeRows.NullableRow[][] fullRows, IMatrix regularAvgMatrix,
			out TimeRows.NullableRow[][] dtCorrRows, out TimeRows.NullableRow[][] noDtCorrRows)
		{
			// Only non-blind plane coordinates are passed here; the computed blindDx is then used
			// to build the blind time matrix below.
			RegularizeTime.Irregular(regularAvgMatrix, SensorLayout.Value.PlaneCoordinates.Where(lv => lv.Kind != OuterExtSensorPositions.RawDataKind.BlindSensor).Select(lv => lv.Value).ToList(),
				(float)A.Value, ProjectOptions.Value.Sensors.MinT0, ProjectOptions.Value.Sensors.MaxT0, out var blindDx);
			dtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, SensorLayout.Value.PlaneCoordinates, correctByDt: false);
			noDtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, SensorLayout.Value.PlaneCoordinates, correctByDt: true);
			double?[][] tm_nullable = BlindSensors.GetTimeMatrix(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, blindDx, SensorLayout.Value.PlaneCoordinates);
			// Square matrix sized by the number of nullable rows; every entry must be non-null,
			// since Nullable.Value throws InvalidOperationException on a null.
			GeneralMatrix tm = new GeneralMatrix(tm_nullable.Length, tm_nullable.Length);
			for (int i = 0; i < tm_nullable.Length; i++)
			{
				double?[] tm_nullable_row = tm_nullable[i];
				for (int j = 0; j < tm_nullable_row.Length; j++)
				{
					tm[i, j] = tm_nullable_row[j].Value;
				}
			}
			return tm;
		}

		public IDataProvider<TimeRows> TimeRows => time_rows;
		public IDataProvider<TimeRowInfos> TimeRowInfos => row_infos;

		public override ISettingNode SerializedState
		{
			get
			{
				// Null TimeRows gives an empty TimeRows array.
				SettingObject state = new SettingObject();

				SettingArrayOfArrays rows = state.AddArrayOfArrays(SettingNames.TimeRows);
				IList<TimeRows.Row> timeRows = TimeRows.Value?.GetRawRows();
				for (int i = 0; i < (timeRows?.Count ?? 0); i++)
				{
					TimeRows.Row row = timeRows[i];
					SettingArrayOfValues row_data = rows.AddArrayOfValues();
					// A blind row is written with its sensor name first, then its ints. For
					// example, blind hit index 0 is written as "L1" followed by the row data.
					if (row.IsBlindRow)
					{
						row_data.Add().Write(ToBlindSensorName(row.BlindHitIndex.Value));
					}
					if ((row.Data?.Length ?? 0) != 0)
					{
						foreach (int val in row.Data)
						{
							row_data.Add().Write(val);
						}
					}
				}

				// Sensor corrections are written only when length indicators exist: 32 booleans,
				// then a fixed CorrectionValue.
				if (TimeRows.Value?.HasSensorLengthIndicators ?? false)
				{
					SettingArrayOfValues sensorCorrectionsData = state.AddArrayOfValues(SettingNames.SensorCorrections);
					for (int i = 0; i < 32; i++)
					{
						sensorCorrectionsData.Add().Write(TimeRows.Value.GetIsLongSensor(i));
					}
					state.AddValue(SettingNames.CorrectionValue).Write(-12);
				}

				return state;
			}
			set
			{
				// Rows and long-sensor flags are cleared first, so a null value leaves the content
				// empty.
				TimeRows.Value.Clear();
				TimeRows.Value.ClearLongSensorIndicators();
				if (value != null)
				{
					Ensure.IsTrue(value.IsObject, nameof(value.IsObject));
					SettingObject state = (SettingObject)value;

					SettingArrayOfArrays rows = state.GetArrayOfArrays(SettingNames.TimeRows);
					for (int i = 0; i != rows.Count; i++)
					{
						SettingArrayOfValues row = rows.GetArrayOfValues(i);
						bool? blindTimeRowIndicator = null;
						int? blindSensorTimeRowIndex = null;

						bool IsBlindRow() => blindTimeRowIndicator != null || blindSensorTimeRowIndex != null;

						if (row.Count > 0)
						{
							// The first element decides the row kind. A boolean or string marks a
							// blind row and is skipped as data; any other type is read as a data
							// value. A boolean false still skips the first element, but leaves the
							// index null, so the row is added as a regular row.
							switch (row[0].ValueType)
							{
							case SettingValueType.Boolean:
								blindTimeRowIndicator = row[0].ReadBoolean();
								break;
							case SettingValueType.String:
								{
									string blindSensorName = row[0].ReadString();
									// Names starting with 'B' are read the same as 'L', so "B3"
									// parses to index 2.
									blindSensorName = blindSensorName?.Replace('B', 'L');
									blindSensorTimeRowIndex = ParseBlindSensorName(blindSensorName);
									break;
								}
							}
						}

						int[] rowData;
						int rowData_shift;
						if (IsBlindRow())
						{
							rowData = new int[row.Count - 1];
							rowData_shift = 1;
						}
						else
						{
							rowData = new int[row.Count];
							rowData_shift = 0;
						}
						for (int j = 0; j < rowData.Length; j++)
						{
							rowData[j] = row[j + rowData_shift].ReadInt32();
						}

						// For rows marked only with true, the blind hit index is computed from the
						// data; a result of -1 falls back to index 0.
						if (blindTimeRowIndicator != null && blindTimeRowIndicator.Value)
						{
							TimeRows.Row r = new TimeRows.Row(rowData, 0);
							int regularSensorCount = rowData.Length;
							int index = BlindSensors.GetExpectedBlindHitIndex(r, regularSensorCount, 30);
							blindSensorTimeRowIndex = index != -1 ? index : 0;
						}

						TimeRows.Value.Add(new TimeRows.Row(rowData, blindSensorTimeRowIndex));
					}

					// CorrectionValue is not read back; flags are restored one per stored boolean,
					// starting at sensor 0.
					if (state.TryGetArray(SettingNames.SensorCorrections, out SettingArrayOfValues corrections))
					{
						for (int i = 0; i < corrections.Count; i++)
						{
							TimeRows.Value.SetIsLongSensor(i, corrections[i].ReadBoolean());
						}
					}
				}
			}
		}

		private static string ToBlindSensorName(int blindSensorTimeRowIndex) =>
			"L" + (blindSensorTimeRowIndex + 1).ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// The prefix is matched case-insensitively after trimming, and the digits must be a plain
		/// unsigned integer because of NumberStyles.None. For example, " l4 " gives 3, while "L-1",
		/// "L" or an empty string throws FormatException.
		/// </summary>
		private static int ParseBlindSensorName(string blindSensorName)
		{
			blindSensorName = blindSensorName?.Trim();
			if (!string.IsNullOrEmpty(blindSensorName) &&
				char.ToUpperInvariant(blindSensorName[0]) == 'L' &&
				int.TryParse(blindSensorName.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
			{
				return n - 1;
			}
			else
			{
				throw new FormatException("Could not parse blind sensor name! (" + blindSensorName + ")");
			}
		}

		/// <summary>
		/// Keys shared by the SerializedState getter and setter; renaming one breaks loading of
		/// previously saved state.
		/// </summary>
		private struct SettingNames
		{
			public const string TimeRows = "TimeRows";
			public const string SensorCorrections = "SensorCorrections";
			public const string CorrectionValue = "CorrectionValue";
		}
	}

	public class RowBasedTimeContentType : TimeContentType
	{
		public override void OnRegister(IRegistry registry)
		{
			base.OnRegister(registry);
		}
		public override void OnUnregister()
		{
			base.OnUnregister();
		}

		/// <summary>
		/// Factory used to create the content, passing this type to the base constructor.
		/// </summary>
		public override Content Create() => new RowBasedTimeContent(this);
	}
}
