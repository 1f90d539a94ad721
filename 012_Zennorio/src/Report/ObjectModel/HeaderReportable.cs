/*
 * A header item carries only its ID and Type, so base serialization covers it and
 * ReportableBase.DeserializeFrom calls this constructor directly.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Report.ObjectModel
{
    public class HeaderReportable : ReportableBase
    {
        public HeaderReportable(string id)
            : base(id)
        { }

        public sealed override ReportableType Type
        {
            get 
            {
                return ReportableType.Header;
            }
        }
    }
}
