/*
 * Fills an HTML label template once for each copy of each record and renders the result into PDF
 * pages with iTextSharp's XMLWorker, on a page sized from the constructor's label dimensions. Each
 * public Get method gets the tag values for a record and passes them, with any hazard row, to
 * ReplaceTagWithHTMLValues or ReplaceTagWithValues. It can then strip leftover # tokens through
 * ClearNonDataTags and parse the filled HTML into a document. That document is either one
 * temp-file document, one in-memory document, or one document per record merged afterwards.
 * Barcode placeholders become GIFs made by GenerateBarcodePDFCode39Image in the temp folder, and
 * their paths gather in an instance-wide bag that ClearTemp deletes once a call ends. Hazard and
 * logo placeholders point at image files in folders set by the constructor, which
 * GenerateHazardImagesForLabel can fill, and the Get methods log failures and return null.
 */
using DralaNo.Helpers;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Hosting;
using Rectangle = iTextSharp.text.Rectangle;
using Image = System.Drawing.Image;

namespace BraveNor.Utilities
{
    /// <summary>
    /// Holds one label layout per instance: the page size, template and copy count are fixed at
    /// construction. The barcode path bag grows with every Get call made on the same instance,
    /// including the parallel threads of GetPdfLabelByHTMLTemplateMemoryParallel.
    /// </summary>
    public class BVPdfLabelGenerator
    {
        /// <summary>
        /// Template filled by ReplaceTagWithHTMLValues. It is only read, so each copy starts again
        /// from the unfilled text. GetPDFLabelByVariousHTMLTemplate does not use it and takes a
        /// template per record instead.
        /// </summary>
        string htmlTemplate = string.Empty;
        /// <summary>
        /// Page height and width in PDF points, set from the constructor arguments multiplied by
        /// 72.
        /// </summary>
        float labelHeight;
        float labelWidth;
        /// <summary>
        /// Copies rendered per record. The copy loops run zero times when this is zero or negative,
        /// so such a record adds no label content.
        /// </summary>
        int quantity;
        /// <summary>
        /// System temp folder. The barcode GIFs and the temp PDF of the file-based methods are
        /// written here.
        /// </summary>
        string tempFilePath = string.Empty;
        /// <summary>
        /// Folder that holds the hazard GIFs named by the two replace methods and written by
        /// GenerateHazardImagesForLabel.
        /// </summary>
        string hazardFilePath = string.Empty;
        string bvlogoPath = string.Empty;
        /// <summary>
        /// Every barcode GIF path written by this instance. Entries are added but never removed, so
        /// each ClearTemp call walks all paths recorded since construction and checks each with
        /// BVCommon.FileExists before deleting. A ConcurrentBag is used because the parallel method
        /// adds to it from several threads at once.
        /// </summary>
        private ConcurrentBag<string> generatedBarcodes = new ConcurrentBag<string>();

