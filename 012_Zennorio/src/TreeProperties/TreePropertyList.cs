/*
 * Keeps an ordered list of tree properties and relays each item's StateChanged and GotFocus as
 * list-level events carrying the item's current index. Add, Insert, Setter, Remove, RemoveAt and
 * Clear each attach or detach the two item handlers, so only items held in the list raise list
 * events. LoadTemplatesFrom rebuilds the list from serialized nodes, creating a concrete property
 * for each stored type, and SaveTemplateTo writes the items back in order. CopyValuesFrom and
 * LoadStatesFrom push states into the existing items by position without changing the set of
 * items. The translator given at construction is passed to every property created while loading.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public class TreePropertyList : ListBase<ITreeProperty>, IDisposable
    {
        #region Construction

        public TreePropertyList(ITranslator translator)
        {
            Ensure.IsNotNull(translator, "translator");
            this.properties = new ZennorioList<ITreeProperty>();
            this.translator = translator;
        }
        #endregion

        #region Iteration

        public override System.Collections.Generic.IEnumerator<ITreeProperty> GetEnumerator()
        {
            return this.properties.GetEnumerator();
        }

        public override int Count
        {
            get { return this.properties.Count; }
        }

        public override bool Contains(ITreeProperty item)
        {
            return properties.Contains(item);
        }

        public override int IndexOf(ITreeProperty item)
        {
            return this.properties.IndexOf(item);
        }

        protected override ITreeProperty Getter(int iIndex)
        {
            return this.properties[iIndex];
        }

        /// <summary>
        /// The old item is unhooked before the new one is hooked and stored, so the replaced item
        /// stops raising list events.
        /// </summary>
        protected override void Setter(int iIndex, ITreeProperty value)
        {
            // A new delegate for the same target and method compares equal, so -= removes the
            // handler that was added earlier.
            this.properties[iIndex].StateChanged -= new EventHandler(OnItem_StateChanged);
            this.properties[iIndex].GotFocus -= new EventHandler(OnItem_GotFocus);
            value.StateChanged += new EventHandler(OnItem_StateChanged);
            value.GotFocus += new EventHandler(OnItem_GotFocus);
            this.properties[iIndex] = value;
        }

        /// <summary>
        /// Handlers are attached before the item is stored, and the same happens in Add.
        /// </summary>
        public override void Insert(int index, ITreeProperty item)
        {
            item.StateChanged += new EventHandler(OnItem_StateChanged);
            item.GotFocus += new EventHandler(OnItem_GotFocus);
            this.properties.Insert(index, item);
        }

        public override void RemoveAt(int iIndex)
        {
            this.properties[iIndex].StateChanged -= new EventHandler(OnItem_StateChanged);
            this.properties[iIndex].GotFocus -= new EventHandler(OnItem_GotFocus);
            this.properties.RemoveAt(iIndex);
        }
        #endregion

        #region General Tasks

        public override void Add(ITreeProperty item)
        {
            item.StateChanged += new EventHandler(OnItem_StateChanged);
            item.GotFocus += new EventHandler(OnItem_GotFocus);
            this.properties.Add(item);
        }

        public override bool Remove(ITreeProperty item)
        {
            item.StateChanged -= new EventHandler(OnItem_StateChanged);
            item.GotFocus -= new EventHandler(OnItem_GotFocus);
            return this.properties.Remove(item);
        }

        /// <summary>
        /// Items are unhooked but not disposed; Dispose handles disposal.
        /// </summary>
        public override void Clear()
        {
            foreach (ITreeProperty property in this.properties)
            {
                property.StateChanged -= new EventHandler(OnItem_StateChanged);
                property.GotFocus -= new EventHandler(OnItem_GotFocus);
            }
            this.properties.Clear();
        }
        #endregion

        #region Loading

        /// <summary>
        /// The file's root is cast to SettingArrayOfObjects, so a file with a different root shape
        /// fails here.
        /// </summary>
        public void LoadTemplatesFrom(string sFilePath, bool bInEditor)
        {
            using (XmlSettingFile file = new XmlSettingFile(sFilePath))
            {
                this.LoadTemplatesFrom((SettingArrayOfObjects)file.Root, bInEditor);
            }
        }

        /// <summary>
        /// Clear runs first, so previous items are detached but not disposed. Each node's Type
        /// string is parsed by name, and an enum value without a case throws
        /// NotImplementedException. If a node fails midway, the list keeps the items loaded before
        /// it.
        /// </summary>
        public void LoadTemplatesFrom(SettingArrayOfObjects array, bool bInEditor)
        {
            Ensure.IsNotNull(array, "array");

            this.Clear();
            foreach (SettingObject node in array)
            {
                TreePropertyType type = EnumHelper<TreePropertyType>.Parse(node.GetValue(c_sType).ReadString());
                ITreeProperty property = null;
                switch (type)
                {
                    case TreePropertyType.TextBox: property = new TextBoxProperty(translator, bInEditor); break;
                    case TreePropertyType.EditableComboBox: property = new EditableComboBoxProperty(translator, bInEditor); break;
                    case TreePropertyType.ReadOnlyComboBox: property = new ReadOnlyComboBoxProperty(translator, bInEditor); break;
                    case TreePropertyType.CheckBox: property = new CheckBoxProperty(translator, bInEditor); break;
                    case TreePropertyType.Separator: property = new SeparatorProperty(translator, bInEditor); break;
                    case TreePropertyType.NumericUpDown: property = new NumericUpDownProperty(translator, bInEditor); break;
                    case TreePropertyType.MultiSelectComboBox: property = new MultiSelectComboBoxProperty(translator, bInEditor); break;
                    case TreePropertyType.DateTimePicker: property = new DateTimeProperty(translator, bInEditor); break;
                    default:
                        throw CallInfo.DecorateException(new NotImplementedException());
                }
                // The state is loaded before Add attaches the handlers, so state changes raised
                // during loading are not relayed.
                property.SerializedState = node;
                this.Add(property);
            }
        }

        /// <summary>
        /// Matching is positional and limited to the shorter of the two. For example, with 5 stored
        /// nodes and 3 items, only indexes 0–2 are considered. An item whose stored type differs,
        /// or whose node has no State, keeps its current values.
        /// </summary>
        public void CopyValuesFrom(SettingArrayOfObjects array)
        {
            Ensure.IsNotNull(array, "array");

            int iCount = Math.Min(array.Count, this.Count);
            for (int i = 0; i < iCount; i++)
            {
                SettingObject elem = array[i];
                TreePropertyType type = EnumHelper<TreePropertyType>.Parse(elem.GetValue(c_sType).ReadString());
                ITreeProperty property = this[i];
                if (property.Type == type && elem.ContainsKey(c_sState))
                {
                    property.State = elem.GetObject(c_sState);
                }
            }
        }

        /// <summary>
        /// Round-trips the other list through an array, so its states are applied by position with
        /// the same type check.
        /// </summary>
        public void CopyValuesFrom(TreePropertyList list)
        {
            Ensure.IsNotNull(list, "list");
            SettingArrayOfObjects array = new SettingArrayOfObjects();
            list.SaveTemplateTo(array);
            this.CopyValuesFrom(array);
        }
        #endregion

        #region Saving

        /// <summary>
        /// The array is handed to XmlSettingFile first and filled afterwards. WriteFile is then
        /// called inside the using block.
        /// </summary>
        public void SaveTemplateTo(string sFilePath)
        {
            SettingArrayOfObjects array = new SettingArrayOfObjects();
            using (XmlSettingFile file = new XmlSettingFile(array, sFilePath))
            {
                this.SaveTemplateTo(array);
                file.WriteFile();
            }
        }

        /// <summary>
        /// The array is cleared, and each property is saved at the next index, so the order in the
        /// file matches the list order.
        /// </summary>
        public void SaveTemplateTo(SettingArrayOfObjects array)
        {
            Ensure.IsNotNull(array, "array");
            array.Clear();
            foreach (ITreeProperty property in this)
                array.SaveTo(array.Count, property);
        }
        #endregion

        #region State Tasks

        /// <summary>
        /// Requires equal counts and assigns states by position, without the type check used by
        /// CopyValuesFrom.
        /// </summary>
        internal void LoadStatesFrom(SettingArrayOfObjects array)
        {
            Ensure.IsNotNull(array, "array");
            Ensure.AreEqual(this.Count, "this.Count", array.Count, "array.Count");

            for (int i = 0; i < this.Count; i++)
            {
                this[i].State = array[i];
            }
        }

        public event StatesChangedEventHandler StatesChanged;
        /// <summary>
        /// The index is looked up with IndexOf when the event fires, so it reflects the item's
        /// current position.
        /// </summary>
        void OnItem_StateChanged(object sender, EventArgs e)
        {
            if (this.StatesChanged != null)
                this.StatesChanged(this, new StatesChangedEventArgs(this.IndexOf((ITreeProperty)sender), (ITreeProperty)sender));
        }

        public event StatesChangedEventHandler GotFocus;
        void OnItem_GotFocus(object sender, EventArgs e)
        {
            if (this.GotFocus != null)
                this.GotFocus(this, new StatesChangedEventArgs(this.IndexOf((ITreeProperty)sender), (ITreeProperty)sender));
        }

        /// <summary>
        /// Carries the item that raised the event and its position in the list.
        /// </summary>
        public class StatesChangedEventArgs : EventArgs
        {
            public StatesChangedEventArgs(int index, ITreeProperty treeProperty)
            {
                this.Index = index;
                this.TreeProperty = treeProperty;
            }

            public int Index { get; private set; }
            public ITreeProperty TreeProperty { get; private set; }
        }

        public delegate void StatesChangedEventHandler(object sender, StatesChangedEventArgs e);
        #endregion

        #region Default Stuff

        /// <summary>
        /// Strips up to two extensions, so "default.xml" and "Default.en.xml" both count as default
        /// paths; case is ignored.
        /// </summary>
        public static bool IsDefaultPath(string filePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(filePath));
            return string.Equals("default", fileName, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        #region Disposal

        /// <summary>
        /// Each item disposes its control, then Clear detaches the handlers and empties the list.
        /// </summary>
        public void Dispose()
        {
            foreach (var property in this)
            {
                property.Dispose();
            }
            this.Clear();
        }
        #endregion

        #region Variables

        ZennorioList<ITreeProperty> properties;

        ITranslator translator;

        // Serialization Strings
        internal const string c_sType = "Type";
        /// <summary>
        /// These keys are shared with TreePropertyBase.SerializedState. Renaming one stops
        /// previously saved templates from reading back.
        /// </summary>
        internal const string c_sName = "Name";
        internal const string c_sState = "State";
        #endregion
    }
}
