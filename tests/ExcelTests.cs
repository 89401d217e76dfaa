/*
 * Round-trips spreadsheets between the writer and the loaders, using NPOI directly to build inputs
 * and inspect outputs. Each test instance gets its own temporary directory, created in the
 * constructor and deleted with its contents in Dispose, which xUnit calls after every test. Fruit
 * supplies a small table with a decimal column and a null, Magic reads the first two bytes to tell
 * xlsx from xls, and Grid flattens a sheet so a whole layout fits one assertion. The tests cover
 * xlsx and xls export, header and footer placement, CSV conversion and quoting, loading rows keyed
 * by header, SpreadsheetML reading, sheet protection and CSV export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BraveNor.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace DralaNo.Tests
{
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Property names are mapped to column captions by the collection export.
        /// </summary>
        public class Item { public string Name { get; set; } public int Qty { get; set; } }

        /// <summary>
        /// CSV lines from the loader end with Environment.NewLine, though the sep= line ends with a
        /// bare \n.
        /// </summary>
        private static readonly string NL = Environment.NewLine;
        /// <summary>
        /// The GUID keeps test instances from sharing a directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ExcelTests-" + Guid.NewGuid().ToString("N"));

        public ExcelTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Qty is decimal, so the loaders must render 3m as "3" and 12.5m as "12.5"; the DBNull on
        /// kiwi checks how an empty cell is written and read back.
        /// </summary>
        private static DataTable Fruit()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Qty", typeof(decimal));
            table.Rows.Add("apple", 3m);
            table.Rows.Add("pear", 12.5m);
            table.Rows.Add("kiwi", DBNull.Value);
            return table;
        }

        /// <summary>
        /// Hex of the first two bytes, in the form "50-4B".
        /// </summary>
        private static string Magic(string path) => BitConverter.ToString(File.ReadAllBytes(path), 0, 2);

        // The first sheet read with NPOI: rows joined by "|", cells by ","; missing rows and cells are empty.
        private static string Grid(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
                // LastRowNum is zero-based, hence +1; LastCellNum is one past the last cell and -1
                // on an empty row, so Math.Max clamps it at 0; a null row becomes an empty string,
                // so a blank line shows as "||".
                return string.Join("|", Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Select(row => row == null ? ""
                    : string.Join(",", Enumerable.Range(0, Math.Max(0, (int)row.LastCellNum)).Select(c => row.GetCell(c)?.ToString()))));
            }
        }

        [Fact]
        public void ExportToExcel_DataTable_XlsxStreamAndXlsFile_ReadBackByHeaders()
        {
            string xlsx = Path.Combine(dir, "fruit.xlsx"), xls = Path.Combine(dir, "fruit.xls");
            // The FileStream from File.Create is handed over and not closed here; the reads that
            // follow depend on the writer closing it.
            BVExcelWriter.ExportToExcel(Fruit(), File.Create(xlsx), "Fruit");
            // Without a format argument the output is xlsx; Excel97_2003 gives xls.
            BVExcelWriter.ExportToExcel(Fruit(), File.Create(xls), "Fruit", ExcelWorkbookFormat.Excel97_2003);

            Assert.Equal("50-4B", Magic(xlsx)); // zip
            Assert.Equal("D0-CF", Magic(xls)); // OLE compound file
            foreach (string path in new[] { xlsx, xls })
            {
                var rows = BVExcelLoader.LoadExcelFileWithTables(path);
                Assert.Equal(3, rows.Count);
                Assert.Equal(new Dictionary<string, string> { { "Name", "apple" }, { "Qty", "3" } }, rows[0]);
                Assert.Equal(new Dictionary<string, string> { { "Name", "pear" }, { "Qty", "12.5" } }, rows[1]);
                // The null Qty yields no key at all, so missing cells are dropped rather than
                // stored as empty strings.
                Assert.Equal(new Dictionary<string, string> { { "Name", "kiwi" } }, rows[2]);
            }
        }

        [Fact]
        public void ConvertExcelFileIntoCSV_KeepsCellPositions_TrailingSeparator_SepLine()
        {
            string path = Path.Combine(dir, "fruit.xlsx");
            BVExcelWriter.ExportToExcel(Fruit(), File.Create(path), "Fruit");

            // Every cell is followed by the separator, so each line ends in a comma and kiwi's
            // empty Qty still takes its slot.
            Assert.Equal("Name,Qty," + NL + "apple,3," + NL + "pear,12.5," + NL + "kiwi,," + NL,
                BVExcelLoader.ConvertExcelFileIntoCSV(path));
            // A non-default separator adds a "sep=;" line ahead of the data.
            Assert.Equal("sep=;\nName;Qty;" + NL + "apple;3;" + NL + "pear;12.5;" + NL + "kiwi;;" + NL,
                BVExcelLoader.ConvertExcelFileIntoCSV(path, ";"));
        }

        [Fact]
        public void ConvertExcelFileIntoCSV_SeparatorQuoteAndLineBreak_Quoted()
        {
            string path = Path.Combine(dir, "notes.xlsx");
            var book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Notes");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Name");
            sheet.GetRow(0).CreateCell(1).SetCellValue("Note");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("apple");
            sheet.GetRow(1).CreateCell(1).SetCellValue("red, \"sweet\"\nfresh");
            using (var stream = File.Create(path))
                book.Write(stream);

            // A value holding the separator, a quote or a newline is wrapped in quotes with inner
            // quotes doubled; the embedded \n is kept as it is.
            Assert.Equal("Name,Note," + NL + "apple,\"red, \"\"sweet\"\"\nfresh\"," + NL, BVExcelLoader.ConvertExcelFileIntoCSV(path));
        }

        [Fact]
        public void ExportCollectionToExcel_HeadersTableAndFooters_InReadingOrder()
        {
            string path = Path.Combine(dir, "items.xlsx");
            var items = new List<Item> { new Item { Name = "apple", Qty = 3 }, new Item { Name = "pear", Qty = 12 } };
            var columns = new Dictionary<string, string> { { "Name", "Product" }, { "Qty", "Count" } };
            var headers = new Dictionary<string, string> { { "Shop", "North" }, { "Date", "2024-05-01" } };
            var footers = new Dictionary<string, string> { { "Total", "15" } };

            // Returns true on success; the columns map property names to captions in dictionary
            // order.
            Assert.True(BVExcelWriter.ExportCollectionToExcel(items, columns, File.Create(path), "Items", headers, footers));

            // Each header pair once on its own row, the table, the footer.
            Assert.Equal(new[] { "Shop", "North", "Date", "2024-05-01",
                "Product", "Count", "apple", "3", "pear", "12", "Total", "15" }, BVExcelLoader.LoadExcelFile(path));
        }

        [Fact]
        public void ExportToExcel_SquareDropFalse_HeaderPairsOnce()
        {
            string path = Path.Combine(dir, "lot.xlsx");
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("apple");
            BVExcelWriter.ExportToExcel(table, File.Create(path), "Lot", new Dictionary<string, string> { { "Lot", "9" }, { "Day", "Mon" } },
                new Dictionary<string, string> { { "Total", "1" } }, true, true, false, false);

            // Read by Grid: an empty first row, one row per header pair with key and value side by
            // side, a blank row, the table, another blank row, then the footer with its value two
            // columns right of its key.
            Assert.Equal("|Lot,9|Day,Mon||Name|apple||Total,,1", Grid(path));
        }

        [Fact]
        public void ExportCollectionToExcel_HandsOnItsFlagsAndFormat()
        {
            string path = Path.Combine(dir, "items.xls");
            var items = new List<Item> { new Item { Name = "apple", Qty = 3 } };
            var columns = new Dictionary<string, string> { { "Name", "Product" }, { "Qty", "Count" } };
            // With isHeaderSquareDrop left null, the same vertical pair layout as the previous
            // test appears, and the format argument passes through to give xls.
            BVExcelWriter.ExportCollectionToExcel(items, columns, File.Create(path), "Items", new Dictionary<string, string> { { "Shop", "North" } },
                new Dictionary<string, string> { { "Total", "3" } }, isHeaderSquareDrop: null, format: ExcelWorkbookFormat.Excel97_2003);

            Assert.Equal("D0-CF", Magic(path));
            Assert.Equal("|Shop,North||Product,Count|apple,3||Total,,3", Grid(path));
        }

        [Fact]
        public void ExportToExcel_HorizontalHeadersAndFooters_KeyOverValue_PairsSideBySide()
        {
            string path = Path.Combine(dir, "lot.xlsx");
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("apple");
            // With the first two flags false, headers and footers are laid out horizontally: keys
            // across one row and their values in the row below.
            BVExcelWriter.ExportToExcel(table, File.Create(path), "Lot", new Dictionary<string, string> { { "Lot", "9" }, { "Day", "Mon" } },
                new Dictionary<string, string> { { "Total", "1" }, { "Paid", "yes" } }, false, false, null, null);

            Assert.Equal("|Lot,Day|9,Mon||Name|apple||Total,Paid|1,yes", Grid(path));
        }

        [Fact]
        public void ExportToExcel_Sheets_TwoSheetsMergedTitleRowsAndNumberFormats()
        {
            string path = Path.Combine(dir, "report.xls");
            // Each value holds comma-separated lines that the writer lays out as rows, with the
            // first line as a title.
            var sheets = new List<Sheet>
            {
                new Sheet { name = "First", value = "Monthly report" + NL + "A,12.50,x" + NL + NL + "B,7,y" },
                new Sheet { name = "Second", value = "1,2" },
            };
            // The last argument sets the alignment of the data cells; the title row stays left
            // aligned.
            BVExcelWriter.ExportToExcel(sheets, path, ExcelWorkbookFormat.Excel97_2003, "right");

            // "12.50" reads back as 12.5, so numeric text is stored as a number.
            Assert.Equal(new[] { "Monthly report", "A", "12.5", "x", "B", "7", "y", "1", "2" }, BVExcelLoader.LoadExcelFile(path));

            using (var stream = File.OpenRead(path))
            {
                ISheet first = new HSSFWorkbook(stream).GetSheetAt(0);
                // The title is merged across A1:L1, and this is the only merged region on the
                // sheet.
                Assert.Equal("A1:L1", first.GetMergedRegion(0).FormatAsString());
                Assert.Equal(1, first.NumMergedRegions);
                Assert.Equal(HorizontalAlignment.Left, first.GetRow(0).GetCell(0).CellStyle.Alignment);
                Assert.Equal(HorizontalAlignment.Right, first.GetRow(1).GetCell(0).CellStyle.Alignment);
                // The number written from 12.50 carries the format 00.0.
                Assert.Equal("00.0", first.GetRow(1).GetCell(1).CellStyle.GetDataFormatString());
                Assert.Equal(12.5, first.GetRow(1).GetCell(1).NumericCellValue);
            }
        }

        [Fact]
        public void ConvertExcelFileIntoWithScanOption_WritesCsvBeside()
        {
            string path = Path.Combine(dir, "fruit.xlsx");
            BVExcelWriter.ExportToExcel(Fruit(), File.Create(path), "Fruit");

            // The true flag also writes the CSV next to the source, with its extension changed to
            // .csv, and returns the same text.
            string csv = BVExcelLoader.ConvertExcelFileIntoWithScanOption(path, ",", true);

            Assert.Equal("Name,Qty," + NL + "apple,3," + NL + "pear,12.5," + NL + "kiwi,," + NL, csv);
            Assert.Equal(csv, File.ReadAllText(Path.Combine(dir, "fruit.csv")));
        }

        [Fact]
        public void ConvertExcelFileIntoCSVIncludingEmptyCells_UsesDefinedColumns()
        {
            string path = Path.Combine(dir, "grid.xls");
            var book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Grid");
            // Only three column widths are set; the expected output shows the column count comes
            // from these, so the cell in column 4 is left out while its row still appears as empty
            // slots.
            for (int c = 0; c < 3; c++)
                sheet.SetColumnWidth(c, 4000);
            sheet.CreateRow(0).CreateCell(0).SetCellValue("a");
            sheet.GetRow(0).CreateCell(2).SetCellValue(5);
            sheet.CreateRow(1).CreateCell(1).SetCellValue("b");
            sheet.CreateRow(2).CreateCell(4).SetCellValue("outside");
            using (var stream = File.Create(path))
                book.Write(stream);

            // The numeric 5 prints as "5".
            Assert.Equal("a,,5," + NL + ",b,," + NL + ",,," + NL, BVExcelLoader.ConvertExcelFileIntoCSVIncludingEmptyCells(path));
        }

        [Fact]
        public void ConvertExcelFileIntoCSVIncludingEmptyCells_UnwrittenRow_LinesAfterItKept()
        {
            string path = Path.Combine(dir, "gap.xlsx");
            var book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Gap");
            sheet.SetColumnWidth(0, 4000);
            sheet.SetColumnWidth(1, 4000);
            // Row 1 is never created; the output still has an empty line for it and then continues
            // with row 2.
            IRow first = sheet.CreateRow(0), third = sheet.CreateRow(2);
            first.CreateCell(0).SetCellValue("a");
            first.CreateCell(1).SetCellValue("b");
            third.CreateCell(0).SetCellValue("c");
            third.CreateCell(1).SetCellValue("d");
            using (var stream = File.Create(path))
                book.Write(stream);

            Assert.Equal("a,b," + NL + ",," + NL + "c,d," + NL, BVExcelLoader.ConvertExcelFileIntoCSVIncludingEmptyCells(path));
        }

        [Fact]
        public void LoadExcelFileWithTables_MissingCell_ValuesKeepTheirColumnsHeaders()
        {
            string path = Path.Combine(dir, "staff.xlsx");
            var book = new XSSFWorkbook();
            IRow header = book.CreateSheet("Staff").CreateRow(0), row = book.GetSheetAt(0).CreateRow(1);
            header.CreateCell(0).SetCellValue("Name");
            header.CreateCell(1).SetCellValue("Age");
            header.CreateCell(2).SetCellValue("Role");
            // Column 0 has no cell in the data row, so Name is absent while Age and Role keep
            // their own headers rather than shifting left.
            row.CreateCell(1).SetCellValue(41);
            row.CreateCell(2).SetCellValue("cook");
            using (var stream = File.Create(path))
                book.Write(stream);

            Assert.Equal(new Dictionary<string, string> { { "Age", "41" }, { "Role", "cook" } }, BVExcelLoader.LoadExcelFileWithTables(path).Single());
        }

        [Fact]
        public void LoadExcelFileWithTables_EachSheetItsOwnHeaderRow()
        {
            string path = Path.Combine(dir, "two.xlsx");
            var book = new XSSFWorkbook();
            // Each sheet's first row is its own header; rows from all sheets go into one list in
            // sheet order.
            foreach (var pair in new[] { new[] { "Name", "apple" }, new[] { "City", "Oslo" } })
            {
                ISheet sheet = book.CreateSheet(pair[0]);
                sheet.CreateRow(0).CreateCell(0).SetCellValue(pair[0]);
                sheet.CreateRow(1).CreateCell(0).SetCellValue(pair[1]);
            }
            using (var stream = File.Create(path))
                book.Write(stream);

            Assert.Equal(new[] { new Dictionary<string, string> { { "Name", "apple" } }, new Dictionary<string, string> { { "City", "Oslo" } } },
                BVExcelLoader.LoadExcelFileWithTables(path));
        }

        [Fact]
        public void LoadExcelFileWithTables_HeaderGapWiderRowAndRepeatedHeader_Loads()
        {
            string path = Path.Combine(dir, "wide.xlsx");
            var book = new XSSFWorkbook();
            IRow header = book.CreateSheet("Wide").CreateRow(0), row = book.GetSheetAt(0).CreateRow(1);
            header.CreateCell(0).SetCellValue("Name");
            header.CreateCell(2).SetCellValue("Qty");
            header.CreateCell(3).SetCellValue("Name");
            foreach (var text in new[] { "apple", "x", "3", "pear", "extra" })
                row.CreateCell(row.Cells.Count).SetCellValue(text);
            using (var stream = File.Create(path))
                book.Write(stream);

            // "x" sits under the blank header and "extra" lies past the last header, so both are
            // dropped; the second Name column overwrites apple with pear.
            Assert.Equal(new Dictionary<string, string> { { "Name", "pear" }, { "Qty", "3" } }, BVExcelLoader.LoadExcelFileWithTables(path).Single());
        }

        // A SpreadsheetML (Excel 2003 XML) file with the given ss:Row elements under a header row.
        private string ExcelXml(string rows)
        {
            // Every call writes the same sheet.xml in this test's directory, so each call replaces
            // the previous file.
            string path = Path.Combine(dir, "sheet.xml");
            File.WriteAllText(path, "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">"
                + "<Worksheet ss:Name=\"S\"><Table>" + rows + "</Table></Worksheet></Workbook>");
            return path;
        }

        [Fact]
        public void ReadExcelXML_EmptyRowAmongDataRows_Skipped()
        {
            // The first Row is the header; the empty Row element produces no data row.
            DataTable table = BVExcelReader.ReadExcelXML(ExcelXml("<Row><Cell><Data>Name</Data></Cell></Row>"
                + "<Row><Cell><Data>apple</Data></Cell></Row><Row/><Row><Cell><Data>pear</Data></Cell></Row>"));

            Assert.Equal(new object[] { "apple", "pear" }, table.Rows.Cast<DataRow>().Select(r => r["Name"]));
        }

        [Fact]
        public void ReadExcelXML_HeaderGapWiderRowAndRepeatedHeader_Loads()
        {
            // ss:Index="3" moves Qty to the third column, leaving column 2 without a header; the
            // repeated Name becomes one column, and pear replaces apple.
            DataTable table = BVExcelReader.ReadExcelXML(ExcelXml("<Row><Cell><Data>Name</Data></Cell><Cell ss:Index=\"3\"><Data>Qty</Data></Cell><Cell><Data>Name</Data></Cell></Row>"
                + "<Row><Cell><Data>apple</Data></Cell><Cell><Data>x</Data></Cell><Cell><Data>3</Data></Cell><Cell><Data>pear</Data></Cell><Cell><Data>extra</Data></Cell></Row>"));

            Assert.Equal(new[] { "Name", "Qty" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "pear", "3" }, table.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ProtectExcelFile_ProtectsEverySheet_KeepsFormatAndCells()
        {
            var sheets = new List<Sheet> { new Sheet { name = "First", value = "a,b" }, new Sheet { name = "Second", value = "c,d" } };
            foreach (var format in new[] { ExcelWorkbookFormat.Excel2007, ExcelWorkbookFormat.Excel97_2003 })
            {
                // The path has no extension, so the format comes only from the argument.
                string path = Path.Combine(dir, "open" + format);
                BVExcelWriter.ExportToExcel(sheets, path, format);
                // ProtectExcelFile works on bytes and returns new bytes; matching first bytes show
                // that the output keeps the input's file format.
                byte[] data = File.ReadAllBytes(path), locked = BVExcelWriter.ProtectExcelFile(data);

                Assert.Equal(BitConverter.ToString(data, 0, 2), BitConverter.ToString(locked, 0, 2));
                IWorkbook book = WorkbookFactory.Create(new MemoryStream(locked));
                Assert.True(book.GetSheetAt(0).Protect && book.GetSheetAt(1).Protect);
                // Cell content survives protection: the Second sheet's "c,d" still gives d in
                // column 1.
                Assert.Equal("d", book.GetSheet("Second").GetRow(0).GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void ExportDataTableToCSV_WritesQuotedAndAppends()
        {
            string path = Path.Combine(dir, "fruit.csv");
            // Every field is quoted, lines end in \n, and the null Qty becomes an empty quoted
            // field.
            string text = "\"Name\",\"Qty\"\n\"apple\",\"3\"\n\"pear\",\"12.5\"\n\"kiwi\",\"\"\n";

            BVExcelWriter.ExportDataTableToCSV(Fruit(), path);
            Assert.Equal(text, File.ReadAllText(path));
            // true appends; leaving it out overwrites, which is why the third call brings back a
            // single copy.
            BVExcelWriter.ExportDataTableToCSV(Fruit(), path, true);
            Assert.Equal(text + text, File.ReadAllText(path));
            BVExcelWriter.ExportDataTableToCSV(Fruit(), path);
            Assert.Equal(text, File.ReadAllText(path));
        }

        [Fact]
        public void ExportDataTableToCSV_QuoteInValueDoubled()
        {
            string path = Path.Combine(dir, "pipe.csv");
            var table = new DataTable();
            table.Columns.Add("Size");
            table.Rows.Add("5\" pipe");

            BVExcelWriter.ExportDataTableToCSV(table, path);
            // The embedded quote is doubled inside the quoted field.
            Assert.Equal("\"Size\"\n\"5\"\" pipe\"\n", File.ReadAllText(path));
        }
    }
}
