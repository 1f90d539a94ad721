/*
 * Represents one open project: it unpacks a locked project file into its own working directory and
 * holds project metadata such as IDs, save times, notes and options. The constructor sets up that
 * directory and, when given a file, extracts it into the directory. It then registers a
 * ProjectOptions data-flow input seeded from the application settings and adds the instance to a
 * static registry, which disposal leaves again. The SerializedState getter writes the metadata and
 * stamps the save times and app version. Its setter raises older format versions step by step to
 * the current one and refuses newer ones. Static helpers build new extraction paths and remove
 * stale ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.F3DModel;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.Log;

namespace Zennorio.Content
{
    /// <summary>
    /// Instances come only from CreateNew or CreateFromFile, because the constructor is private.
    /// </summary>
    public class ProjectContent : Zennorio.Content.Content
    {
        // These properties do not come from or go to the project file;
        // they simply hold a file and a reference to its position
        private FileLocker _f3dFile;
        private FileLocker _originalF3dxFile;

        public readonly object saveProjectContentLock = new object();

        private string _projectId;
        private string _creatorId;
        private string _notes;

        private readonly ProjectFiles2 projectFiles;

        /// <summary>
        /// Register and unregister lock this list; the Instances wrapper is a live view of the same
        /// list, not a copy.
        /// </summary>
        private static readonly List<ProjectContent> instances = new List<ProjectContent>();

        /// <summary>读取可用的工程实例</summary>
        public static ReadOnlyCollection<ProjectContent> Instances { get; } = new ReadOnlyCollection<ProjectContent>(instances);

        /// <summary>
        /// The order matters here: projectFiles must exist before extraction, the F3dFile setter
        /// also fills ProjectName, and RegisterInstance runs last so only fully built instances are
        /// listed.
        /// </summary>
        private ProjectContent(ProjectContentType type, string extractionDir, FileLocker projectFile)
            : base(type)
        {
            // Null or empty paths fail before any directory work starts.
            if (string.IsNullOrEmpty(extractionDir))
                throw new ArgumentException("Invalid extraction directory!");

            this.projectFiles = new ProjectFiles2(extractionDir, cleanDirNow: true);
            // Creating a directory that already exists does nothing, so this also covers a
            // directory left in place by ProjectFiles2.
            Directory.CreateDirectory(extractionDir);

            F3dFile = projectFile;
            if (F3dFile != null)
                projectFiles.ExtractFrom(F3dFile, cleanExtractionDir: false);

            this.RegisterDataFlowProperty(this.ProjectOptions = new DataInput<ProjectOptions>(), true, true);
            // Rejecting null makes ProjectOptions.IsValid false for a null value, which the
            // SerializedState getter checks before writing options.
            this.ProjectOptions.Validator = parameters => parameters != null;
            this.ProjectOptions.Value = F3DModel.ProjectOptions.LoadFromOptionsAdvancedDefaults(type.Registry.GetPrefered<IApplicationSettings>());

            RegisterInstance(this);
        }

        internal static ProjectContent CreateNew(ProjectContentType type, string extractionDir)
            => new ProjectContent(type, extractionDir, projectFile: null);

        internal static ProjectContent CreateFromFile(ProjectContentType type, FileLocker projectFile, string extractionDir)
            => new ProjectContent(type, extractionDir, projectFile);

        /// <summary>為內容實現者發送的事件</summary>
        /// <remarks>在屬性綁定連接時。</remarks>
        protected override void OnDataLinksConnected()
        {
        }

        /// <summary>
        /// Makes the base class step callable from outside; it adds no behaviour of its own.
        /// </summary>
        public void InitializeContentTreeAfterDataLinksConnected()
        {
            base.InitializeContentTreeAfterDataLinksConnected();
        }

        private static void RegisterInstance(ProjectContent projectContent)
        {
            if (projectContent == null)
                return;

            lock (instances)
            {
                instances.Add(projectContent);
            }
        }

        private static void UnregisterInstance(ProjectContent projectContent)
        {
            if (projectContent == null)
                return;

            lock (instances)
            {
                instances.Remove(projectContent);
            }
        }

        /// <summary>
        /// Only the registry entry is removed here; the extracted files and file locks stay until
        /// CleanUpFilesAndUnlock runs.
        /// </summary>
        protected override void DisposeManadgedResources()
        {
            base.DisposeManadgedResources();
            UnregisterInstance(this);
        }

        // States

        public int FormatVersion { get { return 11; } }

        public string ProjectName { get; set; }

        // Helper Properties

        public bool IsSelected { get; set; }

        // Project Files

        public DateTime? F3dxCreationDate { get; set; }

        /// <summary>
        /// F3dFile takes precedence over OriginalF3dxFile; the result is null when neither is set.
        /// </summary>
        public string TryGetPhysicalFilePath()
        {
            if (F3dFile != null)
                return F3dFile.FullPath;
            if (OriginalF3dxFile != null)
                return OriginalF3dxFile.FullPath;
            return null;
        }

        public string ExtractionDirectoryPath => this.projectFiles.ExtractedFilesDir;

        /// <summary>
        /// GetDirectoryModified looks for the same "project.f3d" name when it dates an extraction
        /// directory.
        /// </summary>
        public string ExtractedF3dFilePath => Path.Combine(ExtractionDirectoryPath, "project.f3d");

        public string ExtractedImagesDirPath => Path.Combine(ExtractionDirectoryPath, "project_Images");

        /// <summary>
        /// Setting the lockers to null leaves ProjectName unchanged, because both setters only
        /// rename on non-null values.
        /// </summary>
        public void CleanUpFilesAndUnlock()
        {
            projectFiles.CleanExtractionDir(deleteBaseDirectory: true);
            F3dFile?.Dispose();
            F3dFile = null;

            OriginalF3dxFile?.Dispose();
            OriginalF3dxFile = null;
        }

        /// <summary>
        /// Save content into specified file folder structure
        /// </summary>
        public void SaveTo(FileLocker lockedFile)
        {
            if (lockedFile == null)
                throw new ArgumentNullException(nameof(lockedFile));

            projectFiles.SaveTo(lockedFile, null, null);
        }

        /// <summary>
        /// The directory is not created here; the constructor does that. Paths under the temp
        /// fallback are never pruned by DeleteAllExtractionDirs, which only scans "projects". The
        /// "N" GUID format gives 32 hex digits with no hyphens.
        /// </summary>
        public static string CreateNewExtractionDirPath(IRegistry registry)
        {
            var writeablePath = registry?.GetPrefered<IApplicationPaths>()?.WritableDir;
            var baseDir = !string.IsNullOrEmpty(writeablePath) ? Path.Combine(writeablePath, "projects") : Path.GetTempPath();

            var dirName = Guid.NewGuid().ToString("N");

            var dirPath = Path.Combine(baseDir, dirName);

            return dirPath;
        }

        /// <summary>
        /// This is best effort: any exception ends the sweep silently, and the directories not yet
        /// visited are kept.
        /// </summary>
        public static void DeleteAllExtractionDirs(IRegistry registry)
        {
            try
            {
                var writeablePath = registry?.GetPrefered<IApplicationPaths>()?.WritableDir;
                if (string.IsNullOrEmpty(writeablePath))
                    return;

                var projectsDir = new DirectoryInfo(Path.Combine(writeablePath, "projects"));
                if (!projectsDir.Exists)
                    return;

                var deleteThreshold = DateTime.UtcNow - TimeSpan.FromDays(14);
                var subDirs = projectsDir.GetDirectories("*", SearchOption.TopDirectoryOnly);
                foreach (var subDir in subDirs)
                {
                    var lastWriteTimeUtc = GetDirectoryModified(subDir);
                    // With a 14-day threshold, a directory whose project.f3d was last written 20
                    // days ago is deleted, and one written 3 days ago is kept.
                    if (lastWriteTimeUtc < deleteThreshold)
                        subDir.Delete(recursive: true);
                }
            }
            catch { }
        }

        private static DateTime GetDirectoryModified(DirectoryInfo dir)
        {
            // The file time is preferred because rewriting a file in place need not update its
            // directory's time. The directory time is used when no single project.f3d is present.
            var subFiles = dir.GetFiles("project.f3d", SearchOption.TopDirectoryOnly);
            if (subFiles.Length == 1)
                return subFiles[0].LastWriteTimeUtc;
            else
                return dir.LastWriteTimeUtc;
        }

        /// <summary>
        /// Assigning a file also renames the project, for example ".../Bridge.f3d" gives "Bridge".
        /// Whichever of the two file properties is assigned last decides the name.
        /// </summary>
        public FileLocker F3dFile
        {
            get { return _f3dFile; }
            set
            {
                _f3dFile = value;
                if (_f3dFile != null)
                    this.ProjectName = Path.GetFileNameWithoutExtension(_f3dFile.FullPath);
            }
        }

        public FileLocker OriginalF3dxFile
        {
            get { return _originalF3dxFile; }
            set
            {
                _originalF3dxFile = value;
                if (_originalF3dxFile != null)
                    this.ProjectName = Path.GetFileNameWithoutExtension(_originalF3dxFile.FullPath);
            }
        }

        public DateTime? CreationDate { get; set; }
        public DateTime? FirstSaveTime { get; private set; }
        public DateTime? LastSaveTime { get; private set; }
        public Version LastSaveAppVersion { get; private set; }

        /// <summary>
        /// The Interlocked calls give atomic, fenced access across threads. CompareExchange with
        /// two nulls reads the current value without changing it.
        /// </summary>
        public string ProjectId
        {
            get { return Interlocked.CompareExchange(ref _projectId, null, null); }
            private set { Interlocked.Exchange(ref _projectId, value); }
        }

        public bool HasProjectId => IsValidId(this.ProjectId);

        /// <summary>
        /// Sets the projet ID to the indicated new ID if this project has no
        /// valis ID yet.
        /// </summary>
        /// <param name="newId"></param>
        /// <returns>
        /// True if the projet ID was not valid, giving this ID to it.
        /// False if it already had a valid ID and this method made no changes.
        /// </returns>
        public bool TrySetProjectId(string newId)
        {
            // Only the first valid ID is kept; null or empty input is ignored.
            if (!this.HasProjectId && IsValidId(newId))
            {
                this.ProjectId = newId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This replaces an existing ID, but it cannot clear one, because null or empty input is
        /// ignored.
        /// </summary>
        public void OverwriteProjectId(string newId)
        {
            if (IsValidId(newId))
                this.ProjectId = newId;
        }

        public string CreatorId
        {
            get { return Interlocked.CompareExchange(ref _creatorId, null, null); }
            private set { Interlocked.Exchange(ref _creatorId, value); }
        }

        public bool HasCreatorId => IsValidId(this.CreatorId);

        public bool TrySetCreatorId(string newId)
        {
            if (!this.HasCreatorId && IsValidId(newId))
            {
                this.CreatorId = newId;
                return true;
            }

            return false;
        }

        private static bool IsValidId(string id)
        {
            // A whitespace-only string counts as valid.
            return !string.IsNullOrEmpty(id);
        }

        public string Notes
        {
            get { return Interlocked.CompareExchange(ref _notes, null, null); }
            set
            {
                // Exchange returns the previous value, so the change event fires only on an
                // ordinal difference: "a" to "A" fires, and the same text or null to null does
                // not.
                var oldValue = Interlocked.Exchange(ref _notes, value);
                if (!string.Equals(oldValue, value, StringComparison.Ordinal))
                    this.OnHardDataChanged();
            }
        }

        /// <summary>
        /// This will be set to the version of F3D at the time when the app starts.
        /// Set it on program start up so it will not change at run time.
        /// </summary>
        public static Version AppVersion { get; set; }

        /// <summary>
        /// Reading this has side effects: each read sets LastSaveAppVersion and LastSaveTime to the
        /// present, and sets FirstSaveTime on the first read only. AppVersion must be set before
        /// the first read, or calling ToString on it fails.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                var obj = new SettingObject();
                obj.AddValue(SettingNames.Version).Write(this.FormatVersion);

                // Optional entries are written only when they have a value, so reading them back
                // may find them missing.
                if (this.CreationDate != null)
                    obj.AddValue("CreationDate").Write(ProjectUtils.ToString(this.CreationDate.Value));

                this.LastSaveAppVersion = AppVersion;
                obj.AddValue("AppVersion").Write(this.LastSaveAppVersion.ToString());

                var now = DateTime.UtcNow;
                this.FirstSaveTime = this.FirstSaveTime ?? now;
                this.LastSaveTime = now;
                obj.AddValue("FirstSaveTime").Write(ProjectUtils.ToString(this.FirstSaveTime.Value));
                obj.AddValue("LastSaveTime").Write(ProjectUtils.ToString(this.LastSaveTime.Value));

                if (this.HasProjectId)
                    obj.AddValue("ProjectId").Write(this.ProjectId);

                if (this.HasCreatorId)
                    obj.AddValue("Cid").Write(this.CreatorId);

                // Notes that are only whitespace are not written, so they load back as null.
                if (!string.IsNullOrWhiteSpace(this.Notes))
                    obj.AddValue("Notes").Write(this.Notes);

                if (this.ProjectOptions.IsValid)
                    obj.Add(SettingNames.ProjectOptions, this.ProjectOptions.Value.SaveToSettings());


                return obj;
            }

            set
            {
                // A null state resets the save metadata and IDs but leaves CreationDate, Notes and
                // ProjectOptions as they are.
                if (value == null)
                {
                    this.LastSaveAppVersion = null;
                    this.FirstSaveTime = null;
                    this.LastSaveTime = null;
                    this.ProjectId = null;
                    this.CreatorId = null;
                    return;
                }

                // The cast throws when the node is not a SettingObject.
                var obj = (SettingObject)value;

                // A missing version reads as 0 and is raised to 3, so unversioned data is treated
                // as the oldest known format and goes through the v3 conversion.
                var formatVersion = 0;
                if (((ReadOnlyDictionaryBase<string, ISettingNode>)obj).TryGetValue(SettingNames.Version, out var versionSetting))
                    formatVersion = ((SettingValue)versionSetting).ReadInt32();
                if (formatVersion < 3)
                    formatVersion = 3;

                // Each step raises the version by one and only 3 to 4 changes data: a version 3
                // file is converted and then passes 4, 5 and so on through 10 to 11. Version 11
                // falls through unchanged.
                if (formatVersion == 3)
                {
                    this.ConvertFromV3ToV4(obj);
                    formatVersion = 4;
                }
                if (formatVersion == 4)
                    formatVersion = 5;
                if (formatVersion == 5)
                    formatVersion = 6;
                if (formatVersion == 6)
                    formatVersion = 7;
                if (formatVersion == 7)
                    formatVersion = 8;
                if (formatVersion == 8)
                    formatVersion = 9;
                if (formatVersion == 9)
                    formatVersion = 10;
                if (formatVersion == 10)
                    formatVersion = this.FormatVersion;

                // Only versions above 11 reach this check, for example 12 throws here.
                if (formatVersion > this.FormatVersion)
                    throw CallInfo.DecorateException(new FormatException($"Incompatible project format: {formatVersion}"));

                // A missing or unparsable value leaves LastSaveAppVersion null.
                if (Version.TryParse(TryGetStringValue(obj, "AppVersion"), out var lastSaveAppVersion))
                    this.LastSaveAppVersion = lastSaveAppVersion;
                else
                    this.LastSaveAppVersion = null;

                this.CreationDate = ProjectUtils.TryParseDateTime(TryGetStringValue(obj, "CreationDate"), out var creationDate)
                    ? creationDate : (DateTime?)null;

                this.FirstSaveTime = ProjectUtils.TryParseDateTime(TryGetStringValue(obj, "FirstSaveTime"), out var firstSaveDateTime)
                    ? firstSaveDateTime : (DateTime?)null;

                this.LastSaveTime = ProjectUtils.TryParseDateTime(TryGetStringValue(obj, "LastSaveTime"), out var lastSaveDateTime)
                    ? lastSaveDateTime : (DateTime?)null;

                // The private setters bypass TrySetProjectId and TrySetCreatorId, so a missing key
                // clears an ID that is already set.
                this.ProjectId = TryGetStringValue(obj, "ProjectId");
                this.CreatorId = TryGetStringValue(obj, "Cid");
                // This goes through the Notes setter, so loading can raise OnHardDataChanged when
                // the notes differ.
                this.Notes = TryGetStringValue(obj, "Notes");

                // When the data has no ProjectOptions entry, the advanced defaults from the
                // application settings are used.
                this.ProjectOptions.Value = LoadProjectOptions(obj, this.Type.Registry.GetPrefered<IApplicationSettings>());
            }
        }

        /// <summary>
        /// Returns null for a missing key and for a value that is not of string type, such as a
        /// number.
        /// </summary>
        private static string TryGetStringValue(SettingObject obj, string name)
        {
            if (obj.TryGetValue(name, out SettingValue val) && val.ValueType == SettingValueType.String)
                return val.ReadString();
            return null;
        }

        /// <summary>
        /// Edits the settings tree in place, starting from the parent of the given object. It finds
        /// the child named "DynamicProperties", renames its tree file and inserts two new state
        /// entries. Any exception is logged as a warning, and loading goes on with the data
        /// unconverted.
        /// </summary>
        private void ConvertFromV3ToV4(SettingObject o)
        {
            // Support for WebsiteSearch changing its structure from F3D v1.0.x to v1.1
            try
            {
                // Search for Dynamic Properties node
                var arrayOfObjects = (SettingArrayOfObjects)o.Parent.GetNodeAt((SettingPath)"Children/0/Children");
                o = null;
                for (int i = 0; i < arrayOfObjects.Count; i++)
                {
                    o = arrayOfObjects[i];
                    if (o.ContainsKey("Name") && o.GetValue("Name").ReadString() == "DynamicProperties")
                        break;
                }

                if (o == null)
                    return;

                o = (SettingObject)o.GetNodeAt((SettingPath)"Data/TreeProperties");
                if (o == null)
                    return;

                // Replace the language code even in files loadable by F3D v1.1
                var fileValue = o.GetValue("File");
                var file = fileValue.ReadString();
                // Only these two old names are mapped; any other file name is kept.
                switch (file)
                {
                    case "default.hun.xml":
                        file = "default.hu-HU.xml";
                        fileValue.Write(file);
                        break;
                    case "default.eng.xml":
                        file = "default.en-US.xml";
                        fileValue.Write(file);
                        break;
                }

                // Update new fields
                if (string.Equals(file, "default.en-US.xml", StringComparison.OrdinalIgnoreCase)
                 || string.Equals(file, "default.hu-HU.xml", StringComparison.OrdinalIgnoreCase))
                {
                    arrayOfObjects = o.GetArrayOfObjects("States");
                    // The second insert at index 4 counts positions after this insert has already
                    // shifted the later items.
                    o = arrayOfObjects.Insert(1);
                    var valueSetting = o.AddValue("Value");

                    // Use the creation time of the F3D file as initial value the create date and time input             
                    DateTime createDateTime = DateTime.Now;
                    if (this.F3dFile != null)
                    {
                        var projectInfo = new FileInfo(F3dFile.FullPath);
                        createDateTime = projectInfo.CreationTime;
                    }
                    valueSetting.Write(createDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

                    o = arrayOfObjects.Insert(4);
                    o.AddValue("Text").Write(string.Empty);
                }
            }
            catch (Exception ex)
            {
                FLog.Warn("Failed to convert project from format version 3 to 4:", ex);
            }
        }

        public DataInput<ProjectOptions> ProjectOptions { get; }


        /// <summary>
        /// Reads a portion of the project options only from a root object.
        /// The structure of the settings was old and complicated in some older version like v6.0.0 beta versions.
        /// This method only reads the portion performing specific conversions.
        /// </summary>
        /// <param name="fileRoot"></param>
        /// <returns>
        /// A <see cref="ProjectOptions"/> instance with a be converted, valid options load or null if fileRoot contained unexpected structured settings in its 'Data' portion.
        /// </returns>
        public static ProjectOptions LoadProjectOptionsOnlyFromFileRoot(SettingObject fileRoot, IApplicationSettings appSettings)
        {
            if (fileRoot == null)
                throw new ArgumentNullException(nameof(fileRoot));

            // Null means the root has no "Data" object; this differs from a Data object without
            // options, which gets defaults.
            if (!fileRoot.TryGetObject("Data", out var dataObj))
                return null;

            return LoadProjectOptions(dataObj, appSettings);
        }

        /// <summary>
        /// Reads project options settings struct from the Data object of the settings.
        /// If the Data object holds no project options, the advanced defaults of appSettings are used.
        /// </summary>
        /// <param name="dataObj"></param>
        /// <param name="appSettings"></param>
        /// <returns>A valid <see cref="ProjectOptions"/> instance</returns>
        internal static ProjectOptions LoadProjectOptions(SettingObject dataObj, IApplicationSettings appSettings)
        {
            if (dataObj == null)
                throw new ArgumentNullException(nameof(dataObj));
            if (appSettings == null)
                throw new ArgumentNullException(nameof(appSettings));

            // This method never returns null: it returns either the stored options or the advanced
            // defaults.
            if (dataObj.TryGetObject(SettingNames.ProjectOptions, out var settings))
                return F3DModel.ProjectOptions.LoadFrom(settings);
            else
                return F3DModel.ProjectOptions.LoadFromOptionsAdvancedDefaults(appSettings);
        }

        /// <summary>
        /// The getter and the setter share these names so that written keys and read keys match.
        /// </summary>
        private struct SettingNames
        {
            public const string Version = "Version";
            public const string ProjectOptions = "ProjectOptions";
        }
    }
}
