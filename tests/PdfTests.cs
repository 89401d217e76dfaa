/*
 * Checks BVPdfLabelGenerator and HtmlHelper by reading the PDFs they produce back with PdfPig. The
 * label tests build ObjectTagValue lists through Tags and TwoRecords and fill an HTML template
 * whose #Tag placeholders take the values. They compare each page's text and image count from
 * Pages. New .pdf and .gif files in the temp folder are either asserted absent or, through
 * RemovingNewTempFiles, cleared after the call. The HTML tests render markup into an iTextSharp
 * document through HtmlToPdf and check words, font sizes and image bounds.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BraveNor.Utilities;
using DralaNo.iTextsharpExtension;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;
using PdfPigDocument = UglyToad.PdfPig.PdfDocument;

namespace DralaNo.Tests
{
    public class PdfTests
    {
        // Under Mono the generator's first look at System.Web's HostingEnvironment swaps in the web
        // configuration system, which hides App.config's appSettings from the tests after these;
        // the swap is made here once and undone.
        static PdfTests()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            // ConfigurationManager's private static ConfigurationSystem is read by reflection
            // before the generator is first built; with ?. a missing member gives null instead of
            // an exception.
            var original = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", flags)?.GetValue(null);
            // Building a generator with the smallest arguments sets off the swap; the instance
            // itself is not used.
            new BVPdfLabelGenerator(1, 1, "", 1);
            // ChangeConfigurationSystem puts the saved configuration system back.
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", flags)?.Invoke(null, new[] { original });
        }

        /// <summary>
        /// #Name becomes the text of the first cell and #Barcode the image source of the second, so
        /// each label page is expected to carry one image.
        /// </summary>
        private const string Template = "<table><tr><td>#Name</td></tr><tr><td><img src=\"#Barcode\" /></td></tr></table>";

        /// <summary>
        /// Both values share the record's RecordID and a UniqueRecordID formed by prefixing "U", so
        /// the parallel method can be asked for UR1 and UR2.
        /// </summary>
        private static List<ObjectTagValue> Tags(string record, string name, string code) => new List<ObjectTagValue>
        {
            new ObjectTagValue { BelongsTo = "Sample", RecordID = record, UniqueRecordID = "U" + record, Tag = "Name", Value = name },
            new ObjectTagValue { BelongsTo = "Sample", RecordID = record, UniqueRecordID = "U" + record, Tag = "Barcode", Value = code },
        };

        /// <summary>
        /// R3 belongs to "Other", so asking for "Sample" finds no values for it.
        /// </summary>
        private static List<ObjectTagValue> TwoRecords() => Tags("R1", "Alpha", "A1").Concat(Tags("R2", "Beta", "B2"))
            .Concat(new[] { new ObjectTagValue { BelongsTo = "Other", RecordID = "R3", UniqueRecordID = "UR3", Tag = "Name", Value = "Gamma" } }).ToList();

        // Each page's text and its number of images.
        private static List<Tuple<string, int>> Pages(byte[] pdf)
        {
            // Asserting non-null first gives a clear failure instead of an error inside PdfPig
            // when generation returned null.
            Assert.NotNull(pdf);
            using (var doc = PdfPigDocument.Open(pdf))
                return doc.GetPages().Select(p => Tuple.Create(p.Text, p.GetImages().Count())).ToList();
        }

        /// <summary>
        /// Only .pdf and .gif files directly in the temp folder count; subfolders are not searched.
        /// </summary>
        private static string[] TempFiles() => Directory.GetFiles(Path.GetTempPath(), "*.pdf").Concat(Directory.GetFiles(Path.GetTempPath(), "*.gif")).ToArray();

        // Removes the temp files a call leaves, should it leave any.
        private static byte[] RemovingNewTempFiles(Func<byte[]> make)
        {
            var before = TempFiles();
            // The finally block runs whether make returns or throws, so files left by a failing
            // call are removed too. Only files missing from the earlier snapshot are deleted.
            try { return make(); }
            finally { foreach (var f in TempFiles().Except(before)) File.Delete(f); }
        }

        private static byte[] Png(Color color, int size = 4)
        {
            using (var bmp = new Bitmap(size, size))
            using (var ms = new MemoryStream())
            {
                // Clear fills every pixel, which gives a size by size square of one color.
                using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void GetPdfLabelByHTMLTemplate_QuantityPagesPerRecordWithBarcodes_CleansTemp()
        {
            // Taking the snapshot here, instead of calling RemovingNewTempFiles, lets the test
            // assert that the call itself left nothing behind.
            var before = TempFiles();
            // R3 has values only for another label type, so it yields no pages.
            var pdf = new BVPdfLabelGenerator(3, 4, Template, 2)
                .GetPdfLabelByHTMLTemplate(TwoRecords(), "Sample", new List<string> { "R1", "R3", "R2" }, null);

            var pages = Pages(pdf);
            // With the last constructor argument 2, each record appears twice, in the order of the
            // requested IDs, and R3 is skipped.
            Assert.Equal(new[] { "Alpha", "Alpha", "Beta", "Beta" }, pages.Select(p => p.Item1.Trim()));
            Assert.All(pages, p => Assert.Equal(1, p.Item2));
            Assert.Empty(TempFiles().Except(before));
        }

        [Fact]
        public void GetPdfLabelByHTMLTemplateMemory_UsesTheUnicodeFont()
        {
            var tags = TwoRecords();
            // The Greek letter needs a font that has such glyphs, and the test checks the font
            // name of the first letter on page 1.
            tags[0].Value = "Ωmega";
            var pdf = RemovingNewTempFiles(() => new BVPdfLabelGenerator(3, 4, Template, 2)
                .GetPdfLabelByHTMLTemplateMemory(tags, "Sample", new List<string> { "R1", "R2" }, null));

            Assert.Equal(new[] { "Ωmega", "Ωmega", "Beta", "Beta" }, Pages(pdf).Select(p => p.Item1.Trim()));
            using (var doc = PdfPigDocument.Open(pdf))
                Assert.Contains("DejaVu", doc.GetPage(1).Letters[0].FontName);
        }

        [Fact]
        public void GetPdfLabelByHTMLTemplateMemoryParallel_KeepsTheInputOrder()
        {
            // Records are requested by UniqueRecordID, and the pages must follow the requested
            // order UR2, UR1 even though the work runs in parallel.
            var pdf = RemovingNewTempFiles(() => new BVPdfLabelGenerator(3, 4, Template, 2)
                .GetPdfLabelByHTMLTemplateMemoryParallel(TwoRecords(), "Sample", new List<string> { "UR2", "UR1" }, null));

            var pages = Pages(pdf);
            Assert.Equal(new[] { "Beta", "Beta", "Alpha", "Alpha" }, pages.Select(p => p.Item1.Trim()));
            Assert.All(pages, p => Assert.Equal(1, p.Item2));
        }

        [Fact]
        public void GetPdfLabelByHTMLTemplateMemoryParallel_ValueWithoutTagValues_WithHazards_OtherLabelsStay()
        {
            var hazards = new List<SampleProductHazard> { new SampleProductHazard { BelongsTo = "Sample", RecordID = "R1", UNNumber = "1993" } };
            // With quantity 1, UR9 has no tag values and yields no page, and the hazard row for R1
            // leaves both real labels in place.
            var pdf = RemovingNewTempFiles(() => new BVPdfLabelGenerator(3, 4, Template, 1)
                .GetPdfLabelByHTMLTemplateMemoryParallel(TwoRecords(), "Sample", new List<string> { "UR1", "UR9", "UR2" }, hazards));

            Assert.Equal(new[] { "Alpha", "Beta" }, Pages(pdf).Select(p => p.Item1.Trim()));
        }

        [Fact]
        public void GetPdfLabelByHTMLTemplate_TemplateFailsToParse_ReturnsNull()
        {
            // The image file is missing, so parsing the label throws while the document is open.
            var generator = new BVPdfLabelGenerator(3, 4, "<p>#Name</p><img src=\"no-such-image.gif\" />", 1);
            Assert.Null(RemovingNewTempFiles(() => generator.GetPdfLabelByHTMLTemplate(TwoRecords(), "Sample", new List<string> { "R1" }, null)));
            // Both the file-based and the in-memory method are expected to return null instead of
            // throwing.
            Assert.Null(RemovingNewTempFiles(() => generator.GetPdfLabelByHTMLTemplateMemory(TwoRecords(), "Sample", new List<string> { "R1" }, null)));
        }

        [Fact]
        public void GetPDFLabelByVariousHTMLTemplate_SampleDescriptionWithMarkupCharacters_PrintedAsText()
        {
            // Each tuple carries its own template, so the constructor gets null for one; the tags
            // need only Tag and Value here.
            var records = new List<Tuple<string, string, List<ObjectTagValue>>>
            {
                Tuple.Create("R1", "<p>#SampleDescription</p>", new List<ObjectTagValue> { new ObjectTagValue { Tag = "SampleDescription", Value = "Salt & <b>pepper</b>" } }),
            };
            var pdf = new BVPdfLabelGenerator(3, 4, null, 1).GetPDFLabelByVariousHTMLTemplate(records, "Sample", null);

            // The ampersand and the tags in the value come out as literal text, so the value must
            // not be parsed as markup.
            Assert.Equal(new[] { "Salt & <b>pepper</b>" }, Pages(pdf).Select(p => p.Item1.Trim()));
        }

        [Fact]
        public void GetPDFLabelByVariousHTMLTemplate_EachRecordItsOwnTemplate()
        {
            var records = new List<Tuple<string, string, List<ObjectTagValue>>>
            {
                // A logo whose file is missing leaves an empty src, which yields no image.
                Tuple.Create("R1", "<p>First#Name</p><img src=\"#BVLogo\" />", Tags("R1", "Alpha", "A1").Concat(new[] { new ObjectTagValue { Tag = "BVLogo", Value = "NoSuchLogo" } }).ToList()),
                Tuple.Create("R2", "<p>Second#Name</p><img src=\"#Barcode\" />", Tags("R2", "Beta", "B2")),
            };
            var pdf = new BVPdfLabelGenerator(3, 4, null, 1).GetPDFLabelByVariousHTMLTemplate(records, "Sample", null);

            var pages = Pages(pdf);
            Assert.Equal(new[] { "FirstAlpha", "SecondBeta" }, pages.Select(p => p.Item1.Trim()));
            // Page 1 has no image because of the missing logo, and page 2 has the barcode.
            Assert.Equal(new[] { 0, 1 }, pages.Select(p => p.Item2));
        }

        private static byte[] HtmlToPdf(string html)
        {
            using (var ms = new MemoryStream())
            {
                var doc = new Document();
                var writer = PdfWriter.GetInstance(doc, ms);
                // The document must be open before parsing writes into it.
                doc.Open();
                using (var input = new MemoryStream(Encoding.UTF8.GetBytes(html)))
                    HtmlHelper.ParseHtmlToPDF(doc, writer, input);
                // Close finishes the PDF into the stream, and MemoryStream.ToArray still works
                // after the stream has been closed.
                doc.Close();
                return ms.ToArray();
            }
        }

        [Fact]
        public void HazardPictograms_FilledFromTheHazardFolder_ImagesWrittenOnce_InOneLineBelowTheText()
        {
            string folder = Path.Combine(Path.GetTempPath(), "HazardImages");
            // The folder is deleted at the end only if this test created it, so a folder that was
            // already there stays.
            bool made = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            try
            {
                var generator = new BVPdfLabelGenerator(2, 3, "<p>UN#UNNumber #HazardWarning</p><p><img src=\"#HZ1\" /><img src=\"#HZ2\" /><img src=\"#HZ3\" /><img src=\"#HZ4\" /><img src=\"#HZ5\" /><img src=\"#HZ6\" /></p>", 2);
                generator.GenerateHazardImagesForLabel("GHS02", Png(Color.Red, 20));
                generator.GenerateHazardImagesForLabel("BlankHazard", Png(Color.White, 20));
                string ghs02 = Path.Combine(folder, "GHS02.gif");
                var written = File.ReadAllBytes(ghs02);
                // A second call for an existing name keeps the first image: the file bytes stay
                // the same although a different picture is passed.
                generator.GenerateHazardImagesForLabel("GHS02", Png(Color.Blue));
                Assert.Equal(written, File.ReadAllBytes(ghs02));

                // Only R1 has a hazard row, so its pages show its UN number and severity, while
                // R2's pages keep just the literal "UN" from the template.
                var hazards = new List<SampleProductHazard> { new SampleProductHazard { BelongsTo = "Sample", RecordID = "R1", UNNumber = "1993", Severity = "Danger", HZ1 = 2, HZ4 = 2 } };
                var pdf = generator.GetPdfLabelByHTMLTemplate(TwoRecords(), "Sample", new List<string> { "R1", "R2" }, hazards);
                var pages = Pages(pdf);
                Assert.Equal(new[] { "UN1993 Danger", "UN1993 Danger", "UN", "UN" }, pages.Select(p => p.Item1.Trim()));
                // Every page, R2's included, is expected to carry six images, one per #HZ
                // placeholder.
                Assert.All(pages, p => Assert.Equal(6, p.Item2));
                // The six 20 pt pictograms stand in one line, as tall as they are, under the text line.
                using (var doc = PdfPigDocument.Open(pdf))
                {
                    var images = doc.GetPage(1).GetImages().Select(i => i.Bounds).ToList();
                    Assert.Single(images.Select(b => b.Bottom).Distinct());
                    // The 0.01 tolerance absorbs rounding in the positions PdfPig reports.
                    Assert.True(images[0].Top <= doc.GetPage(1).GetWords().Min(w => w.BoundingBox.Bottom) + 0.01);
                }
            }
            finally
            {
                if (made) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ParseHtmlToPDF_RendersTextAndDataUriImage()
        {
            string src;
            // ConvertBitmapToString turns the bitmap into a string that serves directly as the img
            // src.
            using (var bmp = new Bitmap(System.Drawing.Image.FromStream(new MemoryStream(Png(Color.Green)))))
                src = HtmlHelper.ConvertBitmapToString(bmp, ImageFormat.Png);
            var pages = Pages(HtmlToPdf("<html><body><p>Hello<img src=\"" + src + "\" /></p></body></html>"));
            Assert.Equal("Hello", pages.Single().Item1.Trim());
            Assert.Equal(1, pages.Single().Item2);
        }

        [Fact]
        public void ParseHtmlToPDF_StyleElementRulesApply_ImgStyleWidthAndHeightSizeIt()
        {
            string src = HtmlHelper.ConvertBitmapToString(new Bitmap(4, 4), ImageFormat.Png);
            var pdf = HtmlToPdf("<html><head><title>Title</title><style>p.big { font-size: 20px; } img.wide { width: 40px; }</style></head><body>"
                + "<p class=\"big\">Big</p><p>Small<img class=\"wide\" src=\"" + src + "\" /><img style=\"height: 30px\" src=\"" + src + "\" /> after</p></body></html>");

            using (var doc = PdfPigDocument.Open(pdf))
            {
                var page = doc.GetPage(1);
                // The title text is not expected among the words on the page.
                Assert.Equal(new[] { "Big", "Small", "after" }, page.GetWords().Select(w => w.Text));
                // Sizes in px come out as the same number of points: the 20px rule gives 20 pt
                // text, and the unstyled words keep 12 pt.
                Assert.Equal(new[] { 20.0, 12.0, 12.0 }, page.GetWords().Select(w => Math.Round(w.Letters[0].PointSize)));
                // The 4 by 4 image, set to 40 wide or 30 tall, keeps its square shape, so each
                // image's other side follows.
                Assert.Equal(new[] { 40.0, 30.0 }, page.GetImages().Select(i => Math.Round(i.Bounds.Width)));
                Assert.Equal(new[] { 40.0, 30.0 }, page.GetImages().Select(i => Math.Round(i.Bounds.Height)));
            }
        }
    }
}
