using System;
using System.Drawing;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Zennorio.Report.InterProcess;
using Zennorio.Report.ObjectModel;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Zennorio.Report.Docx
{
    /// <summary>
    /// Helpers of the DOCX templates: the tree property rows and pictures embedded in the document.
    /// </summary>
    internal static class DocxHelper
    {
        /// <summary>Width of the text column of an A4 page with 2.5 cm margins (9212 twips) in EMU.</summary>
        private const long MaxImageWidthEmu = 9212L * 635L;
        /// <summary>
        /// 914400 EMU make one inch, so a pixel at 96 DPI is 9525 EMU.
        /// </summary>
        private const long EmuPerInch = 914400L;

        /// <summary>
        /// This is static, so ids keep rising across every document built in the process and are
        /// never reset. Each picture in one document still gets an id of its own.
        /// </summary>
        private static uint nextDrawingId = 1;

        /// <summary>
        /// Walks Tree.TreeProperties, where each property is a "…_Name" text followed by its
        /// "…_Value" (text, header or choice), and calls the matching action with the name.
        /// </summary>
        public static void ProcessTreeProperties(ReportableDictionary reportables, Action<string, TextReportable> onText, Action<string, HeaderReportable> onHeader, Action<string, ChoiceReportable> onChoice)
        {
            if (!reportables.TryFind<ListReportable>(Reportable.ID.Tree.TreeProperties, out var properties))
                return;

            const string NameSuffix = "_Name", ValueSuffix = "_Value";
            for (int i = 0; i < properties.Count; i++)
            {
                // Entries that are not text, or whose ID does not end in "_Name", are skipped.
                // This includes the value entries themselves.
                if (!properties.TryGet<TextReportable>(i, out var name) || !name.ID.EndsWith(NameSuffix, StringComparison.Ordinal))
                    continue;

                // For example, "Length_Name" pairs with "Length_Value".
                string valueId = name.ID.Substring(0, name.ID.Length - NameSuffix.Length) + ValueSuffix;
                // Types are tried in the order text, header, choice. A name with no value of any
                // of these types calls nothing.
                if (properties.TryGet<TextReportable>(valueId, out var text))
                    onText(name.Text, text);
                else if (properties.TryGet<HeaderReportable>(valueId, out var header))
                    onHeader(name.Text, header);
                else if (properties.TryGet<ChoiceReportable>(valueId, out var choice))
                    onChoice(name.Text, choice);
            }
        }

        /// <summary>
        /// Adds the image file to the document and returns a centred paragraph that shows it at its
        /// own size (from its DPI), scaled down to the text width if wider.
        /// </summary>
        public static Paragraph LoadImage(MainDocumentPart mainDocumentPart, string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            // Any extension other than .png or .bmp is stored as JPEG.
            var imagePartType = extension == ".png" ? ImagePartType.Png : extension == ".bmp" ? ImagePartType.Bmp : ImagePartType.Jpeg;
            ImagePart imagePart = mainDocumentPart.AddImagePart(imagePartType);
            using (var stream = File.OpenRead(filePath))
                imagePart.FeedData(stream);
            string relationshipId = mainDocumentPart.GetIdOfPart(imagePart);

            long cx, cy;
            using (var image = Image.FromFile(filePath))
            {
                // A resolution of 0 in the file falls back to 96 DPI.
                float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
                float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
                // For example, 800 px at 96 DPI is 800 * 914400 / 96 = 7620000 EMU (8.33 in). That
                // is wider than the 5849620 EMU text width, so it gets scaled.
                cx = (long)(image.Width * EmuPerInch / dpiX);
                cy = (long)(image.Height * EmuPerInch / dpiY);
            }
            if (cx > MaxImageWidthEmu)
            {
                // The height must be scaled while cx still holds the old width. 7620000 x 600000
                // becomes 5849620 x 460600, keeping the aspect ratio.
                cy = cy * MaxImageWidthEmu / cx;
                cx = MaxImageWidthEmu;
            }

            uint id = nextDrawingId++;
            string name = Path.GetFileName(filePath);
            var drawing = new Drawing(
                new DW.Inline(
                    new DW.Extent() { Cx = cx, Cy = cy },
                    new DW.EffectExtent() { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties() { Id = (UInt32Value)id, Name = "Picture " + id },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks() { NoChangeAspect = true }),
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties() { Id = (UInt32Value)0U, Name = name },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip() { Embed = relationshipId },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(
                                        new A.Offset() { X = 0L, Y = 0L },
                                        new A.Extents() { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }))
                        ) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                ) { DistanceFromTop = (UInt32Value)0U, DistanceFromBottom = (UInt32Value)0U, DistanceFromLeft = (UInt32Value)0U, DistanceFromRight = (UInt32Value)0U });

            var paragraph = new Paragraph();
            // Spacing After of 0 overrides the 10 pt default, so stacked pictures do not leave
            // gaps.
            paragraph.Append(new ParagraphProperties(new SpacingBetweenLines() { After = "0" }, new Justification() { Val = JustificationValues.Center }));
            paragraph.Append(new Run(drawing));
            return paragraph;
        }
    }
}
