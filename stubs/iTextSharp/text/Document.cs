// Stands in for iTextSharp 5 and its XMLWorker: the document and its page size, those of iTextSharp.LGPLv2.Core.
extern alias lgpl;

namespace iTextSharp.text
{
    public class Rectangle : lgpl::iTextSharp.text.Rectangle
    {
        public Rectangle(float urx, float ury) : base(urx, ury)
        {
        }
    }

    public class Document : lgpl::iTextSharp.text.Document
    {
        public Document()
        {
        }

        public Document(Rectangle pageSize, float marginLeft, float marginRight, float marginTop, float marginBottom)
            : base(pageSize, marginLeft, marginRight, marginTop, marginBottom)
        {
        }
    }
}
