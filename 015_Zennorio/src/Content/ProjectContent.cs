/*
 * Holds one project's state: a working directory into which a locked project file is extracted,
 * identity and save-time metadata, and a project-options data input. ProjectContentType builds
 * instances through the two internal factories, which call the private constructor. Each instance
 * joins a static list when constructed and leaves it when its managed resources are disposed. The
 * SerializedState getter stamps save times and app version and emits them with ids and options.
 * Its setter raises older format numbers step by step, runs one tree conversion for format 3, then
 * restores the same fields. Static helpers choose and prune extraction directories and read
 * options straight from a parsed file root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.F3DModel;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;

namespace Zennorio.Content
{
    public class ProjectContent : Content
    {
        #region Constructor / Factory

        /// <summary>
        /// Checks the directory before anything touches the disk; a null or empty path throws
        /// ArgumentException. Assigning F3dFile also sets ProjectName from the file name, and only
        /// then are its contents extracted. A new project passes null and skips extraction.
        /// </summary>
        private ProjectContent(ProjectContentType type, string extractionDir, FileLocker projectFile)
            : base(type)
        {
            if (string.IsNullOrEmpty(extractionDir))
                throw new ArgumentException("Invalid extraction directory!");

            projectFiles = new ProjectFiles2(extractionDir, true);
            Directory.CreateDirectory(extractionDir);
            F3dFile = projectFile;
            if (F3dFile != null)
                projectFiles.ExtractFrom(F3dFile, false);

            // Options start as defaults read from the preferred application settings. The
            // validator marks a null value invalid, and the SerializedState getter checks that
            // before writing options. Registration in the static list comes last, after every
            // field is set.
            RegisterDataFlowProperty(ProjectOptions = new DataInput<ProjectOptions>(), true, true);
            ProjectOptions.Validator = parameters => parameters != null;
            ProjectOptions.Value = Zennorio.Model.ProjectOptions.LoadFromOptionsAdvancedDefaults(type.Registry.GetPrefered<IApplicationSettings>());
            RegisterInstance(this);
        }

        /// <summary>
        /// Factory for an empty project. No file is locked or extracted, so this code leaves
        /// ProjectName unset until a file is assigned.
        /// </summary>
        internal static ProjectContent CreateNew(ProjectContentType type, string extractionDir)
        {
            return new ProjectContent(type, extractionDir, null);
        }

        /// <summary>
        /// Factory for a project backed by an existing locked file, whose contents the constructor
        /// extracts into extractionDir.
        /// </summary>
        internal static ProjectContent CreateFromFile(ProjectContentType type, FileLocker projectFile, string extractionDir)
        {
            return new ProjectContent(type, extractionDir, projectFile);
        }

        #endregion

        #region DataLinks

        protected override void OnDataLinksConnected()
        {
            // nothing to do
        }

        #endregion

        #region InitializeAfterDataLinksConnected

        public void InitializeContentTreeAfterDataLinksConnected()
        {
            base.InitializeContentTreeAfterDataLinksConnected();

            // nothing to do
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Adds to the shared list under a lock on the list itself. UnregisterInstance takes the
        /// same lock, so concurrent construction and disposal do not interleave list changes. Null
        /// is ignored.
        /// </summary>
        private static void RegisterInstance(ProjectContent projectContent)
        {
            if (projectContent == null)
                return;

            lock (instances)
                instances.Add(projectContent);
        }

        private static void UnregisterInstance(ProjectContent projectContent)
        {
            if (projectContent == null)
                return;

            lock (instances)
                instances.Remove(projectContent);
        }

        /// <summary>
        /// Base disposal runs before the instance is removed from Instances.
        /// </summary>
        protected override void DisposeManadgedResources()
        {
            base.DisposeManadgedResources();

            UnregisterInstance(this);
        }

        #endregion

        #region Properties

        // version of the project format
        public int FormatVersion { get { return 11; } }
        public string ProjectName { get; set; }
        public bool IsSelected { get; set; }
        public DateTime? FirstSaveTime { get; private set; }
        public DateTime? LastSaveTime { get; private set; }
        public Version LastSaveAppVersion { get; private set; }

        public string ProjectId
        {
            // CompareExchange with null as both value and comparand returns the current reference
            // and never changes it, giving an atomic read that pairs with the Interlocked.Exchange
            // in the setter.
            get { return Interlocked.CompareExchange(ref _projectId, null, null); }
            private set { Interlocked.Exchange(ref _projectId, value); }
        }

        public bool HasProjectId
        {
            get { return IsValidId(ProjectId); }
        }

        /// <summary>
        /// Write-once. It succeeds only while no id is set and the new one is non-empty. Example:
        /// with ProjectId null, TrySetProjectId("a") returns true, and a later TrySetProjectId("b")
        /// returns false and keeps "a". Only the SerializedState setter can overwrite or clear the
        /// id.
        /// </summary>
        public bool TrySetProjectId(string newId)
        {
            if (HasProjectId || !IsValidId(newId))
                return false;

            ProjectId = newId;
            return true;
        }

        public string CreatorId
        {
            get { return Interlocked.CompareExchange(ref _creatorId, null, null); }
            private set { Interlocked.Exchange(ref _creatorId, value); }
        }

        public bool HasCreatorId
        {
            get { return IsValidId(CreatorId); }
        }

        /// <summary>
        /// Same write-once rule as TrySetProjectId, applied to CreatorId.
        /// </summary>
        public bool TrySetCreatorId(string newId)
        {
            if (HasCreatorId || !IsValidId(newId))
                return false;

            CreatorId = newId;
            return true;
        }

        /// <summary>
        /// Null and empty strings both count as a missing id.
        /// </summary>
        private static bool IsValidId(string id)
        {
            return !string.IsNullOrEmpty(id);
        }

        /// <summary>
        /// Shared by every project. The SerializedState getter records it as LastSaveAppVersion and
        /// calls ToString on it, so it has to be assigned before state is saved.
        /// </summary>
        public static Version AppVersion { get; set; }

        /// <summary>
        /// Reading this property acts as a save. It overwrites LastSaveAppVersion and LastSaveTime,
        /// and it sets FirstSaveTime only while that is still null.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                SettingObject ownState = new SettingObject();

                ownState.AddValue("Version").Write(FormatVersion);
                LastSaveAppVersion = AppVersion;
                ownState.AddValue("AppVersion").Write(LastSaveAppVersion.ToString());
                DateTime now = DateTime.UtcNow;
                // Keeps an existing first-save time. The first read stamps it with the same UTC
                // instant used for LastSaveTime.
                FirstSaveTime = FirstSaveTime.GetValueOrDefault(now);
                LastSaveTime = now;
                ownState.AddValue("FirstSaveTime").Write(ProjectUtils.ToString(FirstSaveTime.Value));
                ownState.AddValue("LastSaveTime").Write(ProjectUtils.ToString(LastSaveTime.Value));

                // Ids are written only when non-empty, so a project without them has no ProjectId
                // or Cid keys, and the setter reads them back as null.
                if (HasProjectId)
                {
                    ownState.AddValue("ProjectId").Write(ProjectId);
                }
                if (HasCreatorId)
                {
                    ownState.AddValue("Cid").Write(CreatorId);
                }

                // Options are left out when the input is invalid, which the constructor's
                // validator makes the case for a null value. Loading then falls back to defaults.
                if (ProjectOptions.IsValid)
                    ownState.Add(SettingNames.ProjectOptions, ProjectOptions.Value.SaveToSettings());

                return ownState;
            }
            set
            {
                // A null state resets metadata and ids but leaves ProjectOptions as they are.
                if (value == null)
                {
                    LastSaveAppVersion = null;
                    FirstSaveTime = null;
                    LastSaveTime = null;

                    ProjectId = null;
                    CreatorId = null;
                    return;
                }

                SettingObject ownState = (SettingObject)value;
                // A missing Version key leaves 0, which the next step raises to 3, so unversioned
                // state goes through the format 3 conversion.
                int version = 0;

                ISettingNode node;
                if (ownState.TryGetValue(SettingNames.Version, out node))
                    version = ((SettingValue)node).ReadInt32();

                if (version < 3)
                    version = 3;

                // Each step lifts the number by one; only the step from 3 to 4 changes data.
                // Example: stored 3 runs ConvertFromV3ToV4 and then passes 4, 5 … 10 to reach 11.
                // Stored 7 enters at the 7 step and also ends at 11.
                if (version == 3)
                {
                    this.ConvertFromV3ToV4(ownState);
                    version = 4;
                }

                if (version == 4)
                    version = 5;

                if (version == 5)
                    version = 6;

                if (version == 6)
                    version = 7;

                if (version == 7)
                    version = 8;

                if (version == 8)
                    version = 9;

                if (version == 9)
                    version = 10;

                if (version == 10)
                    version = FormatVersion;

                // A number above 11 is rejected with a decorated FormatException, before any field
                // below is assigned.
                if (version > FormatVersion)
                    throw Zennorio.ArborSonic3D.Utils.Info.CallInfo.DecorateException(new FormatException(string.Format("Incompatible project format: {0}", version)));

                if (version < FormatVersion)
                    throw CallInfo.DecorateException(new NotImplementedException());

                // Missing or unparseable values become null rather than failing the load, because
                // TryGetStringValue returns null for absent or non-string entries.
                Version appVersion;
                if (Version.TryParse(TryGetStringValue(ownState, "AppVersion"), out appVersion))
                    LastSaveAppVersion = appVersion;
                else
                    LastSaveAppVersion = null;

                FirstSaveTime = ProjectUtils.TryParseDateTime(TryGetStringValue(ownState, "FirstSaveTime"));
                LastSaveTime = ProjectUtils.TryParseDateTime(TryGetStringValue(ownState, "LastSaveTime"));

                ProjectId = TryGetStringValue(ownState, "ProjectId");
                CreatorId = TryGetStringValue(ownState, "Cid");

                // Options come from the same node, and an absent ProjectOptions object yields
                // application defaults. LoadProjectOptions throws ArgumentNullException if the
                // registry yields no preferred settings.
                ProjectOptions.Value = LoadProjectOptions(ownState, Type.Registry.GetPrefered<IApplicationSettings>());
            }
        }

        /// <summary>
        /// Returns the string only when the key exists and holds a string value. Other value types
        /// give null instead of being converted.
        /// </summary>
        private static string TryGetStringValue(SettingObject obj, string name)
        {
            SettingValue sv;
            if (obj.TryGetValue(name, out sv) && sv.ValueType == SettingValueType.String)
                return sv.ReadString();

            return null;
        }

        /// <summary>
        /// Upgrades format 3 data that sits outside this node. It goes to the parent and searches
        /// the first child's children for the DynamicProperties entry. It then renames legacy
        /// language file names to culture names and, for the two default files, inserts two entries
        /// into the States array. Any exception is logged as a warning and swallowed, so loading
        /// continues with the data as it then stands.
        /// </summary>
        private void ConvertFromV3ToV4(SettingObject o)
        {
            var registry = Type.Registry;

            try
            {
                // find Children/0/Children/DynamicProperties
                SettingArrayOfObjects treeProperties = (SettingArrayOfObjects)o.Parent.GetNodeAt("Children/0/Children");

                o = null;

                for (int i = 0; i < treeProperties.Count; i++)
                {
                    o = treeProperties[i];
                    if (o.ContainsKey("Name") && o.GetValue("Name").ReadString() == "DynamicProperties")
                        break;
                }

                if (o == null)
                    return; // ha nem találtuk meg, akkor nem olyan F3D projektet töltüttünk be, amiben lennének dinamikus propertyk (pl a teljesen "üres" projekt)

                // find Data/TreeProperties
                o = (SettingObject)o.GetNodeAt("Data/TreeProperties");

                if (o == null)
                    return;

                // The renamed name is written back into the same setting. Names already in culture
                // form pass through the switch unchanged.
                var fileFlowValue = o.GetValue("File");
                var fileName = fileFlowValue.ReadString();
                switch (fileName)
                {
                    case "default.hun.xml":
                        fileName = "default.hu-HU.xml";
                        fileFlowValue.Write(fileName);
                        break;
                    case "default.eng.xml":
                        fileName = "default.en-US.xml";
                        fileFlowValue.Write(fileName);
                        break;
                }

                // The comparison ignores case, so both the renamed names and names already stored
                // in culture form get the new entries.
                if (string.Equals(fileName, "default.en-US.xml", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(fileName, "default.hu-HU.xml", StringComparison.OrdinalIgnoreCase))
                {
                    treeProperties = o.GetArrayOfObjects("States");

                    // Inserting at 1 shifts the later entries, so index 4 below is counted after
                    // this insertion. The date is written as yyyy-MM-dd HH:mm:ss with the
                    // invariant culture.
                    o = treeProperties.Insert(1);
                    SettingValue date = o.AddValue("Value");
                    DateTime fileCreationTime = DateTime.Now;

                    // Uses the locked project file's creation time when a file is held; a new
                    // project falls back to the current local time.
                    if (F3dFile != null)
                    {
                        FileInfo fi = new FileInfo(F3dFile.FullPath);
                        fileCreationTime = fi.CreationTime;
                    }

                    date.Write(fileCreationTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

                    o = treeProperties.Insert(4);
                    o.AddValue("Text").Write(string.Empty);
                }
            }
            catch (Exception exc)
            {
                FLog.Warn("Failed to convert project from format version 3 to 4:", exc);
            }
        }

        /// <summary>
        /// Setting a non-null file also renames the project after it. For example, a path ending in
        /// tree01.f3d gives ProjectName tree01. Setting null leaves the name as it was.
        /// </summary>
        public FileLocker F3dFile
        {
            get
            {
                return _f3dFile;
            }
            set
            {
                _f3dFile = value;
                if (_f3dFile != null)
                    this.ProjectName = Path.GetFileNameWithoutExtension(_f3dFile.FullPath);
            }
        }

        /// <summary>
        /// Renames the project the same way as F3dFile, so whichever of the two is assigned last
        /// sets ProjectName.
        /// </summary>
        public FileLocker OriginalF3dxFile
        {
            get
            {
                return _originalF3dxFile;
            }
            set
            {
                _originalF3dxFile = value;
                if (_originalF3dxFile != null)
                    this.ProjectName = Path.GetFileNameWithoutExtension(_originalF3dxFile.FullPath);
            }
        }

        public DateTime? F3dxCreationDate { get; set; }

        /// <summary>
        /// Prefers the locked project file over the original F3dx file and returns null when
        /// neither is held.
        /// </summary>
        public string TryGetPhysicalFilePath()
        {
            if (F3dFile != null)
                return F3dFile.FullPath;

            if (OriginalF3dxFile != null)
                return OriginalF3dxFile.FullPath;

            return null;
        }

        public string ExtractionDirectoryPath { get { return this.projectFiles.ExtractedFilesDir; } }

        public string ExtractedF3dFilePath { get { return Path.Combine(this.ExtractionDirectoryPath, "project.f3d"); } }

        public string ExtractedImagesDirPath { get { return Path.Combine(this.ExtractionDirectoryPath, "project_Images"); } }

        /// <summary>
        /// Clears the extraction directory first, then disposes each file lock and drops its
        /// reference. Assigning null does not change ProjectName.
        /// </summary>
        public void CleanUpFilesAndUnlock()
        {
            this.projectFiles.CleanExtractionDir(true);

            if (this.F3dFile != null)
                this.F3dFile.Dispose();

            this.F3dFile = null;

            if (this.OriginalF3dxFile != null)
                this.OriginalF3dxFile.Dispose();

            this.OriginalF3dxFile = null;
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Writes the extracted project files into the given locked file. This method does not
        /// assign F3dFile.
        /// </summary>
        public void SaveTo(FileLocker lockedFile)
        {
            if (lockedFile == null)
                throw new ArgumentNullException("lockedFile");

            this.projectFiles.SaveTo(lockedFile, null, null);
        }

        /// <summary>
        /// Builds a path but does not create it. The folder name is a 32-digit hex GUID, placed
        /// under the writable directory's projects folder or under the system temp path when no
        /// writable directory is registered.
        /// </summary>
        public static string CreateNewExtractionDirPath(IRegistry registry)
        {
            var writableDir = registry?.GetPrefered<IApplicationPaths>()?.WritableDir;

            string cacheRoot;
            if (!string.IsNullOrEmpty(writableDir))
            {
                cacheRoot = Path.Combine(writableDir, "projects");
            }
            else
            {
                cacheRoot = Path.GetTempPath();
            }

            var dir = Path.Combine(cacheRoot, Guid.NewGuid().ToString("N"));
            return dir;
        }

        /// <summary>
        /// Deletes folders under the writable directory's projects folder whose age, taken from
        /// project.f3d or from the folder itself, passes 14 days in UTC. Folders under the temp
        /// path are not visited. Any exception ends the sweep silently, so folders after a failing
        /// one remain.
        /// </summary>
        public static void DeleteAllExtractionDirs(IRegistry registry)
        {
            try
            {
                var writableDir = registry?.GetPrefered<IApplicationPaths>()?.WritableDir;
                if (string.IsNullOrEmpty(writableDir))
                    return;

                var baseDir = new DirectoryInfo(Path.Combine(writableDir, "projects"));
                if (!baseDir.Exists)
                    return;

                var minTime = DateTime.UtcNow - TimeSpan.FromDays(14.0);
                foreach (var subDir in baseDir.GetDirectories("*", SearchOption.TopDirectoryOnly))
                {
                    var dirTime = GetDirectoryModified(subDir);
                    if (dirTime < minTime)
                    {
                        subDir.Delete(true);
                    }
                }
            }
            catch
            {
                // nothing
            }
        }

        /// <summary>
        /// Uses the extracted project file's write time when the file exists, because a folder's
        /// time need not change when a file inside it is rewritten. Otherwise it uses the folder's
        /// own write time.
        /// </summary>
        private static DateTime GetDirectoryModified(DirectoryInfo dir)
        {
            var files = dir.GetFiles("project.f3d", SearchOption.TopDirectoryOnly);
            if (files.Length == 1)
                return files[0].LastWriteTimeUtc;
            return dir.LastWriteTimeUtc;
        }
        #endregion

        private static readonly List<ProjectContent> instances = new List<ProjectContent>();
        /// <summary>
        /// A read-only wrapper over the same list, so it reflects every registration and removal.
        /// </summary>
        public static ReadOnlyCollection<ProjectContent> Instances { get; } = new ReadOnlyCollection<ProjectContent>(instances);

        private string _projectId;
        private string _creatorId;

        public DataInput<ProjectOptions> ProjectOptions { get; }

        /// <summary>
        /// Reads options from an already parsed file without building a project. It looks for the
        /// top-level Data object and returns null when that object is absent.
        /// </summary>
        public static ProjectOptions LoadProjectOptionsOnlyFromFileRoot(SettingObject fileRoot, IApplicationSettings appSettings)
        {
            if (fileRoot == null)
                throw new ArgumentNullException("fileRoot");

            SettingObject dataObj;
            if (!fileRoot.TryGetObject("Data", out dataObj))
                return null;

            // this internal method is the same method that is used when the full project file is loaded, but
            // this way we only need the parsed file root node and no instance should be created which would
            // complicate the logic a lot
            return LoadProjectOptions(dataObj, appSettings);
        }

        /// <summary>
        /// Both arguments are required. When no ProjectOptions object is present, options come from
        /// the application defaults rather than null.
        /// </summary>
        private static ProjectOptions LoadProjectOptions(SettingObject dataObj, IApplicationSettings appSettings)
        {
            if (dataObj == null)
                throw new ArgumentNullException("dataObj");

            if (appSettings == null)
                throw new ArgumentNullException("appSettings");

            SettingObject s;
            if (dataObj.TryGetObject(SettingNames.ProjectOptions, out s))
                return Zennorio.Model.ProjectOptions.LoadFrom(s);

            return Zennorio.Model.ProjectOptions.LoadFromOptionsAdvancedDefaults(appSettings);
        }

        #region Settings

        /// <summary>
        /// Keys shared by the SerializedState getter and setter.
        /// </summary>
        private struct SettingNames
        {
            public const string Version = "Version";
            public const string ProjectOptions = "ProjectOptions";
        }

        #endregion
        private readonly Zennorio.ArborSonic3D.Utils.IO.ProjectFiles2 projectFiles;
        private FileLocker _f3dFile;
        private FileLocker _originalF3dxFile;
        public readonly object saveProjectContentLock = new object();
    }
}
