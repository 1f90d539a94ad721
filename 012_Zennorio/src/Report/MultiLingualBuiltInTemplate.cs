/*
 * A built-in report template whose display name is looked up through a translator each time it is
 * read, so the name follows the current language. Language and measurement system are always null,
 * so the template is bound to neither. The public constructor first chains to the private one,
 * which checks the type, translator and key, and then checks and stores the preview image.
 */
using System;
using System.Drawing;
using System.Globalization;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.OldCommon.Translation;
using Zennorio.Report.InterProcess;

namespace Zennorio.Report
{
    internal class MultiLingualBuiltInTemplate : IReportTemplate
    {
        internal MultiLingualBuiltInTemplate(TemplateType templateType, Image preview, 
            ITranslator translator, string displayNameKey) : this(templateType, translator, displayNameKey)
        {
            Validation.Ensure.IsNotNull(preview, nameof(preview));
            this.preview = preview; 
        }

        /// <summary>
        /// Rejects undefined enum values, a null translator and a null, empty or over-long key
        /// before any field is set.
        /// </summary>
        private MultiLingualBuiltInTemplate(TemplateType templateType, 
            ITranslator translator, string displayNameKey)
        {
            Validation.Ensure.IsTrue(
                Enum.IsDefined(typeof(TemplateType), templateType), 
                "Enum.IsDefined(templateType)");
            Validation.Ensure.IsNotNull(translator, nameof(translator));
            Validation.Ensure.IsNotNullOrEmptyOrLengthy(displayNameKey, nameof(displayNameKey));

            this.templateType = templateType;
            this.translator = translator;
            this.displayNameKey = displayNameKey;
        }

        public CultureInfo Language { get { return null; } }
        public Model.Units.MeasurementSystem? MeasurementSystem { get { return null; } }
        public TemplateType TemplateType { get { return templateType; } }
        public Image Preview { get { return preview; } }
        /// <summary>
        /// Resolved from the "ReportPanel" catalog on every read rather than cached, so a language
        /// change shows without rebuilding the template.
        /// </summary>
        public string DisplayName { get { return translator.GetCatalog("ReportPanel").GetText(displayNameKey); } }

        private readonly TemplateType templateType;
        private readonly ITranslator translator;
        private readonly string displayNameKey;
        private Image preview;
    }
}
