using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Report.ObjectModel
{
    /// <summary>
    /// Report item base class that implements report item equality and serialization.
    /// </summary>
    public abstract class ReportableBase : IReportable
    {
        private string id;

        protected ReportableBase(string id)
        {
            // Every item needs a non-empty ID. The ID is the key in ReportableDictionary and in
            // path lookups.
            Ensure.IsNotNullOrEmptyOrLengthy(id, "id");
            this.id = id;
        }

        /// <summary>
        ///     The ID of the <see cref="IReportable"/>.
        /// </summary>
        public string ID
        {
            get { return id; }
        }

        /// <summary>
        ///     Tells whether the <see cref="IReportable"/> object is acknowledged as equal with another.
        /// </summary>
        /// <param name="other">The other <see cref="IReportable"/> object.</param>
        /// <returns><c>true</c> for equality, <c>false</c> in other cases. If <paramref name="other"/> is <c>null</c>, <c>false</c> will be returned as default.</returns>
        public bool Equals(IReportable other)
        {
            if (other == null)
                return false;
            // Ordinal comparison means the IDs "A" and "a" are different items.
            return string.Equals(ID, other.ID, StringComparison.Ordinal);
        }

        /// <summary>
        ///     Tells whether the <see cref="IReportable"/> object is acknowledged as equal with another (any) object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns><c>true</c> for equality, <c>false</c> in other cases. If <paramref name="other"/> is <c>null</c> or cannot cast to <see cref="IReportable"/>, <c>false</c> will be returned as default.</returns>
        public override bool Equals(object other)
        {
            var reportable = other as IReportable;
            if (reportable == null)
                return false;
            return Equals(reportable);
        }

        /// <summary>
        ///     Gets the hash code for the unique hash generated for the <see cref="IReportable"/> by using its ID.
        /// </summary>
        /// <returns>The unique hash code of the item.</returns>
        public override int GetHashCode()
        {
            // This agrees with Equals because both depend only on the ID.
            return id.GetHashCode();
        }

        /// <summary>
        ///     The type of the <see cref="IReportable"/>.
        /// </summary>
        public abstract ReportableType Type { get; }

        /// <summary>
        /// Serializes basic <see cref="IReportable"/> properties into a <see cref="SettingObject"/>.
        /// </summary>
        /// <param name="reportable">The reportable object.</param>
        /// <returns>The created <see cref="SettingObject"/>.</returns>
        public static SettingObject SerializeBase(IReportable reportable)
        {
            var setting = new SettingObject();
            // Type is stored by its enum name, so renaming a ReportableType member breaks loading
            // of files already saved.
            setting.AddValue("Type").Write(EnumHelper<ReportableType>.GetName(reportable.Type));
            setting.AddValue("ID").Write(reportable.ID);
            return setting;
        }

        /// <summary>
        /// Serializes the <see cref="IReportable"/> object.
        /// </summary>
        /// <returns>The created <see cref="SettingObject"/>.</returns>
        public virtual SettingObject Serialize() 
        {
            return SerializeBase(this);
        }

        /// <summary>
        /// Reads the ID and the type name, then passes the whole object to the matching type's
        /// loader. This is the entry point for items at the top level, in lists and in table cells.
        /// </summary>
        public static IReportable DeserializeFrom(SettingObject setting)
        {
            Ensure.IsNotNull(setting, "setting");

            var id = setting.GetValue("ID").ReadString();
            var type = EnumHelper<ReportableType>.Parse(setting.GetValue("Type").ReadString());
            switch (type)
            {
                case ReportableType.Text: return TextReportable.DeserializeFrom(id, setting);
                case ReportableType.Choice: return ChoiceReportable.DeserializeFrom(id, setting);
                // A header has no data of its own, so no type-specific reader is needed.
                case ReportableType.Header: return new HeaderReportable(id);
                case ReportableType.Image: return ImageReportable.DeserializeFrom(id, setting);
                case ReportableType.List: return ListReportable.DeserializeFrom(id, setting);
                case ReportableType.Table: return TableReportable.DeserializeFrom(id, setting);
                default: throw new NotImplementedException("Unknown reportable type: " + type);
            }
        }
    }
}
