/*
 * Keeps a persisted list of time rows and derives average-time, standard-deviation and column
 * matrices from it, for both auto-filtered and unfiltered row selections. OnDataLinksConnected
 * builds the row infos from the rows and the project options, then subscribes one shared handler
 * to ProjectOptions, SensorLayout, A and the row-info state changes. That handler refreshes the
 * regular sensor count and then runs UpdateTimeData, which either publishes three read-only matrix
 * sets or sets all three to null. Rows are saved to and loaded from settings as arrays of ints,
 * where blind rows start with a sensor name.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Module;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zennorio.Content;

/// <summary>
/// Its registry hooks only forward to the base class, and each Create call returns a new content
/// object bound to this type instance.
/// </summary>
internal class RowBasedTimeContentType : TimeContentType {
    public override void OnRegister(IRegistry registry) {
        base.OnRegister(registry);
    }
    public override void OnUnregister() {
        base.OnUnregister();
    }

    public override Content Create() => new RowBasedTimeContent(this);
}
internal class RowBasedTimeContent : TimeContent {

    /// <summary>
    /// Persisted, auto-updated property whose TimeRows instance is created once in the constructor
    /// and never reassigned here, so loading settings clears and refills that same object.
    /// </summary>
    private readonly ChangedPropagatorDataInput<TimeRows> time_rows;
    /// <summary>
    /// Neither persisted nor auto-updated, and stays unset until OnDataLinksConnected builds it.
    /// </summary>
    private readonly ChangedPropagatorDataInput<TimeRowInfos> row_infos;
    protected internal RowBasedTimeContent(RowBasedTimeContentType type)
        : base(type) {
        RegisterDataFlowProperty(time_rows = new(), isPersistant: true, autoUpdate: true);

        time_rows.Value = new TimeRows();
        // Relays edits made inside the same TimeRows object as change notifications of the
        // data-flow property.
        time_rows.Value.RowsChanged += time_rows.ProxyChanged;
        RegisterDataFlowProperty(row_infos = new(), isPersistant: false, autoUpdate: false);

    }

    protected override void OnDataLinksConnected() {
        base.OnDataLinksConnected();

        // Built here rather than in the constructor because it is constructed from the current
        // ProjectOptions value.
        row_infos.Value = new TimeRowInfos(time_rows.Value, ProjectOptions.Value);

        row_infos.Value.StatesChanged += OnTimeDataDepsChanged;
        // New options reach the row infos only when they are valid, but a recompute always runs,
        // so invalid options make UpdateTimeData clear the outputs.
        ProjectOptions.Changed += (s, e) => {
            if (ProjectOptions.IsValid) {
                row_infos.Value.SetProjectOptions(ProjectOptions.Value);
            }
            OnTimeDataDepsChanged(s, e);
        };
        // Each RaiseChanged runs the handler just attached, so the outputs are computed up to
        // three times here, and the last pass has all subscriptions in place.
        ProjectOptions.RaiseChanged();
        SensorLayout.Changed += OnTimeDataDepsChanged;
        SensorLayout.RaiseChanged();
        A.Changed += OnTimeDataDepsChanged;
        A.RaiseChanged();
    }

    /// <summary>
    /// The sensor count must be refreshed first, because UpdateTimeData requires
    /// HasValidRegularSensorCount and loops over RegularSensorCount.
    /// </summary>
    private void OnTimeDataDepsChanged(object sender, EventArgs e) {
        UpdateTimeRowInfos_SensorCount();
        UpdateTimeData();
    }

    /// <summary>
    /// Copies the layout's regular sensor count into the row infos; with no layout value, or when
    /// that throws, the parameterless overload is called instead.
    /// </summary>
    private void UpdateTimeRowInfos_SensorCount() {
        try {
            if (SensorLayout?.Value != null) {
                row_infos.Value.SetRegularSensorCount(SensorLayout.Value.RegularSensorCount);
            } else {
                row_infos.Value.SetRegularSensorCount();
            }
        } catch {
            row_infos.Value.SetRegularSensorCount();
        }
    }
    private void UpdateTimeData() {
        // The outputs are computed only when the options, the layout wrapper and its value, and
        // the row infos and their sensor count are all valid; A is also required only when the
        // layout has blind sensors.
        bool proceed = true;
        if (!ProjectOptions.IsValid
            || !SensorLayout.IsValid || !SensorLayout.Value.IsValid
            || !TimeRowInfos.IsValid || !TimeRowInfos.Value.HasValidRegularSensorCount
        ) {
            proceed = false;
        }
        // Short-circuits on proceed so SensorLayout.Value is not read when the layout failed the
        // checks above.
        bool hasBlindSensors = proceed && SensorLayout.Value.HasBlindSensors;
        if (hasBlindSensors && !A.IsValid) proceed = false;

        if (proceed) {
            // Each regular sensor index needs at least MinGoodRowCount good regular rows, and good
            // blind rows too when blind sensors exist; e.g. with a minimum of 5, a sensor with 4
            // good rows sets all three outputs to null.
            int minRowCount = ProjectOptions.Value.MinGoodRowCount;
            for (int i = 0; proceed && i != TimeRowInfos.Value.RegularSensorCount; i++) {
                if (TimeRowInfos.Value.GetGoodRegularRowCount(i) < minRowCount || hasBlindSensors && TimeRowInfos.Value.GetGoodBlindRowCount(i) < minRowCount) {
                    proceed = false;
                    break;
                }
            }
        }
        if (proceed) {
            TimeRows.NullableRow[][] blindAutoFilteredRows, blindUnfilteredRows;
            FilteredBlindTimeRowMatrix matricies;
            // Only regular rows are selected, and the same rows and average matrix fill both the
            // Regular and Full slots of each pair.
            if (!hasBlindSensors) {
                SelectRows(out var early_regularAutoFilteredRows, out var early_regularUnfilteredRows, true);
                //We just use the same rows and matrices as for regular sensors
                blindAutoFilteredRows = early_regularAutoFilteredRows;
                blindUnfilteredRows = early_regularUnfilteredRows;

                var early_regularAutoFilteredMatrix = TimeProcessor.GetAverageTimeMatrix(early_regularAutoFilteredRows);
                var early_regularUnfilteredMatrix = TimeProcessor.GetAverageTimeMatrix(early_regularUnfilteredRows);

                matricies = new FilteredBlindTimeRowMatrix(
                    new BlindTimeRowMatrix(
                        new BlindDataPair<TimeRows.NullableRow[][]>(early_regularAutoFilteredRows, early_regularAutoFilteredRows),
                        BlindMatrices.From(early_regularAutoFilteredMatrix, early_regularAutoFilteredMatrix, SensorLayout.Value.PlaneCoordinates)),
                    new BlindTimeRowMatrix(
                        new BlindDataPair<TimeRows.NullableRow[][]>(early_regularUnfilteredRows, early_regularUnfilteredRows),
                        BlindMatrices.From(early_regularUnfilteredMatrix, early_regularUnfilteredMatrix, SensorLayout.Value.PlaneCoordinates)));
            } else {
                // Rows are selected twice, once as regular and once as full; the blind matrix
                // comes from both sets plus the regular average, and also yields the dt-corrected
                // rows (used for the Full deviations below) and the uncorrected rows stored in the
                // pair.
                SelectRows(out var early_regularAutoFilteredRows, out var early_regularUnfilteredRows, true);
                SelectRows(out var early_fullAutoFilteredRows, out var early_fullUnfilteredRows, false);

                var early_regularAutoFilteredMatrix = TimeProcessor.GetAverageTimeMatrix(early_regularAutoFilteredRows);
                var early_regularUnfilteredMatrix = TimeProcessor.GetAverageTimeMatrix(early_regularUnfilteredRows);

                var blindAutoFilteredMatrix = GetBlindTimeMatrix(early_regularAutoFilteredRows, early_fullAutoFilteredRows, early_regularAutoFilteredMatrix, out blindAutoFilteredRows, out var noDtCorrAutoFilteredRows);
                var blindUnfilteredMatrix = GetBlindTimeMatrix(early_regularUnfilteredRows, early_fullUnfilteredRows, early_regularUnfilteredMatrix, out blindUnfilteredRows, out var noDtCorrUnfilteredRows);

                matricies = new FilteredBlindTimeRowMatrix(
                    new BlindTimeRowMatrix(
                        new BlindDataPair<TimeRows.NullableRow[][]>(early_regularAutoFilteredRows, noDtCorrAutoFilteredRows),
                        BlindMatrices.From(early_regularAutoFilteredMatrix, blindAutoFilteredMatrix, SensorLayout.Value.PlaneCoordinates)),
                    new BlindTimeRowMatrix(
                        new BlindDataPair<TimeRows.NullableRow[][]>(early_regularUnfilteredRows, noDtCorrUnfilteredRows),
                        BlindMatrices.From(early_regularUnfilteredMatrix, blindUnfilteredMatrix, SensorLayout.Value.PlaneCoordinates)));
            }

            // Auto-filtered and unfiltered, regular and full: four runs, each returning a
            // deviation matrix and a per-entry deviation array; the full runs take blind*Rows, not
            // the Full rows stored in matricies.
            TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, matricies.AutoFiltered.TimeRows.Regular, matricies.AutoFiltered.Matrix.Regular, out var r_autoFilteredStdDevMatrix, out var r_autoFilteredStdDevs);
            TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, blindAutoFilteredRows, matricies.AutoFiltered.Matrix.Full, out var f_autoFilteredStdDevMatrix, out var f_autoFilteredStdDevs);
            TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, matricies.Unfiltered.TimeRows.Regular, matricies.Unfiltered.Matrix.Regular, out var r_unFilteredStdDevMatrix, out var r_unFilteredStdDevs);
            TimeProcessor.Process(SensorLayout.Value.RegularSensorCount, blindUnfilteredRows, matricies.Unfiltered.Matrix.Full, out var f_unFilteredStdDevMatrix, out var f_unFilteredStdDevs);


            // Turns a deviation array into an n×1 column matrix, e.g. [0.2, 0.5] becomes a 2×1
            // matrix holding 0.2 and 0.5.
            IMatrix ToSymmDiffMatrix(double[] sd) {
                IMatrix column = new GeneralMatrix(sd.Length, 1);
                for (int i = 0; i != sd.Length; i++) {
                    column[i, 0] = sd[i];
                }
                return column;
            }

            var r_autoFilteredSymmDiffMatrix = ToSymmDiffMatrix(r_autoFilteredStdDevs);
            var f_autoFilteredSymmDiffMatrix = ToSymmDiffMatrix(f_autoFilteredStdDevs);
            var r_unFilteredSymmDiffMatrix = ToSymmDiffMatrix(r_unFilteredStdDevs);
            var f_unFilteredSymmDiffMatrix = ToSymmDiffMatrix(f_unFilteredStdDevs);


            // The deviation and column sets reuse the row pairs of the average matrices, so all
            // three outputs refer to the same selected rows.
            var standardDeviationMatricies = new FilteredBlindTimeRowMatrix(
                new BlindTimeRowMatrix(
                    matricies.AutoFiltered.TimeRows,
                    BlindMatrices.From(r_autoFilteredStdDevMatrix, f_autoFilteredStdDevMatrix, SensorLayout.Value.PlaneCoordinates)),
                new BlindTimeRowMatrix(
                    matricies.Unfiltered.TimeRows,
                    BlindMatrices.From(r_unFilteredStdDevMatrix, f_unFilteredStdDevMatrix, SensorLayout.Value.PlaneCoordinates)));
            var symmetricDifferenceMatricies = new FilteredBlindTimeRowMatrix(
                new BlindTimeRowMatrix(
                    matricies.AutoFiltered.TimeRows,
                    BlindMatrices.From(r_autoFilteredSymmDiffMatrix, f_autoFilteredSymmDiffMatrix, SensorLayout.Value.PlaneCoordinates)),
                new BlindTimeRowMatrix(
                    matricies.Unfiltered.TimeRows,
                    BlindMatrices.From(r_unFilteredSymmDiffMatrix, f_unFilteredSymmDiffMatrix, SensorLayout.Value.PlaneCoordinates)));

            // Published as read-only views; when any check fails, consumers get null for all three
            // instead.
            avg_times.Value = matricies.AsReadOnly();
            std_devs.Value = standardDeviationMatricies.AsReadOnly();
            symm_diffs.Value = symmetricDifferenceMatricies.AsReadOnly();
        } else {
            avg_times.Value = null;
            std_devs.Value = null;
            symm_diffs.Value = null;
        }
    }

    public IDataProvider<TimeRows> TimeRows => time_rows;
    public IDataProvider<TimeRowInfos> TimeRowInfos => row_infos;

    private void SelectRows(out TimeRows.NullableRow[][] autoFiltered, out TimeRows.NullableRow[][] unfiltered, bool useRegularSensors) {

        // The auto-filtered pass limits by the options' AutoFilterLimit, while the unfiltered pass
        // uses double.MaxValue so the limit rejects nothing; both pass the same 30 and sensor
        // flag.
        autoFiltered = AutoRowFilter.SelectRows(TimeRowInfos.Value, ProjectOptions.Value.AutoFilterLimit, 30, useRegularSensors);
        unfiltered = AutoRowFilter.SelectRows(TimeRowInfos.Value, double.MaxValue, 30, useRegularSensors);
    }


    private IMatrix GetBlindTimeMatrix(TimeRows.NullableRow[][] regularRows, TimeRows.NullableRow[][] fullRows, IMatrix regularAvgMatrix, out TimeRows.NullableRow[][] dtCorrRows, out TimeRows.NullableRow[][] noDtCorrRows) {
        // Offset comes from the regular average matrix and the non-blind plane coordinates, with A
        // and the options' MinT0/MaxT0, and is then used to build the blind matrix.
        RegularizeTime.Irregular(regularAvgMatrix, SensorLayout.Value.PlaneCoordinates.Where(lv => lv.Kind != OuterExtSensorPositions.RawDataKind.BlindSensor).Select(lv => lv.Value).ToList(), (float)A.Value, ProjectOptions.Value.Sensors.MinT0, ProjectOptions.Value.Sensors.MaxT0, out var tOffset);


        // The two corrected row sets differ only in the final flag; the false one is returned as
        // dtCorrRows.
        dtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, SensorLayout.Value.PlaneCoordinates, false);
        noDtCorrRows = BlindSensors.GetCorrectedTimeRows(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, SensorLayout.Value.PlaneCoordinates, true);




        var blindMatrix = BlindSensors.GetTimeMatrix(regularRows, fullRows, SensorLayout.Value.RegularSensorCount, tOffset, SensorLayout.Value.PlaneCoordinates);

        // Copies the jagged result into a square matrix sized by its outer length, reading each
        // entry through Value.
        var retval = new GeneralMatrix(blindMatrix.Length, blindMatrix.Length);
        for (int i = 0; i < blindMatrix.Length; i++) {
            var r = blindMatrix[i];
            for (int j = 0; j < r.Length; j++) {
                retval[i, j] = r[j].Value;
            }
        }
        return retval;
    }


    #region Settings

    /// <summary>
    /// The getter builds a new SettingObject on each read, and the setter replaces the current
    /// rows.
    /// </summary>
    public override ISettingNode SerializedState {
        get => (SerializedStateWithEnumerator());
        set => LoadSerializedState(value);
    }

    /// <summary>
    /// Each row becomes an array of ints, with a leading name for blind rows; e.g. BlindHitIndex 2
    /// with data [7, 9] is written as "L3", 7, 9.
    /// </summary>
    private SettingObject SerializedStateWithEnumerator() {
        var rows = TimeRows.Value?.GetRawRows();
        SettingObject retval = new();

        var rowsArr = retval.AddArrayOfArrays(SettingNames.TimeRows);
        for (int rowIndex = 0; rowIndex < (rows?.Count ?? 0); rowIndex++) {
            TimeRows.Row row = rows[rowIndex];
            SettingArrayOfValues arr = rowsArr.AddArrayOfValues();

            //For blind sensors, we store the blind sensor name as first element
            if (row.IsBlindRow) {
                arr.Add().Write(ToBlindSensorName(row.BlindHitIndex.Value));
            }
            if ((row.Data?.Length ?? 0) != 0) {
                foreach (int val in row.Data) {
                    arr.Add().Write(val);
                }
            }
        }
        // Long-sensor flags for indices 0 to 31 and the correction constant are written only when
        // the rows carry length indicators.
        if (TimeRows.Value?.HasSensorLengthIndicators ?? false) {
            var cor = retval.AddArrayOfValues(SettingNames.SensorCorrections);
            for (int i = 0; i < 32; i++) {
                cor.Add().Write(TimeRows.Value.GetIsLongSensor(i));
            }

            retval.AddValue(SettingNames.CorrectionValue).Write(Zennorio.Model.TimeRows.LongSensorLengthCorrection);

        }
        return retval;
    }


    private void LoadSerializedState(ISettingNode value) {
        // Existing rows and long-sensor flags are cleared first, so a null setting leaves an empty
        // list.
        TimeRows.Value.Clear();
        TimeRows.Value.ClearLongSensorIndicators();
        if (value != null) {
            // A setting that is not an object fails this check before the cast.
            Ensure.IsTrue(value.IsObject, "value.IsObject");
            var obj = (SettingObject)value;
            var rowsArr = obj.GetArrayOfArrays(SettingNames.TimeRows);

            for (int rowIndex = 0; rowIndex != rowsArr.Count; rowIndex++) {
                var cr = rowsArr.GetArrayOfValues(rowIndex);
                bool? blindTimeRowIndicator = null;
                int? blindSensorTimeRowIndex = null;
                bool IsBlindRow() => blindTimeRowIndicator.HasValue || blindSensorTimeRowIndex.HasValue;

                // The first element decides the row kind: a boolean marks a blind row whose index
                // is estimated later, a string is a blind sensor name with every 'B' turned into
                // 'L', and anything else means a regular row.
                if (cr.Count > 0) {
                    if (cr[0].ValueType == SettingValueType.Boolean) {
                        blindTimeRowIndicator = cr[0].ReadBoolean();
                    } else if (cr[0].ValueType == SettingValueType.String) {
                        string s = cr[0].ReadString();
                        s = s?.Replace('B', 'L');
                        blindSensorTimeRowIndex = ParseBlindSensorName(s);
                    }
                }

                int[] vals;
                int valueShift;
                // Blind rows skip the leading element; a false boolean still skips it but leaves
                // the index null.
                if (IsBlindRow()) {
                    vals = new int[cr.Count - 1];
                    valueShift = 1;
                } else {
                    vals = new int[cr.Count];
                    valueShift = 0;
                }
                for (int i = 0; i < vals.Length; i++) {
                    vals[i] = cr[i + valueShift].ReadInt32();
                }
                // A true flag estimates the blind index from the values with BlindNullLimit, and a
                // result of -1 falls back to index 0.
                if (blindTimeRowIndicator.HasValue && blindTimeRowIndicator.Value) {
                    var t = new TimeRows.Row(vals, 0);
                    int targetCount = vals.Length;
                    int bhi = BlindSensors.GetExpectedBlindHitIndex(t, targetCount, Zennorio.Model.TimeRowInfos.BlindNullLimit);
                    blindSensorTimeRowIndex = bhi != -1 ? bhi : 0;
                }
                // Saved rows are appended, so they load back in the order they were saved.
                TimeRows.Value.Add(new TimeRows.Row(vals, blindSensorTimeRowIndex), addToFront: false, expectedSensorCount: null);
            }
            // Missing flags stay cleared, and each entry sets the flag at its array position.
            if (obj.TryGetArray(SettingNames.SensorCorrections, out SettingArrayOfValues cor)) {
                for (int index = 0; index < cor.Count; index++) {
                    TimeRows.Value.SetIsLongSensor(index, cor[index].ReadBoolean());
                }
            }
        }
    }


    private struct SettingNames {
        /// <summary>
        /// Each key is the text of its own constant name via nameof, e.g. "TimeRows".
        /// </summary>
        public const string TimeRows = nameof(TimeRows);
        public const string SensorCorrections = nameof(SensorCorrections);
        public const string CorrectionValue = nameof(CorrectionValue);
    }

    private const string blindSensorPrefix = "L";

    /// <summary>
    /// Turns a zero-based index into a one-based name with invariant digits, e.g. 0 becomes "L1".
    /// </summary>
    private static string ToBlindSensorName(int blindSensorTimeRowIndex) => blindSensorPrefix + (blindSensorTimeRowIndex + 1).ToString(CultureInfo.InvariantCulture);

    /// <exception cref="FormatException"/>
    private static int ParseBlindSensorName(string blindSensorName) {
        // Inverse of ToBlindSensorName: after trimming, the first character must be 'L' in either
        // case, and the rest must be plain digits (NumberStyles.None allows no sign or spaces).
        // The result is the number minus one, so "l3" gives 2 and "L0" gives -1. Null, empty or
        // other input throws FormatException out of the load.
        blindSensorName = blindSensorName?.Trim();
        if (!string.IsNullOrEmpty(blindSensorName) && char.ToUpperInvariant(blindSensorName[0]) == blindSensorPrefix[0]
            && int.TryParse(blindSensorName.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int number)) {
            return number - 1;
        }
        throw new FormatException("Could not parse blind sensor name! (" + blindSensorName + ")");
    }
    #endregion
}
