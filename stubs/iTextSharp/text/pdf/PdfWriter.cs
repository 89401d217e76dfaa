// Stands in for iTextSharp 5 and its XMLWorker: the PDF writer, reader and page copier of iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System;
using System.IO;

namespace iTextSharp.text.pdf
{
    public class PdfWriter : IDisposable
    {
        internal readonly lgpl::iTextSharp.text.pdf.PdfWriter Inner;

        private PdfWriter(lgpl::iTextSharp.text.pdf.PdfWriter inner)
        {
            Inner = inner;
        }

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            return new PdfWriter(lgpl::iTextSharp.text.pdf.PdfWriter.GetInstance(document, os));
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class PdfReader : lgpl::iTextSharp.text.pdf.PdfReader
    {
        public PdfReader(byte[] pdfIn) : base(pdfIn)
        {
        }
    }

    public class PdfSmartCopy : lgpl::iTextSharp.text.pdf.PdfSmartCopy
    {
        public PdfSmartCopy(Document document, Stream os) : base(document, os)
        {
        }

        /// <summary>Appends every page of the reader, in order.</summary>
        public void AddDocument(PdfReader reader)
        {
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                AddPage(GetImportedPage(reader, i));
            }
            FreeReader(reader);
        }
    }
}
