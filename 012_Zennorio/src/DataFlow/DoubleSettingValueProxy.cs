/*
 * Exposes one double setting as a data provider and falls back to a default when the setting holds
 * no value. The default can be written at construction, and reading Value writes it whenever the
 * setting is still empty, so a read can modify the setting.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.DataFlow {
    class DoubleSettingValueProxy : IDataProvider<double> {

        private SettingValue setting_val;
        private double def_val;

        public DoubleSettingValueProxy(SettingValue setting_value, double default_value, bool write_if_missing) {
            Ensure.IsNotNull(setting_value, "setting_value");
            setting_val = setting_value;
            def_val = default_value;
            if (write_if_missing && setting_val.ValueType == SettingValueType.None) {
                setting_val.Write(def_val);
            }
        }

        public Predicate<double> Validator { get; set; }

        private bool Validate(double value) => Validator == null || Validator(value);

        public double Value {
            get {
                if (setting_val.ValueType == SettingValueType.None) {
                    setting_val.Write(def_val);
                }
                return setting_val.ReadDouble();
            }
        }
        object IDataProvider.Value => Value;

        /// <summary>
        /// Invalid once the setting is disposed or holds another value type; an empty setting is
        /// judged by the default instead.
        /// </summary>
        public bool IsValid => !setting_val.IsDisposed &&
            (setting_val.ValueType == SettingValueType.Double && Validate(setting_val.ReadDouble()) ||
             setting_val.ValueType == SettingValueType.None && Validate(def_val));

        /// <summary>
        /// Nothing in this class raises Changed by itself; only an outside call to RaiseChanged
        /// does.
        /// </summary>
        public event EventHandler Changed;

        public void RaiseChanged() {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void ClearEventHandlers() {
            Changed = null;
        }

    }

}
