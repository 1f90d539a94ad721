/*
 * Binds user-interface objects to translation keys so their text can be refreshed from a
 * translator. A Catalog groups entries under its name and indexes them by key. Whenever an entry
 * is added or UpdateAll runs, it asks its owner Translator for the key and passes the result to
 * the entry's Update. Each entry type writes the text to one target (a control, column header,
 * menu item, dialog title, tooltip, string property or event-raising holder) and leaves the target
 * unchanged when the key was not found. Targets are held by weak references, so registering them
 * does not keep them alive, and EntryGroup removes the entries it added together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.OldCommon.Translation
{
    class Catalog : ICatalog
    {
        private Translator owner;
        private string[] allKeys;
        /// <summary>
        /// Key-to-entries index used by Add and Remove; ent_list keeps insertion order and ent_coll
        /// is its read-only view handed out as Entries.
        /// </summary>
        private readonly Dictionary<string, List<IEntry>> entries;
        private readonly List<IEntry> ent_list;
        private readonly IList<IEntry> ent_coll;

        internal Catalog(Translator owner, string name)
        {
            this.owner = owner;
            Name = name;
            this.entries = new Dictionary<string, List<IEntry>>();
            this.ent_list = new List<IEntry>();
            this.ent_coll = ent_list.AsReadOnly();
        }

        public string Name { get; private set; }

        public string[] AllKeys
        {
            get
            {
                // CompareExchange with null on both sides is an atomic read of the cached array.
                var keys = System.Threading.Interlocked.CompareExchange(ref allKeys, null, null);
                if (keys == null)
                {
                    // Keys are taken from the current CSV translations whose category matches this
                    // catalog's name, using the translations' category comparer.
                    var system_keys = CsvTranslations.CurrentTranslations.Keys;
                    var catalog_keys = system_keys.Where(pair => CsvTranslations.CatKeyComparer.Equals(pair.Category, Name)).Select(pair => pair.Key);
                    keys = catalog_keys.ToArray();
                    // Publishes the array only if no other thread has done so yet; otherwise that
                    // thread's array is returned, so all callers share one instance. Clear does
                    // not reset this cache.
                    keys = System.Threading.Interlocked.CompareExchange(ref allKeys, keys, null) ?? keys;
                }
                return keys;
            }
        }

        public string GetText(string key)
        {
            string text;
            owner.Lookup(Name, key, out text);
            return text;
        }

        /// <summary>
        /// Asks the owner for the key in the given language with setFallback true;
        /// GetTextWithoutFallback differs only in passing false.
        /// </summary>
        public string GetTextWithFallback(string key, System.Globalization.CultureInfo language)
        {
            string text;
            owner.Lookup(Name, language, setFallback: true, key: key, text: out text);
            return text;
        }

        public string GetTextWithoutFallback(string key, System.Globalization.CultureInfo language)
        {
            string text;
            owner.Lookup(Name, language, setFallback: false, key: key, text: out text);
            return text;
        }

        public Result GetText(string key, out string text)
        {
            return owner.Lookup(Name, key, out text);
        }

        public Result GetText(string key, System.Globalization.CultureInfo language, out string text)
        {
            return owner.Lookup(Name, language, setFallback: true, key: key, text: out text);
        }

        public ICollection<IEntry> Entries
        {
            get { return this.ent_coll; }
        }

        /// <summary>
        /// Only the catalog's own lists are emptied; the targets keep whatever text they last
        /// received.
        /// </summary>
        public void Clear()
        {
            this.entries.Clear();
            this.ent_list.Clear();
        }

        public void Add(IEntry entry)
        {
            Ensure.IsNotNull(entry, "entry");
            List<IEntry> list;
            // Entries are grouped by Key, so several targets can share one translation.
            if (!this.entries.TryGetValue(entry.Key, out list))
            {
                list = new List<IEntry>();
                this.entries.Add(entry.Key, list);
            }
            // An entry already present under its key, compared by Equals, is ignored; a new one is
            // updated at once so its target shows the current text without waiting for UpdateAll.
            if (!list.Contains(entry))
            {
                list.Add(entry);
                this.ent_list.Add(entry);
                UpdateEntry(entry);
            }
        }

        public void Remove(IEntry entry)
        {
            Ensure.IsNotNull(entry, "entry");
            // The flat list decides whether the entry was registered; only then is it taken out of
            // its key's list, which Add created under the same Key.
            if (this.ent_list.Remove(entry))
            {
                this.entries[entry.Key].Remove(entry);
            }
        }

        public void UpdateAll()
        {
            foreach (var ent in this.Entries)
            {
                UpdateEntry(ent);
            }
        }

        /// <summary>
        /// Uses the Lookup overload without a language, the same one GetText(key) uses.
        /// </summary>
        private void UpdateEntry(IEntry entry)
        {
            string text;
            Result res = owner.Lookup(Name, entry.Key, out text);
            entry.Update(res, text);
        }
    }

    public class DataGridViewColumnEntry : IEntry
    {
        /// <summary>
        /// The weak reference lets the column be collected once nothing else holds it; Update then
        /// does nothing.
        /// </summary>
        private WeakReference control_ref;

        public DataGridViewColumnEntry(DataGridViewColumn column, string key)
        {
            Ensure.IsNotNull(column, "column");
            control_ref = new WeakReference(column);
            Key = key;
        }

        public DataGridViewColumnEntry(DataGridViewColumn column)
            : this(column, column.Name)
        {
        }

        public DataGridViewColumn ColumnHeader
        {
            get { return this.control_ref.Target as DataGridViewColumn; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            // A NotFound result keeps the column's existing header text.
            if (this.control_ref.IsAlive && type != Result.NotFound)
            {
                ((DataGridViewColumn)this.control_ref.Target).HeaderText = text;
            }
        }
    }

    public class DialogTitleEntry : IEntry
    {
        private WeakReference item_ref;

        /// <summary>
        /// No overload derives the key from the dialog, so a key must always be given.
        /// </summary>
        public DialogTitleEntry(FileDialog item, string key)
        {
            Ensure.IsNotNull(item, "item");
            item_ref = new WeakReference(item);
            Key = key;
        }

        public FileDialog Dialog
        {
            get { return this.item_ref.Target as FileDialog; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (this.item_ref.IsAlive && type != Result.NotFound)
            {
                this.Dialog.Title = text;
            }
        }
    }

    public class ListViewColumnHeaderEntry : IEntry
    {
        private WeakReference control_ref;

        public ListViewColumnHeaderEntry(ColumnHeader column_header, string key)
        {
            Ensure.IsNotNull(column_header, "column_header");
            control_ref = new WeakReference(column_header);
            Key = key;
        }

        /// <summary>
        /// The default key is the header's Name, as with the other single-argument constructors.
        /// </summary>
        public ListViewColumnHeaderEntry(ColumnHeader column_header)
            : this(column_header, column_header.Name)
        {
        }

        public ColumnHeader ColumnHeader
        {
            get { return this.control_ref.Target as ColumnHeader; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (this.control_ref.IsAlive && type != Result.NotFound)
            {
                ((ColumnHeader)this.control_ref.Target).Text = text;
            }
        }
    }

    public class ControlEntry : IEntry
    {
        private WeakReference control_ref;

        public ControlEntry(Control control, string key)
        {
            Ensure.IsNotNull(control, "control");
            control_ref = new WeakReference(control);
            Key = key;
        }

        public ControlEntry(Control control)
            : this(control, control.Name)
        {
        }

        public Control Control
        {
            get { return this.control_ref.Target as Control; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (this.control_ref.IsAlive && type != Result.NotFound)
            {
                ((Control)this.control_ref.Target).Text = text;
            }
        }
    }

    /// <summary>
    /// Records the entries it registers in one catalog so they can be removed together, for example
    /// when the owning form closes; Entries is a read-only view of that record.
    /// </summary>
    public class EntryGroup
    {
        private List<IEntry> entries;

        public EntryGroup(ICatalog catalog)
        {
            Ensure.IsNotNull(catalog, "catalog");
            this.Catalog = catalog;
            this.entries = new List<IEntry>();
            this.Entries = this.entries.AsReadOnly();
        }

        public ICatalog Catalog { get; private set; }

        public IList<IEntry> Entries { get; private set; }

        public void Add(IEntry entry)
        {
            Ensure.IsNotNull(entry, "entry");
            this.entries.Add(entry);
            this.Catalog.Add(entry);
        }

        public void Add(IEnumerable<IEntry> entries)
        {
            foreach (var ent in entries)
            {
                this.Add(ent);
            }
        }

        public void Remove(IEntry entry)
        {
            if (this.entries.Remove(entry))
            {
                this.Catalog.Remove(entry);
            }
        }

        /// <summary>
        /// Iterating the group's own list while removing from the catalog works because
        /// Catalog.Remove changes only the catalog's lists; the local list is cleared afterwards.
        /// </summary>
        public void Clear()
        {
            foreach (IEntry ent in this.entries)
            {
                this.Catalog.Remove(ent);
            }

            this.entries.Clear();
        }
    }

    /// <summary>
    /// Holds translated text for code that is not a control; listeners read Text after TextChanged.
    /// </summary>
    public class NotifierEntry : IEntry
    {
        public NotifierEntry(string key)
        {
            Key = key;
        }

        /// <summary>
        /// default_text is what Text shows until a lookup finds the key.
        /// </summary>
        public NotifierEntry(string key, string default_text)
        {
            Key = key;
            Text = default_text;
        }

        public string Text { get; private set; }

        public event EventHandler TextChanged;

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (type != Result.NotFound)
            {
                this.Text = text;

                // Copying the delegate first means a handler removed on another thread between the
                // check and the call cannot cause a null invocation.
                EventHandler ev = this.TextChanged;

                if (ev != null)
                    ev(this, EventArgs.Empty);
            }
        }
    }

    public class PropertyEntry : IEntry
    {
        private WeakReference obj_ref;
        private PropertyInfo prop_info;

        public PropertyEntry(object obj, string key, string property)
        {
            Ensure.IsNotNull(obj, "obj");
            Ensure.IsNotNullOrEmptyOrLengthy(key, "key");
            Ensure.IsNotNullOrEmptyOrLengthy(property, "property");
            // GetProperty(name, typeof(string)) finds only a public property of that name
            // returning string; a missing or read-only one fails the checks that follow.
            var prop = obj.GetType().GetProperty(property, typeof(string));
            Ensure.IsNotNull(prop, "prop");
            Ensure.IsTrue(prop.CanWrite, "prop.CanWrite");
            this.obj_ref = new WeakReference(obj);
            this.prop_info = prop;
            Key = key;
        }

        public object Object
        {
            get { return this.obj_ref.Target; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (this.obj_ref.IsAlive && type != Result.NotFound)
            {
                // The trailing null is the index argument for a non-indexed property.
                this.prop_info.SetValue(this.Object, text, null);
            }
        }
    }

    public class ToolStripItemEntry : IEntry
    {
        private WeakReference item_ref;

        public ToolStripItemEntry(ToolStripItem item, string key)
        {
            Ensure.IsNotNull(item, "control");
            this.item_ref = new WeakReference(item);
            Key = key;
        }

        public ToolStripItemEntry(ToolStripItem item)
            : this(item, item.Name)
        {
        }

        public ToolStripItem ToolStripItem
        {
            get { return this.item_ref.Target as ToolStripItem; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            if (this.item_ref.IsAlive && type != Result.NotFound)
            {
                ((ToolStripItem)this.item_ref.Target).Text = text;
            }
        }
    }

    public class ToolTipEntry : IEntry
    {
        private readonly WeakReference<System.Windows.Forms.ToolTip> toolTipRef;
        private readonly WeakReference<System.Windows.Forms.Control> controlRef;

        /// <summary>
        /// Both the tooltip component and the control are held weakly; the text is applied only if
        /// both are still alive.
        /// </summary>
        public ToolTipEntry(System.Windows.Forms.ToolTip toolTip, Control control, string key)
        {
            if (toolTip == null)
            {
                throw new ArgumentNullException("toolTip");
            }

            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            this.toolTipRef = new WeakReference<System.Windows.Forms.ToolTip>(toolTip);
            this.controlRef = new WeakReference<System.Windows.Forms.Control>(control);
            Key = key;
        }

        /// <summary>
        /// The default key appends "_ToolTip" to the control's Name, so a control named btnSave
        /// uses btnSave_ToolTip.
        /// </summary>
        public ToolTipEntry(System.Windows.Forms.ToolTip toolTip, System.Windows.Forms.Control control)
            : this(toolTip, control, control.Name + "_ToolTip")
        {
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            System.Windows.Forms.ToolTip control;
            System.Windows.Forms.Control item;

            // TryGetTarget yields strong references, so neither object can be collected between
            // the check and SetToolTip.
            if ((type != Result.NotFound)
                &&
                this.toolTipRef.TryGetTarget(out control)
                &&
                this.controlRef.TryGetTarget(out item)
                )
                control.SetToolTip(item, text);
        }
    }

    public class ToolStripItemToolTipEntry : IEntry
    {
        private WeakReference control_ref;

        public ToolStripItemToolTipEntry(System.Windows.Forms.ToolStripItem item, string key)
        {
            Ensure.IsNotNull(item, "item");
            Key = key;
            this.control_ref = new WeakReference(item);
        }

        /// <summary>
        /// Defaults the key as ToolTipEntry does, so an item named mnuOpen uses mnuOpen_ToolTip.
        /// </summary>
        public ToolStripItemToolTipEntry(System.Windows.Forms.ToolStripItem item)
            : this(item, item.Name + "_ToolTip")
        {
        }

        public ToolStripItem Control
        {
            get { return this.control_ref.Target as ToolStripItem; }
        }

        public string Key { get; private set; }

        public void Update(Result type, string text)
        {
            // Writes ToolTipText, so a ToolStripItemEntry on the same item can translate its Text
            // separately.
            if (this.control_ref.IsAlive && type != Result.NotFound)
            {
                ((System.Windows.Forms.ToolStripItem)this.control_ref.Target).ToolTipText = text;
            }
        }
    }
}
