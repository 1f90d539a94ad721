namespace Zennorio.F3DModel
{
    using System.Linq;
    using Mechanical.Conditions;
    using Mechanical.Core;
    using Col = System.Collections.Generic;

    /// <summary>
    /// Platform independent part of F3D project's layer.
    /// </summary>
    internal class Layer
    {
        /// <summary>
        /// Default amount of sensors.
        /// </summary>
        internal const int DefaultSensorCount = 10;
        private readonly Col::List<Zennorio.SerialPort.BrabeLor.F3DTimeRow> readings;
        private readonly Mechanical.Collections.ReadOnlyList.Base<Zennorio.SerialPort.BrabeLor.F3DTimeRow> readOnlyReadings;
        private readonly Project project;
        private readonly Col::List<string> serialPortRecordingFiles;
        private const string RecordingsDirectoryName = "recordings";

        private string name;
        private double heightInMeters;

        /// <summary>
        /// Empty layer constructor to be used by deserializer.
        /// </summary>
        /// <param name="name">Name of layer.</param>
        /// <param name="sensorLayout">Sensor layout of layer.</param>
        /// <param name="proj">Project, to which layer belongs.</param>
        private Layer(string name, SensorLayout sensorLayout, Project proj)
        {
            // The project must be assigned before Name, because the Name setter calls
            // project.MarkAsChanged.
            this.project = proj ?? throw new System.ArgumentNullException(nameof(proj));
            this.Name = name;
            this.SensorLayout = sensorLayout ?? throw new System.ArgumentNullException(nameof(sensorLayout));
            this.readings = new Col::List<Zennorio.SerialPort.BrabeLor.F3DTimeRow>();
            // Callers see the list only through this wrapper. All changes go through the methods
            // below so the project is marked changed.
            this.readOnlyReadings = new Mechanical.Collections.ReadOnlyList.Wrapper<Zennorio.SerialPort.BrabeLor.F3DTimeRow>(this.readings);
            this.serialPortRecordingFiles = new Col::List<string>();
        }

        internal Layer(string name, Project proj, Zennorio.Common.Application appSettings)
            : this(name, new Zennorio.F3DModel.SensorLayout(proj, appSettings), proj)
        {    
        }

        private struct TimeMeasurement
        {
            internal readonly int StartSensor;
            internal readonly int StopSensor;
            internal readonly int Microseconds;

            internal TimeMeasurement(int startSensor, int stopSensor, int microsec)
            {
                this.StartSensor = startSensor;
                this.StopSensor = stopSensor;
                this.Microseconds = microsec;
            }
        }

        /// <summary>
        /// Name of layer.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                // Null or empty names are rejected. An ordinally equal name leaves the project
                // unmarked.
                Mechanical.Conditions.Ensure.That(value).NotNullOrEmpty();
                if (!string.Equals(this.name, value, System.StringComparison.Ordinal))
                {
                    this.name = value;
                    this.project.MarkAsChanged();
                }
            }
        }

        /// <summary>
        /// Height of layer, in meters. Should be a non-negative number.
        /// </summary>
        public double HeightInMeters
        {
            get
            {
                return this.heightInMeters;
            }

            set
            {
                Mechanical.Conditions.Ensure.That(value).NonNegative().NotInfinityOrNaN();
                // Exact comparison is used, so only an actual change of value marks the project
                // changed.
                if (this.heightInMeters != value)
                {
                    this.heightInMeters = value;
                    this.project.MarkAsChanged();
                }
            }
        }

        /// <summary>
        /// Sensor layout (coordinates of layer's sensors).
        /// </summary>
        public SensorLayout SensorLayout { get; }

        /// <summary>
        /// Time rows (valid measurements) of layer.
        /// </summary>
        public Mechanical.Collections.ReadOnlyList.Base<Zennorio.SerialPort.BrabeLor.F3DTimeRow> Readings
        {
            get
            {
                return this.readOnlyReadings;
            }
        }

        /// <summary>
        /// Amount of sensors in layout.
        /// </summary>
        public int SensorCount
        {
            get
            {
                return this.SensorLayout.SensorCount;
            }
        }

        /// <summary>
        /// Sets new amount of sensors in layout.
        /// Geometry (amount of sensors and their coordinates) changes cannot be undone.
        /// </summary>
        /// <param name="newSensorCount">new amount of sensors</param>
        /// <param name="updateCoordinates">true - update coordinates, false - do not touch</param>
        /// <param name="exception">trimming exception</param>
        public void SetSensorCount(int newSensorCount, bool updateCoordinates, out System.Exception exception)
        {
            // Readings hold one timing per sensor, so the sensor count is frozen while any reading
            // exists. Call ClearReadings first.
            if (this.Readings.Count != 0)
            {
                throw new System.InvalidOperationException("May not change sensor count, while readings are present!").Store("value", newSensorCount);
            }

            this.SensorLayout.SetSensorCount(newSensorCount, updateCoordinates, out exception);
        }

        /// <summary>
        /// Returns info by this layer.
        /// </summary>
        /// <param name="layerInfo">Common info on this layer.</param>
        /// <returns>Info by sensors of this layer.</returns>
        public SensorInfo[] GetSensorInfo(out Zennorio.Common.LayerSensorInfo layerInfo)
        {
            layerInfo = new Zennorio.Common.LayerSensorInfo(this, this.readings, this.project.ProjectOptions);
            bool layerIsOK = layerInfo.AllSensorHaveEnoughGoodTimeRows;

            Col::List<TimeMeasurement> timings = new Col::List<TimeMeasurement>();
            int[] measurmentCountPerSensor = new int[this.SensorCount];

            for (int rowIndex = 0; rowIndex < this.Readings.Count; ++rowIndex)
            {
                Zennorio.SerialPort.BrabeLor.F3DTimeRow rw = this.Readings[rowIndex];

                int errorStartSensor;
                // Only rows judged OK count. errorStartSensor is the row's start sensor here, and
                // it must lie inside the layout before it is used as an array index.
                if (TimeRowState.From(rw, this.SensorCount, this.project.ProjectOptions, out errorStartSensor).IsOK &&
                    (errorStartSensor < this.SensorCount))
                {
                    measurmentCountPerSensor[errorStartSensor]++;
                    // The loop runs over rw.Count, so a row longer than SensorCount would give
                    // StopSensor values outside the per-sensor arrays below.
                    for (int sensorIndex = 0; sensorIndex < rw.Count; ++sensorIndex)
                    {
                        if (errorStartSensor != sensorIndex)
                        {
                            timings.Add(new TimeMeasurement(errorStartSensor, sensorIndex, rw[sensorIndex]));
                        }
                    }
                }
            }

            var rows = Zennorio.F3DModel.Velocity.AutoRowFilter.SelectRows(this, this.project.ProjectOptions);
            double[] watermarks;
            if (rows.Count == 0)
            {
                // If no rows pass the auto filter, every sensor gets NaN, so the TimeProcessor is
                // never called with an empty row set.
                watermarks = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, this.SensorCount), _ => System.Double.NaN));
            }
            else
            {
                // Only the watermarks output is used here. The two matrices are discarded.
                MathNet.Numerics.LinearAlgebra.Matrix<double> _, __;
                Zennorio.F3DModel.Velocity.TimeProcessor.Process(rows, out _, out __, out watermarks);
            }

            SensorInfo[] result = new SensorInfo[this.SensorCount];
            for (int startSensor = 0; startSensor < result.Length; ++startSensor)
            {
                var meanTimings = new int[this.SensorCount];
                var timingCounts = new int[this.SensorCount];
                foreach (var tm in timings)
                {
                    if (tm.StartSensor == startSensor)
                    {
                        // Zero and negative timings (for example -1 for a missing value) are left
                        // out of the mean and the count.
                        if (tm.Microseconds > 0)
                        {
                            meanTimings[tm.StopSensor] += tm.Microseconds;
                            timingCounts[tm.StopSensor]++;
                        }
                    }
                }
                for (int i = 0; i < meanTimings.Length; ++i)
                {
                    if (timingCounts[i] != 0)
                    {
                        // Integer division truncates the mean. Readings of 100 and 101
                        // microseconds give 100.
                        meanTimings[i] /= timingCounts[i];
                    }
                    else
                    {
                        // Consider critical error
                        meanTimings[i] = 0;
                    }
                }

                var varTimings = new double[this.SensorCount];
                // The start sensor measures against itself, so its deviation is fixed at zero.
                varTimings[startSensor] = 0; // always perfectly synchron

                // Like the mean, this sum skips non-positive timings and is divided by the count
                // of positive ones only.
                foreach (var tm in timings)
                {
                    if (tm.StartSensor == startSensor && tm.Microseconds > 0)
                    {
                        double diff = tm.Microseconds - meanTimings[tm.StopSensor];
                        varTimings[tm.StopSensor] += diff * diff;
                    }
                }

                for (int i = 0; i < varTimings.Length; ++i)
                {
                    if (timingCounts[i] != 0)
                    {
                        // This is the population standard deviation, not the variance. Squared
                        // deviations of 1 and 1 over a count of 2 give sqrt(1) = 1.
                        varTimings[i] = System.Math.Sqrt(varTimings[i] / timingCounts[i]);
                    }
                    else
                    {
                        // Consider critical error
                        varTimings[i] = 0;
                    }
                }

                // The watermark is reported only when every sensor has enough good time rows.
                // Otherwise it is NaN.
                double watermark = layerIsOK ? watermarks[startSensor] : System.Double.NaN;
                result[startSensor] = new SensorInfo(measurmentCountPerSensor[startSensor], meanTimings, varTimings, watermark);
            }

            return result;
        }

        /// <summary>
        /// Index of next measurement in this project.
        /// </summary>
        public int NextMeasurementIndex
        {
            get
            {
                // This is the highest existing index plus one, not Count. After indices 0, 1 and 5
                // the next index is 6, and gaps are never refilled.
                return (this.readings.Count == 0) ? 0 : (this.readings.Select((tr) => tr.MeasurementIndex).Max() + 1);
            }
        }

        /// <summary>
        /// Adds new time row to layer.
        /// </summary>
        /// <param name="reading">reading to add</param>
        public void AddReading(Zennorio.SerialPort.BrabeLor.F3DBlock reading)
        {
            // Blocks holding only an XML or metadata line carry no time row and are ignored
            // without marking the project changed.
            if (reading.IsXmlOrMetadataLineOnly)
            {
                return;
            }

            if (reading.TimeRow.NullReference())
            {
                throw new System.ArgumentNullException().StoreFileLine();
            }

            Zennorio.SerialPort.BrabeLor.F3DTimeRow timerow = reading.TimeRow;
            // -1 marks a row with no index yet. A copy is stored with the next free index. Other
            // indices are kept as given, and duplicates are not checked.
            if (timerow.MeasurementIndex == -1)
            {
                this.readings.Add(new Zennorio.SerialPort.BrabeLor.F3DTimeRow(timerow, this.NextMeasurementIndex));
            }
            else
            {
                this.readings.Add(timerow);
            }

            this.project.MarkAsChanged();
        }

        /// <summary>
        /// Removes all measurements from this instance.
        /// </summary>
        public void ClearReadings()
        {
            if (this.readings.Count != 0)
            {
                // The project is marked changed only when something was actually removed.
                this.readings.Clear();
                this.project.MarkAsChanged();
            }
        }

        /// <summary>
        /// Removes the specified reading.
        /// </summary>
        /// <param name="timeRow">The time row.</param>
        /// <returns>True, if the specified reading is found and removed</returns>
        public bool RemoveReading(Zennorio.SerialPort.BrabeLor.F3DTimeRow timeRow)
        {
            // Collects every position whose row equals the given one under the row type's ==
            // operator, which may be reference equality. The positions are removed in descending
            // order, so each RemoveAt leaves the remaining positions valid.
            var indexesToDelete = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(readings.Select((a, index) => (a, index)), t => t.a == timeRow), t => t.index));
            indexesToDelete.Reverse();
            indexesToDelete.ForEach(idx => this.readings.RemoveAt(idx));
            return indexesToDelete.Count > 0;
        }

        /// <summary>
        /// Renders this layer to bytes.
        /// </summary>
        /// <param name="treeSpecies">Specified tree species.</param>
        /// <returns>Layer bytes.</returns>
        public Color32[,] Render2D(Zennorio.Taxonomy2.TaxonomyNode treeSpecies, System.Threading.CancellationToken cancellationToken, System.IProgress<float> progress)
        {
            // A null species is rejected before rendering starts.
            Mechanical.Conditions.Ensure.That(treeSpecies).NotNull();
            return Zennorio.F3DModel.Velocity.Layer2DRenderer.Render(this.project, this, treeSpecies, cancellationToken, progress);
        }

        /// <summary>
        /// Returns path to new file, in which incoming time rows will be recorded.
        /// </summary>
        /// <returns>Path, in which to write incoming serial port data.</returns>
        /// <remarks>This file is later stored in F3D file, so user can see datailed information, when s/he works with it again.</remarks>
        public string GetNewRecordingFilePath()
        {
            // Recordings are placed under the project's extracted-files directory, in the
            // "recordings" subfolder.
            return Zennorio.SerialPort.BinarySerialLogFile.GetUnusedFilePath(System.IO.Path.Combine(this.project.Files.ExtractedFilesDir, RecordingsDirectoryName));
        }

        /// <summary>
        /// Adds the specified file as measurement source file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        public void AddRecording(string logFilePath)
        {
            // A path that does not exist is ignored silently, so nothing is stored for it and the
            // project is not marked changed.
            if (!System.IO.File.Exists(logFilePath))
            {
                return;
            }

            // Only the file name is kept. Files with the same name in different directories cannot
            // be told apart.
            this.serialPortRecordingFiles.Add(System.IO.Path.GetFileName(logFilePath));
            this.project.MarkAsChanged();
        }

        internal void OnDeletingLayer()
        {
            foreach (string file in this.serialPortRecordingFiles)
            {
                // Only entries that are bare file names are deleted, resolved against the
                // project's recordings folder. Entries that contain a directory part are skipped.
                if (!string.Equals(file, System.IO.Path.GetFileName(file), System.StringComparison.Ordinal))
                {
                    continue;
                }

                System.IO.File.Delete(System.IO.Path.Combine(this.project.Files.ExtractedFilesDir, RecordingsDirectoryName, file));
            }
        }

        private static class XmlKey
        {
            internal const string Name = "Name";
            internal const string HeightInMeters = "HeightInMeters";
            internal const string SensorLayout = "SensorLayout";
            internal const string Readings = "Readings";
            internal const string Value = "Value";
            internal const string Reading = "Reading";
            internal const string SensorCount = "SensorCount";
            internal const string Recordings = "Recordings";
            internal const string MeasurementIndex = "MeasurementIndex";
        }

        /// <summary>
        /// Saves this layer to XML element.
        /// </summary>
        /// <param name="name">Name of element.</param>
        /// <returns>Element, to which item was written.</returns>
        public System.Xml.Linq.XElement SaveToXElement(string name)
        {
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(
                    name,
                    new System.Xml.Linq.XElement(XmlKey.Name, this.Name),
                    new System.Xml.Linq.XElement(XmlKey.HeightInMeters).Write(this.HeightInMeters),
                    new System.Xml.Linq.XElement(XmlKey.SensorCount).Write(this.SensorCount),
                    this.SensorLayout.SaveToXElement(XmlKey.SensorLayout)
                );

            System.Xml.Linq.XElement measurements = new System.Xml.Linq.XElement(XmlKey.Readings);
            foreach (var reading in this.Readings)
            {
                var row = new System.Xml.Linq.XElement(XmlKey.Reading, new System.Xml.Linq.XAttribute(XmlKey.MeasurementIndex, reading.MeasurementIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                for (int sensorIndex = 0; sensorIndex < reading.Count; ++sensorIndex)
                {
                    var timingElement = new System.Xml.Linq.XElement(XmlKey.Value);
                    // Non-negative timings are stored multiplied by DefaultSensorCount, and
                    // LoadFrom divides them back with integer division. A stored 1234 loads as 123
                    // and saves again as 1230. Negative values are written unchanged, except -1,
                    // which becomes an empty element.
                    if (reading[sensorIndex] >= 0)
                    {
                        // reverse effect of dividing by Layer.DefaultSensorCount
                        timingElement.Write(reading[sensorIndex] * Layer.DefaultSensorCount);
                    }
                    else
                    {
                        if (reading[sensorIndex] == -1)
                        {
                            timingElement.Write(string.Empty);
                        }
                        else
                        {
                            timingElement.Write(reading[sensorIndex]);
                        }
                    }

                    row.Add(timingElement);
                }

                measurements.Add(row);
            }

            result.Add(measurements);

            if (this.serialPortRecordingFiles.Count != 0)
            {
                System.Text.StringBuilder allRecordings = new System.Text.StringBuilder();
                for (int i = 0; i < this.serialPortRecordingFiles.Count; ++i)
                {
                    if (i != 0)
                    {
                        // The file names are joined with line breaks, and LoadFrom splits them
                        // again line by line.
                        allRecordings.AppendLine();
                    }

                    allRecordings.Append(this.serialPortRecordingFiles[i]);
                }

                result.Add(new System.Xml.Linq.XElement(XmlKey.Recordings, allRecordings.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Loads layer from specified element.
        /// </summary>
        /// <param name="element">XML element to deserialize from.</param>
        /// <param name="proj">Project, to which this layer belongs.</param>
        /// <param name="updateCoordinates">trimming flag</param>
        /// <returns>Loaded layer if success.</returns>
        public static Layer LoadFrom(System.Xml.Linq.XElement element, Project proj, Zennorio.Common.Application appSettings, bool updateCoordinates)
        {
            string name = element.ReadString(XmlKey.Name);
            double height = element.ReadDouble(XmlKey.HeightInMeters);
            // The stored sensor count is passed to each F3DBlock on its own. It is not checked
            // against the loaded layout's count.
            int sensorCount = element.ReadInt32(XmlKey.SensorCount);
            SensorLayout layout = SensorLayout.LoadFrom(element.FindFirst(XmlKey.SensorLayout), proj, appSettings, updateCoordinates);

            Layer result = new Layer(name, layout, proj);
            // The height goes through the validating setter, so a negative, infinite or NaN height
            // in the XML throws here.
            result.HeightInMeters = height;

            Col::List<int> timeRow = new Col::List<int>();
            foreach (var list in element.FindAll(XmlKey.Readings, XmlKey.Reading))
            {
                timeRow.Clear();
                foreach (var eachMeasurement in list.Elements())
                {
                    // An empty element maps back to -1, matching how SaveToXElement writes -1.
                    // Other negative values are kept as they are and are not divided.
                    if (string.IsNullOrEmpty(eachMeasurement.Value))
                    {
                        timeRow.Add(-1);
                    }
                    else
                    {
                        long timing = eachMeasurement.ReadInt64();
                        if (timing >= 0)
                        {
                            // The value is read as Int64 and narrowed to int only after the
                            // division, so stored values up to ten times int.MaxValue still fit.
                            timeRow.Add((int)(timing / Layer.DefaultSensorCount));
                        }
                        else
                        {
                            timeRow.Add((int)timing);
                        }
                    }
                }

                // An empty Reading element is treated as corrupt input and stops the whole load.
                if (timeRow.Count == 0)
                {
                    throw new System.Exception("No time values in time row!");
                }

                int? measurementIndex = null;
                var match = list.Attribute(XmlKey.MeasurementIndex);
                int matchValue;
                if (int.TryParse(match?.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out matchValue))
                {
                    measurementIndex = matchValue;
                }

                // A missing or unparsable MeasurementIndex attribute falls back to one more than
                // the highest index loaded so far, so rows without an index get increasing numbers
                // in document order.
                result.AddReading(new Zennorio.SerialPort.BrabeLor.F3DBlock(timeRow, sensorCount, measurementIndex ?? result.NextMeasurementIndex));
            }

            // this way older projects will be readable
            string recordings = element.FindFirst(XmlKey.Recordings)?.Value;
            if (!string.IsNullOrEmpty(recordings))
            {
                using (var reader = new System.IO.StringReader(recordings))
                {
                    // Reading stops at the first empty line, so any names after a blank line are
                    // dropped.
                    for (string file = reader.ReadLine(); !string.IsNullOrEmpty(file); file = reader.ReadLine())
                    {
                        result.serialPortRecordingFiles.Add(file);
                    }
                }
            }

            return result;
        }

        public System.Xml.Linq.XElement LayerContentRoot
        {
            get;
            set;
        }

        public double? MaxCustomVelocityLimitF3D { get; set; }

        public void CopyGeometryFrom(Layer sourceLayer)
        {
            if (sourceLayer == null)
            {
                throw new System.ArgumentNullException(nameof(sourceLayer));
            }

            // Only the geometry is copied. Readings and recordings stay untouched.
            this.SensorLayout.CopyGeometryFrom(sourceLayer.SensorLayout);
        }
    }
}
