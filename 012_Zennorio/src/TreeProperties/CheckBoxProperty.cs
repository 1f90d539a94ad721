/*
 * Wraps a WinForms check box as a tree property. The box's checked state is saved to and restored
 * from a SettingObject under one key. User toggles are reported to the base class as state
 * changes, and a mouse press on the box is reported as focus. The report text is "X" when checked
 * and empty otherwise.
 */
using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public class CheckBoxProperty : TreePropertyBase
    {
        private readonly CheckBox ctrl;

        // instance control values
        private const string c_sChecked = "Checked";

        public CheckBoxProperty(ITranslator translator, bool bInEditor) : base(translator, bInEditor)
        {
            ctrl = new CheckBox();
            ctrl.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            ctrl.Height = 21;
            ctrl.Padding = new Padding(0, 2, 0, 0);
            // Every toggle raises OnStateChanged, whether it comes from the user or from code, so
            // LoadPropertyState detaches this handler while it sets the value.
            ctrl.CheckedChanged += OnCheckedChanged;
            ctrl.MouseDown += OnMouseDown;
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            OnStateChanged();
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            OnGotFocus();
        }

        protected override SettingObject SavePropertyState()
        {
            SettingObject preserve = new SettingObject();
            preserve.GetOrSetValue(c_sChecked).Write(ctrl.Checked);
            return preserve;
        }

        protected override void LoadPropertyState(SettingObject state)
        {
            // A state without the key leaves the box as it is rather than resetting it to
            // unchecked.
            if (state.ContainsKey(c_sChecked))
            {
                ctrl.CheckedChanged -= OnCheckedChanged;
                ctrl.Checked = state.GetValue(c_sChecked).ReadBoolean();
                ctrl.CheckedChanged += OnCheckedChanged;
            }
        }

        public override TreePropertyType Type
        {
            get { return TreePropertyType.CheckBox; }
        }

        public override Control AssociatedControl
        {
            get { return ctrl; }
        }

        protected override string ToReport
        {
            get { return ctrl.Checked ? "X" : string.Empty; }
        }
    }
}
