/*
 * Wraps a DateTimePicker as a tree property whose value and optional custom display format are
 * saved to and restored from a SettingObject. From the constructor on, the picker shows a custom
 * format. That is the stored format when one is set, otherwise the translator language's long date
 * pattern plus its short time pattern, reapplied on each language change. Values are stored as
 * invariant-culture "yyyy-MM-dd HH:mm:ss" text, so seconds survive but fractions of a second do
 * not. The IgnoreValue flag, true by default, keeps the value out of the saved state while the
 * property is in the editor.
 */
using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Translation;
using System.Globalization;

namespace Zennorio.TreeProperties
{
    public class DateTimeProperty : TreePropertyBase
    {
        private readonly DateTimePicker ctrl;


        // instance control values
        private const string c_sValue = "Value";
        private const string c_sFormat = "Format";

        // instance control values
        private const string c_sIgnoreValue = "IgnoreValue";

        // temp control values
        private string sFormat;

        public DateTimeProperty(ITranslator translator, bool bInEditor) : base(translator, bInEditor)
        {
            ctrl = new DateTimePicker();
            ctrl.Value = DateTime.Now;
            ctrl.ValueChanged += OnValueChanged;
            ctrl.MouseDown += OnMouseDown;
            // Called once here so the picker gets its custom format before any language change
            // arrives.
            OnLanguageChanged(translator, EventArgs.Empty);

            IgnoreValue = true;
        }

        private void ApplyFormat()
        {
            // If the picker rejects the format, the stored format is dropped, so a later save
            // writes no Format key and DisplayFormat returns the language default.
            try
            {
                ctrl.CustomFormat = DisplayFormat;
            }
            catch
            {
                sFormat = null;
            }
        }

        private bool IsControlValid()
        {
            return ctrl != null && !ctrl.IsDisposed;
        }

        protected override void OnLanguageChanged(object sender, EventArgs e)
        {
            base.OnLanguageChanged(sender, e);
            if (IsControlValid())
            {
                ctrl.Format = DateTimePickerFormat.Custom;
                ApplyFormat();
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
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

            // Example: in the editor with IgnoreValue true, only the format (if any) and
            // IgnoreValue are written; outside the editor the value is written regardless of the
            // flag.
            if (!IsInEditor || !IgnoreValue)
            {
                preserve.GetOrSetValue(c_sValue).Write(ctrl.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(sFormat))
            {
                preserve.GetOrSetValue(c_sFormat).Write(sFormat);
            }

            preserve.GetOrSetValue(c_sIgnoreValue).Write(IgnoreValue);

            return preserve;
        }

        protected override void LoadPropertyState(SettingObject state)
        {
            // The handler is detached during the restore so assigning the value does not report a
            // state change; it is reattached at the end.
            ctrl.ValueChanged -= OnValueChanged;

            if (state.ContainsKey(c_sValue))
            {
                var val = state.GetValue(c_sValue).ReadString().Trim();
                if (!string.IsNullOrEmpty(val))
                {
                    // Only the exact pattern written by SavePropertyState is accepted; any other
                    // text makes ParseExact throw.
                    ctrl.Value = DateTime.ParseExact(val, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    // An empty or missing stored value falls back to the current time, as in the
                    // constructor.
                    ctrl.Value = DateTime.Now;
                }
            }
            else
            {
                ctrl.Value = DateTime.Now;
            }

            if (state.ContainsKey(c_sFormat))
            {
                DisplayFormat = state.GetValue(c_sFormat).ReadString();
            }
            else
            {
                // Assigning null clears an earlier custom format and reapplies the language
                // default; if the stored format is already null, the setter does nothing.
                DisplayFormat = null;
            }

            if (state.ContainsKey(c_sIgnoreValue))
            {
                IgnoreValue = state.GetValue(c_sIgnoreValue).ReadBoolean();
            }
            else
            {
                // A missing key restores the default of true.
                IgnoreValue = true;
            }

            ctrl.ValueChanged += OnValueChanged;
        }

        public override TreePropertyType Type
        {
            get { return TreePropertyType.DateTimePicker; }
        }

        public override Control AssociatedControl
        {
            get { return ctrl; }
        }

        protected override string ToReport
        {
            get
            {
                // Formats with the language culture's general pattern, not with the format shown
                // in the picker.
                return ctrl.Value.ToString(Translator.Language);
            }
        }

        public string DisplayFormat
        {
            get
            {
                if (string.IsNullOrEmpty(sFormat))
                {
                    return Translator.Language.DateTimeFormat.LongDatePattern + " " + Translator.Language.DateTimeFormat.ShortTimePattern;
                }
                else
                {
                    return sFormat;
                }
            }
            set
            {
                // Ordinal comparison with the raw value, so " HH:mm " differs from "HH:mm" and is
                // trimmed to it before applying; whitespace-only input is stored as null.
                if (!string.Equals(sFormat, value, StringComparison.Ordinal))
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        sFormat = null;
                    }
                    else
                    {
                        value = value.Trim();
                        if (string.IsNullOrEmpty(value))
                        {
                            sFormat = null;
                        }
                        else
                        {
                            sFormat = value;
                        }
                    }
                    ApplyFormat();
                }
            }
        }

        public bool IgnoreValue
        {
            get;
            set;
        }


        public DateTime Value
        {
            // Returns default(DateTime) once the picker is disposed and ignores writes then; a
            // write to a live picker raises OnStateChanged through the handler.
            get
            {
                if (IsControlValid())
                {
                    return ctrl.Value;
                }
                return default(DateTime);
            }
            set
            {
                if (IsControlValid())
                {
                    ctrl.Value = value;
                }
            }
        }
    }
}
