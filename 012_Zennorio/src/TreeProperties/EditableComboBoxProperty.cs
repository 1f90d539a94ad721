/*
 * Extends the read-only combo box property so the user can also type free text. That text is saved
 * alongside the base state under its own key, and edits are reported as state changes.
 */
using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public class EditableComboBoxProperty : ReadOnlyComboBoxProperty
    {
        // instance control values
        private const string c_sText = "Text";

        public EditableComboBoxProperty(ITranslator translator, bool bInEditor) : base(translator, bInEditor)
        {
            ctrl.DropDownStyle = ComboBoxStyle.DropDown;
            ctrl.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            OnStateChanged();
        }

        protected override SettingObject SavePropertyState()
        {
            var preserve = base.SavePropertyState();
            preserve.GetOrSetValue(c_sText).Write(ctrl.Text);
            return preserve;
        }

        protected override void LoadPropertyState(SettingObject state)
        {
            // Text and selection handlers are detached while the base state and then the text are
            // restored, so the restore reports no change. The text is applied after the base, so a
            // saved typed text replaces whatever the restored selection put in the box.
            ctrl.TextChanged -= OnTextChanged;
            base.LoadPropertyState(state);
            ctrl.SelectedIndexChanged -= OnSelectedIndexChanged;
            if (state.ContainsKey(c_sText))
            {
                ctrl.Text = state.GetValue(c_sText).ReadString();
            }
            ctrl.SelectedIndexChanged += OnSelectedIndexChanged;
            ctrl.TextChanged += OnTextChanged;
        }

        public override TreePropertyType Type
        {
            get { return TreePropertyType.EditableComboBox; }
        }

        public override void Dispose()
        {
            ctrl.TextChanged -= OnTextChanged;
            ctrl.SelectedIndexChanged -= OnSelectedIndexChanged;
            base.Dispose();
        }
    }
}
