/*
 * Builds WordprocessingML content and writes it out as a .docx package. The paragraph helpers wrap
 * a text string in a run, with optional after-spacing, bold, or centred small italic formatting.
 * CreateTable sets up the table properties and a column grid. CreateRow and CreateRow_1Cell_Span2
 * produce rows, and CreateTable_FirstCellBold turns a TableReportable into a full table.
 * GetColumnWidths splits a width evenly and is shared by table and row creation. CreatePackage
 * resolves translators from the registry, creates the file and lets CreateParts add the extended
 * properties part, the main document part and its child parts.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Globalization;

namespace Zennorio.Report.Docx.Templates
{
    public partial class DefaultTemplate
    {
        /// <summary>
        /// Returns an empty paragraph. When spacingAfter is null or empty, no ParagraphProperties
        /// element is added at all. Otherwise the string goes unchanged into the spacing After
        /// attribute, which WordprocessingML reads as twentieths of a point.
        /// </summary>
        public Paragraph CreateParagraph(string spacingAfter = null)
        {
            Paragraph p = new Paragraph();

            if (!string.IsNullOrEmpty(spacingAfter))
            {
                ParagraphProperties pp = new ParagraphProperties();
                SpacingBetweenLines srp = new SpacingBetweenLines() { After = spacingAfter };
                pp.Append(srp);
                p.Append(pp);
            }

            return p;
        }

        /// <summary>
        /// Unlike CreateParagraph, this always adds a ParagraphProperties element, which stays
        /// empty when no spacing is given. The text sits in a single run.
        /// </summary>
        public Paragraph CreateTextParagraph(string contents, string spacingAfter = null)
        {
            Paragraph p = new Paragraph();

            ParagraphProperties pp = new ParagraphProperties();

            if (!string.IsNullOrEmpty(spacingAfter))
            {
                SpacingBetweenLines srp = new SpacingBetweenLines() { After = spacingAfter };
                pp.Append(srp);
            }

            Run r = new Run();
            Text t = new Text();
            t.Text = contents;
            r.Append(t);
            // The properties are appended before the run because the schema requires pPr to be the
            // first child of a paragraph.
            p.Append(pp);
            p.Append(r);

            return p;
        }

        /// <summary>
        /// Bold is set twice: on the run, so the text renders bold, and on the paragraph mark run
        /// properties, so the pilcrow and any text typed after it take the same formatting.
        /// </summary>
        public Paragraph CreateTextParagraph_Bold(string contents, string spacingAfter = null)
        {
            Paragraph p = new Paragraph();

            ParagraphProperties paragraphProperties1 = new ParagraphProperties();
            ParagraphMarkRunProperties paragraphMarkRunProperties1 = new ParagraphMarkRunProperties();
            paragraphMarkRunProperties1.Append(new Bold());

            if (!string.IsNullOrEmpty(spacingAfter))
            {
                SpacingBetweenLines srp = new SpacingBetweenLines() { After = spacingAfter };
                paragraphProperties1.Append(srp);
            }

            // Spacing is appended before the mark run properties because, inside pPr, the schema
            // orders w:spacing ahead of w:rPr.
            paragraphProperties1.Append(paragraphMarkRunProperties1);

            Run r = new Run();
            RunProperties rp = new RunProperties();
            rp.Append(new Bold());

            Text t = new Text();
            t.Text = contents;
            r.Append(rp);
            r.Append(t);

            p.Append(paragraphProperties1);
            p.Append(r);

            return p;
        }

        /// <summary>
        /// Produces a centred paragraph whose single run is italic at size 20. The paragraph mark
        /// run properties carry Bold only.
        /// </summary>
        public Paragraph CreateTextParagraph_CenteredSmallItalic(string contents, string spacingAfter = null)
        {
            Paragraph p = new Paragraph();

            ParagraphProperties paragraphProperties = new ParagraphProperties();
            ParagraphMarkRunProperties paragraphMarkRunProperties = new ParagraphMarkRunProperties();
            paragraphMarkRunProperties.Append(new Bold());

            if (!string.IsNullOrEmpty(spacingAfter))
            {
                SpacingBetweenLines srp = new SpacingBetweenLines() { After = spacingAfter };
                paragraphProperties.Append(srp);
            }

            // Justification is appended after spacing and before the mark run properties, which
            // keeps the pPr child order the schema expects.
            paragraphProperties.Append(new Justification() { Val = JustificationValues.Center });
            paragraphProperties.Append(paragraphMarkRunProperties);

            Run r = new Run();
            RunProperties rp = new RunProperties();
            rp.Append(new Italic());
            // FontSize counts half-points, so "20" gives 10 pt. The complex-script size is set to
            // the same value so that text drawn with complex-script fonts matches.
            rp.Append(new FontSize() { Val = "20" });
            rp.Append(new FontSizeComplexScript() { Val = "20" });

            Text t = new Text();
            t.Text = contents;
            r.Append(rp);
            r.Append(t);

            p.Append(paragraphProperties);
            p.Append(r);

            return p;
        }

        /// <summary>
        /// Splits tableWidth into columnCount integer widths that sum exactly to tableWidth. Each
        /// column gets the floor share, and the leftover units are handed out one at a time to the
        /// currently narrowest column. Example with 9212 and 3 columns: the base is 3070 and the
        /// remainder is 2. Index 2 gets one unit, then index 1, giving [3070, 3071, 3071]. A
        /// columnCount of zero throws DivideByZeroException at the division.
        /// </summary>
        private int[] GetColumnWidths(int columnCount, int tableWidth = 9212)
        {
            int[] colWidths = new int[columnCount];

            int baseWidth = tableWidth / columnCount;

            for (int i = 0; i < columnCount; i++)
            {
                colWidths[i] = baseWidth;
            }

            // The remainder is always smaller than columnCount, so each leftover unit goes to a
            // different column and the loop ends after at most columnCount - 1 passes.
            int remainder = tableWidth % columnCount;

            while (remainder > 0)
            {
                int lowestIndex = 0;
                int lowestValue = colWidths[0];

                for (int i = 1; i < columnCount; i++)
                {
                    // The comparison uses <=, so among equally narrow columns the last index wins.
                    // This is why the extra units land on the rightmost columns first.
                    if (colWidths[i] <= lowestValue)
                    {
                        lowestIndex = i;
                        lowestValue = colWidths[i];
                    }
                }

                colWidths[lowestIndex]++;
                remainder--;
            }

            return colWidths;
        }

        /// <summary>
        /// Creates an empty table whose properties reference the "TableGrid" style by id, use an
        /// auto width of 0, and take the caller's tableLook string as the look value. The grid gets
        /// one GridColumn per column, with widths from GetColumnWidths. Rows are appended later by
        /// the caller.
        /// </summary>
        public Table CreateTable(int columnCount, string tableLook, int tableWidth = 9212)
        {
            Table t = new Table();

            TableProperties props = new TableProperties();

            TableStyle ts = new TableStyle() { Val = "TableGrid" };
            TableWidth tw = new TableWidth() { Width = "0", Type = TableWidthUnitValues.Auto };
            TableLook tlt = new TableLook() { Val = tableLook };

            props.Append(ts);
            props.Append(tw);
            props.Append(tlt);

            TableGrid tableGrid = new TableGrid();
            int[] colWidths = GetColumnWidths(columnCount, tableWidth);

            foreach (var colWidth in colWidths)
            {
                // InvariantCulture keeps the width a plain digit string whatever the current
                // culture is.
                GridColumn gridColumn = new GridColumn() { Width = colWidth.ToString(CultureInfo.InvariantCulture) };
                tableGrid.Append(gridColumn);
            }

            // Properties go in before the grid because tblPr must precede tblGrid in a table.
            t.Append(props);
            t.Append(tableGrid);

            return t;
        }

        /// <summary>
        /// Wraps each paragraph in its own cell with an explicit Dxa width. The widths come from
        /// GetColumnWidths with its default table width, not from the table the row is appended to.
        /// They therefore match the grid only when that table also used the default width. Calling
        /// it with no paragraphs throws DivideByZeroException.
        /// </summary>
        public TableRow CreateRow(params Paragraph[] cellContents)
        {
            TableRow tr = new TableRow();

            int[] colWidths = GetColumnWidths(cellContents.Length);

            for (int i = 0; i < cellContents.Length; i++)
            {
                TableCell tc = new TableCell();

                TableCellProperties tcp = new TableCellProperties();

                TableCellWidth tcw = new TableCellWidth()
                {
                    Width = colWidths[i].ToString(CultureInfo.InvariantCulture),
                    Type = TableWidthUnitValues.Dxa
                };

                tcp.Append(tcw);
                tc.Append(tcp);

                // The paragraph instance itself is attached to the cell, so it must not already
                // belong to another element. The Open XML SDK refuses to append an element that
                // has a parent.
                tc.Append(cellContents[i]);
                tr.Append(tc);
            }


            return tr;
        }

        /// <summary>
        /// Builds a one-cell row whose cell spans two grid columns and is given the full
        /// tableWidth. This only lines up with a table whose grid has two columns.
        /// </summary>
        public TableRow CreateRow_1Cell_Span2(Paragraph cellContents, int tableWidth = 9212)
        {
            TableRow tr = new TableRow();

            TableCell tc = new TableCell();

            TableCellProperties tcp = new TableCellProperties();

            TableCellWidth tcw = new TableCellWidth()
            {
                Width = tableWidth.ToString(CultureInfo.InvariantCulture),
                Type = TableWidthUnitValues.Dxa,
            };

            GridSpan gs = new GridSpan()
            {
                Val = 2
            };


            tcp.Append(tcw);
            // The gridSpan is appended after tcW, following the schema order inside tcPr.
            tcp.Append(gs);
            tc.Append(tcp);

            tc.Append(cellContents);
            tr.Append(tc);

            return tr;
        }

        /// <summary>
        /// Creates the table with one grid column per TableReportable column, then fills it row by
        /// row. Empty or missing cells become empty paragraphs. Only the cell at row 0, column 0 is
        /// bold when it has text; every other cell is plain text.
        /// </summary>
        public Table CreateTable_FirstCellBold(Zennorio.Report.ObjectModel.TableReportable tableReportable, string tableLook, int tableWidth = 9212)
        {
            Table t = CreateTable(tableReportable.Columns.Count, tableLook, tableWidth);

            for (int i = 0; i < tableReportable.Rows.Count; i++)
            {
                var row = tableReportable.Rows[i];

                Paragraph[] paragraphArray = new Paragraph[tableReportable.Columns.Count];

                for (int j = 0; j < tableReportable.Columns.Count; j++)
                {
                    string text;

                    // A null cell is treated like empty text, so it still produces a cell and the
                    // row keeps its full column count.
                    if (row[j] == null)
                    {
                        text = string.Empty;
                    }
                    else
                    {
                        // Any non-null cell is cast directly to TextReportable. A cell of another
                        // type throws InvalidCastException here.
                        text = ((Zennorio.Report.ObjectModel.TextReportable)row[j]).Text;
                    }

                    if (string.IsNullOrEmpty(text))
                    {
                        paragraphArray[j] = CreateParagraph();
                    }
                    else
                    {
                        if (j == 0 && i == 0)
                        {
                            paragraphArray[j] = CreateTextParagraph_Bold(text);
                        }
                        else
                        {
                            paragraphArray[j] = CreateTextParagraph(text);
                        }
                    }
                }

                // The row gets its cell widths from the default table width even when a custom
                // tableWidth was passed to this method.
                var r = CreateRow(paragraphArray);
                t.Append(r);
            }

            return t;
        }


        /// <summary>
        /// Both translators are resolved from the registry with GetPrefered before the file is
        /// created. EvaluationTranslations also receives the units service. Disposing the
        /// WordprocessingDocument at the end of the using block saves and closes the package,
        /// including when CreateParts throws.
        /// </summary>
        public void CreatePackage(string filePath, Zennorio.Report.ObjectModel.ReportableDictionary reportables, Zennorio.OldCommon.Module.IRegistry registry)
        {
            Zennorio.OldCommon.Translation.ITranslator translator = registry.GetPrefered<Zennorio.OldCommon.Translation.ITranslator>();
            Zennorio.Evaluation.EvaluationTranslations evalTranslator = new Zennorio.Evaluation.EvaluationTranslations(translator, registry.GetPrefered<Zennorio.Model.Units.IUnitsService>());
            ReportTranslations reportTranslator = new ReportTranslations(translator);

            using (WordprocessingDocument document = WordprocessingDocument.Create(filePath, WordprocessingDocumentType.Document))
            {
                CreateParts(document, reportables, evalTranslator, reportTranslator);
            }
        }

        /// <summary>
        /// Adds the extended file properties part at package level, then the main document part,
        /// whose content is generated from the reportables. After that it adds the web settings,
        /// document settings, styles, theme and font table parts beneath the main part. "rId3"
        /// appears twice without conflict because relationship ids are scoped to their source, here
        /// the package and the main part respectively. The styles part gets "rId1", the settings
        /// "rId2", the font table "rId4" and the theme "rId5".
        /// </summary>
        private void CreateParts(WordprocessingDocument document, Zennorio.Report.ObjectModel.ReportableDictionary reportables, Zennorio.Evaluation.EvaluationTranslations evalTranslator, ReportTranslations reportTranslator)
        {
            ExtendedFilePropertiesPart extendedFilePropertiesPart1 = document.AddNewPart<ExtendedFilePropertiesPart>("rId3");
            GenerateExtendedFilePropertiesPart1Content(extendedFilePropertiesPart1);

            MainDocumentPart mainDocumentPart1 = document.AddMainDocumentPart();
            GenerateMainDocumentPart1Content(mainDocumentPart1, reportables, evalTranslator, reportTranslator);

            WebSettingsPart webSettingsPart1 = mainDocumentPart1.AddNewPart<WebSettingsPart>("rId3");
            GenerateWebSettingsPart1Content(webSettingsPart1);

            DocumentSettingsPart documentSettingsPart1 = mainDocumentPart1.AddNewPart<DocumentSettingsPart>("rId2");
            GenerateDocumentSettingsPart1Content(documentSettingsPart1);

            StyleDefinitionsPart styleDefinitionsPart1 = mainDocumentPart1.AddNewPart<StyleDefinitionsPart>("rId1");
            GenerateStyleDefinitionsPart1Content(styleDefinitionsPart1);

            ThemePart themePart1 = mainDocumentPart1.AddNewPart<ThemePart>("rId5");
            GenerateThemePart1Content(themePart1);

            FontTablePart fontTablePart1 = mainDocumentPart1.AddNewPart<FontTablePart>("rId4");
            GenerateFontTablePart1Content(fontTablePart1);
        }

        // Generates content of extendedFilePropertiesPart1.
        private void GenerateExtendedFilePropertiesPart1Content(ExtendedFilePropertiesPart extendedFilePropertiesPart1)
        {
            // Fills the app.xml part with constant values: template, edit time, page, word, line
            // and character counts, and application data. None of these are computed from the
            // reportables.
            DocumentFormat.OpenXml.ExtendedProperties.Properties properties1 = new DocumentFormat.OpenXml.ExtendedProperties.Properties();
            // Declares the "vt" prefix used by the variant-type elements in the heading pairs and
            // titles vectors below.
            properties1.AddNamespaceDeclaration("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
            DocumentFormat.OpenXml.ExtendedProperties.Template template1 = new DocumentFormat.OpenXml.ExtendedProperties.Template();
            template1.Text = "Normal";
            DocumentFormat.OpenXml.ExtendedProperties.TotalTime totalTime1 = new DocumentFormat.OpenXml.ExtendedProperties.TotalTime();
            totalTime1.Text = "14";
            DocumentFormat.OpenXml.ExtendedProperties.Pages pages1 = new DocumentFormat.OpenXml.ExtendedProperties.Pages();
            pages1.Text = "1";
            DocumentFormat.OpenXml.ExtendedProperties.Words words1 = new DocumentFormat.OpenXml.ExtendedProperties.Words();
            words1.Text = "54";
            DocumentFormat.OpenXml.ExtendedProperties.Characters characters1 = new DocumentFormat.OpenXml.ExtendedProperties.Characters();
            characters1.Text = "375";
            DocumentFormat.OpenXml.ExtendedProperties.Application application1 = new DocumentFormat.OpenXml.ExtendedProperties.Application();
            application1.Text = "Microsoft Office Word";
            DocumentFormat.OpenXml.ExtendedProperties.DocumentSecurity documentSecurity1 = new DocumentFormat.OpenXml.ExtendedProperties.DocumentSecurity();
            documentSecurity1.Text = "0";
            DocumentFormat.OpenXml.ExtendedProperties.Lines lines1 = new DocumentFormat.OpenXml.ExtendedProperties.Lines();
            lines1.Text = "3";
            DocumentFormat.OpenXml.ExtendedProperties.Paragraphs paragraphs1 = new DocumentFormat.OpenXml.ExtendedProperties.Paragraphs();
            paragraphs1.Text = "1";
            DocumentFormat.OpenXml.ExtendedProperties.ScaleCrop scaleCrop1 = new DocumentFormat.OpenXml.ExtendedProperties.ScaleCrop();
            scaleCrop1.Text = "false";

            DocumentFormat.OpenXml.ExtendedProperties.HeadingPairs headingPairs1 = new DocumentFormat.OpenXml.ExtendedProperties.HeadingPairs();

            // HeadingPairs is a vector of two variants: a group name ("Title") followed by the
            // number of titles in that group (1). Size must equal the number of variants appended.
            DocumentFormat.OpenXml.VariantTypes.VTVector vTVector1 = new DocumentFormat.OpenXml.VariantTypes.VTVector() { BaseType = DocumentFormat.OpenXml.VariantTypes.VectorBaseValues.Variant, Size = (UInt32Value)2U };

            DocumentFormat.OpenXml.VariantTypes.Variant variant1 = new DocumentFormat.OpenXml.VariantTypes.Variant();
            DocumentFormat.OpenXml.VariantTypes.VTLPSTR vTLPSTR1 = new DocumentFormat.OpenXml.VariantTypes.VTLPSTR();
            vTLPSTR1.Text = "Title";

            variant1.Append(vTLPSTR1);

            DocumentFormat.OpenXml.VariantTypes.Variant variant2 = new DocumentFormat.OpenXml.VariantTypes.Variant();
            DocumentFormat.OpenXml.VariantTypes.VTInt32 vTInt321 = new DocumentFormat.OpenXml.VariantTypes.VTInt32();
            vTInt321.Text = "1";

            variant2.Append(vTInt321);

            vTVector1.Append(variant1);
            vTVector1.Append(variant2);

            headingPairs1.Append(vTVector1);

            DocumentFormat.OpenXml.ExtendedProperties.TitlesOfParts titlesOfParts1 = new DocumentFormat.OpenXml.ExtendedProperties.TitlesOfParts();

            // TitlesOfParts holds one entry, matching the count of 1 given in the heading pair.
            // Its Size is therefore 1.
            DocumentFormat.OpenXml.VariantTypes.VTVector vTVector2 = new DocumentFormat.OpenXml.VariantTypes.VTVector() { BaseType = DocumentFormat.OpenXml.VariantTypes.VectorBaseValues.Lpstr, Size = (UInt32Value)1U };
            DocumentFormat.OpenXml.VariantTypes.VTLPSTR vTLPSTR2 = new DocumentFormat.OpenXml.VariantTypes.VTLPSTR();
            vTLPSTR2.Text = "";

            vTVector2.Append(vTLPSTR2);

            titlesOfParts1.Append(vTVector2);
            DocumentFormat.OpenXml.ExtendedProperties.Company company1 = new DocumentFormat.OpenXml.ExtendedProperties.Company();
            company1.Text = "";
            DocumentFormat.OpenXml.ExtendedProperties.LinksUpToDate linksUpToDate1 = new DocumentFormat.OpenXml.ExtendedProperties.LinksUpToDate();
            linksUpToDate1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.CharactersWithSpaces charactersWithSpaces1 = new DocumentFormat.OpenXml.ExtendedProperties.CharactersWithSpaces();
            charactersWithSpaces1.Text = "428";
            DocumentFormat.OpenXml.ExtendedProperties.SharedDocument sharedDocument1 = new DocumentFormat.OpenXml.ExtendedProperties.SharedDocument();
            sharedDocument1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.HyperlinksChanged hyperlinksChanged1 = new DocumentFormat.OpenXml.ExtendedProperties.HyperlinksChanged();
            hyperlinksChanged1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.ApplicationVersion applicationVersion1 = new DocumentFormat.OpenXml.ExtendedProperties.ApplicationVersion();
            applicationVersion1.Text = "12.0000";

            // The elements are appended in the sequence the extended-properties schema defines for
            // its children.
            properties1.Append(template1);
            properties1.Append(totalTime1);
            properties1.Append(pages1);
            properties1.Append(words1);
            properties1.Append(characters1);
            properties1.Append(application1);
            properties1.Append(documentSecurity1);
            properties1.Append(lines1);
            properties1.Append(paragraphs1);
            properties1.Append(scaleCrop1);
            properties1.Append(headingPairs1);
            properties1.Append(titlesOfParts1);
            properties1.Append(company1);
            properties1.Append(linksUpToDate1);
            properties1.Append(charactersWithSpaces1);
            properties1.Append(sharedDocument1);
            properties1.Append(hyperlinksChanged1);
            properties1.Append(applicationVersion1);

            // Assigning Properties makes this element the part's root, and it is written when the
            // document is disposed.
            extendedFilePropertiesPart1.Properties = properties1;
        }
    }
}
