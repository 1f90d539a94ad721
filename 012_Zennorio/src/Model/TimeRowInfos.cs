/*
 * Keeps a validation state for every row of a TimeRows collection and a count of good rows for
 * each hit sensor. Both are updated as rows are added, removed, replaced or reset. Row checks run
 * only once a regular sensor count is set; until then a row keeps a placeholder OK state with no
 * sensor hit. Each check sorts the row's time values into errors, picks the hit sensor, and links
 * the row to a shared SensorInfo that counts the OK rows. Listeners learn of updates through
 * StatesChanged.
 */
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.Model
{
    class TimeRowInfos
    {
        // I don't see the value of the user specifying this right now,
        // but just making it constant for now:
        public const int BlindNullLimit = 30;

        /// <summary>
        /// Shared per-sensor counters keyed by sensor index and blind flag; rows point into this
        /// list through RowInfo.SensorHit.
        /// </summary>
        private readonly List<SensorInfo> sensorInfos;
        /// <summary>
        /// Parallel to TimeRows: entry i describes the row at index i, so every insert or removal
        /// must mirror the collection's.
        /// </summary>
        private readonly List<RowInfo> rowInfos;
        private F3DModel.ProjectOptions projectOptions;

        /// <summary>
        /// Stores the expected number of sensors.
        /// </summary>
        private int? regularSensorCount;

        public TimeRowInfos(TimeRows rows, F3DModel.ProjectOptions options)
        {
            sensorInfos = new List<SensorInfo>();
            rowInfos = new List<RowInfo>();

            projectOptions = options ?? throw new ArgumentNullException(nameof(options));
            TimeRows = rows ?? throw new ArgumentNullException(nameof(rows));

            // Starts with no sensor count, so the rebuild below only creates placeholder OK
            // entries.
            SetRegularSensorCount();

            RebuildRowInfos();
            // Keeps rowInfos aligned with each collection change. Add and Remove adjust a single
            // counter, while Reset and Replace recompute everything; Move and any other action
            // throw.
            TimeRows.RowsChanged += (s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        rowInfos.Insert(e.NewStartingIndex, new RowInfo { State = RowState.OK, SensorHit = null });
                        UpdateRowState(e.NewStartingIndex);
                        // Only an OK row is counted, and the increment relies on that row carrying
                        // the SensorHit that UpdateRowState assigned.
                        if (HasSensorCount && rowInfos[e.NewStartingIndex].State.IsOK)
                        {
                            rowInfos[e.NewStartingIndex].SensorHit.GoodRowCount++;
                            var row = e.NewItems.Cast<TimeRows.Row>().First();
                            OnStatesChanged();
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        bool update = false;
                        // The counter is adjusted before the entry is removed, since the RowInfo
                        // holds the only link to its sensor.
                        if (HasSensorCount && rowInfos[e.OldStartingIndex].State.IsOK)
                        {
                            rowInfos[e.OldStartingIndex].SensorHit.GoodRowCount--;
                            update = true;
                        }
                        rowInfos.RemoveAt(e.OldStartingIndex);
                        if (update)
                        {
                            OnStatesChanged();
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                    case NotifyCollectionChangedAction.Replace:
                        // A replaced row or a long-sensor change can alter any state and counter,
                        // so everything is rebuilt, including the sensor list.
                        RebuildRowInfos();
                        OnStatesChanged();
                        break;
                    default:
                        throw new NotSupportedException("Operation '" + e.Action.ToString() + "' not supported.");
                }
            };
        }

        /// <summary>
        /// Clears the sensor list and resets each row to an OK placeholder before rechecking, so no
        /// stale counters survive a rebuild.
        /// </summary>
        private void RebuildRowInfos()
        {
            sensorInfos.Clear();
            rowInfos.Clear();
            for (int i = 0; i < TimeRows.Count; i++)
            {
                rowInfos.Add(new RowInfo { SensorHit = null, State = RowState.OK });
            }
            UpdateRowInfos();
        }

        public TimeRows TimeRows { get; }

        private bool HasSensorCount => regularSensorCount.HasValue;

        /// <summary>
        /// Throws InvalidOperationException until SetRegularSensorCount(int) has been called.
        /// </summary>
        public int RegularSensorCount
        {
            get
            {
                int? val = regularSensorCount;
                if (!val.HasValue)
                {
                    throw new InvalidOperationException("Sensor count is not set!");
                }
                return val.Value;
            }
        }

        public bool HasValidRegularSensorCount => regularSensorCount.HasValue;

        /// <summary>
        /// Validated through Ensure.IsPositive; then every row is rechecked against the new count.
        /// </summary>
        public void SetRegularSensorCount(int regularSensorCount)
        {
            Ensure.IsPositive(regularSensorCount, nameof(regularSensorCount));
            this.regularSensorCount = regularSensorCount;

            // We must destroy the sensor infos because they now may be the wrong length
            sensorInfos.Clear();
            UpdateRowInfos();
        }

        /// <summary>
        /// Clears the count and the sensor list without touching the row entries, so rows keep
        /// their last states and later row checks return early until a count is set again.
        /// </summary>
        public void SetRegularSensorCount()
        {
            this.regularSensorCount = null;
            // We must destroy the sensor infos because they now may be the wrong length
            sensorInfos.Clear();
        }

        public event EventHandler StatesChanged;

        private void OnStatesChanged()
        {
            if (StatesChanged != null)
            {
                StatesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Linear search on index and blind flag, so a regular sensor and a blind sensor with the
        /// same index are separate entries. A hitIndex of -1 returns null, and addIfMissing creates
        /// and stores a new entry.
        /// </summary>
        private SensorInfo GetSensor(int hitIndex, bool isBlindSensor, bool addIfMissing)
        {
            if (hitIndex == -1)
            {
                return null;
            }
            for (int i = 0; i < sensorInfos.Count; i++)
            {
                if (sensorInfos[i].SensorIndex == hitIndex && sensorInfos[i].IsBlindSensor == isBlindSensor)
                {
                    return sensorInfos[i];
                }
            }
            if (addIfMissing)
            {
                var result = new SensorInfo { SensorIndex = hitIndex, IsBlindSensor = isBlindSensor };
                sensorInfos.Add(result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Counters are zeroed rather than removed and then rebuilt from every row. StatesChanged
        /// fires only when some row's state differs from before, as RowState's != operator decides.
        /// </summary>
        private void UpdateRowInfos()
        {
            bool statesChanged = false;

            if (!HasSensorCount)
            {
                return;
            }
            foreach (SensorInfo sinfo in sensorInfos)
            {
                sinfo.GoodRowCount = 0;
            }

            for (int index = 0; index != TimeRows.Count; index++)
            {
                RowState old = rowInfos[index].State;

                UpdateRowState(index);
                if (rowInfos[index].State.IsOK)
                {
                    rowInfos[index].SensorHit.GoodRowCount++;
                }

                if (rowInfos[index].State != old)
                {
                    statesChanged = true;
                }
            }

            if (statesChanged)
            {
                OnStatesChanged();
            }
        }

        /// <summary>
        /// Checks one row read through the TimeRows indexer, so long-sensor corrections are already
        /// applied. Errors are collected in order, and a sensor is linked only when a hit index
        /// survives.
        /// </summary>
        private void UpdateRowState(int index)
        {
            if (!HasSensorCount)
            {
                return;
            }

            TimeRows.Row row = TimeRows[index];
            RowInfo rinfo = rowInfos[index];
            List<RowState.Error> state = new List<RowState.Error>();
            rinfo.SensorHit = null;

            // If the row is empty, then we don't help to do anything with it.
            if ((row?.Data?.Length ?? 0) == 0)
            {
                state.Add(RowState.Error.MissingBlackBox(RegularSensorCount, 0));
                rinfo.State = new RowState(state);
                return;
            }

            // Values are classified by their number: -1 is reported as a missing black box, -2 as
            // a missing sensor and 0 as the sensor hit.
            var missing_box_indices = row.FindIndexesOf(t => t == -1);
            if (missing_box_indices.Count > 0)
            {
                state.Add(RowState.Error.MissingBlackBox(missing_box_indices));
            }

            var missing_sensor_indices = row.FindIndexesOf(t => t == -2);
            if (missing_sensor_indices.Count > 0)
            {
                state.Add(RowState.Error.MissingSensor(missing_sensor_indices));
            }

            // Length is checked against the regular count in both directions: a shorter row is
            // reported as missing black boxes, a longer one as TooLong.
            if (row.Data.Length < RegularSensorCount)
            {
                state.Add(RowState.Error.MissingBlackBox(RegularSensorCount, row.Data.Length));
            }

            if (row.Data.Length > RegularSensorCount)
            {
                state.Add(RowState.Error.TooLong);
            }

            int hitIndex = -1;
            if (!row.IsBlindRow)
            {
                // A regular row needs exactly one zero; none or several are errors and leave
                // hitIndex at -1.
                var indices = row.FindIndexesOf(t => t == 0);
                if (indices.Count == 0)
                {
                    state.Add(RowState.Error.NoSensorHit);
                }
                if (indices.Count == 1)
                {
                    hitIndex = indices[0];
                }
                if (indices.Count >= 2)
                {
                    state.Add(RowState.Error.TooManySensorHits(indices));
                }

                int invalid_limit = projectOptions.InvalidMeasurementLimit;
                // Example: with a limit of 5, data 0, 3, 120 flags index 1 and drops the hit at
                // index 0, even though the row had a single zero.
                var invalid_indices = row.FindIndexesOf(t => t > 0 && t <= invalid_limit);
                if (invalid_indices.Count > 0)
                {
                    state.Add(RowState.Error.MeasurementTooLow(invalid_indices));
                    hitIndex = -1;
                }
            }
            else
            {
                bool has_sensor_hit = BlindSensors.HasSensorHit(row);
                if (!has_sensor_hit)
                {
                    state.Add(RowState.Error.NoSensorHit);
                }

                bool found_wrong_blind_hit = false;
                if (has_sensor_hit)
                {
                    int blind_sensor_index = row.BlindHitIndex.Value;
                    int expected_sensor_index = BlindSensors.GetExpectedBlindHitIndex(row, RegularSensorCount, BlindNullLimit);
                    // Accepts the expected index or either neighbour around the ring. Example:
                    // with 8 sensors and 7 expected, blind hits 7, 0 and 6 pass, while 5 is wrong.
                    found_wrong_blind_hit = blind_sensor_index != expected_sensor_index
                                            && blind_sensor_index != (expected_sensor_index + 1) % RegularSensorCount
                                            && expected_sensor_index != (blind_sensor_index + 1) % RegularSensorCount;

                    if (found_wrong_blind_hit)
                    {
                        state.Add(RowState.Error.WrongBlindSensorHit(blind_sensor_index));
                    }
                }

                // Opposite data is checked only for a hit that passed the neighbour test.
                if (has_sensor_hit && !found_wrong_blind_hit && !BlindSensors.HasOppositeTimeData(row, RegularSensorCount, out int? opposite_index_zero, out int? opposite_index_one))
                {
                    state.Add(RowState.Error.MissingOppositeBlindData(opposite_index_zero, opposite_index_one));
                }

                if (!BlindSensors.HasEnoughUsableMeasurements(row, RegularSensorCount))
                {
                    state.Add(RowState.Error.NotEnoughBlindData);
                }

                if (state.Count == 0)
                {
                    // This should only be set for blind rows that have
                    // no errors thrown.
                    hitIndex = row.BlindHitIndex.Value;
                }
            }

            rinfo.State = new RowState(state);
            // A regular row can be linked here even when it has other errors, such as a -1 value,
            // because only low measurements reset hitIndex; the counters still include only OK
            // rows.
            if (hitIndex != -1)
            {
                rinfo.SensorHit = GetSensor(hitIndex, row.IsBlindRow, true);
            }
        }

        public RowState GetRowState(int row_index)
        {
            return rowInfos[row_index].State;
        }

        public int GetSensorIndex(int row_index)
        {
            return rowInfos[row_index].SensorHit?.SensorIndex ?? -1;
        }

        public int GetGoodRegularRowCount(int sensor)
        {
            // Looks up without creating an entry, so an unknown sensor reports 0.
            return GetSensor(sensor, false, false)?.GoodRowCount ?? 0;
        }

        public int GetGoodBlindRowCount(int sensor)
        {
            return GetSensor(sensor, true, false)?.GoodRowCount ?? 0;
        }

        public void SetProjectOptions(F3DModel.ProjectOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Compared with !=, so only a different options value triggers the full rebuild.
            if (projectOptions != options)
            {
                projectOptions = options;
                RebuildRowInfos();
            }
        }

        /// <summary>
        /// One counter per hit sensor; GoodRowCount is the number of OK rows linked to it.
        /// </summary>
        private class SensorInfo
        {
            public int SensorIndex { get; set; }

            public bool IsBlindSensor { get; set; }

            public int GoodRowCount { get; set; }
        }

        private class RowInfo
        {
            public SensorInfo SensorHit { get; set; }
            public RowState State { get; set; }
        }
    }
}
