using Infragistics.Documents.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DralaNo
{
    /// <summary>
    /// Static helpers that read a workbook with Infragistics and flatten its cells; every method
    /// walks all worksheets in workbook order, so multi-sheet files are concatenated.
    /// </summary>
    public class BVExcelLoader
    {
        /// <summary>
        /// Convert Excel file into a list of string contains all the non-empty cell values
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static List<string> LoadExcelFile(string filepath)
        {
            List<string> cellValues = new List<string>();
            Workbook wb = Workbook.Load(filepath);

            foreach (Worksheet excelSheet in wb.Worksheets)
            {
                foreach (WorksheetRow dataRow in excelSheet.Rows)
                {
                    {
                        foreach (WorksheetCell dataCell in dataRow.Cells)
                        {
                            // Cells with no value and cells whose text is empty are both dropped,
                            // so the result loses column positions and cannot be mapped back to
                            // rows.
                            string cellValue = dataCell.Value?.ToString();
                            if (!string.IsNullOrEmpty(cellValue))
                            {
                                cellValues.Add(cellValue);
                            }
                        }
                    }
                }
            }

            return cellValues;
        }


        /// <summary>
        /// Convert Excel file into CSV format including empty cells from left to right, from up to down (reading)
        ///
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="seperateChar"></param>
        /// <returns></returns>
        public static string ConvertExcelFileIntoCSVIncludingEmptyCells(string filepath, string seperateChar = ",")
        {

            Workbook wb = Workbook.Load(filepath);

            StringBuilder currentWholeStringBuilder = new StringBuilder();

            foreach (Worksheet excelSheet in wb.Worksheets)
            {
                // Loops only while a column exists at index Count(); the count is taken again
                // afterwards, so this loop decides nothing about countColumns.
                WorksheetColumn lastStringColumn = excelSheet.Columns.ElementAtOrDefault(0);
                while (lastStringColumn != null)
                {
                    lastStringColumn = excelSheet.Columns.ElementAtOrDefault(excelSheet.Columns.Count());
                }
                // The column count comes from the sheet's column collection, not from the cells in
                // use, so sheets with few defined columns can cut rows short.
                int countColumns = excelSheet.Columns.Count();

                int rowsCount = excelSheet.Rows.Select(row => row.Index + 1).LastOrDefault();
                for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
                {
                    StringBuilder currentLineStringBuilder = new StringBuilder();

                    for (int currentColumnIndex = 0; currentColumnIndex < countColumns; currentColumnIndex++)
                    {
                        // Value is the raw cell value, so numbers and dates come out through
                        // ToString rather than as the displayed text.
                        string cellValue = excelSheet.Rows[rowIndex].Cells[currentColumnIndex].Value?.ToString();

                        if (cellValue == null)
                        {
                            cellValue = string.Empty;
                        }

                        currentLineStringBuilder.Append(QuoteCsvField(cellValue, seperateChar));
                        // The separator follows every value, including the last one, so each line
                        // ends with the separator; an input of three columns gives "a,b,c," per
                        // line.
                        currentLineStringBuilder.Append(seperateChar);
                    }

                    currentWholeStringBuilder.AppendLine(currentLineStringBuilder.ToString());
                }
            }

            return currentWholeStringBuilder.ToString();
        }

        /// <summary>
        /// Convert Excel to CSV file, scanning the first row to find the number of columns
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="seperateChar"></param>
        /// <returns></returns>
        public static string ConvertExcelFileIntoWithScanOption(string filepath, string seperateChar = ",", bool willExportToFile = false)
        {
            Workbook wb = Workbook.Load(filepath);
            StringBuilder currentWholeStringBuilder = new StringBuilder();
            // A non-comma separator adds a "sep=" first line, which Excel reads as the delimiter
            // hint; a comma needs no hint.
            if(seperateChar != ",")
            {
                currentWholeStringBuilder.Append($"sep={seperateChar}\n");
            }
            foreach (Worksheet excelSheet in wb.Worksheets)
            {
                if (excelSheet.Rows.Count() > 0)
                {
                    //parse header
                    int cellsCount = excelSheet.Rows[0].Cells.Count();

                    // Counts the contiguous cells in the first row from index 0; the loop stops at
                    // the first missing cell and leaves the index two past the last present cell,
                    // one more than the count of those cells.
                    WorksheetCell lastStringColumn = excelSheet.Rows[0].Cells.ElementAtOrDefault(0);
                    int lastStringColumnIndex = 1;
                    while (lastStringColumn != null)
                    {
                        lastStringColumn = excelSheet.Rows[0].Cells.ElementAtOrDefault(lastStringColumnIndex);
                        lastStringColumnIndex++;
                    }
                    int countColumns = lastStringColumnIndex - 1;
                    foreach (var currentRow in excelSheet.Rows)
                    {
                        StringBuilder currentLineStringBuilder = new StringBuilder();

                        for (int currentColumnIndex = 0; currentColumnIndex < countColumns; currentColumnIndex++)
                        {
                            // GetCellText returns the text as formatted in the cell, so numbers
                            // keep their display format.
                            string cellValue = currentRow.GetCellText(currentColumnIndex);

                            // Both branches end with the separator; a filled cell just adds its
                            // text first, so column positions stay aligned.
                            if (!string.IsNullOrEmpty(cellValue))
                            {
                                currentLineStringBuilder.Append(QuoteCsvField(cellValue, seperateChar));
                                currentLineStringBuilder.Append(seperateChar);
                            }
                            else
                            {
                                currentLineStringBuilder.Append(seperateChar);
                            }
                        }
                        currentWholeStringBuilder.AppendLine(currentLineStringBuilder.ToString());
                    }
                }
            }


            if (willExportToFile)
            {
                // Only the file name's own extension is swapped for .csv; a path without one gets it added.
                File.WriteAllText(Path.ChangeExtension(filepath, ".csv"), currentWholeStringBuilder.ToString());
            }
            return currentWholeStringBuilder.ToString();
        }

        /// <summary>
        /// Same as ConvertExcelFileIntoWithScanOption but takes the column count straight from the
        /// first row's cell collection.
        /// </summary>
        public static string ConvertExcelFileIntoCSV(string filepath, string seperateChar = ",", bool willExportToFile = false)
        {
            Workbook wb = Workbook.Load(filepath);
            StringBuilder currentWholeStringBuilder = new StringBuilder();
            if (seperateChar != ",")
            {
                currentWholeStringBuilder.Append($"sep={seperateChar}\n");
            }

            foreach (Worksheet excelSheet in wb.Worksheets)
            {
                if (excelSheet.Rows.Count() > 0)
                {
                    //parse header
                    int countColumns = excelSheet.Rows[0].Cells.Count();
                    foreach (var currentRow in excelSheet.Rows)
                    {
                        StringBuilder currentLineStringBuilder = new StringBuilder();

                        for (int currentColumnIndex = 0; currentColumnIndex < countColumns; currentColumnIndex++)
                        {
                            string cellValue = currentRow.GetCellText(currentColumnIndex);

                            if (!string.IsNullOrEmpty(cellValue))
                            {
                                currentLineStringBuilder.Append(QuoteCsvField(cellValue, seperateChar));
                                currentLineStringBuilder.Append(seperateChar);
                            }
                            else
                            {
                                currentLineStringBuilder.Append(seperateChar);
                            }
                        }
                        currentWholeStringBuilder.AppendLine(currentLineStringBuilder.ToString());
                    }
                }
            }


            if (willExportToFile)
            {
                // Saves beside the source with a .csv extension, overwriting any file of that
                // name.
                File.WriteAllText(Path.ChangeExtension(filepath, ".csv"), currentWholeStringBuilder.ToString());
            }
            return currentWholeStringBuilder.ToString();
        }

        /// <summary>
        /// Quotes a cell text that holds the separator, a quote or a line break, doubling its quotes,
        /// so it stays one CSV field.
        /// </summary>
        private static string QuoteCsvField(string cellValue, string seperateChar)
        {
            if (cellValue.Contains(seperateChar) || cellValue.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
            {
                return "\"" + cellValue.Replace("\"", "\"\"") + "\"";
            }
            return cellValue;
        }

        public static List<Dictionary<string, string>> LoadExcelFileWithTables(string filepath)
        {

            // Opens read-only and disposes the stream once the workbook has been read.
            using (var fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                return LoadExcelFileWithTables(fs);
            }

        }

        /// <summary>
        /// Turns each row after a sheet's first row into a dictionary keyed by the header texts of that
        /// sheet's first row.
        /// </summary>
        public static List<Dictionary<string, string>> LoadExcelFileWithTables(Stream stream)
        {

            List<Dictionary<string, string>> returnData = new List<Dictionary<string, string>>();

            Workbook wb = Workbook.Load(stream);

            // rowIndex and the headers start again for each sheet, so each sheet's first row is its
            // header row.
            int rowIndex = 0;
            Dictionary<int, string> headerList = new Dictionary<int, string>();
            foreach (Worksheet excelSheet in wb.Worksheets)
            {
                rowIndex = 0;
                headerList.Clear();
                foreach (WorksheetRow dataRow in excelSheet.Rows)
                {
                    Dictionary<string, string> currentTable = new Dictionary<string, string>();
                    foreach (WorksheetCell dataCell in dataRow.Cells)
                    {

                        if (rowIndex == 0)
                        {
                            string cellValue = dataCell.Value?.ToString();
                            if (!string.IsNullOrEmpty(cellValue))
                            {
                                // Each header text is kept under its own column index; empty header
                                // cells give no entry.
                                headerList[dataCell.ColumnIndex] = cellValue;
                            }
                        }
                        else
                        {
                            string cellValue = dataCell.Value?.ToString();
                            if (!string.IsNullOrEmpty(cellValue) && headerList.ContainsKey(dataCell.ColumnIndex))
                            {
                                // Uses the cell's column index against headerList; a cell with no
                                // header is left out, and of repeated header texts the later column
                                // keeps its value.
                                currentTable[headerList[dataCell.ColumnIndex]] = cellValue;
                            }
                        }

                    }

                    if (rowIndex > 0)
                    {
                        // Rows whose cells are all empty still add an empty dictionary, keeping
                        // one entry per sheet row.
                        returnData.Add(currentTable);
                    }
                    rowIndex++;
                }
            }

            return returnData;
        }
    }
}
