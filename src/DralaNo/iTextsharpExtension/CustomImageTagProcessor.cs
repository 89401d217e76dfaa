using iTextSharp.text;
using iTextSharp.tool.xml;
using iTextSharp.tool.xml.html;
using iTextSharp.tool.xml.pipeline.html;
using System;
using System.Collections.Generic;

namespace DralaNo.iTextsharpExtension
{
    /// <summary>
    /// Handles img tags whose src is a data URI, which the base processor does not accept; one
    /// that is not base64 gives no image. All other sources go to the base processor.
    /// </summary>
    public class CustomImageTagProcessor : iTextSharp.tool.xml.html.Image
    {
        public override IList<IElement> End(IWorkerContext ctx, Tag tag, IList<IElement> currentContent)
        {
            IDictionary<string, string> attributes = tag.Attributes;
            string src;
            if (!attributes.TryGetValue("src", out src))
            {
                // An img with no src, or an empty one, produces no elements, so the parse carries
                // on.
                return new List<IElement>(1);
            }

            if (string.IsNullOrEmpty(src))
            {
                return new List<IElement>(1);
            }

            if (src.StartsWith("data:image", StringComparison.InvariantCultureIgnoreCase))
            {
                // data:[<mime type>][;charset=<charset>][;base64],<encoded data>
                // Only base64 data is decoded. Any other data URI yields no image, as an empty
                // src does.
                int comma = src.IndexOf(",");
                if (comma < 0 || !src.Substring(0, comma).EndsWith(";base64", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new List<IElement>(1);
                }
                var base64Data = src.Substring(comma + 1);
                var image = iTextSharp.text.Image.GetInstance(Convert.FromBase64String(base64Data));

                var list = new List<IElement>();
                var htmlPipelineContext = GetHtmlPipelineContext(ctx);
                // Wrapping the image in a Chunk keeps it inline. CSS is applied to both the image
                // and the chunk.
                list.Add(GetCssAppliers().Apply(new Chunk((iTextSharp.text.Image)GetCssAppliers().Apply(image, tag, htmlPipelineContext), 0, 0, true), tag, htmlPipelineContext));
                return list;
            }
            else
            {
                return base.End(ctx, tag, currentContent);
            }
        }

    }
}
