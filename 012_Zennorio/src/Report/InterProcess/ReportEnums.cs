/*
 * Lists report message severities and template types; Default is the only template type.
 */
namespace Zennorio.Report.InterProcess
{
    public enum ReportGenerationMessageType
    {
        Debug,
        Warning,
        Error
    }

    public enum TemplateType
    {
        Default
    }
}
