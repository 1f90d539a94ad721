/*
 * Represents one measurement layer of a Project: its name, height, sensor layout, the list of
 * recorded time rows and the names of serial-port recording files. Changes go through setters and
 * methods that call project.MarkAsChanged, and callers get the readings through the Readings
 * property. Removing or re-tagging a reading matches rows by reference, not by value.
 * SaveToXElement and LoadFrom must agree on element names and on how time values are scaled;
 * loading rebuilds each row through AddReading.
 */
namespace Zennorio.F3DModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Zennorio.SerialPort;
    using Zennorio.SerialPort.BrabeLor;
    using Mechanical.Collections.ReadOnlyCollection;
    using Mechanical.Collections.ReadOnlyList;
    using Mechanical.Conditions;
    using Mechanical.Core;

    public class Layer
    {
        /// <summary>
        /// Owning project; it receives MarkAsChanged calls and supplies the extracted-files
        /// directory.
        /// </summary>
        private readonly Project project;
        private string name;
        private double heightInMeters;
        #region readings subfolder
        private const string RecordingsDirectoryName = "recordings";
        private readonly List<F3DTimeRow> readings;
        private readonly Mechanical.Collections.ReadOnlyList.Base<F3DTimeRow> readOnlyReadings;
        /// <summary>
        /// Bare file names, with no directory part, of recordings in the recordings subfolder, kept
        /// in the order they were added.
        /// </summary>
        private readonly List<string> serialPortRecordingFiles;
        #endregion
        private Layer(
            string name,
            SensorLayout sensorLayout,
            Project proj)
        {
            // The project is assigned first because the Name setter below calls
            // project.MarkAsChanged.
            project = proj ?? throw new ArgumentNullException("proj");
            Name = name;
            SensorLayout = sensorLayout ?? throw new ArgumentNullException("sensorLayout");

            #region readings subfolder
            readings = new List<F3DTimeRow>();
            readOnlyReadings = new Mechanical.Collections.ReadOnlyList.Wrapper<F3DTimeRow>(readings);
            serialPortRecordingFiles = new List<string>();
            #endregion
        }

        /// <summary>
        /// Creates the layer with a new sensor layout; LoadFrom uses the private constructor
        /// instead so it can pass in a loaded layout.
        /// </summary>
        internal Layer(string name, Project proj, Common.Application appSettings)
            : this(name, new SensorLayout(proj, appSettings), proj)
        { }
        #region Layer Properties

        #region name, height in m, 
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                Ensure
                    .That(value).NotNullOrEmpty();

                // Uses ordinal comparison, so renaming only the letter case counts as a change;
                // assigning the same value does not mark the project.
                if (!string.Equals(name, value, StringComparison.Ordinal))
                {
                    name = value;
                    project.MarkAsChanged();
                }
            }
        }

        public double HeightInMeters
        {
            get
            {
                return heightInMeters;
            }

            set
            {
                // Zero is allowed; negative, infinite and NaN values are rejected before anything
                // changes.
                Ensure
                    .That(value).NonNegative().NotInfinityOrNaN();

                if (heightInMeters != value)
                {
                    heightInMeters = value;
                    project.MarkAsChanged();
                }
            }
        }
        #endregion

        #region sensor layout

        public SensorLayout SensorLayout { get; }
        #endregion

        #region readings
        public Mechanical.Collections.ReadOnlyList.Base<F3DTimeRow> Readings
        {
            get { return readOnlyReadings; }
        }

        public int RegularSensorCount
        {
            get { return SensorLayout.RegularSensorCount; }
        }

        public void SetSensorCount(bool newHasLudwigSensors, int newRegularSensorCount, bool updateCoordinates, out Exception exception)
        {
            // Changing the count is refused while readings exist, because AddReading built each
            // stored row for the current count. Keeping the same count still lets
            // newHasLudwigSensors change.
            if (RegularSensorCount != newRegularSensorCount && Readings.Count is not 0)
            {
                throw new InvalidOperationException("May not change sensor count, while readings are present!").Store("value", newRegularSensorCount);
            }

            SensorLayout.SetSensorCount(newHasLudwigSensors, newRegularSensorCount, updateCoordinates, out exception);
        }

        public int NextMeasurementIndex
        {
            get
            {
                // Returns the highest stored index plus one, or 0 when there are none: indexes 3,
                // 7 and 5 give 8. Gaps below the maximum are not filled.
                int? lastIndex = (readings.Count != 0) ? readings.Select(tr => tr.MeasurementIndex).Max() : null;
                return lastIndex + 1 ?? 0;
            }
        }

        public void AddReading(F3DBlock reading, int? ludwigHitIndex, out F3DTimeRow timeRowAdded)
        {
            // A block carrying only XML or metadata produces no row; the out value is null and the
            // project is not marked changed.
            if (reading.IsXmlOrMetadataLineOnly)
            {
                timeRowAdded = null;
                return;
            }
            if (reading.TimeRow.NullReference()) throw new ArgumentNullException().StoreFileLine();
            F3DTimeRow trInReading = reading.TimeRow;
            

            // A block index of -1 means the index is unassigned, so the row takes
            // NextMeasurementIndex. A non-null ludwigHitIndex argument overrides the block's own
            // value, and the row is rebuilt for this layer's RegularSensorCount.
            timeRowAdded =
                new
                    F3DTimeRow(trInReading, RegularSensorCount, (trInReading.MeasurementIndex == -1) ? NextMeasurementIndex : trInReading.MeasurementIndex, ludwigHitIndex  ??  trInReading.LudwigHitIndex);
            readings.Add(timeRowAdded);
            project.MarkAsChanged();
        }
        public void ClearReadings()
        {
            if (readings.Count != 0)
            {
                readings.Clear();
                project.MarkAsChanged();
            }
        }
        public bool RemoveReading(F3DTimeRow timeRow)
        {
            bool changed = false;
            // Rescans after each removal so that every occurrence of this exact instance is
            // removed, not only the first; equal but distinct rows stay.
            while (true)
            {
                // The index is lifted to int? so that no match gives null and then -1, while a
                // match at position 0 is still told apart from the default.
                int index = readings
                    .Select((a, i) => (a, index: (int?)i))
                    .Where(t => ReferenceEquals(t.Item1, timeRow))
                    .Select(t => t.index)
                    .FirstOrDefault() ?? -1;
                if (index is -1) break;
                readings.RemoveAt(index);
                changed = true;
            }

            if (changed) project.MarkAsChanged();
            return changed;
        }

        public bool ChangeLudwigHitIndex(F3DTimeRow timeRow, int? newLudwigHitIndex)
        {
            bool foundAny = false;
            for (int i = 0; i < readings.Count; i++)
            {
                if (ReferenceEquals(readings[i], timeRow))
                {
                    // The row is replaced rather than modified, so afterwards the timeRow passed
                    // in is no longer in the list; later calls need the new reference from
                    // Readings.
                    F3DTimeRow newTimeRow = new(timeRow, this.RegularSensorCount, timeRow.MeasurementIndex, newLudwigHitIndex);
                    readings[i] = newTimeRow;
                    foundAny = true;
                }
            }

            if (foundAny) this.project.MarkAsChanged();
            return foundAny;
        }

        #endregion

        #endregion

        #region Saving and Loading
        /// <summary>
        /// Delegates to the velocity renderer, which receives the whole project together with this
        /// layer.
        /// </summary>
        public Color32[,] Render2D(CancellationToken cancellationToken, IProgress<float> progress, bool showLudwig)
        {
            return Velocity.Layer2DRenderer.Render(project, this, cancellationToken, progress, showLudwig);
        }

        public string GetNewRecordingFilePath()
        {
            // Builds a path in the recordings subfolder of the extracted-files directory. The
            // layer does not list the file until AddRecording is called with that path.
            return BinarySerialLogFile.GetUnusedFilePath(Path.Combine(project.Files.ExtractedFilesDir, RecordingsDirectoryName));
        }

        public void AddRecording(string logFilePath)
        {
            // A missing file is ignored without notice; nothing is stored and the project is not
            // marked changed.
            if (!File.Exists(logFilePath))
            {
                // should never happen, but there is no assert infrastructure
                return;
            }

            // Only the bare name is stored; OnDeletingLayer resolves it against the recordings
            // folder, wherever logFilePath pointed.
            serialPortRecordingFiles.Add(Path.GetFileName(logFilePath));
            project.MarkAsChanged();
        }

        internal void OnDeletingLayer()
        {
            foreach (var recording in serialPortRecordingFiles)
            {
                // Skips entries that are empty, contain directory parts, or are "." or "..", so
                // only plain names are combined with the recordings folder; names loaded from XML
                // can be any text.
                if (string.IsNullOrEmpty(recording)
                    || !string.Equals(Path.GetFileName(recording), recording, StringComparison.Ordinal)
                    || recording == "."
                    || recording == "..")
                {
                    continue;
                }

                File.Delete(Path.Combine(project.Files.ExtractedFilesDir, RecordingsDirectoryName, recording));
            }
        }
        private struct TimeMeasurement
        {
            internal readonly int StartSensorIndex;
            internal readonly int StopSensorIndex;
            internal readonly int Microseconds;
            internal TimeMeasurement(int startSensorIndex, int stopSensorIndex, int microsec)
            {
                StartSensorIndex = startSensorIndex;
                StopSensorIndex = stopSensorIndex;
                Microseconds = microsec;
            }
        }
        /// <summary>
        /// Element and attribute names shared by SaveToXElement and LoadFrom; renaming one stops
        /// existing files from being read.
        /// </summary>
        private static class XmlKey
        {
            internal const string Name = "Name";
            internal const string HeightInMeters = "HeightInMeters";
            internal const string SensorLayout = "SensorLayout";
            #region readings
            internal const string Readings = "Readings";
            internal const string Value = "Value";
            internal const string Reading = "Reading";

            #endregion
            internal const string SensorCount = nameof(SensorCount);
            #region recordings
            internal const string Recordings = "Recordings";
            internal const string MeasurementIndex = "MeasurementIndex";
            internal const string LudwigIndex = "LudwigIndex";
            #endregion
        }

        public XElement SaveToXElement(string name)
        {
            var ret = new XElement(name,
                new XElement(XmlKey.Name, Name),
                XElementHelper.Write(new XElement(XmlKey.HeightInMeters), HeightInMeters),
                XElementHelper.Write(new XElement(XmlKey.SensorCount), RegularSensorCount),
                SensorLayout.SaveToXElement(XmlKey.SensorLayout)
                );

            #region readings
            // Each reading becomes one Reading element with its indexes as attributes and one
            // Value child per time slot, in order.
            var nodeEntries = new XElement(XmlKey.Readings);
            foreach (var timeRow in Readings)
            {
                var nodeReading
                    = new XElement(XmlKey.Reading,
                    new XAttribute(XmlKey.MeasurementIndex, timeRow.MeasurementIndex.ToString(CultureInfo.InvariantCulture)));
                // LudwigIndex is left out when null; LoadFrom treats a missing or unparsable
                // attribute as null.
                if (timeRow.LudwigHitIndex.HasValue)
                {
                    nodeReading.Add(new XAttribute(XmlKey.LudwigIndex, timeRow.LudwigHitIndex.Value.ToString(CultureInfo.InvariantCulture)));
                }

                for (int i = 0; i < timeRow.Count; i++)
                {
                    XElement xValue = new XElement(XmlKey.Value);
                    // Non-negative times are stored multiplied by DefaultSensorCount (10), and
                    // LoadFrom divides by 10, so 123 is written as 1230 and read back as 123. -1
                    // is written as an empty element, and other negative values are written
                    // unchanged.
                    if (timeRow[i] >= 0)
                    {
                        xValue.Write(timeRow[i] * Layer.DefaultSensorCount);
                    }
                    else if (timeRow[i] == -1)
                    {
                        xValue.Write(string.Empty);
                    }
                    else
                    {
                        xValue.Write(timeRow[i]);
                    }
                    nodeReading.Add(xValue);
                }
                nodeEntries.Add(nodeReading);
            }
            ret.Add(nodeEntries);
            // The Recordings element is left out when there are no recordings; names are joined
            // with line breaks, which LoadFrom splits again.
            if (serialPortRecordingFiles.Count is not 0)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < serialPortRecordingFiles.Count; i++)
                {
                    if (i != 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(serialPortRecordingFiles[i]);
                }
                ret.Add(new XElement(XmlKey.Recordings, sb.ToString()));
            }
            #endregion
            return ret;
        }

        /// <summary>
        /// Its value 10 is also the scale factor for saved time values, and LoadFrom divides by the
        /// literal 10, so the two must stay equal.
        /// </summary>
        internal const int DefaultSensorCount = 10;

        public static Layer LoadFrom(XElement element, Project proj, Common.Application appSettings, bool updateCoordinates)
        {
            string name = XElementHelper.ReadString(element, XmlKey.Name);
            double heightInM = XElementHelper.ReadDouble(element, XmlKey.HeightInMeters);
            SensorLayout sensorLayout = SensorLayout.LoadFrom(XElementHelper.FindFirst(element, XmlKey.SensorLayout), proj, appSettings, updateCoordinates);

            Layer ret = new Layer(name, sensorLayout, proj);
            // Height is set through the property, so a stored negative, infinite or NaN height
            // throws here as user input would.
            ret.HeightInMeters = heightInM;

            // One buffer serves every reading and is cleared before each row is read.
            List<int> ltTimeRow = new();
            #region readings
            foreach (XElement node in XElementHelper.FindAll(element, XmlKey.Readings, XmlKey.Reading))
            {
                int? ludwigIndex = null;
                if (int.TryParse(node.Attribute(XmlKey.LudwigIndex)?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int ludwigIndexTemp))
                {
                    ludwigIndex = ludwigIndexTemp;
                }
                ltTimeRow.Clear();

                // Every child element counts as a value, whatever its name.
                foreach (XElement xValue in node.Elements())
                {
                    if (string.IsNullOrEmpty(xValue.Value))
                    {
                        ltTimeRow.Add(-1);
                    }
                    else
                    {
                        long value = xValue.ReadInt64();
                        if (value >= 0)
                        {
                            // Integer division, so a stored 1235 loads as 123.
                            ltTimeRow.Add((int)(value / 10));
                        }
                        else
                        {
                            ltTimeRow.Add((int)value);
                        }
                    }
                }

                // A Reading with no values aborts the whole load.
                if (ltTimeRow.Count == 0)
                {
                    throw new Exception("No time values in time row!");
                }

                int? measurementIndex = null;
                if (int.TryParse(node.Attribute(XmlKey.MeasurementIndex)?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int measurementIndexTemp))
                {
                    measurementIndex = measurementIndexTemp;
                }
                // A missing MeasurementIndex gets the next free index, so such rows are numbered
                // in document order after the highest index loaded so far.
                ret.AddReading(
                    new F3DBlock(
                        ltTimeRow, ret.RegularSensorCount, (measurementIndex ?? ret.NextMeasurementIndex), null, null),
                    ludwigIndex, out _);
            }
            #endregion
            var rec = XElementHelper.FindFirst(element, XmlKey.Recordings)?.Value;
            if (!string.IsNullOrEmpty(rec))
            {
                using var sr = new StringReader(rec);
                string line;
                // Reading stops at the first empty line or at the end of the text.
                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                {
                    ret.serialPortRecordingFiles.Add(line);
                }
            }
            return ret;
        }
        #endregion

        public XElement LayerContentRoot { get; set; }

        public double? MaxCustomVelocityLimitF3D { get; set; }

        public void CopyGeometryFrom(Layer sourceLayer)
        {
            if (sourceLayer == null)
            {
                throw new ArgumentNullException(nameof(sourceLayer));
            }

            // Copies only the layout geometry; name, height, readings and recordings are left
            // unchanged.
            SensorLayout.CopyGeometryFrom(sourceLayer.SensorLayout);
        }
    }
}
