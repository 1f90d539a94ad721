/*
 * Generates a report file from a template type, translations, a measurement system and a
 * dictionary of reportables. It also describes each template by language, optional measurement
 * system, preview and display name.
 */
using System;
using System.Drawing;
using System.Globalization;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Units;
using Zennorio.Report.InterProcess;
using Zennorio.Report.ObjectModel;

namespace Zennorio.Report
{
    public interface IReportService : IDisposableObject, IDisposable
    {
        void GenerateReport(TemplateType templateType, ReportTranslations reportTranslator, MeasurementSystem reportMeasurementSystem, ReportableDictionary reportables, string reportFilePath);
    }

    public interface IReportTemplate
    {
        CultureInfo Language { get; }
        /// <summary>
        /// Nullable, so a template may leave the measurement system unset.
        /// </summary>
        MeasurementSystem? MeasurementSystem { get; }
        TemplateType TemplateType { get; }
        Image Preview { get; }
        string DisplayName { get; }
    }
}
