/*
 * Holds one project's metadata (tree species id, notes, creation date, id, GPS locations, options)
 * and its ordered list of layers, tracks whether anything changed since the last save, and
 * converts the whole project to and from an XML root. Loading from disk opens project.xml in the
 * extracted directory and hands the parsed root to LoadFrom(XElement). That method builds a
 * project via CreateNew, overwrites each field from the XML and clears the unsaved flag last. The
 * tracked setters call MarkAsChanged, and archiveLock guards the unsaved flag and GPS locations,
 * which may be read from other threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using Zennorio.Common;
using Zennorio.SerialPort;
using Zennorio.Taxonomy2;

using Mechanical.Collections.ReadOnlyList;
using Mechanical.Conditions;
using Mechanical.DataStores;

namespace Zennorio.F3DModel
{
    public class Project
    {
        /// <summary>
        /// Most names come from nameof, so renaming one of those constants changes the XML format;
        /// the GPS keys are literal strings, so those constants can be renamed freely.
        /// </summary>
        internal static class XmlKey
        {
            internal const string TreeSpecies = nameof(TreeSpecies);
            internal const string Notes = nameof(Notes);
            internal const string Layers = nameof(Layers);
            internal const string Layer = nameof(Layer);
            internal const string CreationDate = nameof(CreationDate);
            internal const string ProjectId = nameof(ProjectId);

            internal const string GpsLocation_Android_Latitude = "LocationLatitude";
            internal const string GpsLocation_Android_Longitude = "LocationLongitude";
            internal const string GpsLocation_Android_Timestamp = "LocationTimestamp";

            internal const string GpsLocation_BatteryBox_Latitude = "BatteryBoxLocationLatitude";
            internal const string GpsLocation_BatteryBox_Longitude = "BatteryBoxLocationLongitude";
            internal const string GpsLocation_BatteryBox_Timestamp = "BatteryBoxLocationTimestamp";
        }

        /// <summary>
        /// Built over the same list instance as layers, so additions and removals made through
        /// AddLayer, RemoveLayer and LoadFrom show through Layers without copying.
        /// </summary>
        private readonly Wrapper<Layer> readOnlyLayers;
        private int? _treeSpeciesId;
        private ProjectLocations _gpsLocations;
        private ProjectOptions _projectOptions;
        private string _notes;
        private bool _hasUnsavedChanges;
        /// <summary>
        /// Guards only _hasUnsavedChanges and _gpsLocations; ProjectOptions uses Interlocked
        /// instead, and the other fields take no lock.
        /// </summary>
        private readonly object archiveLock = new object();

        public List<XElement> IncompatbileLayerContentsInLastXml { get; } = new List<XElement>();

        public const double DefaultMinLineVelocityInMps = 500.0;

        /// <summary>
        /// Only TrySetMinRawLineVelocityInMpsF3D changes this; neither SaveToXElement nor LoadFrom
        /// touches it, so a loaded project starts at the 500 m/s default.
        /// </summary>
        public double MinRawLineVelocityInMpsF3D { get; private set; } = DefaultMinLineVelocityInMps;

        /// <summary>
        /// layers must be assigned before the wrapper is built over it. Images receives this before
        /// the constructor finishes.
        /// </summary>
        private Project(ProjectFiles projectFiles)
        {
            _projectOptions = new ProjectOptions(SensorParameters.Normal, 20, 3, 5);
            layers = new List<Layer>();
            readOnlyLayers = new Wrapper<Layer>(layers);
            Files = projectFiles ?? throw new ArgumentNullException(nameof(projectFiles));
            Images = new ImageContainer(this);
            HasUnsavedChanges = false;
        }

        /// <summary>
        /// The initializer sets these directly, not through a tracking setter, so a new project
        /// starts with HasUnsavedChanges false. The "n" format gives 32 hex digits with no hyphens.
        /// </summary>
        public static Project CreateNew(ProjectFiles projectZip)
        {
            return new Project(projectZip)
            {
                CreationDate = DateTime.UtcNow,
                ProjectId = Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture),
            };
        }

        /// <summary>
        /// FileShare.ReadWrite lets the file open while another handle is writing it; FileMode.Open
        /// throws if project.xml does not exist. The stream is closed before the project is built.
        /// </summary>
        public static Project LoadFrom(ProjectFiles projectFiles, Application appSettings, bool updateCoordinates)
        {
            XElement root;
            using (FileStream fs = new FileStream(Path.Combine(projectFiles.ExtractedFilesDir, "project.xml"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                root = XElementHelper.LoadProject(fs);
            }
            return LoadFrom(root, projectFiles, appSettings, updateCoordinates);
        }

        public ProjectFiles Files { get; }

        public DateTime? CreationDate { get; set; }

        public string ProjectId { get; private set; }

        public int? TreeSpeciesId
        {
            get { return _treeSpeciesId; }
            set
            {
                // Equal assignments return early, so only a real change marks the project dirty;
                // null to null counts as equal.
                if (_treeSpeciesId == value) { return; }
                _treeSpeciesId = value;
                MarkAsChanged();
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                // Ordinal comparison, so a change in case alone counts as a change.
                if (string.Equals(_notes, value, StringComparison.Ordinal)) { return; }
                _notes = value;
                MarkAsChanged();
            }
        }

        public XElement LastXmlRoot { get; set; }

        /// <summary>
        /// Replaces the id without calling MarkAsChanged.
        /// </summary>
        public void OverwriteProjectIdFromXml(string xmlProjectId)
        {
            ProjectId = xmlProjectId;
        }

        public (string localFileName, string originalFileName, bool? isOK, XElement layoutXml)[] LastXmlImages { get; set; }

        private readonly List<Layer> layers;

        public Base<Layer> Layers
        {
            get { return readOnlyLayers; }
        }

        public ImageContainer Images { get; }

        public bool HasUnsavedChanges
        {
            get
            {
                lock (archiveLock)
                {
                    return _hasUnsavedChanges;
                }
            }

            private set
            {
                lock (archiveLock)
                {
                    _hasUnsavedChanges = value;
                }
            }
        }

        /// <summary>
        /// The sensor count is set before the layer joins the list, and the layer gets this project
        /// as its owner.
        /// </summary>
        public Layer AddLayer(string layerName, bool hasLudwigSensors, int regularSensorCount, Application appSettings)
        {
            var layer = new Layer(layerName, this, appSettings);
            layer.SensorLayout.SetSensorCount(hasLudwigSensors, regularSensorCount, false, out var _);
            layers.Add(layer);
            MarkAsChanged();
            return layer;
        }

        public void RemoveLayer(Layer layer)
        {
            Ensure.That(layer).NotNull();
            var idx = layers.IndexOf(layer);
            // IndexOf returning -1 means the layer is not in this project; the exception carries
            // the layer's name under "layerName".
            if (idx == -1)
            {
                throw new KeyNotFoundException()
                    .Store("layerName", layer.Name);
            }
            // Runs before RemoveAt, so the layer is still in the list while its deletion callback
            // executes.
            layer.OnDeletingLayer();
            layers.RemoveAt(idx);
            MarkAsChanged();
        }

        public void MarkAsChanged()
        {
            HasUnsavedChanges = true;
        }

        public void ClearHasUnsavedChangesFlag()
        {
            HasUnsavedChanges = false;
        }

        public ProjectLocations GpsLocations
        {
            get
            {
                lock (archiveLock)
                {
                    return _gpsLocations;
                }
            }
            set
            {
                lock (archiveLock)
                {
                    // MarkAsChanged takes archiveLock again inside this lock; that works because
                    // Monitor locks are reentrant for the same thread.
                    if (_gpsLocations == value) { return; }
                    _gpsLocations = value;
                    MarkAsChanged();
                }
            }
        }

        /// <summary>
        /// Read and written atomically without archiveLock. A null value throws, and assigning does
        /// not mark the project changed.
        /// </summary>
        public ProjectOptions ProjectOptions
        {
            get => Interlocked.CompareExchange(ref _projectOptions, null, null);
            set => Interlocked.Exchange(ref _projectOptions, value ?? throw new ArgumentNullException(nameof(value)));
        }

        /// <summary>
        /// Children are added in a fixed order: species (only if set), the Layers element (always,
        /// even when empty), creation date, project id, both GPS groups, then notes (skipped when
        /// blank or whitespace). The species lookup may wait until the taxonomy database is
        /// available.
        /// </summary>
        public XElement SaveToXElement()
        {
            var list = new List<XElement>();
            if (TreeSpeciesId != null)
            {
                var child = LatestTaxonomy.GetOrWaitForDB().FindNode(TreeSpeciesId.Value);
                AddTaxNode(list, child);
            }

            var children = new XElement(XmlKey.Layers);
            foreach (Layer layer in Layers)
            {
                children.Add(layer.SaveToXElement(XmlKey.Layer));
            }
            list.Add(children);
            if (CreationDate != null) { list.Add(XElementHelper.Write(new XElement(XmlKey.CreationDate), CreationDate.Value)); }
            if (!string.IsNullOrEmpty(ProjectId)) { list.Add(XElementHelper.Write(new XElement(XmlKey.ProjectId), ProjectId)); }

            AddLatLong(
                list,
                GpsLocations?.AndroidGps,
                XmlKey.GpsLocation_Android_Latitude,
                XmlKey.GpsLocation_Android_Longitude,
                XmlKey.GpsLocation_Android_Timestamp);

            AddLatLong(
                list,
                GpsLocations?.BatteryBox,
                XmlKey.GpsLocation_BatteryBox_Latitude,
                XmlKey.GpsLocation_BatteryBox_Longitude,
                XmlKey.GpsLocation_BatteryBox_Timestamp);

            if (!string.IsNullOrWhiteSpace(Notes))
            {
                list.Add(XElementHelper.Write(new XElement(XmlKey.Notes), Notes));
            }
            return XElementHelper.ToProjectRoot(list.ToArray());

            // Writes the species id, first Latin name, one element per translation culture holding
            // only its first value (empty values are dropped), and a fixed set of constants.
            static void AddTaxNode(List<XElement> list, TaxonomyNode node)
            {
                var child = new XElement(
                    Project.XmlKey.TreeSpecies,
                    new XElement("ID", node.Id),
                    new XElement("Latin", node.FirstLatin));
                var translations = new XElement("Translations");

                foreach (var translation in node.Translations)
                {
                    var culture = DataStore.EscapeName(translation.Key.Name);
                    var values = translation.Value.FirstOrDefault();
                    if (!string.IsNullOrEmpty(values)) { translations.Add(new XElement(culture, values)); }
                }

                child.Add(translations);
                var constants = new XElement("Constants");
                foreach (var name in new[] { "Density (kg/m3)", "MOR (kg/m2)", "MOE (kg/m2)", "A", "Wessolly MOE N/mm2", "Wessolly MOR N/mm2", "Wessolly Elastic Limit %", "Wessolly Drag Factor", "Wessolly MOR N/mm2 70%" })
                {
                    var n = DataStore.EscapeName(name);
                    // The "Density (kg/m3)" element is filled from the node's "Dry Density MC12%
                    // (kg/m3)" constant; every other constant is read under its own name.
                    var value = string.Equals(name, "Density (kg/m3)", StringComparison.Ordinal)
                        ? "Dry Density MC12% (kg/m3)"
                        : name;
                    constants.Add(new XElement(n, node.Constants[value]));
                }
                child.Add(constants);
                list.Add(child);
            }

            // A null location writes nothing. The timestamp element is omitted for the NoTimestamp
            // sentinel; ReadLatLong then rebuilds that coordinate through FromLegacyFormat.
            static void AddLatLong(List<XElement> list, ProjectLocations.TimestampedGpsCoord? tgps, string latKey, string longKey, string timestampKey)
            {
                if (tgps == null)
                {
                    return;
                }

                list.Add(XElementHelper.Write(new XElement(latKey), tgps.Value.Gps.Latitude));
                list.Add(XElementHelper.Write(new XElement(longKey), tgps.Value.Gps.Longitude));
                if (tgps.Value.Timestamp != ProjectLocations.TimestampedGpsCoord.NoTimestamp)
                {
                    list.Add(XElementHelper.Write(new XElement(timestampKey), ProjectUtils.ToString(tgps.Value.Timestamp)));
                }
            }
        }

        public static Project LoadFrom(XElement element, ProjectFiles files, Application appSettings, bool updateCoordinates)
        {
            // Starting from CreateNew yields a fresh id and the current time, and both are
            // overwritten below.
            var project = CreateNew(files);
            var treeSpeciesElement = XElementHelper.FindFirst(element, XmlKey.TreeSpecies);
            var idElement = treeSpeciesElement == null ? null : XElementHelper.FindFirst(treeSpeciesElement, "ID");
            if (idElement == null)
            {
                project.TreeSpeciesId = null;
            }
            else
            {
                // Throws on a non-integer ID; a missing species element or a missing ID leaves the
                // species null.
                var id = int.Parse(idElement.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                project.TreeSpeciesId = id;
            }

            // Layers go straight into the list rather than through AddLayer, so loading them does
            // not mark the project changed.
            foreach (var childElement in XElementHelper.FindAll(element, XmlKey.Layers, XmlKey.Layer))
            {
                var child = Layer.LoadFrom(childElement, project, appSettings, updateCoordinates);
                project.layers.Add(child);
            }

            // Discards the time set by CreateNew, so a file with no readable creation date loads
            // with null, not the load time.
            project.CreationDate = null;
            if (XElementHelper.FindFirst(element, XmlKey.CreationDate) is XElement creationDateNode && XElementHelper.TryReadDateTime(creationDateNode, out var creationDate))
            {
                project.CreationDate = creationDate;
            }

            var projectIdString = XElementHelper.FindFirst(element, XmlKey.ProjectId)?.Value;
            // An absent or empty id becomes null instead of keeping the generated GUID, so
            // SaveToXElement will then write no ProjectId.
            project.ProjectId = string.IsNullOrEmpty(projectIdString) ? null : projectIdString;

            var location = ReadLatLong(element, XmlKey.GpsLocation_Android_Latitude, XmlKey.GpsLocation_Android_Longitude, XmlKey.GpsLocation_Android_Timestamp);
            var batteryBoxLocation = ReadLatLong(element, XmlKey.GpsLocation_BatteryBox_Latitude, XmlKey.GpsLocation_BatteryBox_Longitude, XmlKey.GpsLocation_BatteryBox_Timestamp);
            project.GpsLocations = ProjectLocations.From(
                android: location,
                batteryBox: batteryBoxLocation,
                unknownLocationSource: null);

            var notes = XElementHelper.FindFirst(element, XmlKey.Notes);
            project.Notes = notes?.Value;

            // The TreeSpeciesId, GpsLocations and Notes setters above marked the project changed,
            // so this reset must stay after every assignment.
            project.HasUnsavedChanges = false;
            return project;

            // Returns null unless both latitude and longitude exist. A missing or unparsable
            // timestamp falls back to the legacy format; for example, coordinates with a garbled
            // timestamp load as if none had been stored.
            static ProjectLocations.TimestampedGpsCoord? ReadLatLong(XElement element, string latKey, string longKey, string timestampKey)
            {
                var latNode = XElementHelper.FindFirst(element, latKey);
                var longNode = XElementHelper.FindFirst(element, longKey);
                if (latNode == null || longNode == null)
                {
                    return null;
                }

                var coords = new GpsCoordinate(XElementHelper.ReadDouble(latNode), XElementHelper.ReadDouble(longNode));
                DateTime? timestamp = null;
                if (XElementHelper.FindFirst(element, timestampKey) is XElement node && ProjectUtils.TryParseDateTime(node.Value, out var parsedTimestamp))
                {
                    timestamp = parsedTimestamp;
                }

                return timestamp == null
                    ? ProjectLocations.TimestampedGpsCoord.FromLegacyFormat(coords)
                    : (ProjectLocations.TimestampedGpsCoord?)new ProjectLocations.TimestampedGpsCoord(coords, timestamp.Value);
            }
        }

        /// <summary>
        /// Rejects NaN, either infinity and negatives, leaving the value as it was; zero is
        /// accepted. For example, -1 returns false, while 350 returns true and replaces the value.
        /// It does not mark the project changed.
        /// </summary>
        public bool TrySetMinRawLineVelocityInMpsF3D(double newValue)
        {
            if (double.IsNaN(newValue) || double.IsInfinity(newValue) || newValue < 0)
            {
                return false;
            }

            MinRawLineVelocityInMpsF3D = newValue;
            return true;
        }
    }
}
