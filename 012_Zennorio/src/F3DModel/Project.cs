/*
 * Holds the in-memory state of one project (tree species, layers, notes, creation date, id, GPS
 * positions and options) and converts it to and from the project XML root. LoadFrom reads
 * project.xml from the extracted folder and builds a fresh project with CreateNew. It then
 * overwrites each field from the XML and finally clears the unsaved flag, so that loading does not
 * count as an edit. Property setters and layer add/remove call MarkAsChanged. The unsaved flag and
 * the GPS locations are guarded by archiveLock, while the options reference is swapped atomically
 * with Interlocked. SaveToXElement writes elements in a fixed order and skips optional values that
 * are absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Zennorio.Common;
using Zennorio.Taxonomy2;
using Mechanical.Collections.ReadOnlyList;
using Mechanical.Conditions;
using Mechanical.DataStores;

namespace Zennorio.F3DModel
{
    internal class Project
    {
        /// <summary>
        /// Backing list for the layers; it is only mutated by AddLayer, RemoveLayer and the XML
        /// LoadFrom, and callers reach it only through readOnlyLayers.
        /// </summary>
        private readonly List<Layer> layers;
        /// <summary>
        /// Built once over the same list and handed out by Layers, so outside code gets the
        /// read-only view rather than the List itself.
        /// </summary>
        private readonly Wrapper<Layer> readOnlyLayers;
        private int? _treeSpeciesId;
        private ProjectLocations _gpsLocations;
        private ProjectOptions _projectOptions;
        private string _notes;
        /// <summary>
        /// Guards _hasUnsavedChanges and _gpsLocations.
        /// </summary>
        private readonly object archiveLock = new object();
        private bool _hasUnsavedChanges;

        public List<XElement> IncompatbileLayerContentsInLastXml { get; } = new List<XElement>();
        
        /// <summary>
        /// Starts at DefaultMinLineVelocityInMps and changes only through
        /// TrySetMinRawLineVelocityInMpsF3D.
        /// </summary>
        public double MinRawLineVelocityInMpsF3D { get; private set; } = DefaultMinLineVelocityInMps;
        public const double DefaultMinLineVelocityInMps = 500;

        // ----------------- XML interpretation of project.xml (this thing we are serializing) -------------
        internal static class XmlKey
        {
            internal const string TreeSpecies = "TreeSpecies";
            internal const string Notes = "Notes";
            internal const string Layers = "Layers";
            internal const string Layer = "Layer";
            internal const string CreationDate = "CreationDate";
            internal const string ProjectId = "ProjectId";
            internal const string GpsLocation_Android_Latitude = "LocationLatitude";
            internal const string GpsLocation_Android_Longitude = "LocationLongitude";
            internal const string GpsLocation_Android_Timestamp = "LocationTimestamp";
            internal const string GpsLocation_BatteryBox_Latitude = "BatteryBoxLocationLatitude";
            internal const string GpsLocation_BatteryBox_Longitude = "BatteryBoxLocationLongitude";
            internal const string GpsLocation_BatteryBox_Timestamp = "BatteryBoxLocationTimestamp";
        }
        /// <summary>
        /// Private so that projects come only from CreateNew or LoadFrom; options start from fixed
        /// defaults and the project starts with no unsaved changes.
        /// </summary>
        private Project(ProjectFiles projectFiles)
        {
            _projectOptions = new ProjectOptions(
                sensors: SensorParameters.Normal,
                autoFilterLimit: 20,
                minGoodRowCount: 3,
                relTimeErrorThreshold: 5);

            layers = new List<Layer>();
            readOnlyLayers = new Wrapper<Layer>(layers);

            // The null check runs before Images is built, so ImageContainer never receives a
            // project without Files.
            Files = projectFiles ?? throw new ArgumentNullException(nameof(projectFiles));
            Images = new ImageContainer(this);
            HasUnsavedChanges = false;
        }

        /// <summary>
        /// The id uses the "n" format, which gives 32 hex digits with no hyphens. The initializer
        /// sets auto-properties that do not call MarkAsChanged, so a new project is not flagged as
        /// changed.
        /// </summary>
        public static Project CreateNew(ProjectFiles projectZip)
        {
            return new Project(projectZip)
            {
                CreationDate = DateTime.UtcNow,
                ProjectId = Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture),
            };
        }

        public static Project LoadFrom(ProjectFiles projectFiles, Zennorio.Common.Application appSettings, bool updateCoordinates)
        {
            XElement xmlElement;
            // FileShare.ReadWrite lets the file be read even while another handle holds it open
            // for writing.
            using (var projectXmlStream = new System.IO.FileStream(System.IO.Path.Combine(projectFiles.ExtractedFilesDir, "project.xml"), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                xmlElement = XElementHelper.LoadProject(projectXmlStream);
            }
            var result = LoadFrom(xmlElement, projectFiles, appSettings, updateCoordinates);
            return result;
        }

        public ProjectFiles Files { get; }

        public DateTime? CreationDate { get; set; }

        public string ProjectId { get; private set; }

        public int? TreeSpeciesId
        {
            get { return _treeSpeciesId; }
            set
            {
                // Marks a change only when the value really differs; null compared with null
                // counts as equal, so clearing an already empty species is a no-op.
                if (_treeSpeciesId != value)
                {
                    _treeSpeciesId = value;
                    MarkAsChanged();
                }
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                // Ordinal comparison, so a change in case or whitespace counts as an edit, while
                // assigning null over null does not.
                if (string.Equals(_notes, value, StringComparison.Ordinal))
                {
                    return;
                }
                _notes = value;
                MarkAsChanged();
            }
        }

        public ReadOnlyList.Base<Layer> Layers => readOnlyLayers;
        public ImageContainer Images { get; }
        /// <summary>
        /// Read and written under archiveLock so that threads see a consistent flag.
        /// </summary>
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

        public Layer AddLayer(string layerName, int sensorCount, Zennorio.Common.Application appSettings)
        {
            var layer = new Layer(layerName, this, appSettings);
            // Sets the sensor count on the new layer before it joins the list; the out result is
            // discarded.
            layer.SensorLayout.SetSensorCount(sensorCount, false, out var _);
            layers.Add(layer);
            MarkAsChanged();
            return layer;
        }

        public void RemoveLayer(Layer layer)
        {
            Ensure.That(layer).NotNull();
            // IndexOf uses Layer's equality; a layer from another project or one already removed
            // gives -1.
            var index = layers.IndexOf(layer);
            if (index == -1)
            {
                // The missing layer's name is attached to the exception through Store.
                throw new KeyNotFoundException().Store("layerName", layer.Name);
            }

            // OnDeletingLayer runs while the layer is still in the list, and only then is it
            // removed.
            layer.OnDeletingLayer();
            layers.RemoveAt(index);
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
                    // Equal values return early without marking a change. MarkAsChanged locks
                    // archiveLock again inside this lock, which works because Monitor locks are
                    // re-entrant for the same thread.
                    if (_gpsLocations == value)
                        return;
                    _gpsLocations = value;
                    MarkAsChanged();
                }
            }
        }

        public ProjectOptions ProjectOptions
        {
            // CompareExchange with null/null acts as an atomic, fenced read: it can only write
            // null when the field is already null.
            get { return Interlocked.CompareExchange(ref _projectOptions, null, null); }
            // Null is rejected, so after construction the getter never returns null.
            set { Interlocked.Exchange(ref _projectOptions, value ?? throw new ArgumentNullException(nameof(value))); }
        }


        public XElement SaveToXElement()
        {
            var list = new List<XElement>();

            // <TreeSpecies>
            if (TreeSpeciesId is not null)
            {
                // May block until the taxonomy database is available.
                var db = LatestTaxonomy.GetOrWaitForDB();
                var node = db.FindNode(TreeSpeciesId.Value);
                AddTaxNode(list, node);
            }

            // <Layers>
            var layersElement = new XElement(XmlKey.Layers);
            // Layers are written in list order, so a round trip keeps their order.
            foreach (var layer in Layers)
            {
                layersElement.Add(layer.SaveToXElement(XmlKey.Layer));
            }
            list.Add(layersElement);

            // <CreationDate>
            if (CreationDate is not null)
            {
                list.Add(XElementHelper.Write(new XElement(XmlKey.CreationDate), CreationDate.Value));
            }

            // <ProjectId>
            if (!string.IsNullOrEmpty(ProjectId))
            {
                list.Add(XElementHelper.Write(new XElement(XmlKey.ProjectId), this.ProjectId));
            }

            // LocationLatitude/Longitude/Timestamp
            AddLatLong(list, GpsLocations?.AndroidGps, XmlKey.GpsLocation_Android_Latitude, XmlKey.GpsLocation_Android_Longitude, XmlKey.GpsLocation_Android_Timestamp);

            // BatteryBoxLocationLatitude/Longitude/Timestamp
            AddLatLong(list, GpsLocations?.BatteryBox, XmlKey.GpsLocation_BatteryBox_Latitude, XmlKey.GpsLocation_BatteryBox_Longitude, XmlKey.GpsLocation_BatteryBox_Timestamp);

            // <Notes>
            if (!string.IsNullOrWhiteSpace(Notes))
            {
                list.Add(XElementHelper.Write(new XElement(XmlKey.Notes), Notes));
            }

            var root = XElementHelper.ToProjectRoot(list.ToArray());

            return root;
        }

        private static void AddTaxNode(List<XElement> list, TaxonomyNode node)
        {
            // Writes the species id, first Latin name, translations and constants. On load only
            // the ID is read back.
            var xmlNode = new XElement("TreeSpecies",
                new XElement("ID", node.Id),
                new XElement("Latin", node.FirstLatin));

            var trans = new XElement("Translations");
            foreach (var kvp in node.Translations)
            {
                // The language name is escaped to form an element name. Only the first name per
                // language is kept, and languages with an empty first name are skipped.
                string escapedCn = DataStore.EscapeName(kvp.Key.Name);
                string cn = kvp.Value.FirstOrDefault();
                if (!string.IsNullOrEmpty(cn))
                {
                    trans.Add(new XElement(escapedCn, cn));
                }
            }
            xmlNode.Add(trans);

            var constants = new XElement("Constants");
            // A fixed set of nine constants is written under escaped property names, whatever else
            // node.Constants holds.
            var propertyNames = new String[]
            {
                "Density (kg/m3)",
                "MOR (kg/m2)",
                "MOE (kg/m2)",
                "A",
                "Wessolly MOE N/mm2",
                "Wessolly MOR N/mm2",
                "Wessolly Elastic Limit %",
                "Wessolly Drag Factor",
                "Wessolly MOR N/mm2 70%",
            };
            foreach (var property in propertyNames)
            {
                var prop = DataStore.EscapeName(property);
                // ["Density (kg/m3)" -> "Dry Density MC12% (kg/m3)"]
                var key = property == "Density (kg/m3)" ? "Dry Density MC12% (kg/m3)" : property;
                constants.Add(new XElement(prop, node.Constants[key]));
            }
            xmlNode.Add(constants);

            list.Add(xmlNode);
        }

        private static void AddLatLong(List<XElement> list, ProjectLocations.TimestampedGpsCoord? tgps, string latKey, string longKey, string timestampKey)
        {
            if (tgps is null)
                return;
            list.Add(XElementHelper.Write(new XElement(latKey), tgps.Value.Gps.Latitude));
            list.Add(XElementHelper.Write(new XElement(longKey), tgps.Value.Gps.Longitude));
            // The NoTimestamp sentinel leaves out the timestamp element; ReadLatLong then takes
            // the legacy path for that coordinate.
            if (tgps.Value.Timestamp != ProjectLocations.TimestampedGpsCoord.NoTimestamp)
            {
                list.Add(XElementHelper.Write(new XElement(timestampKey), ProjectUtils.ToString(tgps.Value.Timestamp)));
            }
        }

        // ---------- STATIC DESERIALZIATION ----------
        public static Project LoadFrom(XElement element, ProjectFiles files, Zennorio.Common.Application appSettings, bool updateCoordinates)
        {
            // Starts from CreateNew, so the fresh id and date are overwritten below by values from
            // the XML.
            var result = CreateNew(files);
            var treeSpeciesElement = XElementHelper.FindFirst(element, XmlKey.TreeSpecies);
            var treeSpeciesIdElement = treeSpeciesElement is null ? null : XElementHelper.FindFirst(treeSpeciesElement, "ID");
            if (treeSpeciesIdElement is null)
            {
                // The setters here call MarkAsChanged; the flag is reset before returning.
                result.TreeSpeciesId = null;
            }
            else
            {
                // A non-integer ID throws a FormatException from int.Parse; parsing uses the
                // invariant culture.
                var value = int.Parse(treeSpeciesIdElement.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                result.TreeSpeciesId = value;
            }

            // Layers are added straight to the list rather than through AddLayer, which skips
            // SetSensorCount and MarkAsChanged.
            foreach (var item in XElementHelper.FindAll(element, XmlKey.Layers, XmlKey.Layer))
            {
                var layer = Layer.LoadFrom(item, result, appSettings, updateCoordinates);
                result.layers.Add(layer);
            }

            // A missing or unreadable date leaves CreationDate null instead of keeping CreateNew's
            // current time.
            result.CreationDate = null;
            if (XElementHelper.FindFirst(element, XmlKey.CreationDate) is var creationDateElement && creationDateElement is not null && XElementHelper.TryReadDateTime(creationDateElement, out var creationDate))
            {
                result.CreationDate = creationDate;
            }

            var projectIdElement = XElementHelper.FindFirst(element, XmlKey.ProjectId);
            // A missing or empty id becomes null, and SaveToXElement then omits the ProjectId
            // element.
            result.ProjectId = (projectIdElement is not null && !string.IsNullOrEmpty(projectIdElement.Value)) ? projectIdElement.Value : null;

            var androidGpsLatLong = ReadLatLong(element, XmlKey.GpsLocation_Android_Latitude, XmlKey.GpsLocation_Android_Longitude, XmlKey.GpsLocation_Android_Timestamp);
            var batteryBoxGpsLatLong = ReadLatLong(element, XmlKey.GpsLocation_BatteryBox_Latitude, XmlKey.GpsLocation_BatteryBox_Longitude, XmlKey.GpsLocation_BatteryBox_Timestamp);

            // No map location is read from this XML, so map is always null after loading.
            result.GpsLocations = ProjectLocations.From(
                androidGps: androidGpsLatLong,
                batteryBox: batteryBoxGpsLatLong,
                map: null
                );

            var notesElement = XElementHelper.FindFirst(element, XmlKey.Notes);
            result.Notes = notesElement?.Value;

            // Clears the change marks left by the setters above.
            result.HasUnsavedChanges = false;

            return result;
        }

        private static ProjectLocations.TimestampedGpsCoord? ReadLatLong(XElement element, string latKey, string longKey, string timestampKey)
        {
            var latElement = XElementHelper.FindFirst(element, latKey);
            var longElement = XElementHelper.FindFirst(element, longKey);
            // Latitude and longitude are needed together; if either is missing the coordinate is
            // null.
            if (latElement is null || longElement is null)
                return null;
            var gps = new GpsCoordinate(
                XElementHelper.ReadDouble(latElement),
                XElementHelper.ReadDouble(longElement));
            // If the timestamp is missing or does not parse, FromLegacyFormat builds the
            // coordinate from the position alone.
            DateTime? timestamp = default;
            var timestampElement = XElementHelper.FindFirst(element, timestampKey);
            if (timestampElement is not null && ProjectUtils.TryParseDateTime(timestampElement.Value, out var ts))
            {
                timestamp = ts;
            }
            if (timestamp is null)
            {
                return ProjectLocations.TimestampedGpsCoord.FromLegacyFormat(gps);
            }
            var ret = new ProjectLocations.TimestampedGpsCoord(gps, timestamp.Value);
            return ret;
        }
        public XElement LastXmlRoot { get; set; }
        /// <summary>
        /// Writes the private setter directly and does not call MarkAsChanged.
        /// </summary>
        public void OverwriteProjectIdFromXml(string xmlProjectId) => ProjectId = xmlProjectId;

        public (string, string, bool?, XElement)[] LastXmlImages { get; set; }
            = default;

        public bool TrySetMinRawLineVelocityInMpsF3D(double newValue)
        {
            // Zero is accepted. For example, -1 or NaN returns false and leaves the current value
            // unchanged.
            if (double.IsNaN(newValue) || double.IsInfinity(newValue) || newValue < 0)
                return false;
            this.MinRawLineVelocityInMpsF3D = newValue;
            return true;
        }
    }
}
