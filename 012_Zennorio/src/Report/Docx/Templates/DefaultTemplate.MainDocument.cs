/*
 * Builds the whole main body of a Word report from a dictionary of reportables, using two
 * translation sets for the fixed labels. The output follows a fixed order: centred title, then
 * optional project name, generation date and time, species and notes paragraphs. After that come a
 * tree-properties table filled through DocxHelper.ProcessTreeProperties callbacks, an evaluation
 * table grouped by header rows, a per-layer summary table, an optional overall safety factor,
 * per-layer detail tables, and images with captions. Optional header paragraphs are held in
 * nullable locals and later blocks in an element list, and are appended to the body only at the
 * end, just before the section properties. The layers list is read with Find rather than TryFind
 * and used directly by two loops, so the code expects that entry to be present.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Zennorio.Evaluation;
using Zennorio.Report.InterProcess;
using Zennorio.Report.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zennorio.Report.Docx.Templates
{
    public partial class DefaultTemplate
    {
        // Generates content of mainDocumentPart1.
        private void GenerateMainDocumentPart1Content(MainDocumentPart mainDocumentPart1, ReportableDictionary reportables, EvaluationTranslations evalTranslator, ReportTranslations reportTranslator)
        {
            // The prefixes declared here are written on the root document element. The w prefix is
            // the WordprocessingML main namespace that every generated paragraph, run and table
            // belongs to.
            var document = new Document();
            document.AddNamespaceDeclaration("ve", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            document.AddNamespaceDeclaration("o", "urn:schemas-microsoft-com:office:office");
            document.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            document.AddNamespaceDeclaration("m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
            document.AddNamespaceDeclaration("v", "urn:schemas-microsoft-com:vml");
            document.AddNamespaceDeclaration("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            document.AddNamespaceDeclaration("w10", "urn:schemas-microsoft-com:office:word");
            document.AddNamespaceDeclaration("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            document.AddNamespaceDeclaration("wne", "http://schemas.microsoft.com/office/word/2006/wordml");

            // Collects every block of the report; nothing is appended to it until the end of the
            // method, so build order and output order are independent.
            DocumentFormat.OpenXml.Wordprocessing.Body body = new DocumentFormat.OpenXml.Wordprocessing.Body();
            // Title paragraph; the rsid attributes are literal revision identifiers copied onto
            // the elements and carry no report data.
            DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph1 = new DocumentFormat.OpenXml.Wordprocessing.Paragraph() { RsidParagraphMarkRevision = (DocumentFormat.OpenXml.HexBinaryValue)"00C145C2", RsidParagraphAddition = (DocumentFormat.OpenXml.HexBinaryValue)"00F63E40", RsidParagraphProperties = (DocumentFormat.OpenXml.HexBinaryValue)"00C145C2", RsidRunAdditionDefault = (DocumentFormat.OpenXml.HexBinaryValue)"0064777B" };

            DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties paragraphProperties1 = new DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties();
            // After = "0" removes the gap after the title so it stacks tightly with the project
            // name and date lines below.
            DocumentFormat.OpenXml.Wordprocessing.SpacingBetweenLines spacingBetweenLines1 = new DocumentFormat.OpenXml.Wordprocessing.SpacingBetweenLines() { After = (DocumentFormat.OpenXml.StringValue)"0" };
            DocumentFormat.OpenXml.Wordprocessing.Justification justification1 = new DocumentFormat.OpenXml.Wordprocessing.Justification() { Val = JustificationValues.Center };

            // These properties format only the paragraph mark. The run below repeats the same
            // font, bold and size so the visible title text matches; changing one set without the
            // other makes them differ.
            DocumentFormat.OpenXml.Wordprocessing.ParagraphMarkRunProperties paragraphMarkRunProperties1 = new DocumentFormat.OpenXml.Wordprocessing.ParagraphMarkRunProperties();
            DocumentFormat.OpenXml.Wordprocessing.RunFonts runFonts6 = new DocumentFormat.OpenXml.Wordprocessing.RunFonts() { Ascii = (DocumentFormat.OpenXml.StringValue)"Arial", HighAnsi = (DocumentFormat.OpenXml.StringValue)"Arial", ComplexScript = (DocumentFormat.OpenXml.StringValue)"Arial" };
            DocumentFormat.OpenXml.Wordprocessing.Bold bold1 = new DocumentFormat.OpenXml.Wordprocessing.Bold();
            // WordprocessingML sizes are in half-points, so "36" gives 18 pt text; the
            // complex-script size is kept equal so every script renders alike.
            DocumentFormat.OpenXml.Wordprocessing.FontSize fontSize1 = new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = (DocumentFormat.OpenXml.StringValue)"36" };
            DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript fontSizeComplexScript1 = new DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript() { Val = (DocumentFormat.OpenXml.StringValue)"36" };

            // Children are appended in the sequence the schema defines (fonts, bold, size,
            // complex-script size); reordering them can produce XML that strict consumers reject.
            paragraphMarkRunProperties1.Append(runFonts6);
            paragraphMarkRunProperties1.Append(bold1);
            paragraphMarkRunProperties1.Append(fontSize1);
            paragraphMarkRunProperties1.Append(fontSizeComplexScript1);

            // Same schema ordering rule for paragraph properties: spacing, then justification,
            // then the mark run properties last.
            paragraphProperties1.Append(spacingBetweenLines1);
            paragraphProperties1.Append(justification1);
            paragraphProperties1.Append(paragraphMarkRunProperties1);



            DocumentFormat.OpenXml.Wordprocessing.Run run1 = new DocumentFormat.OpenXml.Wordprocessing.Run() { RsidRunProperties = (DocumentFormat.OpenXml.HexBinaryValue)"00C145C2" };

            DocumentFormat.OpenXml.Wordprocessing.RunProperties runProperties1 = new DocumentFormat.OpenXml.Wordprocessing.RunProperties();
            DocumentFormat.OpenXml.Wordprocessing.RunFonts runFonts7 = new DocumentFormat.OpenXml.Wordprocessing.RunFonts() { Ascii = (DocumentFormat.OpenXml.StringValue)"Arial", HighAnsi = (DocumentFormat.OpenXml.StringValue)"Arial", ComplexScript = (DocumentFormat.OpenXml.StringValue)"Arial" };
            DocumentFormat.OpenXml.Wordprocessing.Bold bold2 = new DocumentFormat.OpenXml.Wordprocessing.Bold();
            DocumentFormat.OpenXml.Wordprocessing.FontSize fontSize2 = new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = (DocumentFormat.OpenXml.StringValue)"36" };
            DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript fontSizeComplexScript2 = new DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript() { Val = (DocumentFormat.OpenXml.StringValue)"36" };

            runProperties1.Append(runFonts7);
            runProperties1.Append(bold2);
            runProperties1.Append(fontSize2);
            runProperties1.Append(fontSizeComplexScript2);
            // The title text comes from the report translator, not from reportables, so this
            // paragraph is written for every report.
            DocumentFormat.OpenXml.Wordprocessing.Text text5 = new DocumentFormat.OpenXml.Wordprocessing.Text();
            text5.Text = reportTranslator.DocumentTitle;

            run1.Append(runProperties1);
            run1.Append(text5);

            // Paragraph properties must precede the run inside the paragraph.
            paragraph1.Append(paragraphProperties1);
            paragraph1.Append(run1);

            //ProjectName
            DocumentFormat.OpenXml.Wordprocessing.Paragraph? projectNameParagraph = null;
            // Built only when a ProjectName text entry exists; otherwise the local stays null and
            // the body assembly below skips it.
            if (reportables.TryFind<TextReportable>(Reportable.ID.ProjectName, out var projectNameReport))
            {
                projectNameParagraph = new Paragraph() { RsidParagraphMarkRevision = (HexBinaryValue)"00C145C2", RsidParagraphAddition = (HexBinaryValue)"0064777B", RsidParagraphProperties = (HexBinaryValue)"00C145C2", RsidRunAdditionDefault = (HexBinaryValue)"0064777B" };
                ParagraphProperties paragraphProperties = new ParagraphProperties();
                SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines() { After = "0" };
                Justification justification = new Justification() { Val = JustificationValues.Center };
                ParagraphMarkRunProperties paragraphMarkRunProperties = new ParagraphMarkRunProperties();
                RunFonts runFonts1 = new RunFonts() { Ascii = (StringValue)"Arial", HighAnsi = (StringValue)"Arial", ComplexScript = (StringValue)"Arial" };
                paragraphMarkRunProperties.Append(runFonts1);
                paragraphProperties.Append(spacingBetweenLines);
                paragraphProperties.Append(justification);
                paragraphProperties.Append(paragraphMarkRunProperties);

                Run run2 = new Run() { RsidRunProperties = (DocumentFormat.OpenXml.HexBinaryValue)"00C145C2" };
                RunProperties runProperties2 = new RunProperties();
                RunFonts runFonts = new RunFonts() { Ascii = (StringValue)"Arial", HighAnsi = (StringValue)"Arial", ComplexScript = (StringValue)"Arial" };

                runProperties2.Append(runFonts);
                Text text = new Text();
                text.Text = projectNameReport.Text;

                run2.Append(runProperties2);
                run2.Append(text);
                projectNameParagraph.Append(paragraphProperties);
                projectNameParagraph.Append(run2);
            }

            //GenerationDate/Time
            DocumentFormat.OpenXml.Wordprocessing.Paragraph? genDateTimeParagraph = null;
            // Date and time share one line, so both entries are required; if either is missing the
            // whole line is left out.
            if (reportables.TryFind<TextReportable>(Reportable.ID.GenerationDate, out var genDateReport) && reportables.TryFind<TextReportable>(Reportable.ID.GenerationTime, out var genTimeReport))
            {
                genDateTimeParagraph = new Paragraph() { RsidParagraphMarkRevision = (HexBinaryValue)"00C145C2", RsidParagraphAddition = (HexBinaryValue)"0064777B", RsidParagraphProperties = (HexBinaryValue)"00C145C2", RsidRunAdditionDefault = (HexBinaryValue)"0064777B" };
                ParagraphProperties paragraphProperties = new ParagraphProperties();
                Justification justification = new Justification() { Val = JustificationValues.Center };
                ParagraphMarkRunProperties paragraphMarkRunProperties = new ParagraphMarkRunProperties();
                RunFonts runFonts1 = new RunFonts() { Ascii = (StringValue)"Arial", HighAnsi = (StringValue)"Arial", ComplexScript = (StringValue)"Arial" };
                Italic italic = new Italic();
                // "18" half-points gives 9 pt italic text; unlike the title and project name there
                // is no SpacingBetweenLines, so default spacing applies after this line.
                FontSize fontSize = new FontSize() { Val = "18" };
                FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript() { Val = "18", };
                paragraphMarkRunProperties.Append(runFonts1);
                paragraphMarkRunProperties.Append(italic);
                paragraphMarkRunProperties.Append(fontSize);
                paragraphMarkRunProperties.Append(fontSizeComplexScript);
                paragraphProperties.Append(justification);
                paragraphProperties.Append(paragraphMarkRunProperties);
                Run run2 = new Run() { RsidRunProperties = (HexBinaryValue)"00C145C2" };
                RunProperties runProperties2 = new RunProperties();
                RunFonts runFonts = new RunFonts() { Ascii = (StringValue)"Arial", HighAnsi = (StringValue)"Arial", ComplexScript = (StringValue)"Arial" };
                Italic italic2 = new Italic();
                FontSize fontSize3 = new FontSize() { Val = "18" };
                FontSizeComplexScript fontSizeComplexScript3 = new FontSizeComplexScript() { Val = "18", };

                runProperties2.Append(runFonts);
                runProperties2.Append(italic2);
                runProperties2.Append(fontSize3);
                runProperties2.Append(fontSizeComplexScript3);
                Text text = new Text();
                // Joins the two texts with one space, e.g. date "D" and time "T" become "D T".
                text.Text = genDateReport.Text + " " + genTimeReport.Text;

                run2.Append(runProperties2);
                run2.Append(text);
                genDateTimeParagraph.Append(paragraphProperties);
                genDateTimeParagraph.Append(run2);
            }

            //SpeciesName
            DocumentFormat.OpenXml.Wordprocessing.Paragraph? speciesNameParagraph = null;
            // The bold translated label comes from CreateTextParagraph_Bold; the species value is
            // added as a second, unformatted run in the same paragraph.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Tree.SpeciesName, out var speciesNameReport))
            {
                speciesNameParagraph = CreateTextParagraph_Bold(reportTranslator.SelectedSpecies, "0");
                var run = new Run() { };
                // Preserve keeps the leading space that separates label from value; without it XML
                // whitespace handling could drop it, e.g. "Species" and "Oak" could show as
                // "SpeciesOak".
                var runText = new Text
                {
                    Space = SpaceProcessingModeValues.Preserve,
                    Text = " " + speciesNameReport.Text
                };

                run.Append(runText);
                speciesNameParagraph.Append(run);
            }

            //ProjectNotes
            DocumentFormat.OpenXml.Wordprocessing.Paragraph? projectNotesParagraph = null;
            // Notes are skipped when the entry is missing or holds only whitespace, so an empty
            // notes heading never appears.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Tree.ProjectNotes, out var projectNotesReport) && !string.IsNullOrWhiteSpace(projectNotesReport.Text))
            {
                projectNotesParagraph = CreateTextParagraph_Bold(reportTranslator.ProjectNotes, "0");
                List<string> lines = new List<string>();

                // ReadLine splits on \n, \r or \r\n and strips the terminators; a trailing newline
                // does not yield an extra empty line.
                using (var reader = new System.IO.StringReader(projectNotesReport.Text))
                {
                    string? line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }

                    // Create Run with Texts and Breaks (NL)
                    Run runNotes = new Run();

                    for (int i = 0; i < lines.Count; i++)
                    {
                        // A break precedes every line except the first, so N lines give N-1
                        // breaks; "a\nb\nc" becomes " a", break, "b", break, "c".
                        if (i > 0)
                        {
                            runNotes.Append(new Break());
                        }

                        Text textNotes = new Text
                        {
                            // Preserve beginning/ending whitespace
                            Space = SpaceProcessingModeValues.Preserve,
                            Text = (i == 0 ? " " : string.Empty) + lines[i]
                        };
                        runNotes.Append(textNotes);
                    }
                    projectNotesParagraph.Append(runNotes);
                }
            }

            // Two-column table for tree properties; its rows appear in the order
            // ProcessTreeProperties invokes the callbacks below.
            DocumentFormat.OpenXml.Wordprocessing.Table table1 = CreateTable(2, "04A0", 9212);
            // Three callbacks handle the three property kinds: text entries give a label/value
            // row, header entries give a full-width bold row, choice entries give a row with the
            // joined selection.
            DocxHelper.ProcessTreeProperties(reportables, new Action<string, TextReportable>((name, reportable) =>
            {
                table1.Append(CreateRow(CreateTextParagraph_Bold(name, null), CreateTextParagraph(reportable.Text, null)));
            }), new Action<string, HeaderReportable>((name, reportable) =>
            {
                // A header row is a single cell spanning both columns, used as a section label
                // inside the table.
                table1.Append((CreateRow_1Cell_Span2(CreateTextParagraph_Bold(name, null), 9212)));
            }), new Action<string, ChoiceReportable>((name, choice) =>
            {
                // Joins the selection with ", ": ["A", "B", "C"] gives "A, B, C", a single item
                // gives just that item, and an empty selection gives an empty value cell.
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < choice.Selection.Count; i++)
                {
                    if (i != 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(choice.Selection[i]);
                }
                table1.Append(CreateRow(CreateTextParagraph_Bold(name, null), CreateTextParagraph(builder.ToString(), null)));
            }));

            // Empty spacer paragraph placed between the tree-properties table and the evaluation
            // block so the two tables do not sit directly against each other.
            var paragraph2 = CreateParagraph("0");

            // Used by both the summary loop and the detail loop below without a null check.
            var layers = reportables.Find<ListReportable>(Reportable.ID.Tree.Layers);
            // Holds every block after the spacer, in output order; it is appended to the body
            // after table1 and paragraph2.
            List<OpenXmlElement> elements = new List<OpenXmlElement>();

            // Caption written above the evaluation table.
            elements.Add(CreateTextParagraph(reportTranslator.Evaluation, "0"));
            // Evaluation table: the four group header rows (wind, crown, trunk, tree) are always
            // written, while each value row appears only if its entry is found.
            var table2 = CreateTable(2, "04A0", 9212); // - wind group
            table2.Append(CreateRow_1Cell_Span2(CreateTextParagraph_Bold(evalTranslator.WindGroup, null), 9212));
            // The out variable reportable is reused by the following TryFind calls; each
            // successful call overwrites it before its row is built.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.WindModel, out var reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.WindModel, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.TerrainCategory, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.TerrainCategory, null), CreateTextParagraph(reportable.Text, null)));

            // Unlike the other rows, the wind velocity label comes from a reportable rather than
            // the translator, so both the name and value entries are needed for the row.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.WindVelocity_Name, out var reportableName)
                && reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.WindVelocity_Value, out var reportableValue))
                    table2.Append(CreateRow(CreateTextParagraph(reportableName.Text, null), CreateTextParagraph(reportableValue.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.DryAirTemperature, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.DryAirTemperature, null), CreateTextParagraph(reportable.Text, null)));

            // Crown group rows: model, area, then top, centre and bottom heights, each written
            // only when found.
            table2.Append(CreateRow_1Cell_Span2(CreateTextParagraph_Bold(evalTranslator.CrownGroup, null), 9212));
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.CrownModel, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.CrownModel, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.Area, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.Area, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.TopHeight, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.TopHeight, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.CenterHeight, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.CenterHeight, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.BottomHeight, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.BottomHeight, null), CreateTextParagraph(reportable.Text, null)));

            // Trunk group holds only tilt angle and tilt direction.
            table2.Append(CreateRow_1Cell_Span2(CreateTextParagraph_Bold(evalTranslator.TrunkGroup, null), 9212));
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.TiltAngle, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.TiltAngle, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.TiltDirection, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.TiltDirection, null), CreateTextParagraph(reportable.Text, null)));

            table2.Append(CreateRow_1Cell_Span2(CreateTextParagraph_Bold(evalTranslator.TreeGroup, null), 9212)); // tree group
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.WindLoad, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.WindLoad, null), CreateTextParagraph(reportable.Text, null)));

            // This row reuses the CenterHeight label, so the same label can appear twice in the
            // table: once under the crown group and once under the tree group.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.CalculatedCenterHeight, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.CenterHeight, null), CreateTextParagraph(reportable.Text, null)));
            
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.DragFactor, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.DragFactor, null), CreateTextParagraph(reportable.Text, null)));

            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.YieldStrength, out reportable))
                table2.Append(CreateRow(CreateTextParagraph(evalTranslator.YieldStrength, null), CreateTextParagraph(reportable.Text, null)));
            
            // The finished evaluation table is queued after its caption.
            elements.Add(table2);

            // Spacer between the evaluation table and the layer summary table.
            elements.Add(CreateParagraph("0"));
            // Five-column layer summary; the bold header row is always written, followed by one
            // row per qualifying layer.
            var table3 = CreateTable(5, "04A0", 9212);
            table3.Append(CreateRow(CreateTextParagraph_Bold(evalTranslator.LayerName_Header, null), CreateTextParagraph_Bold(evalTranslator.Height_Header, null), CreateTextParagraph_Bold(evalTranslator.DecayedAreaRatio, null), CreateTextParagraph_Bold(evalTranslator.SafetyFactor_Header, null), CreateTextParagraph_Bold(evalTranslator.RiskRating_Header, null)));
            for (int i = 0; i < layers.Count; i++)
            {
                // A summary row needs the layer list with name, height, a statical sub-list and
                // the decayed area ratio; a layer lacking any of these is left out of the summary
                // but can still appear in the detail section below.
                if (layers.TryGet<ListReportable>(i, out var layer)
                    && layer.TryGet<TextReportable>(Reportable.ID.LayerName, out var nameReport)
                    && layer.TryGet<TextReportable>(Reportable.ID.Height, out var heightReport)
                    && layer.TryGet<ListReportable>(Reportable.ID.Statical, out var staticalData)
                    && staticalData.TryGet<TextReportable>(Reportable.ID.DecayedAreaRatio, out var decayedRatioReport))
                {
                    // Safety factor and risk rating are optional; their return values are ignored
                    // and the null-conditional reads turn a missing entry into an empty cell.
                    staticalData.TryGet<TextReportable>(Reportable.ID.LayerSafetyFactor, out var layerSafetyReport);

                    staticalData.TryGet<TextReportable>(Reportable.ID.RiskRating, out var riskReport);
                    table3.Append(CreateRow(CreateTextParagraph(nameReport.Text, null), CreateTextParagraph(heightReport.Text, null), CreateTextParagraph(decayedRatioReport.Text, null), CreateTextParagraph(layerSafetyReport?.Text ?? string.Empty, null), CreateTextParagraph(riskReport?.Text ?? string.Empty, null)));
                }
            }
            elements.Add(table3);

            // Overall safety factor appears only when present; it is written as the bold label
            // with a colon followed by the value, e.g. "Label:  value", with two preserved spaces.
            if (reportables.TryFind<TextReportable>(Reportable.ID.Evaluation.SafetyFactor, out reportable))
            {
                var paragraph = CreateTextParagraph_Bold(reportTranslator.SafetyFactor + ":", "0");
                var run = new Run() { };
                var runText = new Text
                {
                    Space = SpaceProcessingModeValues.Preserve,
                    Text = "  " + reportable.Text
                };

                run.Append(runText);
                paragraph.Append(run);
                // Spacer placed before the safety-factor paragraph, separating it from the summary
                // table.
                elements.Add(CreateParagraph("0"));
                elements.Add(paragraph);
            }

            // Detail section, written once for each entry of the layers list that is itself a
            // list.
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers.TryGet<ListReportable>(i, out var layer))
                {
                    // The layer heading is preceded by two empty paragraphs; if the layer has no
                    // name, the heading and both spacers are left out but the detail tables are
                    // still written.
                    if (layer.TryGet<TextReportable>(Reportable.ID.LayerName, out var layerName))
                    {
                        elements.Add(CreateParagraph("0"));
                        elements.Add(CreateParagraph("0"));
                        elements.Add(CreateTextParagraph_Bold(layerName.Text, "8"));
                    }
                    // The spatial-data caption and its table are added for every such layer, even
                    // when none of the three rows below is found.
                    elements.Add(CreateTextParagraph(reportTranslator.SpatialData, "0"));

                    var table = CreateTable(2, "04A0", 9212); // Spatial data

                    if (layer.TryGet<TextReportable>(Reportable.ID.Height, out var heightReport))
                    {
                        TableRow row = CreateRow(CreateTextParagraph(evalTranslator.Height_Header, null), CreateTextParagraph(heightReport.Text, null));
                        table.Append(row);
                    }
                    if (layer.TryGet<ChoiceReportable>(Reportable.ID.SensorPositionScheme, out var schemeReport))
                    {
                        // Only the first selected entry of the sensor position scheme is written.
                        TableRow row = CreateRow(CreateTextParagraph(reportTranslator.SensorPositionScheme, null), CreateTextParagraph(schemeReport.Selection[0], null));
                        table.Append(row);
                    }
                    if (layer.TryGet<TextReportable>(Reportable.ID.SensorCount, out var sensorCountReport))
                    {
                        TableRow row = CreateRow(CreateTextParagraph(reportTranslator.SensorCount, null), CreateTextParagraph(sensorCountReport.Text, null));
                        table.Append(row);
                    }

                    elements.Add(table);
                    // Sensor positions form their own two-column table, written only when the
                    // position list exists.
                    if (layer.TryGet<ListReportable>(Reportable.ID.SensorPositionData, out var positionsList))
                    {
                        elements.Add(CreateParagraph("0"));
                        elements.Add(CreateTextParagraph(reportTranslator.SensorPositions, "0"));

                        Table posTable = CreateTable(2, "04A0", 9212);
                        for (int pos = 0; pos < positionsList.Count; pos++)
                        {
                            if (positionsList.TryGet<TextReportable>(pos, out var posReport))
                            {
                                // Underscores in the entry ID become spaces for the label cell,
                                // e.g. an ID "Sensor_1" shows as "Sensor 1"; entries that are not
                                // text are skipped.
                                var posRow = CreateRow(CreateTextParagraph(posReport.ID.Replace('_', ' '), null), CreateTextParagraph(posReport.Text, null));
                                posTable.Append(posRow);
                            }
                        }

                        elements.Add(posTable);
                    }


                    // The time matrix is shown only when both the matrix and its units are
                    // present; the caption reads "label (units)", e.g. units "ms" gives "label
                    // (ms)".
                    if (layer.TryGet<TableReportable>(Reportable.ID.AverageAbsoluteTimeMatrix, out var timeMatrix) && layer.TryGet<TextReportable>(Reportable.ID.TimeMatrixUnits, out var timeUnits))
                    {
                        elements.Add(CreateParagraph("0"));
                        elements.Add(CreateTextParagraph(reportTranslator.TimeData + " (" + timeUnits.Text + ")", "0"));
                        var timeTable = CreateTable_FirstCellBold(timeMatrix, "04A0", 9212);
                        elements.Add(timeTable);
                    }
                    // Same pattern for the velocity matrix: both the matrix and its units entry
                    // are needed, and the units are appended in parentheses to the caption.
                    if (layer.TryGet<TableReportable>(Reportable.ID.VelocityMatrix, out var velocityMatrix) && layer.TryGet<TextReportable>(Reportable.ID.VelocityMatrixUnits, out var velUnits))
                    {
                        elements.Add(CreateParagraph("0"));
                        elements.Add(CreateTextParagraph(reportTranslator.VelocityData + " (" + velUnits.Text + ")", "0"));
                        var velTable = CreateTable_FirstCellBold(velocityMatrix, "04A0", 9212);
                        elements.Add(velTable);
                    }
                }
            }

            // Each image entry adds the image element built by DocxHelper.LoadImage from the main
            // part and file path, then a small centred italic caption, then a spacer; entries that
            // are not images are skipped.
            if (reportables.TryFind<ListReportable>(Reportable.ID.Images, out var imagesReportable))
            {
                elements.Add(CreateParagraph("0"));
                for (int i = 0; i < imagesReportable.Count; i++)
                {
                    if (imagesReportable.TryGet<ImageReportable>(i, out var imageReport))
                    {
                        elements.Add(DocxHelper.LoadImage(mainDocumentPart1, imageReport.FilePath));
                        elements.Add(CreateTextParagraph_CenteredSmallItalic(imageReport.Title, null));
                        elements.Add(CreateParagraph("0"));
                    }
                }
            }

            // Final empty paragraph placed after all content and before the section properties.
            Paragraph paragraph3 = new Paragraph() { RsidParagraphAddition = (HexBinaryValue)"0064777B", RsidRunAdditionDefault = (HexBinaryValue)"0064777B" };

            // The section properties appended last in the body set the page layout for the
            // document's final section, which here is the whole document.
            SectionProperties sectionProperties1 = new SectionProperties() { RsidR = (HexBinaryValue)"0064777B", RsidSect = (HexBinaryValue)"00F63E40" };
            // Page dimensions and margins are in twentieths of a point; the width of 11906 minus
            // the two side margins of 1417 leaves 9072 for text.
            PageSize pageSize1 = new PageSize() { Width = 11906U, Height = 16838U };
            PageMargin pageMargin1 = new PageMargin() { Top = 1417, Right = 1417U, Bottom = 1417, Left = 1417U, Header = 708U, Footer = 708U, Gutter = 0U };
            Columns columns1 = new Columns() { Space = "708" };
            DocGrid docGrid1 = new DocGrid() { LinePitch = 360 };

            sectionProperties1.Append(pageSize1);
            sectionProperties1.Append(pageMargin1);
            sectionProperties1.Append(columns1);
            sectionProperties1.Append(docGrid1);

            // Assembly order: title first, then whichever optional header paragraphs were built,
            // in a fixed sequence.
            body.Append(paragraph1);

            if (projectNameParagraph != null)
            {
                body.Append(projectNameParagraph);
            }
            if (genDateTimeParagraph != null)
            {
                body.Append(genDateTimeParagraph);
            }
            if (speciesNameParagraph != null)
            {
                body.Append(speciesNameParagraph);
            }
            if (projectNotesParagraph != null)
            {
                body.Append(projectNotesParagraph);
            }

            // The tree-properties table is appended even if no callback added a row.
            body.Append(table1);
            body.Append(paragraph2);

            // Queued evaluation, summary, detail and image blocks go in the order they were added
            // to the list.
            foreach (var element in elements)
                body.Append(element);
            body.Append(paragraph3);
            // Section properties must be the last child of the body, so they are appended after
            // every content block.
            body.Append(sectionProperties1);

            document.Append(body);

            // Makes this document the root element of the main part; the method's output is this
            // tree.
            mainDocumentPart1.Document = document;
        }
    }

}
