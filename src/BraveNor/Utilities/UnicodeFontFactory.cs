/*
 * Font factory for iTextSharp that backs every font with one Unicode TrueType file from the system
 * fonts folder, loaded once per factory with Identity-H encoding and embedded.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;

namespace BraveNor.Utilities
{
    public class UnicodeFontFactory : FontFactoryImp
    {
        private readonly BaseFont _baseFont;
        private static readonly string FontPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arialuni.ttf");

        public UnicodeFontFactory()
        {
            _baseFont = BaseFont.CreateFont(FontPath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        }

        /// <summary>
        /// Only size, style and color come from the request; the other arguments are ignored.
        /// </summary>
        public override Font GetFont(string fontname, string encoding, bool embedded, float size, int style, BaseColor color, bool cached)
        {
            return new Font(_baseFont, size, style, color);
        }
    }
}
