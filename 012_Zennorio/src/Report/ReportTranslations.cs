/*
 * Supplies localized labels for report content from three translator catalogs, fetched once in the
 * constructor. Most labels use GetTextWithFallback with the translator's current language, so each
 * read reflects the language at that moment. The number culture comes from the WinForms utilities
 * and is independent of the translation culture.
 */
using System.Globalization;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.Report.Docx;
using Zennorio.Report.InterProcess;
using Mechanical.Core;

namespace Zennorio.Report
{
    public class ReportTranslations
    {
        private readonly ITranslator translator;
        private readonly ICatalog reportCatalog;
        private readonly ICatalog outExtCatalog;
        private readonly ICatalog projectPanelCatalog;
        /// <summary>
        /// Rejects a null translator. The catalog objects are kept for the instance's lifetime, but
        /// the lookup culture is read fresh for each property.
        /// </summary>
        public ReportTranslations(ITranslator translator)
        {
            Validation.Ensure.IsNotNull(translator, nameof(translator));

            this.translator      = translator;
            reportCatalog        = this.translator.GetCatalog("ReportPanel");
            outExtCatalog        = this.translator.GetCatalog("OutExtSpatialContentEditor");
            projectPanelCatalog  = this.translator.GetCatalog("ProjectPanel");
        }



        /// <summary>
        /// Formatting of numbers is kept separate from the text language, so a report can use one
        /// culture for text and another for numbers.
        /// </summary>
        public CultureInfo NumberCulture => Zennorio.WinForms.Utils.WinFormsUtils.NumberCulture;
        public CultureInfo TranslationCulture => translator.Language;
        public string DocumentTitle => reportCatalog.GetTextWithFallback("DocumentTitle", TranslationCulture);
        public string SelectedSpecies => reportCatalog.GetTextWithFallback("SelectedSpecies", TranslationCulture);
        /// <summary>
        /// Looked up directly through the translator by catalog and key, without the fallback used
        /// by the other labels.
        /// </summary>
        public string ProjectNotes => translator.Get("BasicsPanel", "NotesBox");

        public string SpatialData => projectPanelCatalog.GetTextWithFallback("SpatialData_Text", TranslationCulture);
        public string SensorPositionScheme => outExtCatalog.GetTextWithFallback("PositionScheme_Label", TranslationCulture);
        public string SensorCount => outExtCatalog.GetTextWithFallback("SensorCount_Label", TranslationCulture);
        public string SensorPositions => outExtCatalog.GetTextWithFallback("SensorPosition_Box", TranslationCulture);

        public string TimeData => projectPanelCatalog.GetTextWithFallback("TimeData_Text", TranslationCulture); 
        public string VelocityData => projectPanelCatalog.GetTextWithFallback("VelocityData_Text", TranslationCulture);
        public string ImageContainer => projectPanelCatalog.GetTextWithFallback("ImageContainer_Text", TranslationCulture);
        public string Evaluation => projectPanelCatalog.GetTextWithFallback("EvaluationPanel_Text", TranslationCulture);
        public string SafetyFactor => reportCatalog.GetTextWithFallback("SafetyFactor", TranslationCulture);
        
        /// <summary>
        /// Follows the order of EnumHelper's names; each name N is looked up under the key
        /// "PosScheme_N".
        /// </summary>
        public string[] PositionSchemeNames => EnumHelper<OuterExtPositionScheme>.Names
            .Select(name => outExtCatalog.GetTextWithFallback("PosScheme_" + name, TranslationCulture)).ToArray();
        public string GetPositionSchemeName(OuterExtPositionScheme scheme) => outExtCatalog.GetTextWithFallback("PosScheme_" + EnumHelper<OuterExtPositionScheme>.GetName(scheme), TranslationCulture);

        /// <summary>
        /// For example, shortName "S1" looks up "S1_Header_Tooltip". Any result other than NotFound
        /// returns the looked-up text; otherwise the short name is returned unchanged.
        /// </summary>
        public string ToSensorPosition_LongName(string shortName)
        {
            if (outExtCatalog.GetText(shortName + "_Header_Tooltip", out var longName) != Result.NotFound) {
                return longName;
            }
            else return shortName;
        }
    }

    
}
