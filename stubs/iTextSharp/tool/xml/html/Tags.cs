// Stands in for iTextSharp 5 and its XMLWorker: the HTML tag processor factory, its img processor and the CSS appliers.
extern alias lgpl;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.tool.xml.pipeline.html;

namespace iTextSharp.tool.xml.html
{
    public static class Tags
    {
        public static DefaultTagProcessorFactory GetHtmlTagProcessorFactory()
        {
            var factory = new DefaultTagProcessorFactory();
            factory.AddProcessor("img", new Image());
            return factory;
        }
    }

    public class DefaultTagProcessorFactory
    {
        private readonly Dictionary<string, Image> processors = new Dictionary<string, Image>();

        public void RemoveProcessor(string tag)
        {
            processors.Remove(tag);
        }

        public void AddProcessor(string tag, Image processor)
        {
            processors[tag] = processor;
        }

        internal Image GetProcessor(string tag)
        {
            Image processor;
            processors.TryGetValue(tag, out processor);
            return processor;
        }
    }

    public class CssAppliersImpl
    {
        internal readonly XMLWorkerFontProvider FontProvider;

        public CssAppliersImpl(XMLWorkerFontProvider fontProvider)
        {
            FontProvider = fontProvider;
        }

        /// <summary>
        /// HtmlWorker applies the styles it knows while it parses. An image is sized by the width and
        /// height of the tag's style as by its attributes: one of them alone keeps the proportions.
        /// </summary>
        public IElement Apply(IElement element, Tag tag, HtmlPipelineContext context)
        {
            var image = element as text.Image;
            string style;
            if (image != null && tag.Attributes.TryGetValue("style", out style) && style != null)
            {
                var css = lgpl::iTextSharp.text.html.Markup.ParseAttributes(style);
                float width = css["width"] == null ? 0 : lgpl::iTextSharp.text.html.Markup.ParseLength(css["width"]);
                float height = css["height"] == null ? 0 : lgpl::iTextSharp.text.html.Markup.ParseLength(css["height"]);
                if (width > 0 || height > 0)
                {
                    image.Inner.ScaleAbsolute(width > 0 ? width : image.Inner.Width * height / image.Inner.Height,
                        height > 0 ? height : image.Inner.Height * width / image.Inner.Width);
                }
            }
            return element;
        }
    }

    /// <summary>The img processor: loads the src path or URL.</summary>
    public class Image
    {
        internal CssAppliersImpl Appliers;

        public virtual IList<IElement> End(IWorkerContext ctx, Tag tag, IList<IElement> currentContent)
        {
            var list = new List<IElement>(1);
            string src;
            if (tag.Attributes.TryGetValue("src", out src) && !string.IsNullOrEmpty(src))
            {
                list.Add(new text.Image(lgpl::iTextSharp.text.Image.GetInstance(src)));
            }
            return list;
        }

        protected HtmlPipelineContext GetHtmlPipelineContext(IWorkerContext ctx)
        {
            return (HtmlPipelineContext)ctx;
        }

        protected CssAppliersImpl GetCssAppliers()
        {
            return Appliers;
        }
    }
}
