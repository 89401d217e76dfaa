// Stands in for iTextSharp 5 and its XMLWorker: fonts, colours and an overridable font factory over iTextSharp.LGPLv2.Core.
extern alias lgpl;
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    public class BaseColor : lgpl::iTextSharp.text.BaseColor
    {
        internal BaseColor(int argb) : base(argb)
        {
        }
    }

    public class Font : lgpl::iTextSharp.text.Font
    {
        public Font(BaseFont bf, float size, int style, BaseColor color) : base(bf.Inner, size, style, color)
        {
        }

        internal Font(lgpl::iTextSharp.text.Font font) : base(font)
        {
        }
    }

    /// <summary>
    /// The library's own factory is sealed with static lookups; this one can be overridden, and the
    /// HTML parse asks it for the font of every run of text.
    /// </summary>
    public class FontFactoryImp
    {
        public virtual Font GetFont(string fontname, string encoding, bool embedded, float size, int style, BaseColor color, bool cached)
        {
            return new Font(lgpl::iTextSharp.text.FontFactoryImp.GetFont(fontname, encoding, embedded, size, style, color, cached));
        }
    }
}
