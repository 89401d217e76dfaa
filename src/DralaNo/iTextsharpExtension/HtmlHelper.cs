/*
 * Prepares images and HTML for iTextSharp PDF output. A bitmap is encoded as a base64 data URI for
 * an img src. HTML read from a stream is parsed by XMLWorker into the caller's Document and
 * PdfWriter. Each parsed element passes through CSS resolution, then the HTML pipeline with its
 * tag processors, then the PDF writer pipeline. Img tags go to CustomImageTagProcessor so data
 * URIs become images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using iTextSharp.tool.xml.css;
using iTextSharp.tool.xml.html;
using iTextSharp.tool.xml.parser;
using iTextSharp.tool.xml.pipeline.css;
using iTextSharp.tool.xml.pipeline.end;
using iTextSharp.tool.xml.pipeline.html;

namespace DralaNo.iTextsharpExtension
{
    public static class HtmlHelper
    {
        public static string ConvertBitmapToString(Bitmap img, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                img.Save(ms, format);
                // The prefix has no image subtype, but it still starts with "data:image" and holds
                // ";base64", which CustomImageTagProcessor checks for.
                return "data:image;base64," + Convert.ToBase64String(ms.ToArray());
            }
        }
        
        public static void ParseHtmlToPDF(Document pdfDoc, PdfWriter writer, Stream sr)
        {
            var tagFactory = (DefaultTagProcessorFactory) Tags.GetHtmlTagProcessorFactory();
            //Default tag factory has 'image' tag, so remove and replace with your own custom tag for image
            tagFactory.RemoveProcessor("img");
            tagFactory.AddProcessor("img", new CustomImageTagProcessor());

            //Add the CSS files
            var cssFiles = new CssFilesImpl();
            cssFiles.Add(XMLWorkerHelper.GetInstance().GetDefaultCSS());
            var cssResolver = new StyleAttrCSSResolver(cssFiles);
            // Added on top of the default stylesheet to give code elements padding.
            cssResolver.AddCss("code { padding: 2px 4px; }", "utf-8", true);

            var charset = Encoding.UTF8;
            var fontProvider = new XMLWorkerFontProvider();
            var cssAppliers = new CssAppliersImpl(fontProvider);
            var hpc = new HtmlPipelineContext(cssAppliers);
            hpc.SetAcceptUnknown(true).AutoBookmark(true).SetTagFactory(tagFactory);
            var htmlPipeline = new HtmlPipeline(hpc, new PdfWriterPipeline(pdfDoc, writer));

            //// A pipeline that operates on CSS (use for link- and style tags)
            var cssResolverPipeline = new CssResolverPipeline(cssResolver, htmlPipeline);
            // the XMLWorker
            var worker = new XMLWorker(cssResolverPipeline, true);
            // and finally, the xml parser
            var xmlParser = new XMLParser(true, worker, charset);
            // Reads the stream as UTF-8 and adds content to pdfDoc as it parses; the stream is not
            // closed here.
            xmlParser.Parse(sr);
        }
    }
}
