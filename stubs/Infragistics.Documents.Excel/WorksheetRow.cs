// Stands in for the Infragistics Excel library: a worksheet row over an NPOI row.
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Infragistics.Documents.Excel
{
    public class WorksheetRow
    {
        private readonly IRow row;

        internal WorksheetRow(IRow row)
        {
            this.row = row;
            Cells = new WorksheetCellCollection(row);
        }

        public WorksheetCellCollection Cells { get; }

        public int Index => row.RowNum;

        /// <summary>The cell's text as its number format shows it; empty for a missing cell.</summary>
        public string GetCellText(int column)
        {
            ICell cell = row.GetCell(column);
            return cell == null ? string.Empty : new DataFormatter().FormatCellValue(cell);
        }
    }

    public class WorksheetCellCollection : IEnumerable<WorksheetCell>
    {
        private readonly IRow row;

        internal WorksheetCellCollection(IRow row)
        {
            this.row = row;
        }

        public WorksheetCell this[int index] => new WorksheetCell(row.GetCell(index) ?? row.CreateCell(index));

        public IEnumerator<WorksheetCell> GetEnumerator()
        {
            foreach (ICell cell in row.Cells)
                yield return new WorksheetCell(cell);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
