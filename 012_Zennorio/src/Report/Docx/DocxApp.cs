/*
 * Works as a standalone report generator: it reads reportables from a file, has a template write a
 * report package to a given path, and writes a result file of messages and exception texts. Main
 * clears the shared Results object and lets ParseArguments fill the settings, recording
 * command-line problems in Results. It then registers path, translation and unit services in a
 * Registry and passes them with the reportables to DefaultTemplate. Any exception is stored as
 * text in Results, which the finally block writes when a results path is known; only a failed
 * write reaches the user, as a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Report.Docx.Templates;
using Zennorio.OldCommon;
using OldMsg = System.Windows.Forms.MessageBox;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.OldCommon.Module;
using Zennorio.Report.ObjectModel;
using System.Globalization;
using Zennorio.Report.InterProcess;

namespace Zennorio.Report.Docx
{
    internal class DocxApp
    {
        /// <summary>
        /// Shared by ParseArguments, which adds CmdLine warnings and errors, and Main, which adds
        /// exception texts; the whole object is what ends up in the results file.
        /// </summary>
        public static readonly ReportGenerationResult Results = new ReportGenerationResult();

        /// Examples:
        /// --template "Default"
        /// --reportables "d:\downloads\reportables.bad"
        /// --report "d:\report.docx"
        /// --results "d:\results.bag"
        private static bool ParseArguments(
            string[] args, 
            out TemplateType template,
            out string reportablesPath,
            out string reportPath,
            out string resultsPath,
            out CultureInfo culture,
            out MeasurementSystem? measurementSystem)
        {
            // Every out value is reset first, so anything not supplied stays null;
            // TemplateType.Default is only a placeholder, because isTemplateSpecified, not the
            // template value, records whether a template was given.
            template = TemplateType.Default;
            bool isTemplateSpecified = false;
            reportablesPath = null;
            reportPath = null;
            resultsPath = null;
            culture = null;
            measurementSystem = null;

            int index = 0;
            // Recognized flags consume themselves and the next entry, so "template Default report
            // x" moves index 0 → 2 → 4; a flag given twice keeps its last value.
            while (index < args.Length)
            {
                if (ProcessArgument.Equals(args[index], "template"))
                {
                    // A bad template name, unknown culture or unparsable units name throws instead
                    // of adding a message, so those failures reach Main's catch and land in
                    // Results.Exceptions.
                    if (!EnumHelper<TemplateType>.TryParse(args[index + 1], true, out template))
                    {
                        throw new ArgumentException(string.Format("Could not parse template type: \"{0}\"!", args[index + 1]));
                    }
                    isTemplateSpecified = true;

                    index += 2;
                }
                else if (ProcessArgument.Equals(args[index], "reportables"))
                {
                    reportablesPath = args[index + 1];
                    index += 2;
                }
                else if (ProcessArgument.Equals(args[index], "report"))
                {
                    reportPath = args[index + 1];
                    index += 2;
                }
                else if (ProcessArgument.Equals(args[index], "results"))
                {
                    resultsPath = args[index + 1];
                    index += 2;
                }
                else if (ProcessArgument.Equals(args[index], "culture"))
                {
                    string cultureName = args[index + 1];
                    culture = CultureInfo.GetCultureInfo(cultureName);
                    index += 2;
                }
                else if (ProcessArgument.Equals(args[index], "units"))
                {
                    string msName = args[index + 1];
                    measurementSystem = (MeasurementSystem)Enum.Parse(typeof(MeasurementSystem), msName);
                    index += 2;
                }
                else
                {
                    // Unknown entries advance one position at a time, so a stray flag followed by
                    // its value gives two warnings.
                    Results.Messages.Add(ReportGenerationMessage.Warning("CmdLine", string.Format("Unrecognized argument: \"{0}\"", args[index])));
                    ++index;
                }
            }

            // The checks stop at the first missing argument, so only one Error is recorded even
            // when several are absent; false makes Main skip generation but still write Results if
            // the results path was read.
            if (!isTemplateSpecified)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "template")));
                return false;
            }

            if(reportablesPath == null)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "reportables")));
                return false;
            }

            if(reportPath == null)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "report")));
                return false;
            }

            if(resultsPath == null)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "results")));
                return false;
            }

            if(culture == null)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "culture")));
                return false;
            }

            if(measurementSystem == null)
            {
                Results.Messages.Add(ReportGenerationMessage.Error("CmdLine", string.Format("Missing argument: \"{0}\"", "units")));
                return false;
            }

            return true;
        }

        internal static void Main(string[] args)
        {
            string resultsPath = null;
            // Main runs in the program's own process once per report, so a run starts with no
            // messages or exceptions left from an earlier one.
            Results.Messages.Clear();
            Results.Exceptions.Clear();

            try
            {
                TemplateType template;
                string reportablesPath;
                string reportPath;
                CultureInfo culture;
                MeasurementSystem? measurementSystem;

                // Parse arguments.
                if (ParseArguments(args, out template, out reportablesPath, out reportPath, out resultsPath, out culture, out measurementSystem))
                {
                    // Register services.
                    var registry             = new Registry();
                    // The projects directory is the folder holding the reportables file; AppPaths
                    // takes it by ref and so may change it, and its warnings go to the log rather
                    // than to Results.
                    string exePath = Assembly.GetEntryAssembly().Location;
                    string exeDir = Path.GetDirectoryName(exePath);
                    var updaterDir       = Path.Combine(exeDir, @"Updater");
                    var projectsDir      = Path.GetDirectoryName(reportablesPath);
                    var appPaths         = new AppPaths(exePath, ref projectsDir, (msg, ex) => Log.FLog.Warn(msg, ex), true);
                    registry.RegisterAndPrefer<IApplicationPaths>(appPaths);

                    Translator translator    = new Translator();
                    registry.RegisterAndPrefer<ITranslator>(translator);
                    translator.Language      = culture;
                    
                    var unitsService         = new UnitsService();
                    // Value cannot fail here because ParseArguments returns true only after
                    // checking measurementSystem for null.
                    unitsService.MeasurementSystem = measurementSystem.Value;
                    registry.RegisterAndPrefer<IUnitsService>(unitsService);

                    // Build report package.
                    ReportableDictionary reportables = ReportableDictionary.FromFile(reportablesPath);
                    
                    // Only Default produces output; any other template throws, and the catch below
                    // records it.
                    if(template == TemplateType.Default)
                    {
                        DefaultTemplate document = new DefaultTemplate();
                        document.CreatePackage(reportPath, reportables, registry);
                    }
                    else
                    {
                        throw new NotImplementedException(string.Format("The template \"{0}\" is not yet implemented!", EnumHelper<TemplateType>.GetName(template)));
                    }
                }
                
            }
            catch (Exception exc)
            {
                // Exceptions holds strings only, so ToString keeps type, message and stack trace
                // in the written text.
                Results.Exceptions.Add(exc.ToString());
            }
            finally
            {
                try
                {
                    // Because out parameters write straight into this variable, an exception
                    // thrown after the results flag was read still leaves the path set; without it
                    // nothing is written.
                    if (!string.IsNullOrEmpty(resultsPath))
                    {
                        Results.ToFile(resultsPath);
                    }
                }
                catch (Exception exc)
                {
                    // This is the only error shown to the user directly.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(@"There was an unexpected error while creating your report. If you can, please create a screenshot including the message below, and e-mail it to: office@vendor.example");
                    sb.AppendLine();
                    sb.AppendLine(@"Error details:");
                    sb.Append(exc.ToString());
                    OldMsg.Show(sb.ToString(), @"Zennorio.DocxGenerator error!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }
    }
}
