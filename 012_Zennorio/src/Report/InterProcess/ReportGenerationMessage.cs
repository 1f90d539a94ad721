/*
 * Holds one categorized message from a report run as public fields that XmlSerializer writes into
 * the results file. The Debug, Warning and Error factories go through the validating constructor,
 * while the parameterless constructor, used for deserialization, sets Debug and empty strings
 * without checks; ToString renders a one-letter level prefix.
 */
using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Report.InterProcess
{
    [Serializable]
    public class ReportGenerationMessage
    {
        public ReportGenerationMessageType Type;
        public string Category;
        public string Message;

        public ReportGenerationMessage()
        {
            Type = ReportGenerationMessageType.Debug;
            Category = string.Empty;
            Message = string.Empty;
        }

        /// <summary>
        /// Type must be a defined enum member, category must be non-null, non-empty and pass
        /// Ensure's length check, and message only needs to be non-null, so an empty message is
        /// accepted.
        /// </summary>
        public ReportGenerationMessage(ReportGenerationMessageType type, string category, string message)
        {
            Ensure.That<ReportGenerationMessageType>(type, "type", EnumConditions<ReportGenerationMessageType>.IsDefined);
            Ensure.IsNotNullOrEmptyOrLengthy(category, "category");
            Ensure.IsNotNull<string>(message, "message");

            Type = type;
            Category = category;
            Message = message;
        }

        public override string ToString()
        {
            // Any Type other than these three values makes ToString throw NotImplementedException.
            if (Type == ReportGenerationMessageType.Debug)
            {
                return string.Format("[D] {0}: {1}", Category, Message);
            }
            else if (Type == ReportGenerationMessageType.Warning)
            {
                return string.Format("[W] {0}: {1}", Category, Message);
            }
            else if (Type == ReportGenerationMessageType.Error)
            {
                return string.Format("[E] {0}: {1}", Category, Message);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public static ReportGenerationMessage Debug(string category, string message)
        {
            return new ReportGenerationMessage(ReportGenerationMessageType.Debug, category, message);
        }

        public static ReportGenerationMessage Warning(string category, string message)
        {
            return new ReportGenerationMessage(ReportGenerationMessageType.Warning, category, message);
        }

        public static ReportGenerationMessage Error(string category, string message)
        {
            return new ReportGenerationMessage(ReportGenerationMessageType.Error, category, message);
        }
    }
}
