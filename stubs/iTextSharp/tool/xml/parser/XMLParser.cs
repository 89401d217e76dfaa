// Stands in for iTextSharp 5 and its XMLWorker: the parser front, reading the stream in its encoding for the worker.
using System.IO;
using System.Text;

namespace iTextSharp.tool.xml.parser
{
    public class XMLParser
    {
        private readonly XMLWorker worker;
        private readonly Encoding charset;

        public XMLParser(bool isHtml, XMLWorker worker, Encoding charset)
        {
            this.worker = worker;
            this.charset = charset;
        }

        /// <summary>The stream stays open: it belongs to the caller.</summary>
        public void Parse(Stream inp)
        {
            worker.Parse(new StreamReader(inp, charset));
        }
    }
}
