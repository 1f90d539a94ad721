/*
 * Reads device recordings from an extraction directory and shows them in a diagnostics dialog: a
 * text dump of their lines, and a table of how often each sensor and each box is missing.
 * RecordingCollection.Parse turns each recording file into a Recording, which groups parsed items
 * into Blocks of Lines by timing and box order. LoadRecordings then fills the recordings combo
 * box, the text view and the table. The table's sensor check boxes and the Show issues box feed
 * UpdateView, which picks a filter and rebuilds the text; choosing another recording rebuilds the
 * table first. Sensors are numbered from 1 and boxes from 0, two sensors per box, linked by
 * ToBlackBoxId and ToLeftSensorId/ToRightSensorId.
 */
namespace Zennorio.Gui
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    using Zennorio.OldCommon.Translation;
    using Zennorio.SerialPort;

    /// <summary>
    /// UpdateView and FillTable read the recordings field, so LoadRecordings must run before the
    /// view can be filled. Without SetupTranslation, the combo box's All entry has null text.
    /// </summary>
    public class DeviceDiagnosticsForm : Form, ITranslatable
    {
        private static readonly Color LightSensorBackground = Color.LightGray;
        /// <summary>
        /// Each darker shade is the light one with every channel scaled by 0.85 in Darken:
        /// LightGray (211,211,211) becomes (179,179,179). Static fields initialize in text order,
        /// so each light color is declared before its dark counterpart.
        /// </summary>
        private static readonly Color DarkSensorBackground = Darken(LightSensorBackground);

        private static readonly Color LightSensorErrorBackground = Color.FromArgb(155, 229, 155);
        private static readonly Color DarkSensorErrorBackground = Darken(LightSensorErrorBackground);

        private static readonly Color LightMissingBlackBoxBackground = Color.LightBlue;
        private static readonly Color DarkMissingBlackBoxBackground = Darken(LightMissingBlackBoxBackground);

        private static readonly Color LightErrorBackground = Color.FromArgb(252, 151, 151);
        /// <summary>
        /// Unlike the other pairs, the dark error shade is a fixed color rather than Darken of the
        /// light one.
        /// </summary>
        private static readonly Color DarkErrorBackground = Color.FromArgb(237, 131, 131);

        /// <summary>
        /// Holds the full set given to LoadRecordings; the combo box selection narrows it per call
        /// through ToCollection and never replaces this field.
        /// </summary>
        private RecordingCollection recordings;
        private ITranslator translator;
        /// <summary>
        /// Translation entries for this form's controls; TeardownTranslation clears and drops them.
        /// </summary>
        private EntryGroup entries;

        /// <summary>
        /// Share of blocks a sensor or box may miss before its cell turns the error color: a value
        /// of 0.1 flags 10% or more.
        /// </summary>
        private const float TableErrorThreshold = 0.1f;

        private IContainer components;
        private TextBox Data_TextBox;
        private Button Close_Button;
        private CheckBox ShowIssues_CheckBox;
        private TableLayoutPanel Table_TableLayoutPanel;
        private Label SensorErrorColumnHeader_Label;
        private Label SensorColumnHeader_Label;
        private TableLayoutPanel Main_TableLayoutPanel;
        private Label MissingBlackBoxColumnHeader_Label;
        private TableLayoutPanel tableLayoutPanel1;
        private Label TotalHitsValue_Label;
        private Label TotalHits_Label;
        private TableLayoutPanel topTableLayoutPanel;
        private Label recordingsLabel;
        private ComboBox recordingsComboBox;

        /// <summary>
        /// Two sensors per box: sensors 1 and 2 give box 0, and 3 and 4 give box 1. Integer
        /// division truncates toward zero, so sensor 0 also gives 0.
        /// </summary>
        private static int ToBlackBoxId(int sensor)
        {
            return (sensor - 1) / 2;
        }

        private static int ToRightSensorId(int blackBoxId)
        {
            // Even-numbered sensor of a box: box 0 gives 2 and box 4 gives 10.
            return ((blackBoxId + 1) * 2);
        }

        private static int ToLeftSensorId(int blackBoxId)
        {
            // Odd-numbered sensor of a box, one below the right one: box 1 gives 3.
            return ToRightSensorId(blackBoxId) - 1;
        }

        /// <summary>
        /// Filter for the text view; UpdateView chooses it and RecordingCollection.ToString applies
        /// it.
        /// </summary>
        internal enum TextContent
        {
            Everything,
            NotHealthyOnly,
            MissingSensorsOnly
        }

        /// <summary>
        /// Wraps one parsed log item and answers text queries on it. Nothing is cached, so each
        /// property call runs its regex on the text again.
        /// </summary>
        private struct Line
        {
            /// <summary>
            /// Matches a two-digit box number followed by two 4- or 5-digit readings, as in "IN 05
            /// 1234 5678". The pattern is unanchored, so it may match anywhere in the text.
            /// </summary>
            private static readonly Regex HealthyInRegex = new Regex(@"IN \d\d \d{4,5} \d{4,5}", RegexOptions.Compiled);

            private static readonly Regex BlackBoxIdRegex = new Regex(@"IN (\d\d)", RegexOptions.Compiled);
            /// <summary>
            /// A space must follow the first reading, so "IN 05 1234 5678" gives 1234, while "IN 05
            /// 1234" with nothing after it gives null.
            /// </summary>
            private static readonly Regex LeftMeasurementRegex = new Regex(@"IN \d\d (\d{4,5}) ", RegexOptions.Compiled);
            /// <summary>
            /// The greedy .+ backtracks to the last space that is followed by 4–5 digits, so "IN 05
            /// 1234 5678" gives 5678. For "IN 05 1234" no space comes before a later number, so the
            /// result is null.
            /// </summary>
            private static readonly Regex RightMeasurementRegex = new Regex(@"IN \d\d.+ (\d{4,5})", RegexOptions.Compiled);

            internal Line(BinarySerialLogFile.Parser.Item item)
            {
                // Timestamps must be Utc or Local, because every output path calls ToLocalTime on
                // them. A null Line is rejected, so Text is never null for the members below.
                if (item.Timestamp.Kind == DateTimeKind.Unspecified) throw new ArgumentException(@"DateTimeKind.Unspecified is not supported!");
                if (item.Line == null) throw new ArgumentNullException(@"item.Line");
                Item = item;
            }

            internal BinarySerialLogFile.Parser.Item Item { get; }

            internal DateTime Timestamp => Item.Timestamp;
            internal string Text => Item.Line;

            internal bool IsComment => Item.IsComment;

            internal bool IsMetadata
            {
                get
                {
                    // The markers are searched case-insensitively from the first visible
                    // character, so they count anywhere on the line, while >>> must come first.
                    if (IndexOf(@"f1>") != -1 || IndexOf(@"f2>") != -1 || IndexOf(@"f3>") != -1 || IndexOf(@"f4>") != -1) return true;
                    if (StartsWith(@">>>")) return true;

                    return false;
                }
            }

            internal bool IsHealthy
            {
                get
                {
                    // Metadata and comment lines count as healthy whatever they contain.
                    if (IsMetadata) return true;
                    if (IsComment) return true;

                    // The scan starts at index 1, so only a '□' after the first character makes
                    // the line unhealthy, and it decides before the regex runs.
                    for (int i = 1; i < Text.Length; i++)
                        if (Text[i] == '□')
                            return false;

                    // Any other line is healthy only with the full box-and-two-readings pattern; a
                    // lone "IN 05 1234" is not.
                    if (HealthyInRegex.IsMatch(Text)) return true;

                    return false;
                }
            }

            /// <summary>
            /// Returns the index of the first character that is neither whitespace nor '□', or -1
            /// when the text has none.
            /// </summary>
            private int FirstCharIndex()
            {
                int firstCharIndex = -1;
                for (int i = 0; i < Text.Length; i++)
                {
                    if (!char.IsWhiteSpace(Text[i]) && Text[i] != '□')
                    {
                        firstCharIndex = i;
                        break;
                    }
                }

                return firstCharIndex;
            }

            /// <summary>
            /// Ignores leading whitespace, '□' and letter case: "  □in 00" starts with "IN 00". A
            /// null or empty argument throws.
            /// </summary>
            internal bool StartsWith(string str)
            {
                if (string.IsNullOrEmpty(str)) throw new ArgumentException();

                int firstCharIndex = FirstCharIndex();
                if (firstCharIndex == -1) return false;

                // The search starts at the first visible character and the hit position is
                // compared with it, so an occurrence further along yields false.
                int indexOf = Text.IndexOf(str, firstCharIndex, StringComparison.OrdinalIgnoreCase);

                return indexOf == firstCharIndex;
            }

            /// <summary>
            /// Returns an index into the full text, not one relative to the first visible
            /// character. It is -1 when the string is not found or the text is blank.
            /// </summary>
            internal int IndexOf(string str)
            {
                if (string.IsNullOrEmpty(str)) throw new ArgumentException();

                int firstCharIndex = FirstCharIndex();
                if (FirstCharIndex() == -1) return -1;

                return Text.IndexOf(str, firstCharIndex, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// This takes the first two digits after "IN ", counted from 0 like ToBlackBoxId, while
            /// the device counts its boxes from 1: 4 for "IN 05 ...". It is null when no such text
            /// is present.
            /// </summary>
            internal int? BlackBoxId
            {
                get
                {
                    var match = BlackBoxIdRegex.Match(Text);
                    if (!match.Success)
                        return null;

                    string num = match.Groups[1].Value;
                    // The two digits are parsed with the invariant culture, and "IN 00" yields -1.
                    return int.Parse(num, NumberStyles.Integer, CultureInfo.InvariantCulture) - 1;
                }
            }

            internal int? LeftMeasurement
            {
                get
                {
                    var match = LeftMeasurementRegex.Match(Text);
                    if (!match.Success)
                        return null;

                    string num = match.Groups[1].Value;
                    return int.Parse(num, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
            }

            internal int? RightMeasurement
            {
                get
                {
                    var match = RightMeasurementRegex.Match(Text);
                    if (!match.Success)
                        return null;

                    string num = match.Groups[1].Value;
                    return int.Parse(num, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
            }

            internal static void AppendTimestamp(StringBuilder sb, DateTime timestamp)
            {
                // Writes only the local time of day with milliseconds, as in 14:03:07.250; the
                // date appears only in a recording's START line.
                sb.Append(timestamp.ToLocalTime().ToString(@"HH:mm:ss.fff", CultureInfo.InvariantCulture));
            }

            internal void AppendTo(StringBuilder sb)
            {
                // Comment lines are written bare; other lines get their timestamp and two spaces
                // first.
                if (!IsComment)
                {
                    AppendTimestamp(sb, Timestamp);
                    sb.Append(@"  ");
                }

                sb.Append(Text);
            }

            public override string ToString()
            {
                var sb = new StringBuilder();
                AppendTo(sb);
                return sb.ToString();
            }
        }

        /// <summary>
        /// A run of lines grouped by CanAdd. Lines is a read-only view over the same list, so it
        /// reflects later adds.
        /// </summary>
        private class Block
        {
            /// <summary>
            /// Largest allowed gap between consecutive lines in one block; a gap of exactly 2 s
            /// still joins.
            /// </summary>
            private static readonly TimeSpan MaxElapsedLineTime = TimeSpan.FromSeconds(2);
            private readonly List<Line> lines;

            internal Block()
            {
                lines = new List<Line>(16);
                Lines = new System.Collections.ObjectModel.ReadOnlyCollection<Line>(lines);
            }

            internal System.Collections.ObjectModel.ReadOnlyCollection<Line> Lines { get; }

            internal bool TryAdd(Line line)
            {
                if (CanAdd(line))
                {
                    lines.Add(line);
                    return true;
                }

                return false;
            }

            private bool CanAdd(Line line)
            {
                // The first line is always allowed.
                if (lines.Count == 0) return true;

                // Comment lines are always allowed.
                if (line.IsComment) return true;

                // This specific line means the device didn't recognize the last click sequence and some data could've been lost.
                if (line.StartsWith(@"IN 00")) return false;

                // The gap is measured from the last line of any kind, comments included.
                DateTime lastTimestamp = lines[lines.Count - 1].Timestamp;
                var elapsed = line.Timestamp - lastTimestamp;

                // If too much time has elapsed between 2 lines, a new block starts.
                if (elapsed > MaxElapsedLineTime) return false;

                // Block restarts because device was restarted.
                var blackBoxId = line.BlackBoxId;
                // A box number lower than the most recent one starts a new block. After box 3, a
                // line for box 1 opens another block, while a repeat of box 3 stays in this one.
                if (blackBoxId.HasValue)
                {
                    int? lastBlackBoxId = null;
                    // The search runs backwards to the newest line that has a box number, because
                    // comment and metadata lines usually have none.
                    for (int i = lines.Count - 1; i >= 0; i--)
                    {
                        var lastBlackBoxId2 = lines[i].BlackBoxId;
                        if (lastBlackBoxId2.HasValue)
                        {
                            lastBlackBoxId = lastBlackBoxId2;
                            break;
                        }
                    }

                    if (lastBlackBoxId.HasValue && blackBoxId.Value < lastBlackBoxId.Value)
                        return false;
                }

                // If we get here, the line is allowed in the block.
                return true;
            }

            /// <summary>
            /// A block is unhealthy as soon as any one of its lines is.
            /// </summary>
            public bool IsHealthy
            {
                get
                {
                    foreach (var line in lines)
                        if (!line.IsHealthy)
                            return false;

                    return true;
                }
            }

            /// <summary>
            /// Also true for an empty block, as All over no lines is true. Such blocks are left out
            /// of NonEmptyBlockCount and of missing-sensor checks.
            /// </summary>
            public bool IsMetadataOnly
            {
                get { return Lines.All(l => l.IsMetadata || l.IsComment); }
            }

            /// <summary>
            /// Returns the highest box number over the block's lines, or null when no line has one.
            /// </summary>
            internal int? MaxBlackBoxId
            {
                get
                {
                    int? value = null;

                    foreach (var line in lines)
                    {
                        var newValue = line.BlackBoxId;

                        if (newValue.HasValue)
                            if ((value.HasValue && newValue.Value > value.Value) || !value.HasValue)
                                value = newValue;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Sensor 3 maps to box 1 and, being odd, to the left reading of the first line for box
            /// 1. The result is null when the block has no such line or that reading is absent.
            /// </summary>
            internal int? GetSensorMeasurement(int sensor)
            {
                int blackBoxId = ToBlackBoxId(sensor);
                var blackBoxLine = FindBlackBoxLine(blackBoxId);

                var isLeftSensor = (sensor % 2) == 1;
                if (!isLeftSensor)
                {
                    if (!blackBoxLine.HasValue)
                        return null;

                    return blackBoxLine.Value.RightMeasurement;
                }
                else
                {
                    if (!blackBoxLine.HasValue)
                        return null;

                    return blackBoxLine.Value.LeftMeasurement;
                }
            }

            /// <summary>
            /// Returns the first line whose box number equals the argument. Lines without a box
            /// number never match, since a null int? compares unequal to any int.
            /// </summary>
            internal Line? FindBlackBoxLine(int blackBoxId)
            {
                foreach (var line in lines)
                {
                    int? lineBlackBoxId = line.BlackBoxId;
                    if (lineBlackBoxId == blackBoxId)
                        return line;
                }

                return null;
            }

            /// <summary>
            /// Flag i stands for sensor i+1, matching the order of the table's check boxes. The
            /// result is true when any flagged sensor has no reading in this block.
            /// </summary>
            internal bool HasMissingSensor(bool[] missingSensorsToCheck)
            {
                if (IsMetadataOnly) return false;

                for (int i = 0; i < missingSensorsToCheck.Length; i++)
                {
                    // Add 1 because sensor numbering starts at 1.
                    int sensorId = i + 1;

                    if (missingSensorsToCheck[i])
                    {
                        var measurement = GetSensorMeasurement(sensorId);
                        if (!measurement.HasValue)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// A newline separates this block from text already in the builder; an empty block adds
            /// nothing.
            /// </summary>
            internal void AppendTo(StringBuilder sb)
            {
                if (lines.Count == 0)
                    return;

                if (sb.Length != 0)
                    sb.AppendLine();

                lines.ForEach(l => l.AppendTo(sb));
            }

            public override string ToString()
            {
                var sb = new StringBuilder();
                AppendTo(sb);
                return sb.ToString();
            }
        }

        /// <summary>
        /// The lines of one recording file, split into blocks in read order.
        /// </summary>
        private class Recording
        {
            private readonly List<Block> blocks;

            internal Recording(string filePath)
            {
                if (string.IsNullOrEmpty(filePath)) throw new ArgumentException(@"Invalid file path!");
                FilePath = filePath;

                blocks = new List<Block>();
                Blocks = new System.Collections.ObjectModel.ReadOnlyCollection<Block>(blocks);
            }

            internal string FilePath { get; }

            internal System.Collections.ObjectModel.ReadOnlyCollection<Block> Blocks { get; }

            /// <summary>
            /// Each item goes into the last block if CanAdd accepts it, otherwise into a new block.
            /// An empty block always accepts, so no line is lost and no block stays empty.
            /// </summary>
            internal void Add(BinarySerialLogFile.Parser.Item item)
            {
                Block block;
                if (blocks.Count == 0)
                {
                    block = new Block();
                    blocks.Add(block);
                }
                else
                {
                    block = blocks[(blocks.Count - 1)];
                }

                var line = new Line(item);
                if (!block.TryAdd(line))
                {
                    var newBlock = new Block();
                    newBlock.TryAdd(line);
                    blocks.Add(newBlock);
                }
            }

            /// <summary>
            /// Returns the highest box number over all blocks, or null when no line names a box.
            /// </summary>
            internal int? MaxBlackBoxId
            {
                get
                {
                    int? value = null;

                    foreach (var block in blocks)
                    {
                        var newValue = block.MaxBlackBoxId;

                        if (newValue.HasValue)
                            if ((value.HasValue && newValue.Value > value.Value) || !value.HasValue)
                                value = newValue;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Counts blocks, not lines: a block with two lines for box 2 adds 1.
            /// </summary>
            internal int GetBlackBoxLineCount(int blackBoxId)
            {
                int count = 0;
                foreach (var block in blocks)
                {
                    var blackBoxLine = block.FindBlackBoxLine(blackBoxId);
                    if (blackBoxLine.HasValue)
                        count++;
                }

                return count;
            }

            /// <summary>
            /// Counts blocks that hold a reading for the sensor. In each block only the first line
            /// for the sensor's box is consulted.
            /// </summary>
            internal int GetSensorMeasurementCount(int sensor)
            {
                int count = 0;
                foreach (var block in blocks)
                {
                    var measurement = block.GetSensorMeasurement(sensor);
                    if (measurement.HasValue)
                        count++;
                }

                return count;
            }

            /// <summary>
            /// Wraps the blocks in START and STOP lines. START carries the local date of the first
            /// timestamp, and STOP the span formatted like 00:05:12.
            /// </summary>
            internal void AppendTo(StringBuilder sb)
            {
                if (blocks.Count == 0)
                    return;

                if (sb.Length != 0)
                    sb.AppendLine();

                var min = MinTimestamp;
                Line.AppendTimestamp(sb, min);
                sb.Append(@" ***** START (date: ");
                sb.Append(min.ToLocalTime().ToString(@"yyyy-MM-dd", CultureInfo.InvariantCulture));
                sb.AppendLine(@")");

                foreach (var block in blocks)
                    block.AppendTo(sb);

                var max = MaxTimestamp;
                sb.AppendLine();
                Line.AppendTimestamp(sb, max);
                sb.Append(@" ***** STOP (length: ");
                sb.Append(Duration.ToString(@"hh':'mm':'ss"));
                sb.AppendLine(@")");
            }

            public override string ToString()
            {
                var sb = new StringBuilder();
                AppendTo(sb);
                return sb.ToString();
            }

            /// <summary>
            /// Comment lines are skipped so that their timestamps don't set the bounds.
            /// </summary>
            private IEnumerable<Line> AllNonCommentLines => Blocks.SelectMany(b => b.Lines).Where(l => !l.IsComment);
            /// <summary>
            /// The bounds come from the first and last non-comment lines in block order, not from
            /// comparing values. With no such lines, both are tick 0 UTC and Duration is zero.
            /// </summary>
            internal DateTime MinTimestamp => (AllNonCommentLines.Any() ? AllNonCommentLines.Select(l => l.Timestamp).First() : new DateTime(0, DateTimeKind.Utc));
            internal DateTime MaxTimestamp => (AllNonCommentLines.Any() ? AllNonCommentLines.Select(l => l.Timestamp).Last() : new DateTime(0, DateTimeKind.Utc));
            internal TimeSpan Duration => MaxTimestamp - MinTimestamp;
        }

        /// <summary>
        /// A list of recordings with the totals and text the form shows, built by Parse or by
        /// ToCollection.
        /// </summary>
        public class RecordingCollection
        {
            private readonly List<Recording> recordings;

            private RecordingCollection()
            {
                recordings = new List<Recording>();
            }

            /// <summary>
            /// Creates one Recording per file under the recordings subfolder and disposes each
            /// parser after reading. Any exception, including a missing directory, yields an empty
            /// collection rather than an error.
            /// </summary>
            public static RecordingCollection Parse(string extractionDirPath)
            {
                try
                {
                    if (!Directory.Exists(extractionDirPath)) throw new DirectoryNotFoundException(@"Extraction directory not found!");

                    string recordingsDirPath = Path.Combine(extractionDirPath, @"recordings");
                    var files = BinarySerialLogFile.GetRecordingFilePaths(recordingsDirPath);

                    var rc = new RecordingCollection();
                    foreach (var file in files)
                    {
                        using (var reader = new BinarySerialLogFile.Parser(file))
                        {
                            var r = new Recording(file);
                            foreach (var item in reader.ReadToEnd())
                                r.Add(item);

                            rc.recordings.Add(r);
                        }
                    }

                    return rc;
                }
                catch
                {
                    return new RecordingCollection();
                }
            }

            /// <summary>
            /// Counts blocks holding at least one line that is neither metadata nor comment. This
            /// is the denominator for every error count in the table and the Total hits value.
            /// </summary>
            public int NonEmptyBlockCount
            {
                get { return recordings.Sum(r => r.Blocks.Where(b => b.IsMetadataOnly == false).Count()); }
            }


            /// <summary>
            /// Returns the right sensor of the highest box seen in any recording, so a highest box
            /// of 4 gives 10 sensors. It is 0 when no box is found.
            /// </summary>
            internal int SensorCount
            {
                get
                {
                    int? value = null;

                    foreach (var recording in recordings)
                    {
                        var newValue = recording.MaxBlackBoxId;

                        if (newValue.HasValue)
                            if ((value.HasValue && newValue.Value > value.Value) || !value.HasValue)
                                value = newValue;
                    }

                    if (value.HasValue)
                        return ToRightSensorId(value.Value);

                    return 0;
                }
            }

            /// <summary>
            /// Sums, over all recordings, the blocks that contain a line for the box.
            /// </summary>
            internal int GetBlackBoxLineCount(int blackBoxId)
            {
                return recordings.Sum(r => r.GetBlackBoxLineCount(blackBoxId));
            }

            internal int GetSensorMeasurementCount(int sensor)
            {
                return recordings.Sum(r => r.GetSensorMeasurementCount(sensor));
            }

            /// <summary>
            /// Null, which stands for the combo box's All entry, returns this collection itself.
            /// Anything else must be a Recording and is wrapped in a new one-item collection.
            /// </summary>
            internal RecordingCollection ToCollection(object selectedRecording)
            {
                if (selectedRecording == null)
                    return this;

                var rc = new RecordingCollection();
                rc.recordings.Add((Recording)selectedRecording);
                return rc;
            }

            /// <summary>
            /// missingSensors is read only in MissingSensorsOnly mode. NotHealthyOnly and
            /// MissingSensorsOnly write bare blocks without the recordings' START and STOP lines.
            /// </summary>
            internal string ToString(TextContent textContent, bool[] missingSensors)
            {
                var sb = new StringBuilder();

                switch (textContent)
                {
                    case TextContent.Everything:
                        {
                            foreach (var recording in recordings)
                                recording.AppendTo(sb);

                            break;
                        }
                    case TextContent.NotHealthyOnly:
                        {
                            foreach (var recording in recordings)
                                foreach (var block in recording.Blocks)
                                    if (!block.IsHealthy)
                                        block.AppendTo(sb);

                            break;
                        }
                    case TextContent.MissingSensorsOnly:
                        {
                            foreach (var recording in recordings)
                                foreach (var block in recording.Blocks)
                                {
                                    bool hasMissingSensor = block.HasMissingSensor(missingSensors);
                                    if (hasMissingSensor)
                                        block.AppendTo(sb);
                                }

                            break;
                        }

                    // Any value outside the three named ones throws.
                    default: throw new NotImplementedException();
                }

                return sb.ToString();
            }

            /// <summary>
            /// The array's runtime type is Recording[], so UpdateRecordingsComboBox can cast it
            /// back.
            /// </summary>
            internal object[] ToArray()
            {
                object[] items = recordings.ToArray();
                return items;
            }
        }

        public DeviceDiagnosticsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Translation entries are released before the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TeardownTranslation();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the translatable controls. The Sensor header instead takes a unit label from
        /// the EvaluationPanel catalog, with its first letter upper-cased in the translator's
        /// culture, so that text must not be empty.
        /// </summary>
        public void SetupTranslation(ITranslator _translator)
        {
            this.translator = _translator ?? throw new ArgumentNullException(nameof(_translator));
            this.entries = new EntryGroup(translator.GetCatalog(@"DeviceDiagnosticsForm"));

            entries.Add(new ControlEntry(this, @"FormTitle"));
            entries.Add(new ControlEntry(ShowIssues_CheckBox));
            entries.Add(new ControlEntry(TotalHits_Label));
            entries.Add(new ControlEntry(SensorErrorColumnHeader_Label));
            entries.Add(new ControlEntry(MissingBlackBoxColumnHeader_Label));

            entries.Add(new ControlEntry(Close_Button));

            entries.Add(new ControlEntry(this.recordingsLabel, "Recordings_Label"));

            {
                const string EvaluationPanelCatalogName = "EvaluationPanel";
                const string key = "TiltDirectionUnit_Label";
                string catalog = translator.GetCatalog(EvaluationPanelCatalogName).GetTextWithFallback(key, translator.Language);
                catalog = char.ToUpper(catalog[0], translator.Language) + catalog.Substring(1);
                this.SensorColumnHeader_Label.Text = catalog;
            }
        }

        /// <summary>
        /// A second call finds entries null and only clears the translator again.
        /// </summary>
        public void TeardownTranslation()
        {
            translator = null;

            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
        }

        /// <summary>
        /// Null is rejected. The combo box is refilled with its change handler detached, so it
        /// resets to All without firing; the view and the table are then filled here directly.
        /// </summary>
        public void LoadRecordings(RecordingCollection collection)
        {
            this.recordings = collection ?? throw new ArgumentNullException(nameof(collection));

            UpdateRecordingsComboBox();
            UpdateView();
            FillTable();
        }

        /// <summary>
        /// Checked sensor boxes take priority over Show issues, which is disabled while they apply.
        /// With sensor 3 checked, only blocks lacking sensor 3's reading are shown.
        /// </summary>
        private void UpdateView()
        {
            bool[] missingSensors = GetMissingSensorDataCheckBoxStates();
            int missingSensorsCheckedCount = missingSensors.Where(ms => ms).Count();
            bool anyMissingSensorChecked = missingSensorsCheckedCount > 0;

            TextContent textContent;
            if (anyMissingSensorChecked)
            {
                textContent = TextContent.MissingSensorsOnly;
            }
            else if (ShowIssues_CheckBox.Checked)
            {
                textContent = TextContent.NotHealthyOnly;
            }
            else
            {
                textContent = TextContent.Everything;
            }

            var displayedRecordings = this.recordings.ToCollection(this.SelectedRecording);
            ShowIssues_CheckBox.Enabled = textContent != TextContent.MissingSensorsOnly;
            this.Data_TextBox.Text = displayedRecordings.ToString(textContent, missingSensors);
            this.Data_TextBox.Select(0, 0); // Scroll to the beginning.
        }

        /// <summary>
        /// On a modally shown form, setting DialogResult closes it.
        /// </summary>
        private void Close_Button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void Filter_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// The first item is the All entry with a null Recording. The rest follow sorted by file
        /// path, ignoring case, each paired with its display text.
        /// </summary>
        private void UpdateRecordingsComboBox()
        {
            // We are not leaving the message pump, so we don't have to protect the recordings array from modifications.
            var recordings = (Recording[])this.recordings.ToArray();
            var comboBoxItems = (new[] { Tuple.Create(AllComboBoxItemString, (Recording)null) })
                                .Concat(recordings.OrderBy(r => r.FilePath, StringComparer.OrdinalIgnoreCase).Select(r => Tuple.Create(ToComboBoxItemString(r), r))).ToArray();

            // With the handler detached, Clear and the reset to index 0 don't trigger a rebuild
            // before LoadRecordings runs its own.
            recordingsComboBox.SelectedIndexChanged -= recordingsComboBox_SelectedIndexChanged;
            recordingsComboBox.Items.Clear();
            recordingsComboBox.Items.AddRange(comboBoxItems);
            // Items are Tuple<string, Recording>, so Item1 is the text the list shows.
            recordingsComboBox.DisplayMember = "Item1";
            recordingsComboBox.SelectedIndex = 0;
            recordingsComboBox.SelectedIndexChanged += recordingsComboBox_SelectedIndexChanged;
        }

        /// <summary>
        /// Null for All or for no selection; ToCollection reads both as every recording.
        /// </summary>
        private Recording SelectedRecording
        {
            get
            {
                bool isAllSelected = recordingsComboBox.SelectedIndex == 0;
                if (isAllSelected)
                    return null;

                var selectedItem = (Tuple<string, Recording>)recordingsComboBox.SelectedItem;
                return selectedItem?.Item2;
            }
        }

        private void recordingsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The table is rebuilt first, so the view reads the new, unchecked sensor boxes.
            FillTable();
            UpdateView();
        }

        /// <summary>
        /// Null until SetupTranslation has set a translator.
        /// </summary>
        private string AllComboBoxItemString
        {
            get { return translator?.Get(@"DeviceDiagnosticsForm", @"All_ComboBoxItem", true); }
        }

        /// <summary>
        /// Produces text like "#3: 10:00:00 - 10:05:12" from the file name without its extension
        /// and the recording's first and last line times.
        /// </summary>
        private static string ToComboBoxItemString(Recording recording)
        {
            string start, end;
            start = recording.MinTimestamp.ToLocalTime().ToString(@"HH:mm:ss", CultureInfo.InvariantCulture);
            end = recording.MaxTimestamp.ToLocalTime().ToString(@"HH:mm:ss", CultureInfo.InvariantCulture);
            return "#" + Path.GetFileNameWithoutExtension(recording.FilePath) + @": " + start + @" - " + end;
        }

        /// <summary>
        /// Rebuilds the table for the current combo selection. New sensor check boxes start
        /// unchecked, so any sensor filter is cleared. Layout is suspended while rows are replaced
        /// and resumed even if a step throws.
        /// </summary>
        private void FillTable()
        {
            var selectedRecordings = this.recordings.ToCollection(this.SelectedRecording);
            int sensorCount = selectedRecordings.SensorCount;
            int blockCount = selectedRecordings.NonEmptyBlockCount;
            TotalHitsValue_Label.Text = blockCount.ToString(CultureInfo.InvariantCulture);
            SensorColumnHeader_Label.BackColor = DarkSensorBackground;
            SensorErrorColumnHeader_Label.BackColor = DarkSensorBackground;
            MissingBlackBoxColumnHeader_Label.BackColor = DarkSensorBackground;

            try
            {
                Table_TableLayoutPanel.SuspendLayout();

                ClearTable();
                EnsureRowCount(sensorCount);
                AddRowHeaders(sensorCount);
                AddSensorErrors(selectedRecordings, sensorCount, blockCount);
                AddMissingBlackBoxes(selectedRecordings, sensorCount, blockCount);
            }
            finally
            {
                Table_TableLayoutPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// Removes everything below the header row, unhooking check box handlers before disposing;
        /// the header labels in row 0 stay.
        /// </summary>
        private void ClearTable()
        {
            var controlsToRemove = Table_TableLayoutPanel.Controls.Cast<Control>().Where(c => Table_TableLayoutPanel.GetRow(c) != 0).ToArray();
            foreach (var control in controlsToRemove)
            {
                switch (control)
                {
                    case CheckBox cb:
                        cb.CheckedChanged -= this.TableCheckBox_CheckedChanged;
                        break;
                }

                Table_TableLayoutPanel.Controls.Remove(control);
                control.Dispose();
            }

            // Clear previous row styles, keep just the first one for the column header.
            while (Table_TableLayoutPanel.RowStyles.Count > 1)
                Table_TableLayoutPanel.RowStyles.RemoveAt(Table_TableLayoutPanel.RowStyles.Count - 1);
        }

        /// <summary>
        /// After ClearTable one row style remains, and 4 sensors grow it to 5 (the header plus rows
        /// 1–4); a Percent row is then added at index 5. The 1×1 transparent panel occupies that
        /// last row so it absorbs the spare height and keeps the rows at the top. ClearTable
        /// removes the panel with the other controls.
        /// </summary>
        private void EnsureRowCount(int sensorCount)
        {
            // Row header + row per sensor.
            while (sensorCount >= Table_TableLayoutPanel.RowStyles.Count)
                Table_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // Add an empty row at the end, so everything is counted from the top.
            Table_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            Table_TableLayoutPanel.Controls.Add(new Panel { Width = 1, Height = 1, BackColor = Color.Transparent }, 0, (Table_TableLayoutPanel.RowStyles.Count - 1));
        }

        private void AddRowHeaders(int sensorCount)
        {
            if (sensorCount == 0) return;

            for (int i = 1; i <= sensorCount; i++)
            {
                var label = new Label();
                label.Text = i.ToString(CultureInfo.InvariantCulture);
                label.AutoSize = true;
                label.Dock = DockStyle.Fill;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Margin = new Padding(0);
                label.Padding = new Padding(3, 0, 3, 0);
                // Odd sensors get the light shade and even ones the dark, so each box's pair reads
                // as two bands.
                bool isBlackSensor = (i % 2) == 1;
                label.BackColor = (isBlackSensor ? LightSensorBackground : DarkSensorBackground);

                Table_TableLayoutPanel.Controls.Add(label, 0, i);
            }
        }

        private void AddSensorErrors(RecordingCollection selectedRecordings, int sensorCount, int blockCount)
        {
            for (int i = 1; i <= sensorCount; i++)
            {
                int hits = selectedRecordings.GetSensorMeasurementCount(i);
                int errors = blockCount - hits;

                var checkBox = new CheckBox();
                checkBox.Text = errors.ToString(CultureInfo.InvariantCulture);
                checkBox.Checked = false;
                checkBox.AutoSize = true;
                checkBox.Dock = DockStyle.Fill;
                checkBox.CheckedChanged += this.TableCheckBox_CheckedChanged;
                // The default margin is moved into the padding and the margin zeroed, so the
                // background fills the cell while the text keeps its spacing.
                checkBox.Padding = checkBox.Margin;
                checkBox.Margin = new Padding(0);

                // With 20 blocks and 17 readings, errors is 3 and the rate is 0.15, at or above
                // 0.1, so the cell takes the error color. With 0 errors and 0 blocks, the division
                // gives NaN, which fails the comparison.
                float errorPercentage = (float)errors / blockCount;
                bool isError = errorPercentage >= TableErrorThreshold;

                bool isBlackSensor = (i % 2) == 1;
                checkBox.BackColor = (isError ? (isBlackSensor ? LightErrorBackground : DarkErrorBackground) : (isBlackSensor ? LightSensorErrorBackground : DarkSensorErrorBackground));

                // The boxes are added in sensor order, so a box's position among the panel's check
                // boxes is its sensor number minus one.
                Table_TableLayoutPanel.Controls.Add(checkBox, 1, i);
            }
        }

        private void TableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Only the sensor check boxes live in this panel, in the order added, so element i is
        /// sensor i+1, as HasMissingSensor expects. The array is empty before the first FillTable.
        /// </summary>
        private bool[] GetMissingSensorDataCheckBoxStates()
        {
            return
                Table_TableLayoutPanel.Controls.Cast<Control>()
                .Where(ctrl => ctrl is CheckBox)
                .Select(ctrl => ((CheckBox)ctrl).Checked)
                .ToArray();
        }

        /// <summary>
        /// Covers boxes 0 through ToBlackBoxId(sensorCount), so 10 sensors give boxes 0–4. Each
        /// label sits in row ToLeftSensorId(i) = 2i+1 and spans two rows, beside both sensors of
        /// its box. With 0 sensors, (0-1)/2 truncates to 0, so one cell for box 0 is still added at
        /// row 1.
        /// </summary>
        private void AddMissingBlackBoxes(RecordingCollection selectedRecordings, int sensorCount, int blockCount)
        {
            for (int i = 0; i <= ToBlackBoxId(sensorCount); i++)
            {
                int hits = selectedRecordings.GetBlackBoxLineCount(i);
                int errors = blockCount - hits;

                var label = new Label();
                label.Text = errors.ToString(CultureInfo.InvariantCulture);
                label.AutoSize = true;
                label.Dock = DockStyle.Fill;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Margin = new Padding(0);
                label.Padding = new Padding(3, 0, 3, 0);

                float errorPercentage = (float)errors / blockCount;
                bool isError = errorPercentage >= TableErrorThreshold;

                // The shade alternates by box: even boxes are light and odd ones dark.
                bool isLightSide = (i % 2) == 0;
                label.BackColor = (isError ? (isLightSide ? LightErrorBackground : DarkErrorBackground) : (isLightSide ? LightMissingBlackBoxBackground : DarkMissingBlackBoxBackground));

                Table_TableLayoutPanel.Controls.Add(label, 2, ToLeftSensorId(i));
                Table_TableLayoutPanel.SetRowSpan(label, 2);
            }
        }

        /// <summary>
        /// Alpha is not carried over, so the result is opaque.
        /// </summary>
        private static Color Darken(Color color)
        {
            return Color.FromArgb(Darken(color.R), Darken(color.G), Darken(color.B));
        }

        private static byte Darken(byte value)
        {
            // 155 × 0.85 = 131.75 rounds to 132, and 229 × 0.85 = 194.65 rounds to 195.
            float v = value * 0.85f;
            byte res = (byte)Math.Max(0, Math.Min(255, (int)Math.Round(v)));

            return res;
        }

        /// <summary>
        /// Builds the dialog: a read-only text box on the left and, on the right, the totals, the
        /// sensor table and the Close button. The table starts with a header row and one Percent
        /// row, which ClearTable trims on the first FillTable.
        /// </summary>
        private void InitializeComponent()
        {
            this.Data_TextBox = new System.Windows.Forms.TextBox();
            this.Close_Button = new System.Windows.Forms.Button();
            this.ShowIssues_CheckBox = new System.Windows.Forms.CheckBox();
            this.Table_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SensorErrorColumnHeader_Label = new System.Windows.Forms.Label();
            this.SensorColumnHeader_Label = new System.Windows.Forms.Label();
            this.MissingBlackBoxColumnHeader_Label = new System.Windows.Forms.Label();
            this.Main_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TotalHitsValue_Label = new System.Windows.Forms.Label();
            this.TotalHits_Label = new System.Windows.Forms.Label();
            this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.recordingsLabel = new System.Windows.Forms.Label();
            this.recordingsComboBox = new System.Windows.Forms.ComboBox();
            this.Table_TableLayoutPanel.SuspendLayout();
            this.Main_TableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.topTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Data_TextBox
            // 
            this.Data_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Data_TextBox.BackColor = System.Drawing.Color.Black;
            this.Data_TextBox.Font = new System.Drawing.Font("Consolas", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Data_TextBox.ForeColor = System.Drawing.Color.White;
            this.Data_TextBox.Location = new System.Drawing.Point(3, 3);
            this.Data_TextBox.Multiline = true;
            this.Data_TextBox.Name = "Data_TextBox";
            this.Data_TextBox.ReadOnly = true;
            this.Data_TextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.Data_TextBox.Size = new System.Drawing.Size(708, 526);
            this.Data_TextBox.TabIndex = 1;
            this.Data_TextBox.Text = "Testing";
            this.Data_TextBox.WordWrap = false;
            // 
            // Close_Button
            // 
            this.Close_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Close_Button.AutoSize = true;
            this.Close_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Close_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close_Button.Location = new System.Drawing.Point(199, 503);
            this.Close_Button.Margin = new System.Windows.Forms.Padding(0);
            this.Close_Button.Name = "Close_Button";
            this.Close_Button.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.Close_Button.Size = new System.Drawing.Size(55, 29);
            this.Close_Button.TabIndex = 6;
            this.Close_Button.Text = "Close";
            this.Close_Button.UseVisualStyleBackColor = true;
            this.Close_Button.Click += new System.EventHandler(this.Close_Button_Click);
            // 
            // ShowIssues_CheckBox
            // 
            this.ShowIssues_CheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ShowIssues_CheckBox.AutoSize = true;
            this.ShowIssues_CheckBox.Location = new System.Drawing.Point(3, 10);
            this.ShowIssues_CheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.ShowIssues_CheckBox.Name = "ShowIssues_CheckBox";
            this.ShowIssues_CheckBox.Size = new System.Drawing.Size(85, 17);
            this.ShowIssues_CheckBox.TabIndex = 7;
            this.ShowIssues_CheckBox.Text = "Show issues";
            this.ShowIssues_CheckBox.UseVisualStyleBackColor = true;
            this.ShowIssues_CheckBox.CheckedChanged += new System.EventHandler(this.Filter_CheckBox_CheckedChanged);
            // 
            // Table_TableLayoutPanel
            // 
            this.Table_TableLayoutPanel.AutoSize = true;
            this.Table_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Table_TableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel1.SetColumnSpan(this.Table_TableLayoutPanel, 2);
            this.Table_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Table_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Table_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Table_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.Table_TableLayoutPanel.Controls.Add(this.SensorErrorColumnHeader_Label, 1, 0);
            this.Table_TableLayoutPanel.Controls.Add(this.SensorColumnHeader_Label, 0, 0);
            this.Table_TableLayoutPanel.Controls.Add(this.MissingBlackBoxColumnHeader_Label, 2, 0);
            this.Table_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Table_TableLayoutPanel.Location = new System.Drawing.Point(3, 26);
            this.Table_TableLayoutPanel.Name = "Table_TableLayoutPanel";
            this.Table_TableLayoutPanel.RowCount = 2;
            this.Table_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Table_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Table_TableLayoutPanel.Size = new System.Drawing.Size(248, 474);
            this.Table_TableLayoutPanel.TabIndex = 8;
            // 
            // SensorErrorColumnHeader_Label
            // 
            this.SensorErrorColumnHeader_Label.AutoSize = true;
            this.SensorErrorColumnHeader_Label.BackColor = System.Drawing.Color.LightGray;
            this.SensorErrorColumnHeader_Label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SensorErrorColumnHeader_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.SensorErrorColumnHeader_Label.Location = new System.Drawing.Point(52, 0);
            this.SensorErrorColumnHeader_Label.Margin = new System.Windows.Forms.Padding(0);
            this.SensorErrorColumnHeader_Label.Name = "SensorErrorColumnHeader_Label";
            this.SensorErrorColumnHeader_Label.Padding = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.SensorErrorColumnHeader_Label.Size = new System.Drawing.Size(82, 22);
            this.SensorErrorColumnHeader_Label.TabIndex = 0;
            this.SensorErrorColumnHeader_Label.Text = "Sensor error";
            this.SensorErrorColumnHeader_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SensorColumnHeader_Label
            // 
            this.SensorColumnHeader_Label.AutoSize = true;
            this.SensorColumnHeader_Label.BackColor = System.Drawing.Color.LightGray;
            this.SensorColumnHeader_Label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SensorColumnHeader_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.SensorColumnHeader_Label.Location = new System.Drawing.Point(0, 0);
            this.SensorColumnHeader_Label.Margin = new System.Windows.Forms.Padding(0);
            this.SensorColumnHeader_Label.Name = "SensorColumnHeader_Label";
            this.SensorColumnHeader_Label.Padding = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.SensorColumnHeader_Label.Size = new System.Drawing.Size(52, 22);
            this.SensorColumnHeader_Label.TabIndex = 1;
            this.SensorColumnHeader_Label.Text = "Sensor";
            this.SensorColumnHeader_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MissingBlackBoxColumnHeader_Label
            // 
            this.MissingBlackBoxColumnHeader_Label.AutoSize = true;
            this.MissingBlackBoxColumnHeader_Label.BackColor = System.Drawing.Color.LightGray;
            this.MissingBlackBoxColumnHeader_Label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MissingBlackBoxColumnHeader_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.MissingBlackBoxColumnHeader_Label.Location = new System.Drawing.Point(134, 0);
            this.MissingBlackBoxColumnHeader_Label.Margin = new System.Windows.Forms.Padding(0);
            this.MissingBlackBoxColumnHeader_Label.Name = "MissingBlackBoxColumnHeader_Label";
            this.MissingBlackBoxColumnHeader_Label.Padding = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.MissingBlackBoxColumnHeader_Label.Size = new System.Drawing.Size(114, 22);
            this.MissingBlackBoxColumnHeader_Label.TabIndex = 2;
            this.MissingBlackBoxColumnHeader_Label.Text = "Missing black box";
            this.MissingBlackBoxColumnHeader_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Main_TableLayoutPanel
            // 
            this.Main_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Main_TableLayoutPanel.ColumnCount = 2;
            this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Main_TableLayoutPanel.Controls.Add(this.Data_TextBox, 0, 0);
            this.Main_TableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.Main_TableLayoutPanel.Location = new System.Drawing.Point(9, 49);
            this.Main_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.Main_TableLayoutPanel.Name = "Main_TableLayoutPanel";
            this.Main_TableLayoutPanel.RowCount = 1;
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Main_TableLayoutPanel.Size = new System.Drawing.Size(968, 532);
            this.Main_TableLayoutPanel.TabIndex = 9;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // A third, empty column: Mono sizes the columns by the table that spans the first two only
            // when that span ends before the last column, and it would widen a Percent second column
            // to the whole table.
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.Table_TableLayoutPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.TotalHitsValue_Label, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.Close_Button, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.TotalHits_Label, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(714, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(254, 532);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // TotalHitsValue_Label
            // 
            this.TotalHitsValue_Label.AutoSize = true;
            this.TotalHitsValue_Label.Location = new System.Drawing.Point(62, 0);
            this.TotalHitsValue_Label.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this.TotalHitsValue_Label.Name = "TotalHitsValue_Label";
            this.TotalHitsValue_Label.Size = new System.Drawing.Size(13, 13);
            this.TotalHitsValue_Label.TabIndex = 1;
            this.TotalHitsValue_Label.Text = "0";
            // 
            // TotalHits_Label
            // 
            this.TotalHits_Label.AutoSize = true;
            this.TotalHits_Label.Location = new System.Drawing.Point(3, 0);
            this.TotalHits_Label.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this.TotalHits_Label.Name = "TotalHits_Label";
            this.TotalHits_Label.Size = new System.Drawing.Size(53, 13);
            this.TotalHits_Label.TabIndex = 0;
            this.TotalHits_Label.Text = "Total hits:";
            // 
            // topTableLayoutPanel
            // 
            this.topTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.topTableLayoutPanel.ColumnCount = 3;
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTableLayoutPanel.Controls.Add(this.ShowIssues_CheckBox, 0, 0);
            this.topTableLayoutPanel.Controls.Add(this.recordingsLabel, 1, 0);
            this.topTableLayoutPanel.Controls.Add(this.recordingsComboBox, 2, 0);
            this.topTableLayoutPanel.Location = new System.Drawing.Point(9, 10);
            this.topTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.topTableLayoutPanel.Name = "topTableLayoutPanel";
            this.topTableLayoutPanel.RowCount = 1;
            this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.topTableLayoutPanel.Size = new System.Drawing.Size(968, 36);
            this.topTableLayoutPanel.TabIndex = 10;
            // 
            // recordingsLabel
            // 
            this.recordingsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.recordingsLabel.AutoSize = true;
            this.recordingsLabel.Location = new System.Drawing.Point(101, 11);
            this.recordingsLabel.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
            this.recordingsLabel.Name = "recordingsLabel";
            this.recordingsLabel.Size = new System.Drawing.Size(64, 13);
            this.recordingsLabel.TabIndex = 8;
            this.recordingsLabel.Text = "Recordings:";
            // 
            // recordingsComboBox
            // 
            this.recordingsComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.recordingsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.recordingsComboBox.FormattingEnabled = true;
            this.recordingsComboBox.Location = new System.Drawing.Point(171, 7);
            this.recordingsComboBox.Name = "recordingsComboBox";
            this.recordingsComboBox.Size = new System.Drawing.Size(180, 21);
            this.recordingsComboBox.TabIndex = 9;
            this.recordingsComboBox.SelectedIndexChanged += new System.EventHandler(this.recordingsComboBox_SelectedIndexChanged);
            // 
            // DeviceDiagnosticsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(986, 590);
            this.Controls.Add(this.topTableLayoutPanel);
            this.Controls.Add(this.Main_TableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceDiagnosticsForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device diagnostics";
            this.Table_TableLayoutPanel.ResumeLayout(false);
            this.Table_TableLayoutPanel.PerformLayout();
            this.Main_TableLayoutPanel.ResumeLayout(false);
            this.Main_TableLayoutPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.topTableLayoutPanel.ResumeLayout(false);
            this.topTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
