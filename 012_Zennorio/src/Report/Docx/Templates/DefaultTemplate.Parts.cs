using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Zennorio.Report.Docx.Templates
{
    public partial class DefaultTemplate
    {
        // Generates content of webSettingsPart1.
        private void GenerateWebSettingsPart1Content(WebSettingsPart webSettingsPart1)
        {
            WebSettings webSettings1 = new WebSettings();
            webSettings1.Append(new OptimizeForBrowser());
            // AllowPNG lets the document keep PNG as a picture format when saved for the web.
            webSettings1.Append(new AllowPNG());

            webSettingsPart1.WebSettings = webSettings1;
        }

        // Generates content of documentSettingsPart1.
        private void GenerateDocumentSettingsPart1Content(DocumentSettingsPart documentSettingsPart1)
        {
            // Children follow the order of the settings schema.
            Settings settings1 = new Settings();
            // The zoom is stored as a percentage string.
            settings1.Append(new Zoom() { Percent = "100" });
            // Tab stops are in twips: 708 / 1440 = 0.49 in between default tab stops.
            settings1.Append(new DefaultTabStop() { Val = 708 });
            // The hyphenation zone is also in twips: 425 is about 0.3 in.
            settings1.Append(new HyphenationZone() { Val = "425" });
            settings1.Append(new CharacterSpacingControl() { Val = CharacterSpacingValues.DoNotCompress });
            // The compatibility mode value selects which layout rules a reader applies to this
            // document. Changing it can move text and tables.
            settings1.Append(new Compatibility(new CompatibilitySetting() { Name = CompatSettingNameValues.CompatibilityMode, Uri = "http://schemas.microsoft.com/office/word", Val = "12" }));
            settings1.Append(new ThemeFontLanguages() { Val = "en-US" });
            // The decimal symbol and list separator are used when fields calculate values. They
            // must not be the same character.
            settings1.Append(new DecimalSymbol() { Val = "." });
            settings1.Append(new ListSeparator() { Val = "," });

            // Assigning the root writes it into the part. Children appended after this point still
            // end up in the saved part.
            documentSettingsPart1.Settings = settings1;
        }

        // Generates content of styleDefinitionsPart1.
        private void GenerateStyleDefinitionsPart1Content(StyleDefinitionsPart styleDefinitionsPart1)
        {
            Styles styles1 = new Styles();

            // Arial 10 pt with 10 pt spacing after a paragraph, unless a paragraph sets its own.
            DocDefaults docDefaults1 = new DocDefaults(
                new RunPropertiesDefault(new RunPropertiesBaseStyle(
                    new RunFonts() { Ascii = "Arial", HighAnsi = "Arial", ComplexScript = "Arial", EastAsia = "Arial" },
                    new FontSize() { Val = "20" },
                    new FontSizeComplexScript() { Val = "20" },
                    new Languages() { Val = "en-US" })),
                new ParagraphPropertiesDefault(new ParagraphPropertiesBaseStyle(
                    new SpacingBetweenLines() { After = "200", Line = "276", LineRule = LineSpacingRuleValues.Auto })));
            // DocDefaults must come before any Style in the styles schema. FontSize is in
            // half-points (20 = 10 pt), After is in twips (200 = 10 pt), and an Auto line of 276
            // is 276 / 240 = 1.15 times single spacing.
            styles1.Append(docDefaults1);

            // Default = true makes Normal apply to every paragraph that names no style.
            styles1.Append(new Style(
                new StyleName() { Val = "Normal" },
                new PrimaryStyle()) { Type = StyleValues.Paragraph, StyleId = "Normal", Default = true });

            // This default character style applies to runs that name no character style.
            styles1.Append(new Style(
                new StyleName() { Val = "Default Paragraph Font" },
                new UIPriority() { Val = 1 },
                new SemiHidden(),
                new UnhideWhenUsed()) { Type = StyleValues.Character, StyleId = "DefaultParagraphFont", Default = true });

            // TableGrid below inherits from this style through the id "TableNormal", so that id
            // must not change. Cell margins of 108 twips are 0.075 in on each side. Table Grid
            // itself uses a line of 240, which is single spacing, and border size 4, which is in
            // eighths of a point (0.5 pt).
            styles1.Append(new Style(
                new StyleName() { Val = "Normal Table" },
                new UIPriority() { Val = 99 },
                new SemiHidden(),
                new UnhideWhenUsed(),
                new StyleTableProperties(
                    new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa },
                    new TableCellMarginDefault(
                        new TopMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
                        new TableCellLeftMargin() { Width = 108, Type = TableWidthValues.Dxa },
                        new BottomMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
                        new TableCellRightMargin() { Width = 108, Type = TableWidthValues.Dxa }))) { Type = StyleValues.Table, StyleId = "TableNormal", Default = true });

            // The grid style of every table in the report: single 4/8 pt borders, no spacing after.
            styles1.Append(new Style(
                new StyleName() { Val = "Table Grid" },
                new BasedOn() { Val = "TableNormal" },
                new UIPriority() { Val = 59 },
                new StyleParagraphProperties(new SpacingBetweenLines() { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto }),
                new StyleTableProperties(
                    new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa },
                    new TableBorders(
                        new TopBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new LeftBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new BottomBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new RightBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new InsideHorizontalBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new InsideVerticalBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" }),
                    new TableCellMarginDefault(
                        new TopMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
                        new TableCellLeftMargin() { Width = 108, Type = TableWidthValues.Dxa },
                        new BottomMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
                        new TableCellRightMargin() { Width = 108, Type = TableWidthValues.Dxa }))) { Type = StyleValues.Table, StyleId = "TableGrid" });

            // Only the styles defined here exist in the document. A paragraph or table that names
            // any other style id falls back to the defaults.
            styleDefinitionsPart1.Styles = styles1;
        }

        // Generates content of themePart1.
        private void GenerateThemePart1Content(ThemePart themePart1)
        {
            // The Office theme reduced to what the schema requires: colours, fonts and one set of formats.
            themePart1.Theme = new DocumentFormat.OpenXml.Drawing.Theme(
                "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office Theme\"><a:themeElements>"
                + "<a:clrScheme name=\"Office\"><a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>"
                + "<a:dk2><a:srgbClr val=\"1F497D\"/></a:dk2><a:lt2><a:srgbClr val=\"EEECE1\"/></a:lt2><a:accent1><a:srgbClr val=\"4F81BD\"/></a:accent1>"
                + "<a:accent2><a:srgbClr val=\"C0504D\"/></a:accent2><a:accent3><a:srgbClr val=\"9BBB59\"/></a:accent3><a:accent4><a:srgbClr val=\"8064A2\"/></a:accent4>"
                + "<a:accent5><a:srgbClr val=\"4BACC6\"/></a:accent5><a:accent6><a:srgbClr val=\"F79646\"/></a:accent6><a:hlink><a:srgbClr val=\"0000FF\"/></a:hlink>"
                + "<a:folHlink><a:srgbClr val=\"800080\"/></a:folHlink></a:clrScheme>"
                + "<a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:majorFont>"
                + "<a:minorFont><a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:minorFont></a:fontScheme>"
                + "<a:fmtScheme name=\"Office\"><a:fillStyleLst><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:fillStyleLst>"
                + "<a:lnStyleLst><a:ln w=\"9525\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln><a:ln w=\"25400\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln><a:ln w=\"38100\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln></a:lnStyleLst>"
                + "<a:effectStyleLst><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle></a:effectStyleLst>"
                + "<a:bgFillStyleLst><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:bgFillStyleLst></a:fmtScheme>"
                + "</a:themeElements><a:objectDefaults/><a:extraClrSchemeLst/></a:theme>");
        }

        // Generates content of fontTablePart1.
        private void GenerateFontTablePart1Content(FontTablePart fontTablePart1)
        {
            // The font table lists only Arial, which the defaults and theme use, and Times New
            // Roman.
            Fonts fonts1 = new Fonts();
            // Panose number, charset, family and pitch let a reader choose a similar font when
            // Arial is not installed.
            fonts1.Append(new Font(
                new Panose1Number() { Val = "020B0604020202020204" },
                new FontCharSet() { Val = "00" },
                new FontFamily() { Val = FontFamilyValues.Swiss },
                new Pitch() { Val = FontPitchValues.Variable }) { Name = "Arial" });
            fonts1.Append(new Font(
                new Panose1Number() { Val = "02020603050405020304" },
                new FontCharSet() { Val = "00" },
                new FontFamily() { Val = FontFamilyValues.Roman },
                new Pitch() { Val = FontPitchValues.Variable }) { Name = "Times New Roman" });

            // Assigning the root writes the font table into the part.
            fontTablePart1.Fonts = fonts1;
        }
    }
}
