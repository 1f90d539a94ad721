/*
 * Holds a choice item as a list of option strings plus a list of selected strings. Serialize
 * writes both as string arrays after the Type and ID that base serialization emits, and
 * DeserializeFrom reads them back in the same order and rebuilds the item through the list
 * constructor.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Report.ObjectModel
{
    public class ChoiceReportable : ReportableBase
    {
        private List<string> options;
        private List<string> selection;

        /// <summary>
        /// Starts with empty lists so the other constructors can fill them through this one.
        /// </summary>
        public ChoiceReportable(string id)
            : base(id)
        {
            options = new List<string>();
            selection = new List<string>();
        }

        public ChoiceReportable(string id, IEnumerable<string> options, IEnumerable<string> selection)
            : this(id)
        {
            Ensure.IsNotNull(options, "options");
            Ensure.IsNotNull(selection, "selection");

            this.options.AddRange(options);
            this.selection.AddRange(selection);
        }

        /// <summary>
        /// The single selection is wrapped in a one-element array, so the chained null check sees
        /// the array, not the string itself.
        /// </summary>
        public ChoiceReportable(string id, IEnumerable<string> options, string selection)
            : this(id, options, new[] { selection })
        { }

        /// <summary>
        /// An empty array gives a choice with nothing selected.
        /// </summary>
        public ChoiceReportable(string id, IEnumerable<string> options)
            : this(id, options, new string[] { })
        { }

        public sealed override ReportableType Type
        {
            get 
            { 
                return ReportableType.Choice;
            }
        }

        /// <summary>
        /// Returns the live list, so callers can add or remove options and the next Serialize
        /// writes the change.
        /// </summary>
        public List<string> Options
        {
            get { return options; }
        }

        public List<string> Selection
        {
            get { return selection; }
        }

        /// <summary>
        /// Output shape: the base keys Type and ID, then "Options" and "Selection", each holding
        /// one value per string in list order.
        /// </summary>
        public override SettingObject Serialize()
        {
            SettingObject settingObject = base.Serialize();

            SettingArrayOfValues options = settingObject.AddArrayOfValues("Options");
            foreach (string option in this.Options)
            {
                options.Add().Write(option);
            }

            SettingArrayOfValues selection = settingObject.AddArrayOfValues("Selection");
            foreach (string select in this.Selection)
            {
                selection.Add().Write(select);
            }

            return settingObject;
        }

        public static ChoiceReportable DeserializeFrom(string id, SettingObject setting)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            Ensure.IsNotNull(setting, "setting");

            // Each array is read in index order into a list pre-sized to its count.
            SettingArrayOfValues options = setting.GetArrayOfValues("Options");
            var opt = new List<string>(options.Count);
            for (int i = 0; i < options.Count; i++)
            {
                opt.Add(options[i].ReadString());
            }

            SettingArrayOfValues selection = setting.GetArrayOfValues("Selection");
            var sel = new List<string>(selection.Count);
            for (int i = 0; i < selection.Count; i++)
            {
                sel.Add(selection[i].ReadString());
            }

            return new ChoiceReportable(id, opt, sel);
        }
    }
}
