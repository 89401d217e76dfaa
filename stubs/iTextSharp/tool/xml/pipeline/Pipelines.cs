// Stands in for iTextSharp 5 and its XMLWorker: the pipelines, which carry the CSS, the HTML context and the target document to the parse.
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml.css;
using iTextSharp.tool.xml.html;

namespace iTextSharp.tool.xml.pipeline
{
    public abstract class AbstractPipeline
    {
        internal readonly AbstractPipeline Next;

        protected AbstractPipeline(AbstractPipeline next)
        {
            Next = next;
        }
    }
}

namespace iTextSharp.tool.xml.pipeline.html
{
    public class HtmlPipelineContext : IWorkerContext
    {
        internal readonly CssAppliersImpl Appliers;
        internal DefaultTagProcessorFactory TagFactory = Tags.GetHtmlTagProcessorFactory();

        public HtmlPipelineContext(CssAppliersImpl cssAppliers)
        {
            Appliers = cssAppliers;
        }

        /// <summary>HtmlWorker passes over tags it does not know, so there is nothing to set.</summary>
        public HtmlPipelineContext SetAcceptUnknown(bool acceptUnknown)
        {
            return this;
        }

        /// <summary>HtmlWorker makes no bookmarks, so there is nothing to set.</summary>
        public HtmlPipelineContext AutoBookmark(bool autoBookmark)
        {
            return this;
        }

        public HtmlPipelineContext SetTagFactory(DefaultTagProcessorFactory factory)
        {
            TagFactory = factory;
            return this;
        }
    }

    public class HtmlPipeline : AbstractPipeline
    {
        internal readonly HtmlPipelineContext Context;

        public HtmlPipeline(HtmlPipelineContext context, AbstractPipeline next) : base(next)
        {
            Context = context;
        }
    }
}

namespace iTextSharp.tool.xml.pipeline.css
{
    public class CssResolverPipeline : AbstractPipeline
    {
        internal readonly StyleAttrCSSResolver Resolver;

        public CssResolverPipeline(StyleAttrCSSResolver resolver, AbstractPipeline next) : base(next)
        {
            Resolver = resolver;
        }
    }
}

namespace iTextSharp.tool.xml.pipeline.end
{
    public class PdfWriterPipeline : AbstractPipeline
    {
        internal readonly Document Document;

        public PdfWriterPipeline(Document doc, PdfWriter writer) : base(null)
        {
            Document = doc;
        }
    }
}
