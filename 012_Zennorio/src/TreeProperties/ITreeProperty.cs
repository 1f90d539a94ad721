/*
 * Describes one editable tree property backed by a WinForms control. Its state travels as a
 * SettingObject, and it raises StateChanged and GotFocus events.
 */
using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TreeProperties
{
    public interface ITreeProperty : ISettingSerializable, IDisposable
    {
        string Name { get; set; }
        TreePropertyType Type { get; }
        Control AssociatedControl { get; }
        SettingObject State { get; set; }
        event EventHandler StateChanged;
        event EventHandler GotFocus;
    }

    /// <summary>
    /// TextBox has value 0 and is therefore the default kind.
    /// </summary>
    public enum TreePropertyType
    {
        TextBox,
        EditableComboBox,
        ReadOnlyComboBox,
        CheckBox,
        Separator,
        NumericUpDown,
        MultiSelectComboBox,
        DateTimePicker
    }
}
