/*
 * Builds a report document from the open project when the report panel asks for one, and keeps
 * each image's report flag in step with the preview editor's check boxes. The constructor resolves
 * services from the registry, finds the tree and image container contents, loads the built-in
 * template and creates the panel; it must load the templates before building the panel, because
 * the panel gets the same list. A generate request runs three stages in order: check that an
 * existing target file can be opened, collect reportables into one container, then pass them to
 * the report service and open the result. The collected data covers project name, date and time,
 * tree species, notes and properties, per-layer spatial, time, velocity and statical data, crown
 * evaluation values and the checked images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Properties;
using Zennorio.Report;
using Zennorio.Report.InterProcess;
using Zennorio.Report.ObjectModel;
using Zennorio.TreeProperties;
using Zennorio.WinForms.Utils;

namespace Zennorio.Controller
{
    /// <summary>
    /// Represents the controller of the report panel.
    /// </summary>
    class ReportController
        : DisposableObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportController"/> class.
        /// </summary>
        /// <param name="registry">Module.</param>
        /// <param name="proj_cnt">Project information.</param>
        /// <param name="proj_ctrl">ProjectController telling ReportController about project loads and method.</param>
        public ReportController(IRegistry registry, ProjectContent proj_cnt, ProjectController proj_ctrl)
        {
            // Registry and project content are checked here. The project controller is checked at
            // its assignment below, so a null controller throws only after the services have been
            // resolved.
            Ensure.IsNotNull(registry, nameof(registry));
            Ensure.IsNotNull(proj_cnt, nameof(proj_cnt));

            this.registry = registry;
            // Services are resolved once and cached in fields; SetupGui and GenerateReport use
            // these references rather than asking the registry again.
            this.paths = registry.GetOne<IApplicationPaths>();
            this.translator = registry.GetPrefered<ITranslator>();
            this.unitService = registry.GetPrefered<IUnitsService>();
            this.reportService = registry.GetPrefered<IReportService>();

            this.proj_cnt      = proj_cnt;
            // The explicit cast throws InvalidCastException if the content found under this name
            // has another type; a null lookup result passes through as null.
            this.tree_cnt      = (TreeContent)this.proj_cnt.Find("Tree");
            // Kept so GenerateTreePropertiesData can reload the property templates from this
            // content's setting tree each time a report is made.
            this.tree_props_cnt = GeneralContent.FindDynamicPropertiesContent(this.tree_cnt);
            // Starts empty; it is filled from the setting tree only when a report is generated.
            this.tree_props = new TreePropertyList(this.translator);
            this.img_cnt       = (ImageContainerContent)this.proj_cnt.Find("ImageContainer");
            this.projectController = proj_ctrl ?? throw new ArgumentNullException(nameof(proj_ctrl));
            this.templates     = new List<IReportTemplate>();

            // The templates are loaded first because SetupGui hands this list to the panel, and
            // GenerateReport later indexes the same list with the panel's selected index.
            LoadTemplates();
            SetupGui();
        }

        #endregion Constructors

        #region Instance methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="bIsDisposing"><see langword="true" /> to release both managed and unmanaged resources;
        /// <see langword="false" /> to release only unmanaged resources.</param>
        protected override void Dispose(bool bIsDisposing)
        {
            // The guard keeps a second Dispose from raising the disposing event or disposing the
            // panel again; base.Dispose is still called on every call.
            if (!IsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    // The panel is the only object disposed here. Clearing the field makes Panel
                    // return null afterwards.
                    if (gui != null && !gui.IsDisposed)
                    {
                        gui.Dispose();
                        gui = null;
                    }
                }
            }
            base.Dispose(bIsDisposing);
        }

        private void LoadTemplates()
        {
            // Clearing first means that after this method the list holds exactly one entry, the
            // default built-in template, however often it is called.
            templates.Clear();

            templates.Add(new MultiLingualBuiltInTemplate(TemplateType.Default, Resources.DefaultReportTemplatePreview, translator, "DocumentTitle"));
        }

        #endregion Instance methods

        #region Instance properties

        /// <summary>
        /// Gets the GUI containing the report section.
        /// </summary>
        public PanelBase Panel => gui;

        #endregion Instance properties

        #region Instance methods

        private void SetupGui()
        {
            // The preview editor comes from a registry provider and gets the project's image
            // container as its data before it is passed into the panel.
            IImageContainerContentEditorProvider editorProvider = registry.GetOne<IImageContainerContentEditorProvider>();
            var imgPreviewEditor = editorProvider.Get();
            imgPreviewEditor.Data = img_cnt;

            // The panel is built with the unit service and the prepared editor, so the editor must
            // be set up before this point.
            gui = new ReportPanel(unitService, imgPreviewEditor);

            gui.SetupTranslation(registry.GetPrefered<ITranslator>());
            gui.SetTemplates(templates);
            // The panel's generate request is the only path into the report pipeline;
            // GenerateReport receives the target file name through the event arguments.
            gui.GenerateReport += this.GenerateReport;

            imgPreviewEditor.ItemCheckedChanged += (imageIndex, isChecked) =>
            {
                // Bounds check on the index. If img_cnt or its Images is null, the comparison
                // against a null int? is false and nothing happens; with 3 images, index 3 is
                // rejected.
                if (imageIndex >= 0 && imageIndex < img_cnt?.Images?.Count)
                {
                    var img = img_cnt.Images[imageIndex];
                    // Only a real change writes AddToReport and marks the project, so an event
                    // repeating the current state does not flag the project as changed.
                    var changed = (img.AddToReport != isChecked);
                    if (changed)
                    {
                        img.AddToReport = isChecked;

                        // The change flag is set through the panel's invoke helper, so it runs on
                        // the UI thread that MarkProjectAsChanged__UIThread expects even if the
                        // check event arrives on another thread.
                        gui.TryBeginInvokeIfRequired(
                            () =>
                            {
                                projectController.MarkProjectAsChanged__UIThread();
                            }
                        );
                    }
                }
            };
        }

        /// <summary>
        /// Yields each layer's name lazily, in the order of the tree's layer list.
        /// </summary>
        private IEnumerable<string> GetLayerNames()
        {
            foreach (var layer in tree_cnt.Layers)
            {
                yield return layer.LayerName.Value;
            }
        }

        /// <summary>
        /// Probes an existing file by taking a lock through FileLocker and releasing it at once. It
        /// returns true only for a failure that FileLocker classifies as an OS error, together with
        /// that error's message and the exception.
        /// </summary>
        private bool CanNotOpenFile(string filePath, out string osErrorMessage, out Exception originalException)
        {
            try
            {
                // Only whether the lock can be taken matters, so it is disposed straight away.
                var _ = FileLocker.Lock(filePath, FileMode.Open);
                _.Dispose();
                osErrorMessage = null;
                originalException = null;
                return false;
            }
            catch (Exception ex) when (FileLocker.FileStreamCtorException.IsOSError(ex, out var osError))
            {
                // The exception filter catches OS errors only; any other exception from the lock
                // attempt propagates to GenerateReport unhandled.
                osErrorMessage = osError.Message;
                originalException = ex;
                return true;
            }
        }

        /// <summary>
        /// Each stage catches its own failure. A collection or generation failure is logged, shown
        /// as a localized error and stops the run. A failure to open the finished file is only
        /// logged as a warning.
        /// </summary>
        private void GenerateReport(object sender, ReportPanel.GenerateReportEventArgs e)
        {
            // An existing file that cannot be opened is reported to the user with the OS message
            // and nothing is generated. A file that does not exist skips the probe.
            if (File.Exists(e.ReportFileName) && CanNotOpenFile(e.ReportFileName, out var osErrorMessage, out var originalException))
            {
                FLog.Warn("Report file exists, but can not be opened.", originalException);
                MessageBox.Show(
                    gui.FindForm(), osErrorMessage,
                    translator.Get("Common", "Warning", true),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            // The template selected in the panel supplies the template type and an optional
            // measurement system. When it fixes none, the application's current measurement system
            // is used, so the report units may differ from the UI units.
            var reportTemplateInfo = templates[gui.SelectedTemplateInfoIndex];
            var reportMeasurementSystem = reportTemplateInfo.MeasurementSystem.HasValue
                ? reportTemplateInfo.MeasurementSystem.Value
                : unitService.MeasurementSystem;

            // All collected reportables go into this one container, which is handed whole to the
            // report service.
            var reportDocument = new ReportableDictionary();

            // The evaluation translator formats values in the report's measurement system. The
            // report translator supplies the number culture used below for dates, times, UIDs and
            // numbers.
            var eval_translator = new EvaluationTranslations(translator, unitService, reportMeasurementSystem);
            var reportTranslator = new ReportTranslations(translator);

            try
            {
                #region Collect reportables

                reportDocument.Add(new TextReportable(Reportable.ID.ProjectName, proj_cnt.ProjectName));
                // "d" and "t" are the short date and short time patterns of the report culture.
                reportDocument.Add(new TextReportable(Reportable.ID.GenerationDate, DateTime.Now.ToString("d", reportTranslator.NumberCulture)));
                reportDocument.Add(new TextReportable(Reportable.ID.GenerationTime, DateTime.Now.ToString("t", reportTranslator.NumberCulture)));

                // The tree section gets species, notes and properties first. The layers list is
                // appended to it further down, so layers sit inside the tree rather than at the
                // top level.
                var tree = new ListReportable(Reportable.ID.Tree);
                GenerateTreeSpeciesData(tree, reportTranslator);
                GenerateProjectNotes(tree);
                GenerateTreePropertiesData(tree, reportTranslator);
                reportDocument.Add(tree);

                var layers = new ListReportable(Reportable.ID.Layers);
                int layerIndex = 0;
                // Layers are ordered by plane centre height, highest first: OrderBy sorts
                // ascending and Reverse flips it, e.g. heights 0.5, 1.2, 0.8 give 1.2, 0.8, 0.5.
                // Layers without a valid plane count as 0. Because the sort is stable, layers of
                // equal height come out in reverse tree order.
                foreach (var layer in tree_cnt.Layers.OrderBy(l => GetLayerHeight(l)).Reverse().ToArray())
                {
                    // UIDs follow the output order, so "layer0" is the highest layer, not the
                    // first layer in the tree.
                    var layerUID = string.Format(reportTranslator.NumberCulture, "layer{0}", layerIndex++);
                    var layerReportable = new ListReportable(layerUID);

                    // Blind data is shown only when the regularized times are valid and their Full
                    // view has more or fewer columns than the Regular view. For example, 10 full
                    // columns against 8 regular gives true. Without valid regularized times it
                    // stays false.
                    bool showBlindData = false;
                    if (layer.TimeContent.IsValid && layer.TimeContent.Value.RegularizedTimes.IsValid)
                    {
                        var regTimes = layer.TimeContent.Value?.RegularizedTimes?.Value;
                        showBlindData = regTimes.Regular.ColumnCount != regTimes.Full.ColumnCount;
                    }

                    layerReportable.Add(new TextReportable(Reportable.ID.LayerName, layer.LayerName.Value));
                    // One flag drives the spatial, time and velocity sections so that their sensor
                    // lists and matrices use the same view. The evaluation section does not take
                    // it.
                    GenerateLayerSpatialData(layerReportable, layer, reportTranslator, reportMeasurementSystem, showBlindData);
                    GenerateLayerTimeData(layerReportable, layer, showBlindData);
                    GenerateLayerVelocityData(layerReportable, layer, reportTranslator, showBlindData);
                    GenerateLayerEvaluationData(layerReportable, tree_cnt.Layers[tree_cnt.Layers.IndexOf(layer)], reportTranslator, reportMeasurementSystem, eval_translator);

                    layers.Add((IReportable)layerReportable);
                }
                tree.Add((IReportable)layers);

                var evaluation = new ListReportable(Reportable.ID.Evaluation);
                GenerateGlobalEvaluationData(evaluation, reportTranslator, reportMeasurementSystem, eval_translator);

                reportDocument.Add(evaluation);

                var images = new ListReportable(Reportable.ID.Images);
                // Only images checked in the panel are included, looked up by their index in the
                // image container. Images whose file is no longer on disk are skipped without
                // notice.
                foreach (int idx in gui.CheckedImageIndices)
                {
                    var imgInfo = img_cnt.Images[idx];
                    if (File.Exists(imgInfo.FilePath))
                    {
                        // The UID uses the container index, not a running count, so skipped or
                        // unchecked images leave gaps, e.g. "image0" then "image3".
                        var imgUID = string.Format(reportTranslator.NumberCulture, "image{0}", idx);
                        images.Add(new ImageReportable(imgUID, imgInfo));
                    }
                }
                reportDocument.Add(images);
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception while collecting, such as a cast or an invalid content value,
                // aborts here before the report service is called, so no report file is written.
                FLog.Error("Failed to collect reporatbles!", ex);
                MessageBox.Show(
                    gui.FindForm(),
                    translator.GetCatalog("ReportPanel").GetText("ReportablesError_Message"),
                    translator.GetCatalog("ReportPanel").GetText("ReportablesError_Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return;
            }

            try
            {
                // The report service gets the template type, report translator, measurement
                // system, collected reportables and target path, and writes the document.
                reportService.GenerateReport(reportTemplateInfo.TemplateType, reportTranslator, reportMeasurementSystem, reportDocument, e.ReportFileName);
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to generate report with DocX generator.", ex);
                MessageBox.Show(
                    gui.FindForm(),
                    translator.GetCatalog("ReportPanel").GetText("GeneratorError_Message"),
                    translator.GetCatalog("ReportPanel").GetText("GeneratorError_Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return;
            }

            try
            {
                // Opening the result is best effort. The generated file stays on disk even if no
                // application can be started for it.
                OpenGeneratedDocument(e.ReportFileName);
            }
            catch (Exception ex)
            {
                FLog.Warn("Failed to open generated report file.", ex);
            }
        }

        /// <summary>
        /// Adds the layer height from the plane centre's Z value. When a sensor scheme exists it
        /// also adds the scheme choice, the regular sensor count and one entry per sensor position.
        /// </summary>
        private void GenerateLayerSpatialData(ListReportable layerReportable, LayerContent layer, ReportTranslations reportTranslator, MeasurementSystem reportMeasurementSystem, bool showBlindData)
        {
            // The direct cast requires the layer's spatial content to be an
            // OuterExtSpatialContent; any other type throws and aborts collection.
            var spatial = (OuterExtSpatialContent)layer.SpatialContent.Value;

            // A separate evaluation translator with the same inputs as the one built in
            // GenerateReport.
            var eval_translator = new EvaluationTranslations(translator, unitService, reportMeasurementSystem);

            layerReportable.Add(new TextReportable(Reportable.ID.Height, eval_translator.ToLayerHeight(spatial.Plane.Value.Center.Z)));

            var scheme = spatial.SensorPositions.Value;
            if (scheme != null)
            {
                // All known scheme names become options and the layer's scheme is added as the
                // selection, so the report carries both the full list and the chosen entry.
                var schemeReportable = new ChoiceReportable(Reportable.ID.SensorPositionScheme);
                schemeReportable.Options.AddRange(reportTranslator.PositionSchemeNames);
                schemeReportable.Selection.Add(reportTranslator.GetPositionSchemeName(scheme.Scheme));
                layerReportable.Add(schemeReportable);

                // The count is always the regular sensor count, even when blind sensors are listed
                // below.
                layerReportable.Add(new TextReportable(Reportable.ID.SensorCount, eval_translator.ToSensorCount(scheme.RegularSensorCount)));

                var sensorPositionsReportable = new ListReportable(Reportable.ID.SensorPositionData);
                var positions = scheme.RawData;
                // Without blind data, blind-sensor entries are dropped so the position list
                // matches the Regular matrices used in the time and velocity sections.
                if (!showBlindData)
                {
                    positions = positions
                        .Where(lv => lv.Kind != Model.OuterExtSensorPositions.RawDataKind.BlindSensor)
                        .ToArray();
                }
                for (int i = 0; i < positions.Count; i++)
                {
                    var header = positions[i].Text;
                    // A header of "ASC" or "BSC", after trimming and ignoring case, marks the
                    // position as mirrored for the value formatter. A null header fails both
                    // comparisons.
                    var isMirrored = String.Equals(header?.Trim(), "ASC", StringComparison.OrdinalIgnoreCase)
                        || String.Equals(header?.Trim(), "BSC", StringComparison.OrdinalIgnoreCase);
                    // The translated long position name serves as the entry's identifier.
                    var positionId = reportTranslator.ToSensorPosition_LongName(header);
                    var value = eval_translator.ToSensorPositions_RawData(positions[i].Value, isMirrored);
                    sensorPositionsReportable.Add(new TextReportable(positionId, value));
                }
                layerReportable.Add((IReportable)sensorPositionsReportable);
            }
        }

        /// <summary>
        /// Adds up to three matrices, each followed by its units text: absolute average times in
        /// µs, relative average times in %, and regularized times in µs. The first two need both
        /// average times and standard deviations to be valid; the third needs only regularized
        /// times.
        /// </summary>
        private void GenerateLayerTimeData(ListReportable layerReportable, LayerContent layer, bool showBlindData)
        {
            var timeContent = layer.TimeContent.Value;

            if (timeContent.AvgTimes.IsValid && timeContent.StdDeviations.IsValid)
            {
                // Full includes the blind rows and columns and Regular leaves them out. The matrix
                // here only sets the table size. The cell text comes from the editor's formatter,
                // which gets the same includeBlindRows flag so that the indices refer to the same
                // view.
                var data = showBlindData ? timeContent.AvgTimes.Value.AutoFiltered.Matrix.Full : timeContent.AvgTimes.Value.AutoFiltered.Matrix.Regular;
                layerReportable.Add(GenerateMatrix(
                    Reportable.ID.AverageAbsoluteTimeMatrix,
                    data,
                    (int y, int x, double value) =>
                    {
                        // The raw cell value passed in by GenerateMatrix is ignored. The formatter
                        // reads the time itself by row and column, with auto-filtering and without
                        // a unit suffix, because the unit is added as a separate entry.
                        return Zennorio.Gui.GeneralTimeContentEditor.ToAbsoluteAvgTime(timeContent, y, x, bAppendUnit: false, includeBlindRows: showBlindData, autoFilter: true);
                    }
                ));

                layerReportable.Add(new TextReportable(Reportable.ID.TimeMatrixUnits, "µs"));
            }

            if (timeContent.AvgTimes.IsValid && timeContent.StdDeviations.IsValid)
            {
                var data = showBlindData ? timeContent.AvgTimes.Value.AutoFiltered.Matrix.Full : timeContent.AvgTimes.Value.AutoFiltered.Matrix.Regular;
                layerReportable.Add(GenerateMatrix(
                    Reportable.ID.AverageRelativeTimeMatrix,
                    data,
                    (int y, int x, double value) =>
                    {
                        return Zennorio.Gui.GeneralTimeContentEditor.ToRelativeAvgTime(timeContent, y, x, bAppendUnit: false, includeBlindRows: showBlindData, autoFilter: true);
                    }
                ));

                layerReportable.Add(new TextReportable(Reportable.ID.TimeMatrixUnits, "%"));
            }

            if (timeContent.RegularizedTimes.IsValid)
            {
                var data = showBlindData ? timeContent.RegularizedTimes.Value.Full : timeContent.RegularizedTimes.Value.Regular;
                layerReportable.Add(GenerateMatrix(
                    Reportable.ID.RegularizedTimeMatrix,
                    data,
                    (int y, int x, double value) =>
                    {
                        // Regularized times are formatted without the auto-filter argument that
                        // the two average matrices pass.
                        return Zennorio.Gui.GeneralTimeContentEditor.ToRegTime(timeContent, y, x, bAppendUnit: false, includeBlindRows: showBlindData);
                    }
                ));

                layerReportable.Add(new TextReportable(Reportable.ID.TimeMatrixUnits, "µs"));
            }
        }

        private void GenerateLayerVelocityData(ListReportable layerReportable, LayerContent layer, ReportTranslations reportTranslator, bool showBlindData)
        {
            var velContent = layer.VelocityGraphContent.Value;

            // If the graph has no value, velMatrix is null and the layer gets no velocity entries
            // at all.
            var velMatrix = showBlindData ? velContent.Graph.Value?.Full : velContent.Graph.Value?.Regular;
            if (velMatrix != null)
            {
                layerReportable.Add(GenerateMatrix(
                    Reportable.ID.VelocityMatrix,
                    velMatrix,
                    (int y, int x, double value) =>
                    {
                        // Diagonal cells return null, which GenerateMatrix turns into an empty
                        // cell.
                        if (y == x)
                        {
                            return null;
                        }
                        else
                        {
                            // The "#" format rounds to a whole number with no decimals, e.g.
                            // 1234.6 gives "1235". A value that rounds to 0 gives an empty string,
                            // which GenerateMatrix also renders as an empty cell.
                            return velMatrix[y, x].ToString("#", reportTranslator.NumberCulture);
                        }
                    }
                ));

                layerReportable.Add(new TextReportable(Reportable.ID.VelocityMatrixUnits, "m/s"));
            }
        }

        private void GenerateTreeSpeciesData(ListReportable treeReportable, ReportTranslations reportTranslator)
        {
            // The species is reported only when its content exists, is valid and holds a value.
            // The name uses the translator's UI language, not the report culture.
            if (tree_cnt.TreeSpecies?.IsValid == true && tree_cnt.TreeSpecies.Value != null)
            {
                TextReportable speciesReportable;
                speciesReportable = new TextReportable(Reportable.ID.SpeciesName, tree_cnt.TreeSpecies.Value.GetDisplayName(translator.Language));
                treeReportable.Add(speciesReportable);
            }
        }

        private void GenerateProjectNotes(ListReportable treeReportable)
        {
            // Notes that are null, empty or whitespace are left out entirely, with no empty entry.
            if (string.IsNullOrWhiteSpace(proj_cnt?.Notes))
            {
                return;
            }

            treeReportable.Add(new TextReportable(Reportable.ID.ProjectNotes, proj_cnt.Notes));
        }

        private void GenerateTreePropertiesData(ListReportable treeReportable, ReportTranslations reportTranslator)
        {
            // The property templates are reloaded from the setting tree on every report, from the
            // array under TemplateID inside the TreePropertiesID object.
            tree_props.LoadTemplatesFrom(tree_props_cnt.SettingTree.Value.GetOrSetObject(TreePropertiesID).GetOrSetArrayOfObjects(TemplateID), false);
            if (tree_props != null)
            {
                var propsReportable = new ListReportable(Reportable.ID.TreeProperties);
                int treeIdx = 0;
                foreach (var treeProp in tree_props)
                {
                    // Each property gets a numbered prefix with a "_Name" and a "_Value" entry,
                    // e.g. the third property yields "treeProperty2_Name" and
                    // "treeProperty2_Value".
                    var uidPrefix = string.Format(reportTranslator.NumberCulture, "treeProperty{0}", treeIdx++);

                    propsReportable.Add(new TextReportable(uidPrefix + "_Name", treeProp.Name));

                    var uid = uidPrefix + "_Value";
                    // Values are read from each property's associated WinForms control, so the
                    // report shows what the control currently holds.
                    switch (treeProp.Type)
                    {
                        case TreePropertyType.TextBox:
                            {
                                // Each cast assumes the control matches the property type; a
                                // mismatch throws InvalidCastException, which aborts collection in
                                // GenerateReport.
                                var textBox = (TextBox)treeProp.AssociatedControl;
                                var reportable = new TextReportable(uid, textBox.Text);
                                propsReportable.Add(reportable);
                                break;
                            }

                        case TreePropertyType.EditableComboBox:
                        case TreePropertyType.ReadOnlyComboBox:
                            {
                                var comboBox = (ComboBox)treeProp.AssociatedControl;
                                var reportable = new ChoiceReportable(uid);

                                for (int i = 0; i < comboBox.Items.Count; i++)
                                {
                                    reportable.Options.Add(comboBox.Items[i].ToString());
                                }

                                // SelectedText is the highlighted text in the combo's edit area.
                                // When it is blank and an item is selected, the item's text is
                                // used instead. With neither, a blank or null selection is added.
                                var selectionString = comboBox.SelectedText;
                                if (string.IsNullOrWhiteSpace(selectionString) && comboBox.SelectedIndex >= 0)
                                {
                                    selectionString = comboBox.SelectedItem?.ToString();
                                }
                                reportable.Selection.Add(selectionString);

                                propsReportable.Add(reportable);
                                break;
                            }

                        case TreePropertyType.CheckBox:
                            {
                                var checkBox = (CheckBox)treeProp.AssociatedControl;
                                var reportable = new ChoiceReportable(uid);

                                // A check box becomes a two-option choice of bool.TrueString and
                                // bool.FalseString, with the current state as the selection.
                                reportable.Options.Add(bool.TrueString);
                                reportable.Options.Add(bool.FalseString);
                                reportable.Selection.Add(checkBox.Checked ? bool.TrueString : bool.FalseString);

                                propsReportable.Add(reportable);
                                break;
                            }

                        case TreePropertyType.Separator:
                            {
                                // A separator has no control value; only a header entry under the
                                // "_Value" UID is added.
                                var separator = new HeaderReportable(uid);
                                propsReportable.Add(separator);
                                break;
                            }

                        case TreePropertyType.NumericUpDown:
                            {
                                var updown = (NumericUpDown)treeProp.AssociatedControl;
                                // The format string is "F" plus the control's DecimalPlaces, e.g.
                                // 2 places and value 3.5 give "3.50" in the report culture.
                                var reportable = new TextReportable(uid, updown.Value.ToString(string.Format("F{0}", updown.DecimalPlaces), reportTranslator.NumberCulture));
                                propsReportable.Add(reportable);
                                break;
                            }

                        case TreePropertyType.MultiSelectComboBox:
                            {
                                var multiSelect = (CheckComboBox)treeProp.AssociatedControl;
                                var reportable = new ChoiceReportable(uid);

                                // Every item becomes an option, and checked items are also added
                                // to the selection in item order.
                                for (int i = 0; i < multiSelect.Items.Count; i++)
                                {
                                    reportable.Options.Add(multiSelect.Items[i].ToString());
                                    if (multiSelect.GetItemChecked(i))
                                    {
                                        reportable.Selection.Add(multiSelect.Items[i].ToString());
                                    }
                                }

                                propsReportable.Add(reportable);
                                break;
                            }

                        case TreePropertyType.DateTimePicker:
                            {
                                var dtProp = (DateTimeProperty)treeProp;
                                var datetime = (DateTimePicker)treeProp.AssociatedControl;
                                // The date property's own DisplayFormat is applied with the report
                                // culture.
                                var reportable = new TextReportable(uid, datetime.Value.ToString(dtProp.DisplayFormat, reportTranslator.NumberCulture));
                                propsReportable.Add(reportable);
                                break;
                            }

                        default:
                            // An unhandled type is logged. Its "_Name" entry was already added, so
                            // the property appears with a name and no value.
                            FLog.Warn(Mechanical.Core.SafeString.DebugFormat("Unable to report: {0}", treeProp.Type));
                            break;
                    }
                }

                treeReportable.Add((IReportable)propsReportable);
            }
        }

        private void GenerateGlobalEvaluationData(ListReportable evalReportable, ReportTranslations reportTranslator, MeasurementSystem reportMeasurementSystem, EvaluationTranslations eval_translator)
        {
            // The evaluation values need a child content named "Crown" of type CrownContent.
            // Without it the method returns and the evaluation section stays empty but is still
            // added.
            var crown = tree_cnt.TryFind(c => c.Name == "Crown") as CrownContent;
            if (crown == null)
            {
                return;
            }

            // With the uniform wind model, terrain category and dry air temperature are left out,
            // and the uniform wind velocity is reported instead of the EN 1991 base velocity.
            var hasUniformWindModel = (crown.WindModelToUse.Value == WindModel.Uniform);

            TextReportable reportable;

            reportable = new TextReportable(Reportable.ID.WindModel, eval_translator.ToWindModel(crown.WindModelToUse.Value));
            evalReportable.Add(reportable);

            if (!hasUniformWindModel)
            {
                reportable = new TextReportable(Reportable.ID.TerrainCategory, eval_translator.ToTerrainCategory(crown.TerrainCategory.Value));
                evalReportable.Add(reportable);
            }

            reportable = new TextReportable(Reportable.ID.CrownModel, eval_translator.ToCrownModel(crown.CrownModel.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.Area, eval_translator.ToArea(crown.TotalCrownAreaInSquareMeters));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.TopHeight, eval_translator.ToTopHeight(crown.TotalTreeHeightInMeters.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.CenterHeight, eval_translator.ToCenterHeight(crown.CrownCenterOfGravityHeightInMeters.Value));
            evalReportable.Add(reportable);

            double bottomHeight;
            // If the crown bottom height cannot be obtained, 0 is reported.
            if (!crown.TryGetCrownBottomHeight(out bottomHeight))
            {
                bottomHeight = 0;
            }
            reportable = new TextReportable(Reportable.ID.BottomHeight, eval_translator.ToBottomHeight(bottomHeight));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.TiltAngle, eval_translator.ToTiltAngle(crown.ManualOrDrawnTiltAngleInRadians.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.TiltDirection, eval_translator.ToTiltDirection(crown.TiltDirectionInRadians.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.WindVelocity_Name, hasUniformWindModel ? eval_translator.WindVelocity_Uniform : eval_translator.WindVelocity_EN1991);
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.WindVelocity_Value, eval_translator.ToWindVelocity(hasUniformWindModel ? crown.UniformWindVelocity.Value : crown.EN1991BaseWindVelocity.Value));
            evalReportable.Add(reportable);

            if (!hasUniformWindModel)
            {
                reportable = new TextReportable(Reportable.ID.DryAirTemperature, eval_translator.ToDryAirTemperature(crown.DryAirTemperatureInCelsius.Value));
                evalReportable.Add(reportable);
            }

            reportable = new TextReportable(Reportable.ID.DragFactor, eval_translator.ToDragFactor(crown.DragFactor.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.YieldStrength, eval_translator.ToYieldStrength(tree_cnt.YieldStrength.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.WindLoad, eval_translator.ToWindLoad(crown.CalculatedWindForce.Value));
            evalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.CalculatedCenterHeight, eval_translator.ToCenterHeight(crown.CalculatedWindHeight.Value));
            evalReportable.Add(reportable);

            // The global safety factor is the minimum over layers that have valid statical content
            // and a valid safety factor, e.g. 2.1, 1.4 and one invalid layer give 1.4. If no layer
            // qualifies, positive infinity is passed to the formatter.
            double safetyFactorAggr = double.PositiveInfinity;
            for (int layerIdx = 0; layerIdx < tree_cnt.Layers.Count; layerIdx++)
            {
                if (tree_cnt.Layers[layerIdx].StaticalContent.IsValid && tree_cnt.Layers[layerIdx].StaticalContent.Value.SafetyFactor.IsValid && tree_cnt.Layers[layerIdx].StaticalContent.Value.SafetyFactor.Value < safetyFactorAggr)
                {
                    safetyFactorAggr = tree_cnt.Layers[layerIdx].StaticalContent.Value.SafetyFactor.Value;
                }
            }
            reportable = new TextReportable(Reportable.ID.SafetyFactor, eval_translator.ToGlobalSafetyFactor(safetyFactorAggr));
            evalReportable.Add(reportable);
        }

        private void GenerateLayerEvaluationData(ListReportable layerReportable, LayerContent layer, ReportTranslations reportTranslator, MeasurementSystem reportMeasurementSystem, EvaluationTranslations evalTranslator)
        {
            // A stale velocity map is updated before the values are read, so generating a report
            // can change the layer's map content.
            if (layer.VelocityMapContent.Value != null && !layer.VelocityMapContent.Value.IsMapUpToDate)
            {
                layer.VelocityMapContent.Value.UpdateMap();
            }

            var staticalReportable = new ListReportable(Reportable.ID.Statical);
            TextReportable reportable;

            // Moment, decayed area ratio, weight and wall thickness are added for every layer and
            // read .Value directly, with no validity check.
            reportable = new TextReportable(Reportable.ID.Moment, evalTranslator.ToM(layer.StaticalContent.Value.Moment.Value));
            staticalReportable.Add(reportable);

            reportable = new TextReportable(Reportable.ID.DecayedAreaRatio, evalTranslator.ToDecayedAreaRatio(layer.AreaMapContent.Value.DecayedAreaRatio.Value));
            staticalReportable.Add(reportable);

            // The total gravity force is divided by 9.81 to give the kilogram figure, e.g. 981
            // gives 100.
            reportable = new TextReportable(Reportable.ID.WeightAboveLayer, evalTranslator.ToWeightAboveLayer(layer.GForceForLayerContent.Value.TotalGForce.Value / 9.81)); // kg
            staticalReportable.Add(reportable);

            // The average wall thickness comes from the translator itself, not from the layer.
            reportable = new TextReportable(Reportable.ID.AvgWallThickness, evalTranslator.AvgWallThickness);
            staticalReportable.Add(reportable);

            // The stress, safety factor and risk rating entries appear only when the layer's
            // stress content and its value are valid.
            if (layer.StressContent.IsValid && layer.StressContent.Value.IsValid)
            {
                reportable = new TextReportable(Reportable.ID.MaxStressValue, evalTranslator.ToMaxStress(layer.StaticalContent.Value.MaxStressValue.Value));
                staticalReportable.Add(reportable);

                reportable = new TextReportable(Reportable.ID.LayerSafetyFactor, evalTranslator.ToLayerSafetyFactor(layer.StaticalContent.Value.SafetyFactor.Value));
                staticalReportable.Add(reportable);

                // The risk rating is derived from the same safety factor value as the entry above
                // it.
                reportable = new TextReportable(Reportable.ID.RiskRating, evalTranslator.ToRiskRating(layer.StaticalContent.Value.SafetyFactor.Value));
                staticalReportable.Add(reportable);
            }

            layerReportable.Add((IReportable)staticalReportable);
        }

        /// <summary>
        /// Builds a table the size of the matrix and fills it row by row through formatCell. Rows
        /// are indexed right after they are added, so Rows.Add with a count must create that many
        /// rows. Empty or null text becomes the shared TextReportable.Empty; any other text gets an
        /// id such as "Cell_1_2" for row 1, column 2.
        /// </summary>
        private TableReportable GenerateMatrix(string id, IMatrix matrix, FormatCellDelegate formatCell)
        {
            var reportable = new TableReportable(id);
            reportable.Columns.Add(matrix.ColumnCount);
            reportable.Rows.Add(matrix.RowCount);

            for (int y = 0; y < matrix.RowCount; y++)
            {
                var row = reportable.Rows[y];
                for (int x = 0; x < matrix.ColumnCount; x++)
                {
                    var formattedValue = formatCell(y, x, matrix[y, x]);
                    if (string.IsNullOrEmpty(formattedValue))
                    {
                        row[x] = TextReportable.Empty;
                    }
                    else
                    {
                        row[x] = new TextReportable(string.Format("Cell_{0}_{1}", y, x), formattedValue);
                    }
                }
            }

            return reportable;
        }

        private void OpenGeneratedDocument(string sFilePath)
        {
            try
            {
                // Passing a document path starts whatever application the shell associates with
                // its extension.
                Process.Start(sFilePath);
            }
            catch (Win32Exception e)
            {
                // "proc.Start" throws this exception if file extension (filetype) was
                // not asociated to some application.

                // If so, Open "Open with..." dialog ("shell32.dll, OpenAs_RunDLL" is a magic string)
                FLog.Error("Exception handled.", e);
                FLog.Error("Now trying to show the \"Open With...\" dialog");

                // The fallback runs rundll32 with the shell's OpenAs_RunDLL entry and the file's
                // extension, e.g. ".docx". If WINDIR is unset, Path.Combine throws
                // ArgumentNullException, which reaches GenerateReport and is logged there as a
                // warning.
                string windir = Environment.GetEnvironmentVariable("WINDIR");
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = Path.Combine(windir, "system32\\rundll32.exe");
                info.Arguments = Path.Combine(windir, "system32\\shell32.dll, OpenAs_RunDLL " +
                                       Path.GetExtension(sFilePath));
                // Shell execution is turned off because rundll32 is started directly as an
                // executable.
                info.UseShellExecute = false;
                Process.Start(info);
            }
        }

        #endregion Instance methods

        #region Static fields

        /// <summary>
        /// Represents the path of the directory containing the report templates.
        /// </summary>
        private const string c_sTemplateDirName = "Templates";
        /// <summary>
        /// Id of <see cref="TreeProperties"/>.
        /// </summary>
        private const string TreePropertiesID = "TreeProperties";
        /// <summary>
        /// Id of array "Template".
        /// </summary>
        private const string TemplateID = "Template";

        private static readonly string[] SupportedPreviewExtensions = new string[]
        {
            ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff"
        };

        #endregion Static fields

        #region Instance fields

        /// <summary>
        /// Services resolved from the registry in the constructor and kept for the controller's
        /// lifetime.
        /// </summary>
        private IRegistry registry;
        private IApplicationPaths paths;
        private IReportService reportService;
        private ITranslator translator;
        private IUnitsService unitService;

        private ProjectContent proj_cnt;
        private TreeContent tree_cnt;
        private GeneralContent tree_props_cnt;
        /// <summary>
        /// Refilled from the setting tree on each report; the controls it holds are what
        /// GenerateTreePropertiesData reads.
        /// </summary>
        private TreePropertyList tree_props;
        private ImageContainerContent img_cnt;

        /// <summary>
        /// Created in SetupGui and set to null on disposal.
        /// </summary>
        private ReportPanel gui;

        private readonly ProjectController projectController;

        /// <summary>
        /// The same list instance is given to the panel, so the panel's selected index refers to
        /// entries in this list.
        /// </summary>
        private List<IReportTemplate> templates;

        /// <summary>
        /// Receives the row, the column and the raw cell value, and returns the cell text; null or
        /// empty text yields an empty cell.
        /// </summary>
        private delegate string FormatCellDelegate(int y, int x, double value);

        #endregion Instance fields

        /// <summary>
        /// Returns the Z coordinate of the layer plane's centre when both spatial content and plane
        /// are valid, otherwise 0. GenerateReport uses it to order the layers.
        /// </summary>
        internal static double GetLayerHeight(LayerContent layer)
        {
            if (layer.SpatialContent.IsValid)
            {
                SpatialContent sp = layer.SpatialContent.Value;
                if (sp.Plane.IsValid)
                {
                    return sp.Plane.Value.Center.Z;
                }
            }
            return 0;
        }
    }
}
