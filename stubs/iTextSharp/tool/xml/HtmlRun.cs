// Stands in for iTextSharp 5 and its XMLWorker: one parse by iTextSharp.LGPLv2.Core's HtmlWorker, img tags through the tag processors.
extern alias lgpl;
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.tool.xml.css;
using iTextSharp.tool.xml.pipeline.html;
using lgpl::System.util;
using Simple = lgpl::iTextSharp.text.html.simpleparser;
using L = lgpl::iTextSharp.text;

namespace iTextSharp.tool.xml
{
    internal class HtmlRun : Simple.HtmlWorker, Simple.IImageProvider
    {
        private readonly HtmlPipelineContext context;
        private readonly StyleAttrCSSResolver css;
        private L.Image image;
        private StringBuilder hidden;

        private HtmlRun(HtmlPipelineContext context, StyleAttrCSSResolver css) : base(null)
        {
            this.css = css ?? new StyleAttrCSSResolver(new CssFilesImpl());
            Document = this;
            ObjectList = new List<L.IElement>();
            this.context = context;
            InterfaceProps = new NullValueDictionary<string, object> { { "img_provider", this } };
        }

        /// <summary>
        /// Parses the HTML into elements, gives their text the factory's fonts when a factory is
        /// given, makes every line that holds an image as tall as the image, and adds them to the document.
        /// </summary>
        internal static void Render(Document document, TextReader reader, HtmlPipelineContext context, StyleAttrCSSResolver css, FontFactoryImp fonts)
        {
            var run = new HtmlRun(context, css);
            run.Parse(reader);
            foreach (L.IElement element in run.ObjectList)
            {
                ApplyFonts(element, fonts);
                document.Add(element);
            }
        }

        /// <summary>
        /// The text of style and title is not printed; that of style goes to the CSS resolver. The
        /// CSS rules for the tag and its classes go before its own style attribute. An img goes
        /// through the factory's "img" processor; one that yields no image is left out.
        /// </summary>
        public override void StartElement(string tag, INullValueDictionary<string, string> h)
        {
            if (Is(tag, "style") || Is(tag, "title"))
            {
                hidden = new StringBuilder();
                return;
            }
            string rules = css.StyleFor(tag, h["class"]);
            if (rules.Length > 0)
            {
                h["style"] = rules + h["style"];
            }
            html.Image processor = Is(tag, "img") ? context.TagFactory.GetProcessor("img") : null;
            if (processor != null)
            {
                processor.Appliers = context.Appliers;
                image = null;
                foreach (IElement e in processor.End(context, new Tag(new Dictionary<string, string>(h)), new List<IElement>()))
                {
                    if (image == null)
                    {
                        image = e is text.Image ? ((text.Image)e).Inner : e is L.Chunk ? ((L.Chunk)e).GetImage() : null;
                    }
                }
                if (image == null)
                {
                    return;
                }
            }
            base.StartElement(tag, h);
        }

        /// <summary>
        /// The end of a style hands its text to the CSS resolver. HtmlWorker would close the
        /// paragraph at the end of an img; here it stays open, so the line goes on after the image.
        /// </summary>
        public override void EndElement(string tag)
        {
            if (Is(tag, "style") && hidden != null)
            {
                css.AddCss(hidden.ToString(), "utf-8", true);
            }
            if (Is(tag, "style") || Is(tag, "title"))
            {
                hidden = null;
            }
            else if (!Is(tag, "img"))
            {
                base.EndElement(tag);
            }
        }

        public override void Text(string str)
        {
            if (hidden == null)
            {
                base.Text(str);
            }
            else
            {
                hidden.Append(str);
            }
        }

        private static bool Is(string tag, string name)
        {
            return string.Equals(tag, name, System.StringComparison.OrdinalIgnoreCase);
        }

        public L.Image GetImage(string src, INullValueDictionary<string, string> h, Simple.ChainedProperties cprops, L.IDocListener doc)
        {
            return image;
        }

        /// <summary>
        /// Gives the text the factory's fonts, when there is a factory. An image's line is made as
        /// tall as the image: its undefined border width (-1) would take a point off.
        /// </summary>
        private static void ApplyFonts(L.IElement element, FontFactoryImp fonts)
        {
            var table = element as lgpl::iTextSharp.text.pdf.PdfPTable;
            if (table == null)
            {
                foreach (L.Chunk chunk in element.Chunks)
                {
                    L.Font f = chunk.Font;
                    if (chunk.GetImage() != null)
                    {
                        ((object[])chunk.Attributes[L.Chunk.IMAGE])[3] = true;
                        chunk.GetImage().BorderWidth = 0;
                    }
                    else if (fonts != null && f != null)
                    {
                        chunk.Font = fonts.GetFont(f.Familyname, f.BaseFont != null ? f.BaseFont.Encoding : L.pdf.BaseFont.CP1252, false, f.Size, f.Style, f.Color == null ? null : new BaseColor(f.Color.ToArgb()), true);
                    }
                }
                return;
            }
            foreach (var row in table.Rows)
            {
                foreach (var cell in row.GetCells())
                {
                    if (cell == null) continue;
                    if (cell.Phrase != null) ApplyFonts(cell.Phrase, fonts);
                    if (cell.Table != null) ApplyFonts(cell.Table, fonts);
                    if (cell.CompositeElements != null)
                    {
                        foreach (L.IElement e in cell.CompositeElements) ApplyFonts(e, fonts);
                    }
                }
            }
        }
    }
}
