/*
 * Turns tabular data into CSV text and into Excel workbooks built with Infragistics Documents
 * Excel. Typed collections are first converted to DataTables by reading properties through
 * TypeDescriptor, where a dotted name such as Customer.Name reaches a nested property. The
 * ExportToExcel overloads then write column names and rows into a new Workbook, and SaveExport
 * saves it to the caller's stream and closes that stream. One overload instead builds a worksheet
 * per Sheet from comma-separated lines and saves to a path, and ProtectExcelFile protects every
 * worksheet of a workbook given as bytes. SetCellValue's format argument decides whether numeric
 * text becomes a number.
 */
using Infragistics.Documents.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace BraveNor.Utilities
{
    /// <summary>
    /// Holds one worksheet for the text-based ExportToExcel overload: name becomes the worksheet
    /// name, and value holds the lines, each split on commas into cells.
    /// </summary>
    public class Sheet
    {
        //Constructor
        public Sheet() { }

        //Members
        public string value = string.Empty;
        public int startLine = -1;
        public int endLine = -1;
        public string name = string.Empty;
    }

    public class BVExcelWriter
    {
        /// <summary>
        /// Export a Data Table into a CSV (comma separated value) file.
        /// </summary>
        /// <param name="table">The Data Table to export.</param>
        /// <param name="filePath">The Path to the CSV file to write to.</param>
        /// <param name="append">Append the given table to the existing CSV, or if it doesn't exist create it.</param>
        public static void ExportDataTableToCSV(DataTable table, String filePath, bool append = false)
        {
            // Every heading and value is put in double quotes with inner quotes doubled, so He
            // said "hi" becomes "He said ""hi""". Each line ends with a bare \n, and DBNull
            // becomes "". In append mode the heading line is written again.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sb.Append("\"" + table.Columns[i].ColumnName.Replace("\"", "\"\"") + "\"");
                sb.Append(i == table.Columns.Count - 1 ? "\n" : ",");
            }

            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    sb.Append(string.Concat("\"" + row[i].ToString().Replace("\"", "\"\"") + "\""));
                    sb.Append(i == table.Columns.Count - 1 ? "\n" : ",");
                }
            }

            // The file is written while the object that ConnectNetwork.NegotiateServerConnection
            // returns for this path is in scope, and that object is disposed after the write.
            using (var connectNetwork = ConnectNetwork.NegotiateServerConnection(filePath, false, false))
            {
                if (!append)
                {
                    File.WriteAllText(filePath, sb.ToString());
                }
                else
                {
                    File.AppendAllText(filePath, sb.ToString());
                }
            }
        }

        /// <summary>
        /// Null or empty propertyNames exports every property of T. Otherwise only the named
        /// properties are exported, in list order, and names that match no property are dropped. An
        /// empty workSheetName becomes "Sheet 1". The method returns true or throws, and the stream
        /// is closed by the time it returns.
        /// </summary>
        public static bool ExportCollectionToExcel<T>(IList<T> items, IList<string> propertyNames, Stream exportStream, string workSheetName)
        {
            if (exportStream == null)
                throw new Exception("Parameter exportStream cannot be null");

            DataTable dtMyDataTable = null;

            if (string.IsNullOrEmpty(workSheetName))
                workSheetName = "Sheet 1";

            if (propertyNames == null || propertyNames.Count <= 0)
                dtMyDataTable = ConvertToDataTable(items);
            else
                dtMyDataTable = ConvertToDataTable(items, propertyNames);

            ExportToExcel(dtMyDataTable, exportStream, workSheetName);

            return true;
        }

        /// <summary>
        /// The keys of propertyNamesHeader are property names or dotted paths, and the values are
        /// the column headings shown. The headers and footers key/value pairs are written above and
        /// below the table by the layout overload.
        /// </summary>
        public static bool ExportCollectionToExcel<T>(IList<T> items, Dictionary<string, string> propertyNamesHeader, Stream exportStream, string workSheetName, Dictionary<string, string> headers, Dictionary<string, string> footers, Boolean? isHeaderVertical = true, Boolean? isFooterVertical = true, Boolean? isHeaderSquareDrop = true, Boolean? isFooterSquareDrop = true, ExcelWorkbookFormat format = ExcelWorkbookFormat.Excel2007)
        {
            if (exportStream == null)
                throw new Exception("Parameter exportStream cannot be null");

            DataTable dtMyDataTable = null;

            if (string.IsNullOrEmpty(workSheetName))
                workSheetName = "Sheet 1";

            if (propertyNamesHeader == null || propertyNamesHeader.Count <= 0)
                dtMyDataTable = ConvertToDataTable(items);
            else
                dtMyDataTable = ConvertToDataTable(items, propertyNamesHeader);

            ExportToExcel(dtMyDataTable, exportStream, workSheetName,headers, footers, isHeaderVertical, isFooterVertical, isHeaderSquareDrop, isFooterSquareDrop, format);
            return true;
        }

        /// <summary>
        /// Function to Export Excel with Data exists in Dtata Table
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="exportStream"></param>
        /// <param name="workSheetName"></param>
        public static void ExportToExcel(DataTable dt, Stream exportStream, string workSheetName)
        {
            // Row 0 gets the column names and data starts at row 1. Each value is written as its
            // ToString text in the "General" format, which skips the number parsing in
            // SetCellValue, so numbers arrive as text. The file format is always Excel 2007.
            Workbook dataWorkbook = new Workbook();
            Worksheet dataWoksheet = dataWorkbook.Worksheets.Add(workSheetName);
            dataWorkbook.SetCurrentFormat(WorkbookFormat.Excel2007);
            int cellIndex = 0;

            foreach (DataColumn column in dt.Columns)
            {
                SetCellValue(dataWoksheet.Rows[0].Cells[cellIndex], column.ColumnName);
                cellIndex++;
            }

            int rowIndex = 1;

            foreach (DataRow row in dt.Rows)
            {
                int rowCellIndex = 0;
                WorksheetRow dataRow = dataWoksheet.Rows[rowIndex];

                foreach (object cell in row.ItemArray)
                {
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], cell.ToString(), "General", null);
                    rowCellIndex++;
                }

                rowIndex++;
            }

            SaveExport(dataWorkbook, exportStream);
        }

        public static void ExportToExcel(DataTable dt, Stream exportStream, string workSheetName,
            Dictionary<string,string> headers,Dictionary<string,string> footers,
            Boolean? isHeaderVertical=true, Boolean? isFooterVertical=true, Boolean? isHeaderSquareDrop = true, Boolean? isFooterSquareDrop = true, ExcelWorkbookFormat format = ExcelWorkbookFormat.Excel2007)
        {
            // Row 0 stays empty and the header block starts at row 1. A null isHeaderVertical
            // skips the first header loop, and a null isFooterVertical skips the footers.
            Workbook dataWorkbook = new Workbook();
            Worksheet dataWoksheet = dataWorkbook.Worksheets.Add(workSheetName);
            dataWorkbook.SetCurrentFormat(format == ExcelWorkbookFormat.Excel2007 ? WorkbookFormat.Excel2007 : WorkbookFormat.Excel97To2003);
            int cellIndex = 0;
            int rowIndex = 1;
                int rowCellIndex = 0;
            WorksheetRow dataRow = dataWoksheet.Rows[rowIndex];
            // Vertical puts each pair on its own row, key in column A and value in B, from row 1
            // down. Horizontal resets rowIndex to 1 for each pair, so keys run along row 1 and
            // values along row 2, one column per pair. With three horizontal headers, columns A to
            // C are used and rowIndex ends at 3.
            if (isHeaderVertical!=null) {
                foreach (KeyValuePair<string,string> element in headers)
                {
                    if (isHeaderVertical == true)
                    {
                        rowCellIndex = 0;
                    }
                    else
                    {
                        rowIndex = 1;
                }
                    dataRow = dataWoksheet.Rows[rowIndex];
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Key, "General", null);
                    if (isHeaderVertical == true)
                    {
                        rowCellIndex++;
                        }
                    else
                    {
                        rowIndex++;
                }
                    dataRow = dataWoksheet.Rows[rowIndex];
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Value, "General", null);
                    rowCellIndex++;
                    rowIndex++;
                }
            }


            // Header pairs two to a row, only when no vertical or horizontal layout was asked for,
            // so the pairs are written once.
            if (isHeaderSquareDrop == true && isHeaderVertical == null) { 

            // Each pair takes two cells and the next pair starts three columns on, leaving one
            // empty column between them. After every second pair the row advances and restarts at
            // A. With three headers, row 1 holds A,B and D,E, and row 2 holds A,B.
            int i = 0;
            foreach (KeyValuePair<string, string> element in headers)
            {
                i++;
                    dataRow = dataWoksheet.Rows[rowIndex];
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Key, "General", null);
                    rowCellIndex++;
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Value, "General", null);
                    rowCellIndex += 2;
                    if (i % 2 == 0)
                    {
                        rowIndex++; rowCellIndex = 0;
                    }
            }
            }
            // Moves one row down before the column names. After two vertical headers rowIndex is
            // 3, so the names go to row 4 and row 3 stays empty. With an odd number of square
            // pairs, the names sit directly below the last pair.
            rowIndex++;
            foreach (DataColumn column in dt.Columns)
            {
                SetCellValue(dataWoksheet.Rows[rowIndex].Cells[cellIndex], column.ColumnName);
                cellIndex++;
            }

            // Data rows begin on the row after the names, one worksheet row per table row.
            rowIndex++;


            foreach (DataRow row in dt.Rows)
            {
                rowCellIndex = 0;
                dataRow = dataWoksheet.Rows[rowIndex];
                foreach (object cell in row.ItemArray)
                {
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], cell.ToString(), "General", null);
                    rowCellIndex++;
                }

                rowIndex++;
            }



            rowIndex++;
            // The extra increment leaves one empty row after the data. footerRowIndex keeps the
            // first footer row for the horizontal layout.
            int footerRowIndex = rowIndex;
            rowCellIndex = 0;

            if (isFooterVertical != null)
            {
                // Vertical footers put the key in column A and the value in column C of the same
                // row, then skip a row, so pairs land on every second row. Horizontal footers put
                // keys along footerRowIndex and values on the row below, one column per pair
                // starting at A.
                foreach (KeyValuePair<string, string> element in footers)
                {
                    if (isFooterVertical == true)
                    {
                        rowCellIndex = 0;
                    }
                    else
                    {
                        rowIndex = footerRowIndex;
                    }
                    dataRow = dataWoksheet.Rows[rowIndex];
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Key, "General", null);

                    if (isFooterVertical == true)
                    {
                        rowCellIndex+=2;
                    }
                    else
                    {
                        rowIndex++;
                    }
                    dataRow = dataWoksheet.Rows[rowIndex];
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], element.Value, "General", null);
                    rowCellIndex++;
               
                    rowIndex += 2;
                }
            }

            SaveExport(dataWorkbook, exportStream);
        }

        /// <summary>
        /// A call with only three arguments binds to the three-parameter overload, because C#
        /// prefers the candidate that needs no defaulted arguments; this overload runs only when a
        /// format is passed. Any format other than Excel2007 saves as Excel 97-2003.
        /// </summary>
        public static void ExportToExcel(DataTable dt, Stream exportStream, string workSheetName, ExcelWorkbookFormat format = ExcelWorkbookFormat.Excel2007)
        {
            Workbook dataWorkbook = new Workbook();
            Worksheet dataWoksheet = dataWorkbook.Worksheets.Add(workSheetName);
            dataWorkbook.SetCurrentFormat(format == ExcelWorkbookFormat.Excel2007 ? WorkbookFormat.Excel2007 : WorkbookFormat.Excel97To2003);
            int cellIndex = 0;

            foreach (DataColumn column in dt.Columns)
            {
                SetCellValue(dataWoksheet.Rows[0].Cells[cellIndex], column.ColumnName);
                cellIndex++;
            }

            int rowIndex = 1;

            foreach (DataRow row in dt.Rows)
            {
                int rowCellIndex = 0;
                WorksheetRow dataRow = dataWoksheet.Rows[rowIndex];

                foreach (object cell in row.ItemArray)
                {
                    SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], cell.ToString(), "General", null);
                    rowCellIndex++;
                }

                rowIndex++;
            }

            SaveExport(dataWorkbook, exportStream);
        }
        /// <summary>
        /// Each Sheet becomes a worksheet named sheet.name, and the workbook is saved to fileName
        /// rather than to a stream. An align of LEFT or RIGHT, in any case, applies to every cell
        /// written.
        /// </summary>
        public static void ExportToExcel(List<Sheet> sheets, string fileName, ExcelWorkbookFormat format = ExcelWorkbookFormat.Excel2007, string align = null)
        {
            Workbook dataWorkbook = new Workbook();
            foreach (Sheet sheet in sheets)
            {
                Worksheet dataWoksheet = dataWorkbook.Worksheets.Add(sheet.name);
                // The format is a workbook-wide setting that is set again for every sheet. A
                // format value outside the two switch cases leaves Excel 2007.
                dataWorkbook.SetCurrentFormat(Infragistics.Documents.Excel.WorkbookFormat.Excel2007);
                switch (format)
                {

                    case ExcelWorkbookFormat.Excel2007:
                        dataWorkbook.SetCurrentFormat(Infragistics.Documents.Excel.WorkbookFormat.Excel2007);
                        break;
                    case ExcelWorkbookFormat.Excel97_2003:
                        dataWorkbook.SetCurrentFormat(Infragistics.Documents.Excel.WorkbookFormat.Excel97To2003);
                        break;
                }

                int rowIndex = 0;
                WorksheetRow dataRow;
                using (StringReader reader = new StringReader(sheet.value))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int rowCellIndex = 0;
                        dataRow = dataWoksheet.Rows[rowIndex];
                        // Lines are split on every comma with no quote handling, so a,"b,c" gives
                        // three cells. Each piece of a multi-value line is written with an empty
                        // format, so numeric pieces become numbers.
                        string[] vals = line.Split(',');
                        if (vals.Length == 1)
                        {
                            // A line with no comma is a single value. An empty one leaves a plain
                            // empty cell, and any other goes through the wrap format, which merges
                            // the row across columns A to L unless the text parses as a number.
                            if (vals[0] == string.Empty) SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], vals[0], string.Empty, align);
                            else SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], vals[0], "wrap", align);
                        }
                        else
                            foreach (string val in vals)
                            {
                                SetCellValue(dataWoksheet, dataRow.Cells[rowCellIndex], val, string.Empty, align);
                                rowCellIndex++;
                            }
                        rowIndex++;
                    }
                }
            }
            dataWorkbook.Save(fileName);
        }
        /// <summary>
        /// Returns false only for a null stream. Otherwise it saves the whole workbook, closes the
        /// stream the caller passed, and returns true, with save errors passed on to the caller.
        /// </summary>
        private static bool SaveExport(Workbook dataWorkbook, Stream exportStream)
        {
            bool success = false;

            if (exportStream != null)
            {
                try
                {
                    dataWorkbook.Save(exportStream);
                    exportStream.Close();
                    success = true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return success;
        }

        private static void SetCellValue(WorksheetCell cell, object value)
        {
            cell.Value = value;
        }

        private static void SetCellValue(Worksheet sheet, WorksheetCell cell, object value, string format, string align)
        {
            decimal n = 1;
            cell.Value = value;
            // With any format other than "General", text that decimal.TryParse accepts is stored
            // as a decimal. Its format string has one 0 per digit and a . for the point, after one
            // trailing zero is dropped from a fraction of two or more digits. With a point as
            // separator, "12.50" gives "00.0", "12.500" gives "00.00", and "-3" gives "0", since
            // Math.Abs removes the sign.
            if (format != "General")
                if (decimal.TryParse(value.ToString(), out n))
                {
                    format = "General";
                    cell.Value = n;
                    format = string.Empty;

                    string numbr = Math.Abs(n).ToString();
                    if (numbr.Contains("."))
                    {
                        string[] vls = numbr.Split('.');
                        if (vls.Length > 1 && vls[1].Length > 1 && vls[1].Substring(vls[1].Length - 1, 1) == "0")
                        {
                            vls[1] = vls[1].Substring(0, vls[1].Length - 1);
                            numbr = string.Format("{0}.{1}", vls[0], vls[1]);
                        }
                    }

                    for (int i = 0; i < numbr.Trim().Length; i++)
                    {
                        if (numbr.Substring(i, 1) == ".")
                        {
                            format += ".";
                        }
                        else
                        {
                            format += "0";
                        }
                    }
                    cell.CellFormat.FormatString = format;
                }
            // Wrap empties the cell, puts the value in a merged region over columns 0 to 11 of the
            // cell's row, and forces left alignment. A numeric value never gets here, because its
            // format was replaced above.
            if (format == "wrap")
            {
                cell.Value = "";
                int rowIndex = cell.RowIndex;
                sheet.MergedCellsRegions.Add(rowIndex, 0, rowIndex, 11).Value = value;
                align = "LEFT";
            }

            // LEFT and RIGHT match in any case. Other values, or null, leave the cell's alignment
            // unchanged.
            if (align != null)
            {
                switch (align.ToUpper())
                {
                    case "LEFT":
                        cell.CellFormat.Alignment = Infragistics.Documents.Excel.HorizontalCellAlignment.Left;
                        break;
                    case "RIGHT":
                        cell.CellFormat.Alignment = Infragistics.Documents.Excel.HorizontalCellAlignment.Right;
                        break;
                }
            }

        }

        #region "Private Methods"

        /// <summary>
        /// Convert the Collection to Data Table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable<T>(IList<T> list)
        {
            // Makes one column per TypeDescriptor property of T and one row per item, storing a
            // null property value as DBNull.
            DataTable table = CreateTable<T>();
            Type objType = typeof(T);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);

            foreach (T item in list)
            {
                DataRow row = table.NewRow();

                foreach (PropertyDescriptor prop in properties)
                {
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                }

                table.Rows.Add(row);
            }

            return table;
        }

        public static DataTable ConvertToDataTable<T>(IList<T> list, IList<string> propertyNames)
        {
            // Columns come from CreateTable, so only the names it accepted are filled. A dotted
            // column such as Customer.Name is read by walking the path on each item, and a plain
            // one through T's own descriptor.
            DataTable table = CreateTable<T>(propertyNames);
            Type objType = typeof(T);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);
            string propertyName = string.Empty;

            foreach (T item in list)
            {
                DataRow dr = table.NewRow();

                foreach (DataColumn col in table.Columns)
                {
                    propertyName = col.ColumnName;

                    if (propertyName.Contains("."))
                    {
                        object propertyValue = GetObjectPropertyValue(propertyName, item);
                        dr[propertyName] = propertyValue ?? DBNull.Value;
                    }
                    else
                    {
                        PropertyDescriptor prop = properties[propertyName];

                        if (prop != null)
                        {
                            dr[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                        }
                    }
                }

                table.Rows.Add(dr);
            }

            return table;
        }

        public static DataTable ConvertToDataTable<T>(IList<T> list, IDictionary<string, string> propertyNames)
        {
            // Columns are created and filled under the dictionary keys. Only after all rows are
            // added are they renamed to the dictionary values.
            DataTable table = CreateTable<T>(propertyNames.Select(x => x.Key).ToList());
            Type objType = typeof(T);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);
            string propertyName = string.Empty;

            foreach (T item in list)
            {
                DataRow dr = table.NewRow();

                foreach (DataColumn col in table.Columns)
                {
                    propertyName = col.ColumnName;

                    if (propertyName.Contains("."))
                    {
                        object propertyValue = GetObjectPropertyValue(propertyName, item);
                        dr[propertyName] = propertyValue ?? DBNull.Value;
                    }
                    else
                    {
                        PropertyDescriptor prop = properties[propertyName];

                        if (prop != null)
                        {
                            dr[col.ColumnName] = prop.GetValue(item) ?? DBNull.Value;
                        }
                    }
                }

                table.Rows.Add(dr);
            }

            // Renaming comes last because the fill above looks columns up by key. The values must
            // differ from one another, since a DataTable cannot hold two columns with the same
            // name.
            foreach (DataColumn tableColumn in table.Columns)
            {
                if (propertyNames.ContainsKey(tableColumn.ColumnName))
                    tableColumn.ColumnName = propertyNames[tableColumn.ColumnName];
            }

            return table;
        }


        /// <summary>
        /// Get Property value of Nested(child) object
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static object GetObjectPropertyValue(string propertyName, object item)
        {
            // Follows each path segment from the item and skips empty segments, such as the middle
            // one in "A..B". A null along the way becomes DBNull, which has none of the later
            // names, so "Customer.Name" with a null Customer returns DBNull. A segment the current
            // object lacks leaves the value unchanged, and the walk goes on from that object.
            string[] childProperperties = propertyName.Split('.');
            object propertyValue = item;

            for (int i = 0; i < childProperperties.Count(); i++)
            {
                string strProperty = childProperperties[i];

                if (string.IsNullOrEmpty(strProperty))
                    continue;

                PropertyDescriptor prop = TypeDescriptor.GetProperties(propertyValue)[strProperty];

                if (prop != null)
                    propertyValue = prop.GetValue(propertyValue) ?? DBNull.Value;
            }

            return propertyValue;
        }

        /// <summary>
        /// Create Table from T object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static DataTable CreateTable<T>()
        {
            // The table is named after T's type name. A Nullable property type maps to its
            // underlying type, so an int? property gives an int column that holds DBNull for null.
            Type objType = typeof(T);
            DataTable table = new DataTable(objType.Name);

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);

            foreach (PropertyDescriptor prop in properties)
            {
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }

            return table;
        }

        /// <summary>
        /// Create Table from the fields to export
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyNames"></param>
        /// <returns></returns>
        public static DataTable CreateTable<T>(IList<string> propertyNames)
        {
            Type objType = typeof(T);
            DataTable table = new DataTable(objType.Name);

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objType);
            PropertyDescriptor prop;

            foreach (string propertyName in propertyNames)
            {
                // Dotted paths are checked on a new T, so T needs a public parameterless
                // constructor whenever any name contains a dot. A path with a segment that is not
                // found leaves prop null, and that name gets no column.
                if (propertyName.Contains('.'))
                {
                    object objParent = Activator.CreateInstance(typeof(T));

                    if (!IsValidProperty(propertyName, objParent, out prop))
                        continue;
                }
                else
                    prop = properties[propertyName];

                // Column names are the requested names as given, so a nested column is called
                // Customer.Name and takes the type of the path's last property.
                if (prop != null)
                    table.Columns.Add(propertyName, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }

            return table;
        }

        /// <summary>
        /// Check the property exists
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="baseObject"></param>
        /// <param name="propertyDesc"></param>
        /// <returns></returns>
        private static bool IsValidProperty(string propertyName, object baseObject, out PropertyDescriptor propertyDesc)
        {
            bool validProperty = true;
            string[] childProperperties = propertyName.Split('.');

            propertyDesc = null;

            for (int i = 0; i < childProperperties.Count(); i++)
            {
                string strProperty = childProperperties[i];

                if (string.IsNullOrEmpty(strProperty))
                    continue;

                // Looks each segment up on a sample object. A class-typed property other than
                // string is replaced by a new instance of its type, so the next segment is found
                // on that type, and such types need public parameterless constructors.
                // propertyDesc ends as the last segment's descriptor, or null once a segment is
                // missing.
                PropertyDescriptor prop = TypeDescriptor.GetProperties(baseObject)[strProperty];

                if (prop != null)
                {
                    if (prop.PropertyType.IsClass && prop.PropertyType != typeof(String))
                        baseObject = Activator.CreateInstance(prop.PropertyType);

                    propertyDesc = prop;
                }
                else
                {
                    propertyDesc = null;
                    break;
                }
            }

            return validProperty;
        }
        #endregion

        #region Excel Protection
        public static byte[] ProtectExcelFile(byte[] excelFileData)
        {
            // Loads the workbook from the bytes, calls Protect with no arguments on every
            // worksheet, and returns the bytes of the protected workbook saved to a new memory
            // stream.
            Workbook dataWorkbook = Workbook.Load(new MemoryStream(excelFileData));
            foreach (Worksheet dataWoksheet in dataWorkbook.Worksheets)
            {
                dataWoksheet.Protect();
            }

            using (MemoryStream protectedStream = new MemoryStream())
            {
                dataWorkbook.Save(protectedStream);
                return protectedStream.ToArray();
            }
        }
        #endregion
    }
}
