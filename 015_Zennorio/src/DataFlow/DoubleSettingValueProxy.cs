/*
 * Exposes a stored setting as a Double data provider with a fallback default. When
 * write_if_missing is set, an undefined setting gets the default written at construction.
 * Otherwise the Value getter writes it on first read, then returns the stored number. Changed is
 * raised only when a caller invokes RaiseChanged.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.DataFlow
{
    public class DoubleSettingValueProxy: IDataProvider<Double>
    {
        private SettingValue setting_val;
        private Double def_val;

        public DoubleSettingValueProxy(SettingValue setting_value, Double default_value, bool write_if_missing)
        {
            Ensure.IsNotNull(setting_value, "setting_value");

            this.setting_val = setting_value;
            this.def_val = default_value;

            if (write_if_missing && this.setting_val.ValueType == SettingValueType.Undefined)
            {
                setting_val.Write(def_val);
            }
        }

        public Predicate<Double> Validator { get; set; }
        private bool Validate(Double value)
        {
            return Validator?.Invoke(value) ?? true;
        }
        public Double Value
        {
            get
            {
                if (setting_val.ValueType == SettingValueType.Undefined)
                {
                    setting_val.Write(def_val);
                }
                return setting_val.ReadDouble();
            }
        }
        Object IDataProvider.Value { get { return Value; } }

        public bool IsValid
        {
            get
            {
                // For example, a setting stored as Int32 is invalid even if Validator accepts it.
                // An undefined setting is judged by the default instead, and a disposed setting is
                // always invalid.
                return !setting_val.IsDisposed && ((setting_val.ValueType == SettingValueType.Double && Validate(setting_val.ReadDouble())) || (setting_val.ValueType == SettingValueType.Undefined && Validate(def_val)));
            }
        }

        public event EventHandler Changed;
        public void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

    }
}