        public BVPdfLabelGenerator(float height, float width, string htmlTemplate, int quantity)
        {
            // Sizes are multiplied by 72 points per inch, the PDF unit, so the arguments are taken
            // as inches: height 2 and width 4 give a 144 by 288 point page. Height comes first
            // here, while Rectangle takes width first.
            labelHeight = height * 72;
            labelWidth = width * 72;
            this.quantity = quantity;
            this.htmlTemplate = htmlTemplate;

            tempFilePath = Path.GetTempPath();
            // Outside a hosted app the physical path is null, so hazard and logo images are then
            // looked up under the temp folder instead of the application folder.
            if (HostingEnvironment.ApplicationPhysicalPath == null) //This is for unit testing
            {
                hazardFilePath = Path.Combine(tempFilePath, "HazardImages");
                bvlogoPath = Path.Combine(tempFilePath, "BVLogo");
            }
            else
            {
                hazardFilePath = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "HazardImages");
                bvlogoPath = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "BVLogo");
            }            
        }

        /// <summary>
        /// Renders every record in paramValues, in list order, into one PDF that is written to a
        /// temp file and read back. Tag values are matched on BelongsTo equal to labelFor and
        /// RecordID equal to the value, and records with no match add no pages. Each record gives
        /// quantity copies, and each copy starts a new page. Returns the PDF bytes, or null after
        /// logging when a step throws; the temp PDF and the barcode GIFs are deleted in both cases.
        /// </summary>
        public byte[] GetPdfLabelByHTMLTemplate(List<ObjectTagValue> objectTagValues, string labelFor, List<string> paramValues, List<SampleProductHazard> sampleProductHazards, bool isForceClearNonDataTags = false)
        {
            byte[] ret = null;
            FileStream stream = null;
            PdfWriter writer = null;
            Document doc = null;
            bool includeHazard = false;
            string pdfFilePath = null;

            try
            {
                // A null or empty hazard list turns off the hazard lookup, so every label gets
                // blank hazard images and empty UN number and warning text.
                if (sampleProductHazards != null && sampleProductHazards.Count > 0)
                {
                    includeHazard = true;
                }

                string uniqueName = Guid.NewGuid().ToString();
                // A GUID file name keeps concurrent calls from writing to the same temp PDF.
                pdfFilePath = Path.Combine(tempFilePath, string.Format("{0}.pdf", uniqueName));
                // The page matches the label size, with a 5 point margin on each side.
                doc = new Document(new Rectangle(labelWidth, labelHeight), 5, 5, 5, 5);

                // The using block releases the file before it is read back. It also assigns the
                // outer stream variable so the finally block can reach it.
                using (stream = new FileStream(pdfFilePath, FileMode.OpenOrCreate))
                {
                    writer = PdfWriter.GetInstance(doc, stream);
                    doc.Open();

                    string replaceHtmlTemplateWithValue = string.Empty;

                    int currentLoop = 0;

                    foreach (string val in paramValues)
                    {
                        currentLoop++;

                        // Records are matched on RecordID here; the parallel method matches on
                        // UniqueRecordID instead.
                        List<ObjectTagValue> objTagValues = objectTagValues.Where(f => f.BelongsTo == labelFor && f.RecordID == val).ToList<ObjectTagValue>();
                        SampleProductHazard sampleProductHazard = null;
                        if (includeHazard)
                        {
                            // Only the first hazard row for the record is used. With none,
                            // sampleProductHazard stays null and the blank hazard images are
                            // filled in.
                            sampleProductHazard = sampleProductHazards.FirstOrDefault(f => f.BelongsTo == labelFor && f.RecordID == val);
                        }

                        if (objTagValues != null && objTagValues.Count > 0)
                        {
                            for (int i = 0; i < quantity; i++)
                            {
                                // The template is filled again for every copy, so each copy writes
                                // its own barcode GIFs: quantity 3 with two barcode tags on the
                                // record writes 6 GIFs.
                                replaceHtmlTemplateWithValue = ReplaceTagWithHTMLValues(objTagValues, sampleProductHazard);
                                if (isForceClearNonDataTags)
                                {
                                    // Runs after all tag and hazard replacements, so it removes
                                    // only the # tokens still left over.
                                    replaceHtmlTemplateWithValue = ClearNonDataTags(replaceHtmlTemplateWithValue);
                                }                                
                                StringReader sr = new StringReader(replaceHtmlTemplateWithValue.ToString());
                                // The filled HTML refers to barcode, logo and hazard images by
                                // local file path. The barcode GIFs must therefore still be on
                                // disk when it is parsed here, and ClearTemp only runs after the
                                // document is closed.
                                XMLWorkerHelper.GetInstance().ParseXHtml(writer, doc, sr);

                                // Breaks between copies but not after the last one. With records A
                                // and B and quantity 2, the pages are A1, A2, B1, B2: i = 0 starts
                                // a new page, i = 1 does not, and the record check below adds the
                                // break between A2 and B1.
                                if (quantity > i + 1)
                                {
                                    doc.NewPage();
                                }
                            }

                            // currentLoop counts every value, including skipped ones, so no break
                            // is added once the last value in paramValues has been handled.
                            if (paramValues.Count > currentLoop)
                            {
                                doc.NewPage();
                            }
                        }
                    }
                    // Closing finishes the PDF and must come before the read below, which needs
                    // the complete file.
                    doc.Close();
                }

                // Read after the using block has released the file.
                ret = File.ReadAllBytes(pdfFilePath);
                ClearTemp(pdfFilePath);
            }
            catch (Exception ex)
            {
                BVLogger.LogException("Error in generating pdf using html template", ex);
                // ret stays null, and any partial PDF and the GIFs made so far are deleted.
                ClearTemp(pdfFilePath);
            }
            finally
            {
                // Safety net for paths that throw before the normal Close. Here the document is
                // still open, but the using block has already closed the stream, so closing the
                // document and the writer throws again. That is dropped, as the first failure is
                // logged above.
                try
                {
                    if (doc != null && doc.IsOpen())
                    {
                        doc.Close();
                        doc.Dispose();
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Same output as GetPdfLabelByHTMLTemplate, but the PDF is built in memory and no temp PDF
        /// is written. Barcode GIFs are still written to disk, and are removed at the end.
        /// </summary>
        public byte[] GetPdfLabelByHTMLTemplateMemory(List<ObjectTagValue> objectTagValues, string labelFor, List<string> paramValues, List<SampleProductHazard> sampleProductHazards, bool isForceClearNonDataTags = false)
        {
            byte[] ret = null;
            MemoryStream stream = null;
            PdfWriter writer = null;
            Document doc = null;
            bool includeHazard = false;

            try
            {
                if (sampleProductHazards != null && sampleProductHazards.Count > 0)
                {
                    includeHazard = true;
                }

                // Same page size and margins as the file-based method, but the writer targets a
                // MemoryStream instead of a file.
                doc = new Document(new Rectangle(labelWidth, labelHeight), 5, 5, 5, 5);
                using (stream = new MemoryStream())
                {
                    writer = PdfWriter.GetInstance(doc, stream);
                    doc.Open();
                    string replaceHtmlTemplateWithValue = string.Empty;

                    int currentLoop = 0;                    
                    // One XMLWorkerHelper reference serves every copy in this call.
                    var xHelper = XMLWorkerHelper.GetInstance();
                    foreach (string val in paramValues)
                    {
                        currentLoop++;
                        List<ObjectTagValue> objTagValues = objectTagValues.Where(f => f.BelongsTo == labelFor && f.RecordID == val).ToList<ObjectTagValue>();
                        SampleProductHazard sampleProductHazard = null;
                        if (includeHazard)
                        {
                            sampleProductHazard = sampleProductHazards.FirstOrDefault(f => f.BelongsTo == labelFor && f.RecordID == val);
                        }

                        if (objTagValues != null && objTagValues.Count > 0)
                        {
                            for (int i = 0; i < quantity; i++)
                            {
                                replaceHtmlTemplateWithValue = ReplaceTagWithHTMLValues(objTagValues, sampleProductHazard);
                                if (isForceClearNonDataTags)
                                {
                                    replaceHtmlTemplateWithValue = ClearNonDataTags(replaceHtmlTemplateWithValue);
                                }                                
                                // The HTML is turned into UTF-8 bytes and the same encoding is
                                // passed to the parser, so the bytes are decoded with the encoding
                                // they were written in. Fonts come from UnicodeFontFactory, which
                                // the other methods do not pass.
                                using (var msInput = new MemoryStream(Encoding.UTF8.GetBytes(replaceHtmlTemplateWithValue)))
                                {
                                    xHelper.ParseXHtml(writer, doc, msInput, null, Encoding.UTF8, new UnicodeFontFactory());
                                }

                                if (quantity > i + 1)
                                {
                                    doc.NewPage();
                                }
                            }

                            if (paramValues.Count > currentLoop)
                            {
                                doc.NewPage();
                            }
                        }
                    }
                    doc.Close();
                    // doc.Close ends the writer and closes the MemoryStream with it. ToArray still
                    // returns the bytes of a closed MemoryStream, so reading after Close works.
                    ret = stream.ToArray();
                }                              
            }
            catch (Exception ex)
            {
                // ret stays null. Barcode GIFs are still deleted below, after the finally block.
                BVLogger.LogException("Error in generating pdf using html template", ex);
            }
            finally
            {
                // As in GetPdfLabelByHTMLTemplate, closing after a failure throws again and is
                // dropped.
                try
                {
                    if (doc != null && doc.IsOpen())
                    {
                        doc.Close();
                        doc.Dispose();
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
            // There is no temp PDF here, so only the barcode GIFs are deleted.
            ClearTemp(null);
            return ret;
        }

        /// <summary>
        /// Parallel processing memory stream
        /// </summary>
        public byte[] GetPdfLabelByHTMLTemplateMemoryParallel(List<ObjectTagValue> objectTagValues, string labelFor, List<string> paramValues, List<SampleProductHazard> sampleProductHazards, bool isForceClearNonDataTags = false)
        {
            byte[] ret = null;
            // Per-record PDFs keyed by the paramValues entry. Worker threads fill it, and the
            // merge reads it back in list order.
            ConcurrentDictionary<string, byte[]> byteList = new ConcurrentDictionary<string, byte[]>();
            bool includeHazard = false;

            try
            {
                if (sampleProductHazards != null && sampleProductHazards.Count > 0)
                {
                    includeHazard = true;
                }
                // Each value gets its own Document, PdfWriter and MemoryStream, so threads share
                // no document, writer or stream. The only shared state written is byteList and
                // generatedBarcodes, both concurrent collections, while htmlTemplate and the input
                // lists are only read.
                Parallel.ForEach<string>(paramValues, val =>
                {
                    Document localDoc = null;
                    MemoryStream localStream = null;
                    localDoc = new Document(new Rectangle(labelWidth, labelHeight), 5, 5, 5, 5);
                    using (localStream = new MemoryStream())
                    {
                        PdfWriter localWriter = PdfWriter.GetInstance(localDoc, localStream);
                        localDoc.Open();
                        string replaceHtmlTemplateWithValue = string.Empty;

                        XMLWorkerHelper xHelper = XMLWorkerHelper.GetInstance();
                        // Here the paramValues entries are matched against UniqueRecordID, not
                        // RecordID as in the other methods.
                        List<ObjectTagValue> objTagValues = objectTagValues.Where(f => f.BelongsTo == labelFor && f.UniqueRecordID == val).ToList<ObjectTagValue>();
                        // A value with no tag values has no pages, and closing its document would
                        // throw, so it is left out here.
                        if (objTagValues.Count == 0)
                        {
                            return;
                        }
                        SampleProductHazard sampleProductHazard = null;
                        if (includeHazard)
                        {
                            // The hazard row is still found by RecordID, taken from the first
                            // matched tag value, because the key matched above is UniqueRecordID.
                            string recordID = objTagValues.FirstOrDefault().RecordID;
                            sampleProductHazard = sampleProductHazards.FirstOrDefault(f => f.BelongsTo == labelFor && f.RecordID == recordID);
                        }
                        if (objTagValues != null && objTagValues.Count > 0)
                        {
                            // Copies go into this record's own document, so no page break between
                            // records is needed here; the merge below places the records one after
                            // another.
                            for (int i = 0; i < quantity; i++)
                            {
                                replaceHtmlTemplateWithValue = ReplaceTagWithHTMLValues(objTagValues, sampleProductHazard);
                                if (isForceClearNonDataTags)
                                {
                                    replaceHtmlTemplateWithValue = ClearNonDataTags(replaceHtmlTemplateWithValue);
                                }                                
                                StringReader sr = new StringReader(replaceHtmlTemplateWithValue.ToString());
                                xHelper.ParseXHtml(localWriter, localDoc, sr);
                                if (quantity > i + 1)
                                {
                                    localDoc.NewPage();
                                }
                            }
                        }
                        // Each record's document is complete once closed, and its bytes are then
                        // read from the closed MemoryStream.
                        localDoc.Close();
                        byte[] pdfBytes = localStream.ToArray();
                        if (pdfBytes != null && pdfBytes.Length > 0)
                        {
                            // TryAdd keeps the first PDF stored for a value. If paramValues holds
                            // the same value twice, both iterations render it and one result is
                            // dropped. The merge below still adds the kept PDF twice, once for
                            // each list entry.
                            byteList.TryAdd(val, pdfBytes);
                        }
                    }
                });
                // Merges the per-record PDFs in paramValues order, so the output order does not
                // depend on which thread finished first.
                using (MemoryStream outputMemoryStream = new MemoryStream())
                {
                    // This Document keeps its default size; PdfSmartCopy imports each page with
                    // its own label size.
                    using (var document = new Document())
                    using (var copy = new PdfSmartCopy(document, outputMemoryStream))
                    {
                        document.Open();

                        foreach (var val in paramValues)
                        {
                            byte[] pdfInMemory;
                            // Values that produced no PDF, such as those with no tag values, are
                            // missing from byteList and are skipped.
                            if (byteList.TryGetValue(val, out pdfInMemory))
                            {
                                using (PdfReader reader = new PdfReader(pdfInMemory))
                                {
                                    // AddDocument appends every page of the record's PDF.
                                    copy.AddDocument(reader);
                                }
                            }
                        }
                        document.Close();
                    }
                    ret = outputMemoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // An exception thrown inside the parallel loop reaches here wrapped in an
                // AggregateException, and ret stays null.
                BVLogger.LogException("Error in generating pdf using html template", ex);
            }
            // There is no temp PDF here, so only the barcode GIFs are deleted.
            ClearTemp(null);
            return ret;
        }


        /// <summary>
        /// Clear non-data tags. Normally, more than 1 values are applied to certain tags. 
        /// Such additional data are with tag of # + some random string which is needed to be clear for barcode 
        /// generation to work.
        /// </summary>
        private string ClearNonDataTags(string originalData)
        {
            // Null or empty input is returned as it is.
            if (string.IsNullOrEmpty(originalData))
            {
                return originalData;
            }
            string replacedData = originalData;
            // Tokens come only from splitting on single spaces. A placeholder that touches markup,
            // as in "<b>#Tag</b>", does not start with # and is kept, and tabs and line breaks do
            // not split tokens.
            string[] originalSplit = originalData.Split(' ');
            foreach (string subString in originalSplit)
            {
                if (!string.IsNullOrEmpty(subString) && subString.StartsWith("#"))
                {
                    // Each removal applies to the whole text, not just that token. "Lot #A1 for
                    // #A1x" splits into tokens #A1 and #A1x; removing #A1 first gives "Lot  for
                    // x", after which #A1x is no longer present.
                    replacedData = replacedData.Replace(subString, "");
                }
            }
            return replacedData;
        }

        /// <summary>
        /// Like GetPdfLabelByHTMLTemplate, but each tuple brings its own template and tag values.
        /// Item1 is the record id used for the hazard lookup, Item2 the HTML template and Item3 the
        /// tag values, which are used as given without filtering by labelFor. The htmlTemplate
        /// field is not used, and leftover # tokens cannot be cleared. Returns the PDF bytes, or
        /// null after logging.
        /// </summary>
        public byte[] GetPDFLabelByVariousHTMLTemplate(List<Tuple<string, string, List<ObjectTagValue>>> paramValues, string labelFor, List<SampleProductHazard> sampleProductHazards)
        {
            byte[] ret = null;
            FileStream stream = null;
            PdfWriter writer = null;
            Document doc = null;
            bool includeHazard = false;
            string pdfFilePath = null;

            try
            {
                if(sampleProductHazards != null && sampleProductHazards.Count > 0)
                {
                    includeHazard = true;
                }
                string uniqueName = Guid.NewGuid().ToString();
                pdfFilePath = Path.Combine(tempFilePath, string.Format("{0}.pdf", uniqueName));
                doc = new Document(new Rectangle(labelWidth, labelHeight), 5, 5, 5, 5);

                using (stream = new FileStream(pdfFilePath, FileMode.OpenOrCreate))
                {
                    writer = PdfWriter.GetInstance(doc, stream);
                    doc.Open();

                    string replaceHtmlTemplateWithValue = string.Empty;

                    int currentLoop = 0;

                    foreach (var val in paramValues)
                    {
                        currentLoop++;

                        // Tuples with a null or empty tag list add no pages.
                        List<ObjectTagValue> objTagValues = val.Item3;
                        SampleProductHazard sampleProductHazard = null;
                        if (includeHazard)
                        {
                            sampleProductHazard = sampleProductHazards.FirstOrDefault(f => f.BelongsTo == labelFor && f.RecordID == val.Item1);
                        }
                        if (objTagValues != null && objTagValues.Count > 0)
                        {
                            for (int i = 0; i < quantity; i++)
                            {
                                // ReplaceTagWithValues fills this tuple's own template, using the
                                // same barcode, logo and hazard rules as ReplaceTagWithHTMLValues.
                                StringReader sr = new StringReader(ReplaceTagWithValues(objTagValues, val.Item2, sampleProductHazard).ToString());
                                XMLWorkerHelper.GetInstance().ParseXHtml(writer, doc, sr);

                                if (quantity > i + 1)
                                {
                                    doc.NewPage();
                                }
                            }

                            // As in GetPdfLabelByHTMLTemplate, a break goes between records but
                            // not after the last tuple.
                            if (paramValues.Count > currentLoop)
                            {
                                doc.NewPage();
                            }
                        }
                    }
                    doc.Close();
                }

                ret = File.ReadAllBytes(pdfFilePath);
                ClearTemp(pdfFilePath);
            }
            catch (Exception ex)
            {
                BVLogger.LogException("Error in generating pdf using html template", ex);
                // ret stays null, and any partial PDF and the GIFs made so far are deleted.
                ClearTemp(pdfFilePath);
            }
            finally
            {
                // As in GetPdfLabelByHTMLTemplate, closing after a failure throws again and is
                // dropped.
                try
                {
                    if (doc != null && doc.IsOpen())
                    {
                        doc.Close();
                        doc.Dispose();
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a filled copy of htmlTemplate for one label. Each tag value replaces every "#" +
        /// Tag in the text, in list order, and the hazard placeholders #HZ1 to #HZ6, #UNNumber and
        /// #HazardWarning are filled last. Barcode tags write a new GIF on each call and insert its
        /// path. Logo tags insert an existing file path, and all other tags insert their value as
        /// text.
        /// </summary>
        private string ReplaceTagWithHTMLValues(List<ObjectTagValue> objectTagValueList, SampleProductHazard sampleProductHazard)
        {
            string resultHTML = htmlTemplate;

            string fileName = string.Empty;
            string barcodePath = string.Empty;
            string imagePath = string.Empty;
            foreach (ObjectTagValue ot in objectTagValueList)
            {
                fileName = string.Empty;
                barcodePath = string.Empty;
                imagePath = string.Empty;
                // Tag names are matched exactly and case-sensitively. A tag not listed falls to
                // the default case and is inserted as text.
                switch (ot.Tag)
                {
                    // The Barcode90 to Barcode904 cases draw the barcode rotated a quarter turn,
                    // and the Barcode to Barcode4 cases below draw it horizontal. Apart from that,
                    // every barcode case follows the same steps.
                    case "Barcode90":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr.Save(barcodePath, ImageFormat.Gif);
                        imGr.Dispose();
                        // string.Replace is plain text replacement, so order matters for names
                        // that prefix others. If the Barcode tag comes before Barcode1 in the
                        // list, "#Barcode1" in the template becomes the Barcode GIF path followed
                        // by 1.
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        // Recorded so that ClearTemp can delete the GIF after the PDF is built.
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode901":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr1 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr1.Save(barcodePath, ImageFormat.Gif);
                        imGr1.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode902":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr2 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr2.Save(barcodePath, ImageFormat.Gif);
                        imGr2.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode903":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr3 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr3.Save(barcodePath, ImageFormat.Gif);
                        imGr3.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode904":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr4 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr4.Save(barcodePath, ImageFormat.Gif);
                        imGr4.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    // Horizontal barcode, using the default orientation.
                    case "Barcode":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode1":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode1 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode1.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode1.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode2":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode2 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode2.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode2.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode3":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode3 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode3.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode3.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode4":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode4 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode4.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode4.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    // The logo file is the Value plus .gif inside bvlogoPath, so a Value of L1
                    // gives L1.gif. When that file does not exist, the placeholder is removed and
                    // no path to a missing image is inserted.
                    case "BVLogo":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo1":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo2":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo3":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo4":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    default:
                        // Only SampleDescription and ProductGrade values are HTML-encoded. Other
                        // values go in as they stand, markup included.
                        string val = ot.Value;
                        if (ot.Tag == "SampleDescription" || ot.Tag == "ProductGrade")
                        {
                            // Null or whitespace values skip encoding. A null value then removes
                            // the placeholder, because string.Replace treats a null replacement as
                            // empty.
                            if (!string.IsNullOrWhiteSpace(val))
                            {
                                val = WebUtility.HtmlEncode(ot.Value);
                            }
                        }
                        resultHTML = resultHTML.Replace("#" + ot.Tag, val);
                        break;
                }
            }


            if(sampleProductHazard != null)
            {
                // A positive hazard number n selects GHS0{n}.gif, so HZ1 = 2 gives GHS02.gif and
                // HZ1 = 12 gives GHS012.gif. Zero or below selects BlankHazard.gif. Unlike the
                // logo case, no file existence check is made here.
                resultHTML = resultHTML.Replace("#HZ1", sampleProductHazard.HZ1 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ1)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ2", sampleProductHazard.HZ2 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ2)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ3", sampleProductHazard.HZ3 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ3)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ4", sampleProductHazard.HZ4 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ4)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ5", sampleProductHazard.HZ5 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ5)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ6", sampleProductHazard.HZ6 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ6)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                // A null UNNumber or Severity removes its placeholder.
                resultHTML = resultHTML.Replace("#UNNumber", sampleProductHazard.UNNumber);
                resultHTML = resultHTML.Replace("#HazardWarning", sampleProductHazard.Severity);
            }
            else
            {
                // Without a hazard row, all six slots show the blank image and both text
                // placeholders are removed.
                resultHTML = resultHTML.Replace("#HZ1", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ2", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ3", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ4", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ5", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ6", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#UNNumber", string.Empty);
                resultHTML = resultHTML.Replace("#HazardWarning", string.Empty);
            }
            return resultHTML;
        }

        /// <summary>
        /// Same replacement rules as ReplaceTagWithHTMLValues, but against the supplied template.
        /// As there, the default case HTML-encodes only SampleDescription and ProductGrade values.
        /// </summary>
        private string ReplaceTagWithValues(List<ObjectTagValue> objectTagValueList, string htmlTemplateToUse, SampleProductHazard sampleProductHazard) 
        {
            // Starts from the template passed in rather than from the htmlTemplate field, so each
            // tuple in GetPDFLabelByVariousHTMLTemplate can use a different layout.
            string resultHTML = htmlTemplateToUse;

            string fileName = string.Empty;
            string barcodePath = string.Empty;
            string imagePath = string.Empty;
            foreach (ObjectTagValue ot in objectTagValueList)
            {
                fileName = string.Empty;
                barcodePath = string.Empty;
                imagePath = string.Empty;
                switch (ot.Tag)
                {
                    // Same quarter-turn barcode handling as in ReplaceTagWithHTMLValues, with the
                    // same ordering rule for names that prefix others, such as Barcode and
                    // Barcode1.
                    case "Barcode90":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr.Save(barcodePath, ImageFormat.Gif);
                        imGr.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode901":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr1 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr1.Save(barcodePath, ImageFormat.Gif);
                        imGr1.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode902":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr2 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr2.Save(barcodePath, ImageFormat.Gif);
                        imGr2.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode903":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr3 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr3.Save(barcodePath, ImageFormat.Gif);
                        imGr3.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode904":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr4 = GenerateBarcodePDFCode39Image(ot.Value, "Vertical");
                        //Temperary will save the image file in temporary folder
                        imGr4.Save(barcodePath, ImageFormat.Gif);
                        imGr4.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode1":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode1 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode1.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode1.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode2":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode2 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode2.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode2.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode3":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode3 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode3.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode3.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    case "Barcode4":
                        fileName = Guid.NewGuid().ToString();
                        barcodePath = Path.Combine(tempFilePath, string.Format("{0}.gif", fileName));

                        var imGr_Barcode4 = GenerateBarcodePDFCode39Image(ot.Value);
                        //Temperary will save the image file in temporary folder
                        imGr_Barcode4.Save(barcodePath, ImageFormat.Gif);
                        imGr_Barcode4.Dispose();
                        resultHTML = resultHTML.Replace("#" + ot.Tag, barcodePath);
                        generatedBarcodes.Add(barcodePath);
                        break;
                    // A missing logo file again removes the placeholder.
                    case "BVLogo":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo1":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo2":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo3":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    case "BVLogo4":
                        imagePath = Path.Combine(bvlogoPath, string.Format("{0}.gif", ot.Value));
                        if (File.Exists(imagePath))
                            resultHTML = resultHTML.Replace("#" + ot.Tag, imagePath);
                        else
                            resultHTML = resultHTML.Replace("#" + ot.Tag, string.Empty);
                        break;
                    // As in ReplaceTagWithHTMLValues, only these two fields are HTML-encoded. Every
                    // other value is inserted verbatim into the HTML.
                    default:
                        // Unlike ReplaceTagWithHTMLValues, encoding here is applied without first
                        // testing the value for null or whitespace.
                        resultHTML = resultHTML.Replace("#" + ot.Tag, ot.Tag == "SampleDescription" || ot.Tag == "ProductGrade" ? WebUtility.HtmlEncode(ot.Value) : ot.Value);
                        break;
                }
            }

            // Hazard numbering follows ReplaceTagWithHTMLValues: a positive n gives GHS0{n}.gif,
            // and anything else gives BlankHazard.gif.
            if (sampleProductHazard != null)
            {
                resultHTML = resultHTML.Replace("#HZ1", sampleProductHazard.HZ1 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ1)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ2", sampleProductHazard.HZ2 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ2)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ3", sampleProductHazard.HZ3 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ3)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ4", sampleProductHazard.HZ4 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ4)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ5", sampleProductHazard.HZ5 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ5)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ6", sampleProductHazard.HZ6 > 0 ? Path.Combine(hazardFilePath, string.Format("GHS0{0}.gif", sampleProductHazard.HZ6)) : Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#UNNumber", sampleProductHazard.UNNumber);
                resultHTML = resultHTML.Replace("#HazardWarning", sampleProductHazard.Severity);
            }
            else
            {
                resultHTML = resultHTML.Replace("#HZ1", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ2", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ3", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ4", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ5", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#HZ6", Path.Combine(hazardFilePath, "BlankHazard.gif"));
                resultHTML = resultHTML.Replace("#UNNumber", string.Empty);
                resultHTML = resultHTML.Replace("#HazardWarning", string.Empty);
            }

            return resultHTML;
        }

        /// <summary>
        /// This function is used to generate barcode using Barcode39. 
        /// It returns a Bitmap object need to be saved to an image file
        /// </summary>
        static Bitmap GenerateBarcodePDFCode39Image(string data, string Orientation = "Horizontal")
        {
            // Draws a Code 39 barcode of data with iTextSharp's Barcode39 and returns it as a
            // Bitmap, which the caller must save and dispose.
            Barcode39 barcode39 = new Barcode39();
            barcode39.Code = data;
            barcode39.Font = BaseFont.CreateFont("Helvetica", "winansi", false);

            // Black bars on a white background. The image is copied into a new Bitmap, so the
            // drawing image can be disposed at once and the caller owns the returned copy.
            var drawingImage = barcode39.CreateDrawingImage(Color.Black, Color.White);
            var imgTarget = new Bitmap(drawingImage);
            drawingImage.Dispose();
            // The test is exact and case-sensitive. Any value other than "Horizontal", not only
            // "Vertical", rotates the image 90 degrees clockwise, which swaps its width and
            // height.
            if (Orientation.Equals("Horizontal") == false)
            {
                imgTarget.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }

            return imgTarget;
        }

        /// <summary>
        /// Writes one hazard image into hazardFilePath as imageName.gif, the folder where the
        /// replace methods look for GHS0n.gif and BlankHazard.gif. An existing file is left
        /// untouched, so new bytes under the same name do not replace it. Errors, including bytes
        /// that do not decode as an image, are logged and not rethrown, so the caller gets no
        /// signal.
        /// </summary>
        public void GenerateHazardImagesForLabel(string imageName, byte[] arrayBinary)
        {
            try
            {
                string hazardImageFile = Path.Combine(hazardFilePath, string.Format("{0}.gif", imageName));

                if (File.Exists(hazardImageFile))
                {
                    return;
                }
               
                using (MemoryStream memStream = new MemoryStream(arrayBinary))
                {
                    // The image is saved and disposed inside the using, because an Image from
                    // FromStream needs its stream open while it is in use. Save without a format
                    // keeps the decoded image's own format where an encoder exists, so the file is
                    // named .gif even when the bytes hold another image type.
                    Image returnImage = Image.FromStream(memStream);
                    returnImage.Save(hazardImageFile);
                    returnImage.Dispose();
                }

            }
            catch (Exception ex)
            {
                BVLogger.LogException("Error in generating the hazard image files into temp directory", ex);
            }
        }

        /// <summary>
        /// Deletes the given temp PDF, then every barcode GIF recorded in generatedBarcodes by this
        /// instance. Exceptions from the deletes are logged here instead of being passed to the
        /// calling Get method.
        /// </summary>
        private void ClearTemp(string pdfFilePath)
        {
            try
            {
                if (BVCommon.FileExists(pdfFilePath))
                    BVCommon.DeleteFile(pdfFilePath);

                if (generatedBarcodes != null && generatedBarcodes.Count > 0)
                {
                    // Enumerating a ConcurrentBag walks a snapshot, so paths that other threads
                    // add during the walk are not seen. A path that an earlier call already
                    // deleted is expected here, which is why each file is checked before deletion.
                    foreach (string barcode in generatedBarcodes)
                    {
                        if (BVCommon.FileExists(barcode))
                        {
                            BVCommon.DeleteFile(barcode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BVLogger.LogException("Error in deleting file from temp directory", ex);
            }
        }
    }
}
