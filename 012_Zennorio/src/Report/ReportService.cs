/*
 * Produces a report document by running the docx generator in-process on a file of reportables and
 * then reading back a results file. OnRegister must run before GenerateReport, because it fetches
 * the application paths whose writable directory holds the temporary files. Each run uses
 * GUID-named temporary files, which are deleted in a finally block whether generation succeeds or
 * throws. Disposal raises Disposing once and detaches from the translator's language event.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.Report.Docx;
using Mechanical.Core;
using Zennorio.Gui;
using IrtMod = Zennorio.Report.InterProcess;
using Zennorio.Report.InterProcess;
using Zennorio.TreeProperties;
using System.Windows;
using Zennorio.Log;
using Zennorio.Taxonomy2;
using Zennorio.Utils;
using Zennorio.Report.ObjectModel;
using Zennorio.WinForms.Utils;

namespace Zennorio.Report
{
    /// <summary>
    /// Thrown by GenerateReport when the generator reports exceptions or writes no report file.
    /// </summary>
    public class ReportGenerationException : Exception
    {
        public ReportGenerationException(string sMessage, Exception innerException) : base(sMessage, innerException)
        {
        }

        public ReportGenerationException(string sMessage) : this(sMessage, null)
        {
        }
    }

    public class ReportService : ServiceBase, IReportService
    {
        private IApplicationPaths appPaths;
        private ITranslator translator;

        private bool m_bIsDisposed;

        public ReportService()
        {
            
        }

        /// <summary>
        /// Sets appPaths and translator and subscribes to language changes, so both fields are null
        /// until this runs.
        /// </summary>
        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);
            appPaths = Registry.GetPrefered<IApplicationPaths>();

            translator = registry.GetPrefered<ITranslator>();
            translator.LanguageChanged += OnLanguageChanged;

            FLog.Debug("Report service initialization successful.");
        }


        #region late init/destruct
        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }
        public event DisposingEventHandler Disposing;
        /// <summary>
        /// The handler list is cleared after it is raised, so Disposing fires at most once even if
        /// this is called again.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }
        #endregion
        #region construct/destruct
        ~ReportService()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The m_bIsDisposed guard makes repeated calls do nothing. The translator is unsubscribed
        /// only on an explicit Dispose, not from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (bIsDisposing) {
                    if (translator != null) {
                        translator.LanguageChanged -= OnLanguageChanged;
                        translator = null;
                    }
                    
                }

                appPaths = null;
                m_bIsDisposed = true;
            }
        }
        #endregion

        #region Cultuer Support Stuff

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            
        }

        #endregion

        /// <summary>
        /// Validates all inputs, then writes the reportables to a temporary file and passes the
        /// template name, file paths, culture name and unit name to DocxApp.Main as command-line
        /// style switches. Outcome is judged only afterwards: recorded exceptions or a missing
        /// report file throw ReportGenerationException, and a missing results file only logs a
        /// warning.
        /// </summary>
        public void GenerateReport(
            TemplateType templateType,
            ReportTranslations reportTranslator,
            MeasurementSystem reportMeasurementSystem,
            ReportableDictionary reportables,
            string reportFilePath)
        {
            Validation.Ensure.IsTrue(
                Enum.IsDefined(typeof(TemplateType), templateType), 
                "Enum.IsDefined(templateType)");
            Validation.Ensure.IsNotNull(reportTranslator, nameof(reportTranslator));
            Validation.Ensure.IsTrue(
                Enum.IsDefined(typeof(MeasurementSystem), reportMeasurementSystem), "Enum.IsDefined(reportMeasurementSystem)");
            Validation.Ensure.IsNotNull(reportables, nameof(reportables));
            Validation.Ensure.IsNotNullOrEmptyOrHollow(reportFilePath, nameof(reportFilePath));
            
            // Use unique run id so we avoid file name conflicts
            var runId = Guid.NewGuid().ToString("N");

            // Reportables file
            var reportablesFile = Path.Combine(appPaths.WritableDir, "tmpReportables_" + runId);

            // Set result file
            var reportResultsFile = Path.Combine(appPaths.WritableDir, "tmpResults_" + runId);

            // The finally block removes both temporary files even when validation of the results
            // throws.
            try {
                // Save reportables to file
                reportables.ToFile(reportablesFile);

                // Setup arguments
                var args = new string[]
                {
                    "-template", EnumHelper<TemplateType>.GetName(templateType),
                    "-reportables", reportablesFile,
                    "-report", reportFilePath,
                    "-results", reportResultsFile,
                    "-culture", reportTranslator.TranslationCulture.ToString(),
                    "-units", Enum.GetName(typeof(MeasurementSystem), reportMeasurementSystem)
                };
                FLog.Debug(SafeString.DebugFormat("Beginning generation of report using the following arguments:{0}{1}", Environment.NewLine, string.Join(" ", args)));

                // Generate report
                try {
                    // Exceptions thrown by the generator are swallowed here, so failure is
                    // detected only through the results file and the report file checks below.
                    DocxApp.Main(args);
                }
                catch { }

                // Read results
                if (!File.Exists(reportResultsFile)) {
                    // With no results file, success is decided only by the existence of the report
                    // file.
                    FLog.Warn("Report generation results file is missing!");

                }
                else {
                    var results = ReportGenerationResult.FromFile(reportResultsFile);
                    

                    // - Debug messages
                    var debugMessagesSb = new StringBuilder();
                    // Each message is indented by three spaces in the single debug log entry.
                    foreach(var message in results.Messages) {
                        debugMessagesSb.Append(' ', 3);
                        debugMessagesSb.AppendLine(message.ToString());
                    }
                    FLog.Debug("Report generation messages:" + Environment.NewLine + debugMessagesSb.ToString());

                    // -- Check for report exceptions
                    if(results.Exceptions.Count != 0) {
                        FLog.Warn(string.Format(CultureInfo.InvariantCulture, "{0} exception(s) encountered!", results.Exceptions.Count));
                        foreach(var exception in results.Exceptions) {
                            FLog.Warn(SafeString.DebugFormat("Exception handled: {0}", exception));
                        }

                        // Any recorded exception makes the call fail, even if a report file was
                        // written.
                        throw new ReportGenerationException("Report generator encountered exceptions!");
                    }
                }
                // -- Check if report as ben generated
                if (!File.Exists(reportFilePath))
                {
                    // Reached both after a clean results file and when the results file was
                    // missing.
                    throw new ReportGenerationException("Report file not generated!");
                }
            }
            finally {
                // Delete temporary run stuff
                if (File.Exists(reportablesFile))
                    File.Delete(reportablesFile);
                if (File.Exists(reportResultsFile))
                    File.Delete(reportResultsFile);
            }
        }
        
        
    }
}
