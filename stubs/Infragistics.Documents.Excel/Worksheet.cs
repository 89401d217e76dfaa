// Stands in for the Infragistics Excel library: a worksheet over an NPOI sheet.
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    public class Worksheet
    {
        private readonly ISheet sheet;

        internal Worksheet(ISheet sheet)
        {
            this.sheet = sheet;
            Rows = new WorksheetRowCollection(sheet);
            MergedCellsRegions = new WorksheetMergedCellsRegionCollection(this);
        }

        public WorksheetRowCollection Rows { get; }

        public WorksheetMergedCellsRegionCollection MergedCellsRegions { get; }

        /// <summary>The columns with a width or style of their own, in index order.</summary>
        public IEnumerable<WorksheetColumn> Columns
        {
            get
            {
                // Each column yielded here has no width, format or index of its own, unlike the
                // Infragistics WorksheetColumn, so the sequence is good only for counting such
                // columns.
                for (int i = 0; i < sheet.Workbook.SpreadsheetVersion.MaxColumns; i++)
                    if (sheet.GetColumnWidth(i) != sheet.DefaultColumnWidth * 256 || (sheet.GetColumnStyle(i)?.Index ?? 0) != 0)
                        yield return new WorksheetColumn();
            }
        }

        /// <summary>Protects the sheet with no password: its locked cells can't be edited.</summary>
        public void Protect()
        {
            if (sheet is XSSFSheet xlsxSheet)
                xlsxSheet.EnableLocking();
            else
                sheet.ProtectSheet(string.Empty);
        }

        internal ISheet Sheet => sheet;
    }

    public class WorksheetColumn
    {
        internal WorksheetColumn() { }
    }

    public class WorksheetRowCollection : IEnumerable<WorksheetRow>
    {
        private readonly ISheet sheet;

        internal WorksheetRowCollection(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public WorksheetRow this[int index] => new WorksheetRow(sheet.GetRow(index) ?? sheet.CreateRow(index));

        public IEnumerator<WorksheetRow> GetEnumerator()
        {
            foreach (IRow row in sheet)
                yield return new WorksheetRow(row);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorksheetMergedCellsRegionCollection
    {
        private readonly Worksheet worksheet;

        internal WorksheetMergedCellsRegionCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            worksheet.Sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
            return new WorksheetMergedCellsRegion(worksheet.Rows[firstRow].Cells[firstColumn]);
        }
    }

    public class WorksheetMergedCellsRegion
    {
        private readonly WorksheetCell topLeft;

        internal WorksheetMergedCellsRegion(WorksheetCell topLeft)
        {
            this.topLeft = topLeft;
        }

        /// <summary>The region's value, held in its top left cell.</summary>
        public object Value
        {
            get => topLeft.Value;
            set => topLeft.Value = value;
        }
    }
}
