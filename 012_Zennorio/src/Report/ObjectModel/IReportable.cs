/*
 * Describes a report item with an ID and a kind, which serializes itself to a SettingObject.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Report.ObjectModel
{
    public interface IReportable : IEquatable<IReportable>
    {
        string ID { get; }
        ReportableType Type { get; }
        SettingObject Serialize();
    }

    public enum ReportableType
    {
        Header,
        Text,
        Choice,
        Image,
        Table,
        List
    }
}
