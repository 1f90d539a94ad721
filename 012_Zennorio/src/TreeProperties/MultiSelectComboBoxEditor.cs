/*
 * Drop-down property editor for a value that is a sequence of flag-and-string pairs; it hosts a
 * selection control inside the editor service's drop-down and returns the edited selection. Start
 * loads the current value into the control. DropDownControl blocks until the drop-down closes,
 * after which Value is read and End clears the host's references.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Zennorio.TreeProperties
{
    internal class MultiSelectComboBoxEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if ((provider != null))
            {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service == null)
                {
                    // Without a provider or an editor service, the value passes through unchanged.
                    return value;
                }

                using (MultiSelectUI ui = new MultiSelectUI())
                {
                    ui.Start(service, value);
                    service.DropDownControl(ui);
                    // If the selection never changed this is the original object; otherwise it is
                    // the list built on the last change.
                    value = ui.Value;
                    ui.End();
                }
            }
            return value;

        }

        /// <summary>
        /// Container that sizes itself to the hosted editor control, also after that control
        /// resizes.
        /// </summary>
        private class MultiSelectUI : Control
        {
            private IWindowsFormsEditorService edSvc;
            private MultiSelectComboBoxEditorControl editorControl = new MultiSelectComboBoxEditorControl();
            private Object value;

            public MultiSelectUI()
            {
                this.InitializeComponent();
                this.Size = this.editorControl.Size;
                this.editorControl.Resize += EditorCtrlResize;
                this.editorControl.SelectionChanged += OnSelectionChanged;
            }

            private void InitializeComponent()
            {
                this.Controls.Add(this.editorControl);
            }

            private void EditorCtrlResize(object sender, EventArgs e)
            {
                this.Size = this.editorControl.Size;
            }

            private void OnSelectionChanged(object sender, EventArgs e)
            {
                // Each change replaces the value with a new list built from the control's current
                // selection.
                this.value = new List<KeyValuePair<bool, string>>(this.editorControl.Selection);
            }

            public Object Value
            {
                get { return this.value; }

            }

            public void Start(IWindowsFormsEditorService edSvc, Object value)
            {
                this.edSvc = edSvc;
                this.value = value;
                if ((value != null))
                {
                    // A non-null value must be a sequence of bool/string pairs, otherwise this
                    // cast throws.
                    IEnumerable<KeyValuePair<bool, string>> selection = (IEnumerable<KeyValuePair<bool, string>>)value;
                    this.editorControl.Selection = selection;
                }
            }

            public void End()
            {
                this.edSvc = null;
                this.value = null;
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                // Passes focus to the hosted control so keyboard input reaches it.
                this.editorControl.Focus();
            }
        }

    }
}
