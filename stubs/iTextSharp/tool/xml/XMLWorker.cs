// Stands in for iTextSharp 5 and its XMLWorker: the worker and its helper, parsing (X)HTML with iTextSharp.LGPLv2.Core's HtmlWorker.
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml.css;
using iTextSharp.tool.xml.html;
using iTextSharp.tool.xml.pipeline;
using iTextSharp.tool.xml.pipeline.css;
using iTextSharp.tool.xml.pipeline.end;
using iTextSharp.tool.xml.pipeline.html;

namespace iTextSharp.tool.xml
{
    public interface IWorkerContext
    {
    }

    public class Tag
    {
        internal Tag(IDictionary<string, string> attributes)
        {
            Attributes = attributes;
        }

        public IDictionary<string, string> Attributes { get; private set; }
    }

    public class XMLWorkerFontProvider : FontFactoryImp
    {
    }

    public class XMLWorker
    {
        private readonly AbstractPipeline pipeline;

        public XMLWorker(AbstractPipeline pipeline, bool parseHtml)
        {
            // parseHtml is ignored here, unlike iTextSharp 5's XMLWorker, which uses it to treat
            // the input as HTML rather than XML.
            this.pipeline = pipeline;
        }

        /// <summary>Takes the style sheet, the HTML context and the document from the pipelines and renders into the document.</summary>
        internal void Parse(TextReader reader)
        {
            StyleAttrCSSResolver css = null;
            HtmlPipelineContext context = null;
            Document document = null;
            for (AbstractPipeline p = pipeline; p != null; p = p.Next)
            {
                if (p is CssResolverPipeline) css = ((CssResolverPipeline)p).Resolver;
                if (p is HtmlPipeline) context = ((HtmlPipeline)p).Context;
                if (p is PdfWriterPipeline) document = ((PdfWriterPipeline)p).Document;
            }
            HtmlRun.Render(document, reader, context, css, context.Appliers.FontProvider);
        }
    }

    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        /// <summary>HtmlWorker keeps its own defaults for the tags, so the default sheet adds no rules.</summary>
        public CssFile GetDefaultCSS()
        {
            return new CssFile(string.Empty);
        }

        public void ParseXHtml(PdfWriter writer, Document doc, TextReader reader)
        {
            // The writer is not used in this stub; the elements go only into the document. In
            // iTextSharp 5, the writer is passed to the pipeline that writes the PDF.
            HtmlRun.Render(doc, reader, new HtmlPipelineContext(new CssAppliersImpl(null)), null, null);
        }

        public void ParseXHtml(PdfWriter writer, Document doc, Stream inp, Stream inCssFile, Encoding charset, FontFactoryImp fontProvider)
        {
            var css = new StyleAttrCSSResolver(new CssFilesImpl());
            if (inCssFile != null)
            {
                css.AddCss(new StreamReader(inCssFile, charset).ReadToEnd(), charset.WebName, true);
            }
            HtmlRun.Render(doc, new StreamReader(inp, charset), new HtmlPipelineContext(new CssAppliersImpl(null)), css, fontProvider);
        }
    }
}
