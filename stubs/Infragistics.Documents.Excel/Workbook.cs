// Stands in for the Infragistics Excel library: a workbook kept in NPOI and saved as .xlsx or .xls.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat
    {
        Excel97To2003,
        Excel2007
    }

    public class Workbook
    {
        private readonly IWorkbook book;
        private WorkbookFormat format;

        public Workbook() : this(new XSSFWorkbook(), WorkbookFormat.Excel97To2003) { }

        private Workbook(IWorkbook book, WorkbookFormat format)
        {
            this.book = book;
            this.format = format;
            Worksheets = new WorksheetCollection(book);
        }

        public WorksheetCollection Worksheets { get; }

        public void SetCurrentFormat(WorkbookFormat format)
        {
            this.format = format;
        }

        public void Save(Stream stream)
        {
            // The sheets stay in the kind of NPOI workbook they were made or loaded in; saving in
            // the other format copies them into a new workbook of that kind.
            IWorkbook target = book;
            // Converting to the other format copies only cell values, number formats, alignment
            // and merged regions. Fonts, fills, borders and column widths are therefore dropped
            // from such a save, unlike the Infragistics workbook, which writes all of them in
            // either format.
            if ((format == WorkbookFormat.Excel2007) != (book is XSSFWorkbook))
                target = CopyTo(format == WorkbookFormat.Excel2007 ? new XSSFWorkbook() : (IWorkbook)new HSSFWorkbook());
            target.Write(stream, true);
        }

        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                Save(stream);
            }
        }

        public static Workbook Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Load(stream);
            }
        }

        public static Workbook Load(Stream stream)
        {
            IWorkbook book = WorkbookFactory.Create(stream);
            return new Workbook(book, book is XSSFWorkbook ? WorkbookFormat.Excel2007 : WorkbookFormat.Excel97To2003);
        }

        private IWorkbook CopyTo(IWorkbook target)
        {
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                ISheet sheet = book.GetSheetAt(i);
                ISheet copy = target.CreateSheet(sheet.SheetName);
                foreach (IRow row in sheet)
                {
                    IRow copyRow = copy.CreateRow(row.RowNum);
                    foreach (ICell cell in row.Cells)
                    {
                        ICell copyCell = copyRow.CreateCell(cell.ColumnIndex);
                        new WorksheetCell(copyCell).Value = new WorksheetCell(cell).Value;
                        if (cell.CellStyle.GetDataFormatString() != "General" || cell.CellStyle.Alignment != HorizontalAlignment.General)
                            WorksheetCellFormat.Apply(copyCell, cell.CellStyle.GetDataFormatString(), cell.CellStyle.Alignment);
                    }
                }
                for (int k = 0; k < sheet.NumMergedRegions; k++)
                    copy.AddMergedRegion(sheet.GetMergedRegion(k));
            }
            return target;
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly IWorkbook book;

        internal WorksheetCollection(IWorkbook book)
        {
            this.book = book;
        }

        public Worksheet Add(string name)
        {
            return new Worksheet(book.CreateSheet(name));
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            for (int i = 0; i < book.NumberOfSheets; i++)
                yield return new Worksheet(book.GetSheetAt(i));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
