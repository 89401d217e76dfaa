// Stands in for the Infragistics Excel library: a worksheet cell over an NPOI cell.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NPOI.SS.UserModel;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// Only Left and Right are named here, while Infragistics also defines General, Center and
    /// others. A cell with any other alignment reads back as an unnamed value cast from NPOI's
    /// enum.
    /// </summary>
    public enum HorizontalCellAlignment
    {
        Left = HorizontalAlignment.Left,
        Right = HorizontalAlignment.Right
    }

    public class WorksheetCell
    {
        private readonly ICell cell;

        internal WorksheetCell(ICell cell)
        {
            this.cell = cell;
            CellFormat = new WorksheetCellFormat(cell);
        }

        public int RowIndex => cell.RowIndex;

        public int ColumnIndex => cell.ColumnIndex;

        public WorksheetCellFormat CellFormat { get; }

        /// <summary>Null for an empty cell, a double for a number, else the string or bool.</summary>
        public object Value
        {
            get
            {
                switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                {
                    case CellType.Numeric: return cell.NumericCellValue;
                    case CellType.String: return cell.StringCellValue;
                    case CellType.Boolean: return cell.BooleanCellValue;
                    default: return null;
                }
            }
            set
            {
                if (value == null)
                    cell.SetBlank();
                else if (value is string text)
                    cell.SetCellValue(text);
                else if (value is bool flag)
                    cell.SetCellValue(flag);
                else
                    cell.SetCellValue(Convert.ToDouble(value));
            }
        }
    }

    public class WorksheetCellFormat
    {
        // The styles made so far in each NPOI workbook, keyed by the style they were made from and
        // the format and alignment they add, so cells of one look share one style.
        private static readonly ConditionalWeakTable<IWorkbook, Dictionary<string, ICellStyle>> made =
            new ConditionalWeakTable<IWorkbook, Dictionary<string, ICellStyle>>();

        private readonly ICell cell;

        internal WorksheetCellFormat(ICell cell)
        {
            this.cell = cell;
        }

        public string FormatString
        {
            get => cell.CellStyle.GetDataFormatString();
            set => Apply(cell, value, cell.CellStyle.Alignment);
        }

        public HorizontalCellAlignment Alignment
        {
            get => (HorizontalCellAlignment)cell.CellStyle.Alignment;
            set => Apply(cell, FormatString, (HorizontalAlignment)value);
        }

        internal static void Apply(ICell cell, string formatString, HorizontalAlignment alignment)
        {
            IWorkbook book = cell.Sheet.Workbook;
            Dictionary<string, ICellStyle> styles = made.GetOrCreateValue(book);
            string key = cell.CellStyle.Index + "|" + alignment + "|" + formatString;
            if (!styles.TryGetValue(key, out ICellStyle style))
            {
                style = book.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                style.DataFormat = book.CreateDataFormat().GetFormat(formatString);
                style.Alignment = alignment;
                styles.Add(key, style);
            }
            cell.CellStyle = style;
        }
    }
}
