// Stands in for iTextSharp 5 and its XMLWorker: the elements the HTML tag processors hand back, made by iTextSharp.LGPLv2.Core.
extern alias lgpl;

namespace iTextSharp.text
{
    public interface IElement
    {
    }

    public class Image : IElement
    {
        internal readonly lgpl::iTextSharp.text.Image Inner;

        internal Image(lgpl::iTextSharp.text.Image inner)
        {
            Inner = inner;
        }

        public static Image GetInstance(byte[] imgb)
        {
            return new Image(lgpl::iTextSharp.text.Image.GetInstance(imgb));
        }
    }

    public class Chunk : lgpl::iTextSharp.text.Chunk, IElement
    {
        public Chunk(Image image, float offsetX, float offsetY, bool changeLeading)
            : base(image.Inner, offsetX, offsetY, changeLeading)
        {
        }
    }
}
