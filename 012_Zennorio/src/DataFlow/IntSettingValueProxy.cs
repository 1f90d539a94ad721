using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.DataFlow
{
    /// <summary>
    /// A proxy to make setting values behave like an input value that can be connected to
    /// the dataflow framework.
    /// 
    /// Unfortunately almost the same code is needed for Int and String, that's why
    /// there are two Proxy Classes
    /// </summary>
    public class IntSettingValueProxy : DataFlow.IDataProvider<int>
    {
        // create the proxy for a specific setting
        public IntSettingValueProxy(SettingValue setting_value, int default_value, bool write_if_missing)
        {
            Ensure.IsNotNull(setting_value, "setting_value");

            this.setting_val = setting_value;
            this.def_val = default_value;
            // Only a setting that is not yet present is written; an existing value of a different
            // type is left as it is.
            if (write_if_missing && setting_val.ValueType == SettingValueType.None)
                setting_val.Write(def_val);
        }

        SettingValue setting_val; // setting which is represented via this proxy
        int def_val;              // default setting value

        /// <summary>
        /// Derives the IsValid property.
        /// Reading the setting might throw an exception if the setting doesn't exist or if it is the wrong type.
        /// 
        /// IsValid is true if 
        ///   * setting doesn't exist and def val is valid
        ///   * setting exists and setting value is valid
        /// </summary>
        public bool IsValid
        {
            get 
            { 
                // A setting holding any type other than NotSpecified or Int is reported invalid
                // rather than read.
                return !setting_val.IsDisposed && 
                    ((setting_val.ValueType == SettingValueType.None && Validate(def_val)) 
                || (setting_val.ValueType == SettingValueType.Int && Validate(setting_val.ReadInt32()))); 
            }
        }

        /// <summary>
        /// Returns the user property value.
        /// 
        /// In case the setting doesn't exist the default value will be
        /// returned.
        /// 
        /// Reading the setting might throw an exception if the setting doesn't exist or if it is the wrong type.
        /// </summary>
        public int Value
        {
            get 
            {
                // Reading Value writes the default into a missing setting, so a getter can change
                // stored settings.
                if (setting_val.ValueType == SettingValueType.None) // not found!
                    setting_val.Write(def_val); // set default value

                return setting_val.ReadInt32(); 
            }
        }

        /// <summary>
        /// Returns Value. See there for more details
        /// </summary>
        object DataFlow.IDataProvider.Value { get { return Value; } }

        /// <summary>
        /// See DataFlow.DataInput
        /// </summary>
        public Predicate<int> Validator { get; set; }

        /// <summary>
        /// With no Validator, every value is accepted.
        /// </summary>
        bool Validate(int value) { return Validator == null || Validator(value); }

        public event EventHandler Changed;

        public void RaiseChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }

        public void ClearEventHandlers()
        {
            Changed = null;
        }
    }
}
