/*
 * Presents a stored setting as an Int32 data provider, falling back to a default. An undefined
 * setting receives the default at construction when write_if_missing is true, or else on the first
 * Value read, which then returns the stored integer. Nothing here watches the setting, so Changed
 * fires only through RaiseChanged.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.DataFlow
{
    public class IntSettingValueProxy : IDataProvider<Int32>
    {
        private SettingValue setting_val;
        private Int32 def_val;

        public IntSettingValueProxy(SettingValue setting_value, Int32 default_value, bool write_if_missing)
        {
            Ensure.IsNotNull(setting_value, "setting_value");

            this.setting_val = setting_value;
            this.def_val = default_value;

            if (write_if_missing && this.setting_val.ValueType == SettingValueType.Undefined)
            {
                setting_val.Write(def_val);
            }
        }

        public Predicate<Int32> Validator { get; set; }
        private bool Validate(Int32 value)
        {
            return Validator?.Invoke(value) ?? true;
        }
        public Int32 Value
        {
            get
            {
                if (setting_val.ValueType == SettingValueType.Undefined)
                {
                    setting_val.Write(def_val);
                }
                return setting_val.ReadInt32();
            }
        }
        Object IDataProvider.Value { get { return Value; } }

        public bool IsValid
        {
            get
            {
                // Undefined settings are checked through the default, and Int32 settings through
                // their stored value. Any other stored type, or a disposed setting, makes the
                // proxy invalid.
                return !setting_val.IsDisposed && ((setting_val.ValueType == SettingValueType.Undefined && Validate(def_val)) || (setting_val.ValueType == SettingValueType.Int32 && Validate(setting_val.ReadInt32())));
            }
        }

        public event EventHandler Changed;
        public void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
