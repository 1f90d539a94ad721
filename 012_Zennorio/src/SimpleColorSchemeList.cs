/*
 * Keeps color schemes in insertion order, with a parallel list of their names, and exposes both
 * through read-only views. A scheme can be added directly, loaded from one XML settings file read
 * as Unicode, or loaded from every matching file in a directory. Every path ends in the object
 * overload, which checks the scheme and its name and raises ListChanged after each single
 * addition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zennorio
{
    public class SimpleColorSchemeList : OldCommon.Module.ServiceBase, View.IColorSchemeList
    {
        List<string> names;
        List<View.ColorScheme> schemes;
        public SimpleColorSchemeList()
        {
            this.names = new List<string>();
            // The read-only wrapper shares the live list, so later additions show through Names
            // and Schemes without reassigning them.
            this.Names = this.names.AsReadOnly();
            this.schemes = new List<View.ColorScheme>();
            this.Schemes = this.schemes.AsReadOnly();
        }

        public void AddColorScheme(View.ColorScheme scheme)
        {
            ArborSonic3D.Utils.Validation.Ensure.IsNotNull(scheme, nameof(scheme));
            // Both checks run before either list changes, and the two lists grow together, so
            // index i names the same scheme in both.
            ArborSonic3D.Utils.Validation.Ensure.IsFalse(this.names.Contains(scheme.Name), "this.names.Contains(scheme.Name)");

            this.names.Add(scheme.Name);
            this.schemes.Add(scheme);

            this.OnListChanged();
        }

        public event EventHandler ListChanged;
        private void OnListChanged()
        {
            if (this.ListChanged != null)
                this.ListChanged(this, EventArgs.Empty);
        }
        public IList<string> Names { get; private set; }
        public IList<View.ColorScheme> Schemes { get; private set; }
        public void AddColorScheme(string file_name)
        {
            ArborSonic3D.Utils.IO.Settings.XmlSettingFile xsf = new ArborSonic3D.Utils.IO.Settings.XmlSettingFile(file_name, System.Text.Encoding.Unicode);
            View.ColorScheme scheme = new View.ColorScheme();
            scheme.SerializedState = xsf.Root;
            this.AddColorScheme(scheme);
        }
        public void AddColorSchemesFormDir(string path, string file_pattern)
        {
            // Files are added in the order Directory.GetFiles returns them, one AddColorScheme
            // call and one ListChanged event per file.
            string[] files = Directory.GetFiles(path, file_pattern);
            foreach (string f in files)
            {
                this.AddColorScheme(f);
            }
        }


    }
}
