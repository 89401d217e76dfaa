/*
 * Loads spreadsheet content into lists and DataTables. Workbook files are read over OLE DB, either
 * to list the tables in the provider's schema or to fill a DataTable with a whole sheet, and each
 * method opens and closes its own connection. Files in the XML Spreadsheet format are parsed with
 * XPath instead. ReadExcelXML takes the first row of the first worksheet table as column names and
 * passes every later cell to SetCol, which creates a missing column on demand and calls AddRow
 * when asked for the row just past the end of the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.Xml;
using System.Data.Common;
using System.Xml.XPath;
using System.Xml.Schema;

namespace BraveNor.Utilities
{
    public class BVExcelReader
    {
        /// <summary>
        /// Builds an unopened ACE 12.0 connection. HDR tells the provider whether the first sheet
        /// row names the columns, and IMEX=1 sets the import mode. The file name goes into the
        /// string as given.
        /// </summary>
        private static OleDbConnection ReturnConnection(string fileName, bool HasHeaderRow)
        {
            if (HasHeaderRow)
                return new OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties=\"Excel 12.0;HDR=YES;IMEX=1\"");
            else
                return new OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties=\"Excel 12.0;HDR=No;IMEX=1\"");

        }

        /// <summary>
        /// Strips every "]" so the name cannot close the square brackets that the queries wrap it
        /// in, and turns null into an empty name; "Data]x" becomes "Datax".
        /// </summary>
        private static string EscapeSheetName(string sheetName)
        {
            return (sheetName ?? string.Empty).Replace("]", string.Empty);
        }

        /// <summary>
        /// Returns the TABLE_NAME of each row in the provider's Tables schema, in the provider's
        /// order. The null restriction filters nothing, and a workbook with no tables gives an
        /// empty list.
        /// </summary>
        public static List<string> LoadSchemaFromFile(string fileName, bool HasHeaderRow)
        {
            List<string> sheetsName = new List<string>();

            var connection = ReturnConnection(fileName, HasHeaderRow);
            try
            {
                connection.Open();
                DataTable dt = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                    new object[] { null });

                if (dt.Rows.Count > 0)
                    foreach (DataRow rw in dt.Rows)
                        sheetsName.Add(rw["TABLE_NAME"].ToString());
            }
            catch
            {
                throw;
            }
            finally
            {
                // Close connection
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    // Runs whether the read succeeded or threw, and only for a connection that
                    // reached the Open state.
                    connection.Close();
                    connection.Dispose();
                }
            }

            return sheetsName;
        }

        /// <summary>
        /// Reads every row of the named sheet with select * and returns the filled table. A failure
        /// in open or fill reaches the caller, so no partly built table is returned.
        /// </summary>
        public static DataTable LoadSpecifiedSheet(string fileName, string sheetName, bool HasHeaderRow)
        {
            var connection = ReturnConnection(fileName, HasHeaderRow);
            DataTable dt = null;

            try
            {
                connection.Open();

                OleDbDataAdapter oleda = new OleDbDataAdapter("select * from [" + EscapeSheetName(sheetName) + "]", connection);
                dt = new DataTable();
                oleda.Fill(dt);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Close connection
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return dt;
        }

        public static void LoadSheetUsingReader(string fileName, string sheetName, bool HasHeaderRow)
        {
            // Uses the Jet 4.0 provider with Excel 8.0 properties, created by invariant name
            // through DbProviderFactories. The using blocks dispose the reader, the command and
            // the connection in that order.
            string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + "; Extended Properties=\"Excel 8.0;HDR=" + (HasHeaderRow ? "Yes" : "No") + ";IMEX=1\"";

            using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.OleDb").CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                using (var command = connection.CreateCommand()) {
                    command.CommandText = "select * from [" + EscapeSheetName(sheetName) + "]";
                    connection.Open();
                    using (DbDataReader dr = command.ExecuteReader())
                    {
                        while (dr.Read())
                        {

                        }                   
                    }
                }

            }


        }

        /// <summary>
        /// Reads only the first ss:Worksheet/ss:Table in document order, returns null when there is
        /// none, and stores every value as a string.
        /// </summary>
        public static DataTable ReadExcelXML(string ExcelXmlFile)
        {
            DataTable dt = new DataTable();

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources that the file refers to.
            doc.XmlResolver = null;
            doc.Load(ExcelXmlFile);

            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            ns.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");

            // Start at the root, find the ss:Worksheet the ss:Table the ss:Row
            XmlElement root = doc.DocumentElement;
            XmlElement xTable = (XmlElement)root.SelectSingleNode("//ss:Worksheet/ss:Table", ns);
            if (xTable == null)
                return null;

            XmlNodeList xRowList = xTable.SelectNodes("ss:Row", ns);
            // -1 means the header row has not been read yet. After that, rowCount holds the index
            // of the row the next data cells go to.
            int rowCount = -1;
            int colIndex = 0;
            Dictionary<int, string> dictColName = new Dictionary<int, string>();
            foreach (XmlElement row in xRowList)
            {

                XmlNodeList xCellList = row.SelectNodes("ss:Cell", ns);
                colIndex = 0;
                foreach (XmlElement cell in xCellList)
                {
                    // A cell after an empty one, header or data, carries its column in ss:Index.
                    if (cell.Attributes["ss:Index"] != null)
                    {
                        // ss:Index is one-based, so a value of 3 sets colIndex to 2, the third
                        // column. The attribute is matched by its prefixed name.
                        colIndex = int.Parse(cell.Attributes["ss:Index"].InnerText) - 1;
                    }
                    if (rowCount == -1)
                    {
                        // A repeated header text names one column.
                        if (!dictColName.ContainsValue(cell.InnerText))
                            dt.Columns.Add(cell.InnerText);
                        // Both positions of a repeated header map to the same text, so data under
                        // either position lands in the one column.
                        dictColName[colIndex++] = cell.InnerText;

                    }
                    else
                    {
                        // A cell with no header cell above it has no column name, and SetCol leaves it out.
                        dictColName.TryGetValue(colIndex++, out string colName);
                        // With headers A and B followed by a row of x and y, rowCount is 0 and the
                        // table is empty. The cell x makes SetCol add row 0 and set A, y sets B in
                        // that same row, and rowCount then becomes 1.
                        SetCol(dt, rowCount, colName, cell.InnerText, typeof(string));

                    }
                }
                // The next data row goes after the rows the table holds, so a row that set no cell
                // (an empty ss:Row) leaves no gap.
                rowCount = dt.Rows.Count;
            }

            return dt;
        }

        /// <summary>
        /// Appends one row and returns its index. Only columns that reject DBNull and have a
        /// non-null default are filled up front. When asked, AcceptChanges marks every row of the
        /// table unchanged, not only the new one.
        /// </summary>
        public static int AddRow(DataTable dt, bool AcceptChanges)
        {
            Object[] dr;

            dr = new Object[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (!dt.Columns[i].AllowDBNull && dt.Columns[i].DefaultValue != null && dt.Columns[i].DefaultValue != DBNull.Value)
                {
                    dr[i] = dt.Columns[i].DefaultValue;
                }
            }

            dt.Rows.Add(dr);

            if (AcceptChanges)
                dt.AcceptChanges();


            return dt.Rows.Count - 1;
        }

        /// <summary>
        /// Cette méthode permet de définir la valeur d'une colonne d'une ligne
        /// </summary>
        /// <param name="Row">La ligne dont on veut modifier la valeur</param>
        /// <param name="ColumnName">Le nom de la colonne</param>
        /// <param name="Value">La valeur</param>
        /// <param name="TypeOfValue">Le type de la valeur</param>
        /// <returns>La colonne créée</returns>

        public static DataColumn SetCol(DataTable dt, int Row, string ColumnName, Object Value, Type TypeOfValue)
        {
            // A null table or a null or empty column name changes nothing and returns null.
            // ReadExcelXML relies on this for cells that have no header.
            if (dt == null || ColumnName == null || ColumnName == "")
                return null;

            if (Value == null)
                Value = DBNull.Value;

            int ColumnOrdinal = -1;

            DataColumn column = null;
            // An existing column keeps its own type, while a new one takes TypeOfValue, so the
            // first call for a name fixes that column's type.
            if (dt.Columns.Contains(ColumnName))
            {
                column = dt.Columns[ColumnName];
            }
            else
            {
                //On créé la nouvelle colonne
                column = dt.Columns.Add(ColumnName, TypeOfValue);
            }

            if (column.ReadOnly)
                column.ReadOnly = false;

            ColumnOrdinal = column.Ordinal;

            // Only the row just past the end is added. For a two-row table, Row 2 appends a row,
            // while Row 5 fails at the indexer below.
            if (dt.Rows.Count == Row && Row >= 0)
            {
                AddRow(dt, false);
            }

            // Row -1 writes Value into every row not marked Deleted. Any other negative Row writes
            // nothing but still returns the column, which may have just been created.
            if (Row >= 0)
                dt.Rows[Row][ColumnOrdinal] = Value;
            else
                if (Row == -1) // On affecte à toutes les lignes
                {
                    try
                    {
                        for (Row = 0; Row < dt.Rows.Count; Row++)
                        {
                            if (dt.Rows[Row].RowState != DataRowState.Deleted)
                                dt.Rows[Row][ColumnOrdinal] = Value;
                        }
                    }
                    catch (Exception ex)
                    { throw; }
                }

            return column;

        }


    }
}
