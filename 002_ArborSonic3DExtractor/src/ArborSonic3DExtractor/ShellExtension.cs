/*
 * Registers Explorer context-menu verbs under HKEY_CLASSES_ROOT. First it points a file
 * extension's default value at a ProgID. Then it optionally sets the ProgID's text and its Shell
 * default verb. Finally it writes one verb key per command, each holding a "command" subkey.
 * Remove deletes a single verb subtree. Each step opens its keys through OpenOrCreateFolder, which
 * creates missing keys. Each step disposes its keys with using blocks. Values that already exist
 * are overwritten.
 */
using System;
using Microsoft.Win32;

namespace ArborSonic3DExtractor
{
    /// <summary>
    /// Shell extension manager. Used to add or remove context menus from the Windows Explorer
    /// shell.
    /// </summary>
    static class ShellExtension
    {
        /// <summary>
        /// Describes one verb. Verb names the subkey, DisplayString becomes the menu text,
        /// CommandString is written to the command key, and Icon is optional.
        /// </summary>
        public readonly struct Command
        {
            public Command(string verb, string displayString, string command, string icon)
            {
                Verb = verb;
                DisplayString = displayString;
                CommandString = command;
                Icon = icon;
            }

            /// <summary>
            /// With no display string, EnsureVerb leaves the verb key's default value unwritten.
            /// </summary>
            public Command(string verb, string command, string icon = null)
                : this(verb, null /*displayString*/, command, icon)
            {
            }

            public string Verb { get; }
            public string DisplayString { get; }
            public string CommandString { get; }
            public string Icon { get; }
        }

        public static void Add(string fileExtension, string progID, params Command[] commands)
        {
            Add(fileExtension, progID, null, null, commands);
        }

        /// <summary>
        /// Runs in this order: extension mapping, then ProgID, then verbs. A null or empty progText
        /// or defaultVerb is skipped. With no commands, only the mapping and ProgID keys are
        /// written.
        /// </summary>
        public static void Add(string fileExtension, string progID, string progText, string defaultVerb, params Command[] commands)
        {
            EnsureFileType(fileExtension, progID);

            EnsureProgID(progID, progText, defaultVerb);

            foreach (var cmd in commands)
                EnsureVerb(progID, cmd);
        }

        /// <summary>
        /// The ProgID and Shell keys are created if absent before the delete. Passing false means a
        /// missing verb does not throw.
        /// </summary>
        public static void Remove(string progID, string verb)
        {
            using (var root = Registry.ClassesRoot)
            {
                using (var shellFolder = OpenOrCreateFolder(root, progID))
                using (var shell = OpenOrCreateFolder(shellFolder, "Shell"))
                {
                    shell.DeleteSubKeyTree(verb, false);
                }
            }
        }

        private static void EnsureFileType(string fileExtension, string progID)
        {
            using (var root = Registry.ClassesRoot)
            using (var typeKey = OpenOrCreateFolder(root, fileExtension))
            {
                // A null value name addresses the key's default value, so the extension's default
                // value becomes the ProgID.
                AddOrSetValue(typeKey, null, progID);
            }
        }

        private static void EnsureProgID(string progID, string progText, string defaultVerb)
        {
            using (var root = Registry.ClassesRoot)
            using (var shellFolder = OpenOrCreateFolder(root, progID))
            {
                if (!string.IsNullOrEmpty(progText))
                    AddOrSetValue(shellFolder, null, progText);

                using (var shell = OpenOrCreateFolder(shellFolder, "Shell"))
                {
                    if (!string.IsNullOrEmpty(defaultVerb))
                        AddOrSetValue(shell, null, defaultVerb);
                }
            }
        }

        private static void EnsureVerb(string progID, Command cmd)
        {
            using (var root = Registry.ClassesRoot)
            using (var shellFolder = OpenOrCreateFolder(root, progID))
            using (var shell = OpenOrCreateFolder(shellFolder, "Shell"))
            using (var verb = OpenOrCreateFolder(shell, cmd.Verb))
            {
                if (!string.IsNullOrEmpty(cmd.DisplayString))
                    AddOrSetValue(verb, null, cmd.DisplayString);

                if (!string.IsNullOrEmpty(cmd.Icon))
                    AddOrSetValue(verb, "Icon", cmd.Icon);

                using (var command = OpenOrCreateFolder(verb, "command"))
                {
                    // Written even when CommandString is null or empty, unlike the optional values
                    // above.
                    AddOrSetValue(command, null, cmd.CommandString);
                }
            }
        }

        /// <summary>
        /// Opens the subkey for writing; if it is absent, creates it and opens it again. The caller
        /// owns the returned key and disposes it.
        /// </summary>
        private static RegistryKey OpenOrCreateFolder(RegistryKey parent, string folderName)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            var ret = parent.OpenSubKey(folderName, writable: true);
            if (ret == null)
            {
                parent.CreateSubKey(folderName);
                ret = parent.OpenSubKey(folderName, writable: true);
            }

            return ret;
        }

        private static bool HasValue(RegistryKey parent, string valueName)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            return parent.GetValue(valueName) != null;
        }

        private static void AddOrSetValue(RegistryKey parent, string valueName, string value)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            // Always stores a REG_SZ string, replacing any existing value of the same name
            // whatever its kind.
            parent.SetValue(valueName, value, RegistryValueKind.String);
        }
    }
}
