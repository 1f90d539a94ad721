using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Gui;
using Zennorio.OldCommon.Translation;
using System.Collections.Generic;
using System.Windows.Forms;
using ArborSettingValue = Zennorio.ArborSonic3D.Utils.IO.Settings.SettingValue;

namespace Zennorio.TreeProperties
{
    /// <summary>
    /// A <see cref="TreePropertyBase"/> that represents a combo box with checkable items
    /// </summary>
    public class MultiSelectComboBoxProperty : TreePropertyBase
    {
        private const string c_sSelection = "Selection";
        private const string c_sItems = "Items";

        private readonly CheckComboBox ctrl;

        public MultiSelectComboBoxProperty(ITranslator translator, bool bInEditor)
            : base(translator, bInEditor)
        {
            // ToReport returns the checked items joined with this separator.
            ctrl = new CheckComboBox ();
            ctrl.ValueSeparator = ", ";
            ctrl.CheckOnClick = true;
            ctrl.MouseDown += OnMouseDown;
            ctrl.ItemsStringStateChanged += OnItemsStringStateChanged;
        }

        private void OnItemsStringStateChanged(CheckComboBox sender, string newState)
        {
            OnStateChanged();
            // select last character so mouse click doesn't reselect all items
            ctrl.Select(System.Math.Max(0, ctrl.Text.Length - 1), 0);

            // Clear focus so when mouse rolls over it, we don't get a "DropDownClosed" event and scroll through items
            ctrl.Parent.Focus();
        }

        /// <summary>
        /// A mouse press on the combo is reported as the property gaining focus.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            OnGotFocus();
        }

        /// <summary>
        /// Returns a <see cref="SettingObject"/> containing the property's current state (selection).
        /// </summary>
        protected override SettingObject SavePropertyState()
        {
            SettingObject state = new SettingObject();
            SettingArrayOfValues items = state.AddArrayOfValues(c_sItems);
            for (int i = 0; i < ctrl.Items.Count; i++)
            {
                items.AddToBack().Write((string)ctrl.Items[i]);
            }
            SettingArrayOfValues selection = state.AddArrayOfValues(c_sSelection);
            for (int i = 0; i < ctrl.Items.Count; i++)
            {
                selection.AddToBack().Write(EnumHelper.GetName(ctrl.GetItemCheckState(i)));
            }
            return state;
        }

        /// <summary>
        /// Loads a <see cref="SettingObject"/> containing the property's previous state (selection).
        /// </summary>
        protected override void LoadPropertyState(SettingObject state)
        {
            // Detached while restoring so that loading does not report a state change. It is
            // reattached at the end.
            ctrl.ItemsStringStateChanged -= OnItemsStringStateChanged;
            // Without an Items key the current items stay. Items are added unchecked, so a missing
            // Selection leaves everything unchecked.
            if (state.ContainsKey(c_sItems))
            {
                SettingArrayOfValues items = state.GetOrSetArrayOfValues(c_sItems);
                ctrl.Items.Clear();
                foreach (ArborSettingValue item in items)
                {
                    ctrl.Items.Add(item.ReadString(), false);
                }
            }
            if (state.ContainsKey(c_sSelection))
            {
                SettingArrayOfValues selection = state.GetOrSetArrayOfValues(c_sSelection);
                // States are applied by index onto whatever items the combo now holds.
                for (int i = 0; i < selection.Count; i++)
                {
                    ctrl.SetItemCheckState(i, EnumHelper<CheckState>.Parse(selection[i].ReadString()));
                }
            }
            ctrl.OnFinishedLoadingState();
            ctrl.ItemsStringStateChanged += OnItemsStringStateChanged;
        }

        /// <summary>
        /// Lazy: it reflects the combo's items and checks at enumeration time, not when Items was
        /// read.
        /// </summary>
        private IEnumerable<KeyValuePair<bool, string>> GetItems()
        {
            int i = 0;
            foreach (string item in ctrl.Items)
            {
                yield return new KeyValuePair<bool, string>(ctrl.GetItemChecked(i++), item);
            }
        }

        /// <summary>
        /// Sets or returns all Items in this Property.
        /// </summary>
        public IEnumerable<KeyValuePair<bool, string>> Items
        {
            get
            {
                // The wrapper's ToString gives "(Collection)" rather than a type name when the
                // value is displayed.
                return new ItemsWrapper() { Items = GetItems() };
            }
            set
            {
                // Replaces every item. A null value leaves the combo empty.
                List<KeyValuePair<bool, string>> newItems = value != null ? new List<KeyValuePair<bool, string>>(value) : null;
                ctrl.Items.Clear();
                if (newItems != null)
                {
                    foreach (var item in newItems)
                    {
                        ctrl.Items.Add(item.Value, item.Key);
                    }
                }
                ctrl.Refresh();
            }
        }

        #region hide base members

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override TreePropertyType Type
        {
            get { return TreePropertyType.MultiSelectComboBox; }
        }

        /// <summary>
        /// Gets the associated control for display in property tree.
        /// </summary>
        public override Control AssociatedControl
        {
            get { return ctrl; }
        }

        /// <summary>
        /// returns the text of the combo, separated by ', ', only including active items
        /// </summary>
        protected override string ToReport
        {
            get { return ctrl.Text; }
        }

        #endregion

        #region private class

        private class ItemsWrapper : IEnumerable<KeyValuePair<bool, string>>
        {
            public IEnumerable<KeyValuePair<bool, string>> Items;

            public IEnumerator<KeyValuePair<bool, string>> GetEnumerator()
            {
                return Items.GetEnumerator();
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public override string ToString()
            {
                return "(Collection)";
            }
        }

        #endregion
    }
}
