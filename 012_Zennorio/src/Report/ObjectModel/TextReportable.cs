/*
 * A text item holding a non-null string with no setter, serialized as a "Text" value after the
 * base Type and ID.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Report.ObjectModel
{
    public class TextReportable : ReportableBase
    {
        /// <summary>
        /// One shared instance with ID "Empty" and empty text; TableReportable uses it to fill
        /// every unset cell, so the same object appears in many rows.
        /// </summary>
        private static TextReportable s_Empty = new TextReportable("Empty", string.Empty);

        private string text;

        public TextReportable(string id, string text)
            : base(id)
        {
            Ensure.IsNotNull(text, "text");
            this.text = text;
        }

        public static TextReportable Empty
        {
            get { return s_Empty; }
        }

        public sealed override ReportableType Type
        {
            get 
            { 
                return ReportableType.Text;
            }
        }

        public string Text
        {
            get { return text; }
        }

        public override SettingObject Serialize()
        {
            SettingObject settingObject = base.Serialize();
            settingObject.AddValue("Text").Write(Text);
            return settingObject;
        }

        public static TextReportable DeserializeFrom(string id, SettingObject setting)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            Ensure.IsNotNull(setting, "setting");

            // Reads the key that Serialize writes; the constructor's null check then applies to
            // the value read.
            string text = setting.GetValue("Text").ReadString();
            return new TextReportable(id, text);
        }
    }
}
