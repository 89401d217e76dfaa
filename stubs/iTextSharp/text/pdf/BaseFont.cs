// Stands in for iTextSharp 5 and its XMLWorker: base fonts and Code 39 bars from iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System.Drawing;
using System.IO;
using SkiaSharp;

namespace iTextSharp.text.pdf
{
    public class BaseFont
    {
        public const string IDENTITY_H = lgpl::iTextSharp.text.pdf.BaseFont.IDENTITY_H;
        public const bool EMBEDDED = lgpl::iTextSharp.text.pdf.BaseFont.EMBEDDED;

        internal readonly lgpl::iTextSharp.text.pdf.BaseFont Inner;

        private BaseFont(lgpl::iTextSharp.text.pdf.BaseFont inner)
        {
            Inner = inner;
        }

        public static BaseFont CreateFont(string name, string encoding, bool embedded)
        {
            return new BaseFont(lgpl::iTextSharp.text.pdf.BaseFont.CreateFont(name, encoding, embedded));
        }
    }

    public class Barcode39
    {
        private readonly lgpl::iTextSharp.text.pdf.Barcode39 barcode = new lgpl::iTextSharp.text.pdf.Barcode39();
        private BaseFont font;

        public string Code
        {
            get { return barcode.Code; }
            set { barcode.Code = value; }
        }

        public BaseFont Font
        {
            get { return font; }
            set { font = value; barcode.Font = value == null ? null : value.Inner; }
        }

        /// <summary>The library draws the bars into a SkiaSharp bitmap; this hands them on as a GDI+ image.</summary>
        public System.Drawing.Image CreateDrawingImage(Color foreground, Color background)
        {
            using (SKBitmap bars = barcode.CreateDrawingImage(foreground, background))
            using (SKData png = bars.Encode(SKEncodedImageFormat.Png, 100))
            using (var ms = new MemoryStream(png.ToArray()))
            using (var image = System.Drawing.Image.FromStream(ms))
            {
                return new Bitmap(image);
            }
        }
    }
}
