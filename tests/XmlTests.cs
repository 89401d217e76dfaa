/*
 * Tests three utilities. XMLSerializer converts objects to and from XML with options for encoding,
 * declaration, namespaces and indentation. BVXMLExporter turns a dataset schema and row data,
 * given as objects or as string dictionaries, into nested XML. BVExcelReader reads a spreadsheet
 * XML workbook into a DataTable and fills columns and rows. Schema text is built from the P, Table
 * and Relation helpers and read back into XMLDataSet, so their element names are the schema format
 * the exporter reads. Tests that change the static BVXMLExporter.CurrentEncoding restore it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// The non-ASCII display name shows whether characters survive each encoding; ColumnNumber
        /// is left unset so its null can be checked after reading back.
        /// </summary>
        private static XMLOutput Sample() => new XMLOutput
        {
            DisplayName = "Größe",
            FieldName = "Size",
            RowIndex = 3,
            UnitConversion = new XMLUnitConversion { ConversionTargetUnit = "mm" }
        };

        private static void AssertSample(XMLOutput o)
        {
            Assert.Equal("Größe", o.DisplayName);
            Assert.Equal(3, o.RowIndex);
            Assert.Null(o.ColumnNumber);
            Assert.Equal("mm", o.UnitConversion.ConversionTargetUnit);
        }

        [Fact]
        public void Serialize_WritesTheDeclarationNamespacesAndIndent()
        {
            // Default output has a utf-8 declaration, no namespaces and no indentation. The root
            // is written as Output and UnitConversion as Conversion.
            string plain = XMLSerializer.Serialize(Sample());
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><Output><DisplayName>Größe</DisplayName>", plain);
            Assert.EndsWith("<Conversion><ConversionTargetUnit>mm</ConversionTargetUnit></Conversion></Output>", plain);

            // With these flags the output declares the xsi and xsd namespaces and indents child
            // elements by two spaces on new lines.
            string withNs = XMLSerializer.Serialize(Sample(), false, true);
            Assert.Contains(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", withNs);
            Assert.Contains(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", withNs);
            Assert.Contains(Environment.NewLine + "  <DisplayName>", withNs);

            // Encoding.Unicode changes the declared encoding to utf-16, though the result is still
            // a string.
            string utf16 = XMLSerializer.Serialize(Sample(), Encoding.Unicode, true);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-16\"?><Output>", utf16);
            // With the five-argument form the declaration is left out and the text starts at the
            // root element.
            Assert.StartsWith("<Output>", XMLSerializer.Serialize(Sample(), Encoding.UTF8, true, false, true));

            // The variable is typed XMLOutput, but SerializeWithType writes the runtime type, so
            // Extra appears.
            XMLOutput derived = new DerivedOutput { FieldName = "F", Extra = "E" };
            Assert.Contains("<Extra>E</Extra>", XMLSerializer.SerializeWithType(derived, Encoding.UTF8, true));
        }

        /// <summary>
        /// Declared public, as XmlSerializer needs for the types it writes.
        /// </summary>
        public class DerivedOutput : XMLOutput { public string Extra { get; set; } }

        [Fact]
        public void Deserialize_EachFormReadsTheOutputBack()
        {
            string utf8 = XMLSerializer.Serialize(Sample());
            string utf16 = XMLSerializer.Serialize(Sample(), Encoding.Unicode, true);
            // The utf-16 text is read back without naming an encoding.
            AssertSample(XMLSerializer.Deserialize<XMLOutput>(utf16));
            AssertSample(XMLSerializer.Deserialize<XMLOutput>(utf8, Encoding.UTF8));
            AssertSample(XMLSerializer.DeserializeWithoutEncoding<XMLOutput>(utf8));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(utf8)))
            {
                AssertSample(XMLSerializer.Deserialize<XMLOutput>(stream));
                // The first read leaves the stream at its end, so it must be rewound for the
                // second.
                stream.Position = 0;
                AssertSample((XMLOutput)XMLSerializer.Deserialize(stream, typeof(XMLOutput)));
            }

            // Whitespace-only, empty and null input give null rather than an exception.
            Assert.Null(XMLSerializer.Deserialize<XMLOutput>(" "));
            Assert.Null(XMLSerializer.Deserialize<XMLOutput>("", Encoding.UTF8));
            Assert.Null(XMLSerializer.DeserializeWithoutEncoding<XMLOutput>(null));
            // For a value type, empty input gives its default, 0.
            Assert.Equal(0, XMLSerializer.Deserialize<int>(""));
        }

        public class Order { public int Id { get; set; } public string Name { get; set; } }
        public class Line { public int OrderId { get; set; } public string Item { get; set; } }

        /// <summary>
        /// Builds one schema Property. shown=false writes Display as false, and extra is added
        /// inside the element for IsAttribute or FieldDataType.
        /// </summary>
        private static string P(string display, string field, bool shown = true, string extra = "") =>
            $"<Property><DisplayName>{display}</DisplayName><FieldName>{field}</FieldName><Display>{(shown ? "true" : "false")}</Display>{extra}</Property>";

        /// <summary>
        /// ClassName is the key under which row data is supplied; DisplayName becomes the element
        /// name in the output.
        /// </summary>
        private static string Table(string cls, string display, params string[] props) =>
            $"<DataTable><ClassName>{cls}</ClassName><DisplayName>{display}</DisplayName><Properties>{string.Concat(props)}</Properties></DataTable>";

        /// <summary>
        /// Both sides name the key Id. In OrderSchema that is the display name of Order.Id and of
        /// Line.OrderId, so fields are matched by display name.
        /// </summary>
        private static string Relation(string parent, string child) =>
            $"<Relation><Name>{parent}{child}</Name><ParentName>{parent}</ParentName><ParentFields><Field>Id</Field></ParentFields>"
            + $"<ChildName>{child}</ChildName><ChildFields><Field>Id</Field></ChildFields></Relation>";

        /// <summary>
        /// Line's key property is hidden with Display false, so nested lines carry no Id element.
        /// </summary>
        private static readonly string OrderSchema = "<DataSet><DisplayName>Report</DisplayName><DataTables>"
            + Table("Order", "Order", P("Id", "Id"), P("Customer", "Name"))
            + Table("Line", "Line", P("Id", "OrderId", false), P("Item", "Item"))
            + "</DataTables><Relations>" + Relation("Order", "Line") + "</Relations></DataSet>";

        /// <summary>
        /// lineOrder sets the parent of the second line: the default 1 puts both lines under order
        /// 1, while 9 matches no order. Order 2 has no Name.
        /// </summary>
        private static Dictionary<string, List<object>> Orders(int lineOrder = 1) => new Dictionary<string, List<object>>
        {
            { "Order", new List<object> { new Order { Id = 1, Name = "Ann" }, new Order { Id = 2 } } },
            { "Line", new List<object> { new Line { OrderId = 1, Item = "Pen" }, new Line { OrderId = lineOrder, Item = "Ink" } } },
        };

        /// <summary>
        /// Expects a root named after the dataset, with an xsi namespace declaration and two Order
        /// elements in row order. Customer is taken from Name. Both lines sit under order 1 in list
        /// order, without the hidden key, and order 2 has none.
        /// </summary>
        private static void AssertOrders(XElement root)
        {
            Assert.Equal("Report", root.Name.LocalName);
            Assert.Equal("http://www.w3.org/2001/XMLSchema-instance", (string)root.Attribute(XNamespace.Xmlns + "xsi"));
            Assert.Equal(new[] { "Order", "Order" }, root.Elements().Select(e => e.Name.LocalName));
            XElement first = root.Element("Order");
            Assert.Equal("1", (string)first.Element("Id"));
            Assert.Equal("Ann", (string)first.Element("Customer"));
            Assert.Equal(new[] { "Pen", "Ink" }, first.Elements("Line").Select(l => (string)l.Element("Item")));
            Assert.Null(first.Element("Line").Element("Id"));
            Assert.Empty(root.Elements("Order").Last().Elements("Line"));
        }

        [Fact]
        public void ExportToXML_FromSchemaText_NestsChildRows()
        {
            using (var stream = new MemoryStream())
            {
                BVXMLExporter.ExportToXML(OrderSchema, Orders(), stream);
                // A leading byte-order mark is removed before the text is checked.
                string text = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>", text);
                AssertOrders(XDocument.Parse(text).Root);
            }
            // a child row without a parent breaks the relation's constraint
            Assert.ThrowsAny<ArgumentException>(() => BVXMLExporter.ExportToXML(OrderSchema, Orders(9), new MemoryStream()));
        }

        [Fact]
        public void GetXMLOutput_FromObjects_WritesOpenEmptyElements()
        {
            // The same schema text is read into XMLDataSet and passed as an object instead of as
            // text.
            XMLDataSet schema = XMLSerializer.Deserialize<XMLDataSet>(OrderSchema);
            string xml = BVXMLExporter.GetXMLOutput(schema, Orders());
            // This path writes a different declaration: UTF-8 in upper case, a space before ?> and
            // a line break before the root.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>" + Environment.NewLine + "<Report", xml);
            // Order 2's missing Name is written as a start and end tag pair, not as a self-closing
            // element.
            Assert.Contains("<Customer></Customer>", xml);
            AssertOrders(XDocument.Parse(xml).Root);

            // AddDeclaration is text; "False" is enough to drop the declaration.
            schema.AddDeclaration = "False";
            Assert.StartsWith("<Report", BVXMLExporter.GetXMLOutput(schema, Orders()));
        }

        [Fact]
        public void GetXMLOutput_FromDictionaries_DefaultsAttributesDatesAndOrphans()
        {
            // The schema declares a date-time format, two root attributes with default values and
            // an Id written as an attribute. TakenAt is mapped twice, once as DateTime and once as
            // Date. NoRows is a table with no data.
            string schemaText = "<DataSet><DisplayName>Batch</DisplayName><DateTimeFormat>dd.MM.yyyy HH:mm</DateTimeFormat><AddDeclaration>false</AddDeclaration>"
                + "<RootAttributes><Output><FieldName>xmlns:p</FieldName><DefaultValue>urn:p</DefaultValue></Output>"
                + "<Output><FieldName>version</FieldName><DefaultValue>2</DefaultValue></Output></RootAttributes><DataTables>"
                + Table("SampleRow", "Sample", P("Id", "SampleId", false, "<IsAttribute>true</IsAttribute>"),
                    P("Taken", "TakenAt", true, "<FieldDataType>DateTime</FieldDataType>"),
                    P("Day", "TakenAt", true, "<FieldDataType>Date</FieldDataType>"), P("Lab", "Lab"), P("Note", "Note"))
                + Table("ResultRow", "Result", P("Id", "SampleId", false), P("Value", "Value"))
                + Table("NoRows", "Empty", P("A", "A"))
                + "</DataTables><Relations>" + Relation("Sample", "Result") + "</Relations></DataSet>";
            // S2's TakenAt "soon" is not a date. The DefaultData rows offer fallback values by
            // field name; "Other" matches no property. Result S9 has no matching sample.
            var data = new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "SampleRow", new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "SampleId", "S1" }, { "TakenAt", "2024-03-05 14:30:00" } },
                    new Dictionary<string, string> { { "SampleId", "S2" }, { "TakenAt", "soon" }, { "Lab", "Own" } } } },
                { "ResultRow", new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "SampleId", "S1" }, { "Value", "7" } },
                    new Dictionary<string, string> { { "SampleId", "S9" }, { "Value", "8" } } } },
                { "DefaultData", new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "Other", "x" } }, new Dictionary<string, string> { { "Lab", "L1" } } } },
            };

            string xml = BVXMLExporter.GetXMLOutput(XMLSerializer.Deserialize<XMLDataSet>(schemaText), data);
            // Root attributes come from their default values in schema order, and there is no
            // declaration because AddDeclaration is false.
            Assert.StartsWith("<Batch xmlns:p=\"urn:p\" version=\"2\">", xml);
            XElement root = XElement.Parse(xml);
            // Id is written as an attribute even though its property has Display false.
            Assert.Equal(new[] { "S1", "S2" }, root.Elements("Sample").Select(e => (string)e.Attribute("Id")));
            XElement s1 = root.Element("Sample"), s2 = root.Elements("Sample").Last();
            // The DateTime field follows the schema's format, while the Date field is written as
            // year-month-day.
            Assert.Equal("05.03.2024 14:30", (string)s1.Element("Taken"));
            Assert.Equal("2024-03-05", (string)s1.Element("Day"));
            // A value that does not parse as a date is written unchanged.
            Assert.Equal("soon", (string)s2.Element("Day"));
            // S1 has no Lab, so the default L1 fills it; S2's own value wins.
            Assert.Equal("L1", (string)s1.Element("Lab"));
            Assert.Equal("Own", (string)s2.Element("Lab"));
            // A field with neither a value nor a default is still written, as an empty element.
            Assert.Equal("", (string)s1.Element("Note"));
            // The orphan result S9 is dropped here instead of causing an exception.
            Assert.Equal(new[] { "7" }, root.Descendants("Result").Select(r => (string)r.Element("Value")));
            // A table with no rows produces no elements.
            Assert.Empty(root.Elements("Empty"));
        }

        [Fact]
        public void GetXMLOutput_FromDictionaries_RelationKeysWithDifferentNames()
        {
            // The parent key is Id and the child key is SampleRef, so the relation pairs fields
            // with different names by position.
            string schemaText = "<DataSet><DisplayName>Batch</DisplayName><AddDeclaration>false</AddDeclaration><RootAttributes /><DataTables>"
                + Table("SampleRow", "Sample", P("Id", "Id")) + Table("ResultRow", "Result", P("SampleRef", "SampleRef", false), P("Value", "Value"))
                + "</DataTables><Relations><Relation><Name>SampleResult</Name><ParentName>Sample</ParentName><ParentFields><Field>Id</Field></ParentFields>"
                + "<ChildName>Result</ChildName><ChildFields><Field>SampleRef</Field></ChildFields></Relation></Relations></DataSet>";
            var data = new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "SampleRow", new List<Dictionary<string, string>> { new Dictionary<string, string> { { "Id", "S1" } } } },
                { "ResultRow", new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "SampleRef", "S1" }, { "Value", "7" } },
                    new Dictionary<string, string> { { "SampleRef", "S9" }, { "Value", "8" } } } },
            };

            XElement root = XElement.Parse(BVXMLExporter.GetXMLOutput(XMLSerializer.Deserialize<XMLDataSet>(schemaText), data));
            // Only the S1 result nests under the sample; the S9 result has no parent and is left
            // out.
            Assert.Equal(new[] { "7" }, root.Element("Sample").Elements("Result").Select(r => (string)r.Element("Value")));
        }

        [Fact]
        public void GetXMLOutputMixMode_AddsGeneralInfoAndTheSchemaEncoding()
        {
            // The schema names an encoding, three root elements (Absent has no data) and a
            // GeneralInfo data source.
            string schemaText = "<DataSet><DisplayName>Mix</DisplayName><Encoding>ISO-8859-1</Encoding><RootAttributes />"
                + "<RootElements><Output><FieldName>Sender</FieldName></Output><Output><FieldName>Sent</FieldName></Output>"
                + "<Output><FieldName>Absent</FieldName></Output></RootElements>"
                + "<DataSources><DataSource><DataSourceName>GeneralInfo</DataSourceName></DataSource></DataSources><DataTables>"
                + Table("OrderRow", "Order", P("Id", "Id"), P("Customer", "Name")) + "</DataTables><Relations /></DataSet>";
            // Each GeneralInfo row supplies one value, keyed by the root element's field name.
            var data = new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "OrderRow", new List<Dictionary<string, string>> { new Dictionary<string, string> { { "Id", "1" }, { "Name", "Dict" } } } },
                { "GeneralInfo", new List<Dictionary<string, string>> {
                    new Dictionary<string, string> { { "Sender", "Lab A" } }, new Dictionary<string, string> { { "Sent", "today" } } } },
            };
            // Object rows are keyed by the table's display name Order, while dictionary rows use
            // the class name OrderRow.
            var objects = new Dictionary<string, List<object>> { { "Order", new List<object> { new Order { Id = 2, Name = "Obj" } } } };
            // CurrentEncoding is static, so the finally block puts it back for other tests.
            try
            {
                // The declaration uses the schema's encoding, and CurrentEncoding is left set to
                // it.
                string xml = BVXMLExporter.GetXMLOutputMixMode(XMLSerializer.Deserialize<XMLDataSet>(schemaText), data, objects);
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" standalone=\"yes\" ?>" + Environment.NewLine + "<Mix>", xml);
                Assert.Equal("ISO-8859-1", BVXMLExporter.CurrentEncoding);
                XElement root = XDocument.Parse(xml).Root;
                // Root elements come first in schema order, with Absent empty. Dictionary rows
                // then precede object rows.
                Assert.Equal(new[] { "Sender", "Sent", "Absent", "Order", "Order" }, root.Elements().Select(e => e.Name.LocalName));
                Assert.Equal(new[] { "Lab A", "today", "" }, root.Elements().Take(3).Select(e => e.Value));
                Assert.Equal(new[] { "Dict", "Obj" }, root.Elements("Order").Select(e => (string)e.Element("Customer")));

                // Without an encoding the value falls back to UTF-8. Without a GeneralInfo entry
                // in the data, no root elements are written at all.
                string plain = BVXMLExporter.GetXMLOutputMixMode(XMLSerializer.Deserialize<XMLDataSet>(schemaText.Replace("<Encoding>ISO-8859-1</Encoding>", "")),
                    new Dictionary<string, List<Dictionary<string, string>>>(), objects);
                Assert.Equal("UTF-8", BVXMLExporter.CurrentEncoding);
                Assert.Equal(new[] { "Order" }, XDocument.Parse(plain).Root.Elements().Select(e => e.Name.LocalName));
            }
            finally
            {
                BVXMLExporter.CurrentEncoding = "UTF-8";
            }
        }

        [Fact]
        public void GetXMLOutputMixMode_SameSchemaTwice_SameHeaderOrder()
        {
            XMLDataSet schema = XMLSerializer.Deserialize<XMLDataSet>("<DataSet><DisplayName>Mix</DisplayName><RootAttributes />"
                + "<RootElements><Output><FieldName>Sender</FieldName></Output><Output><FieldName>Sent</FieldName></Output></RootElements>"
                + "<DataSources><DataSource><DataSourceName>GeneralInfo</DataSourceName></DataSource></DataSources><DataTables /><Relations /></DataSet>");
            // GeneralInfo is present but empty, so Sender and Sent are written empty.
            var data = new Dictionary<string, List<Dictionary<string, string>>> { { "GeneralInfo", new List<Dictionary<string, string>>() } };

            // Running twice on the same schema object shows that a call leaves the element order
            // unchanged for the next.
            for (int call = 1; call <= 2; call++)
            {
                string xml = BVXMLExporter.GetXMLOutputMixMode(schema, data, new Dictionary<string, List<object>>());
                Assert.Equal(new[] { "Sender", "Sent" }, XDocument.Parse(xml).Root.Elements().Select(e => e.Name.LocalName));
            }
        }

        [Fact]
        public void ReadExcelXML_ReadsHeadersAndIndexedCells()
        {
            // A fresh folder for each run keeps files from clashing; it is deleted with its
            // contents in finally.
            string dir = Path.Combine(Path.GetTempPath(), "dralano-xls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "book.xml");
                // The first row holds headers. ss:Index jumps to a later column, leaving the
                // skipped cells empty.
                File.WriteAllText(file, "<?xml version=\"1.0\"?><?mso-application progid=\"Excel.Sheet\"?>"
                    + "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">"
                    + "<Worksheet ss:Name=\"S1\"><Table>"
                    + "<Row><Cell><Data ss:Type=\"String\">Name</Data></Cell><Cell><Data ss:Type=\"String\">Age</Data></Cell><Cell><Data ss:Type=\"String\">City</Data></Cell></Row>"
                    + "<Row><Cell><Data ss:Type=\"String\">Ann</Data></Cell><Cell ss:Index=\"3\"><Data ss:Type=\"String\">Oslo</Data></Cell></Row>"
                    + "<Row><Cell ss:Index=\"2\"><Data ss:Type=\"Number\">42</Data></Cell><Cell><Data ss:Type=\"String\">Bergen</Data></Cell></Row>"
                    + "</Table></Worksheet></Workbook>");
                DataTable dt = BVExcelReader.ReadExcelXML(file);
                // Column names come from the header row, which is not counted among the data rows.
                Assert.Equal(new[] { "Name", "Age", "City" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, dt.Rows.Count);
                // Oslo lands in column 3 through its index, so Age stays DBNull.
                Assert.Equal(new object[] { "Ann", DBNull.Value, "Oslo" }, dt.Rows[0].ItemArray);
                // A Number cell is read as the string "42", and the cell after an indexed one
                // continues from it.
                Assert.Equal(new object[] { DBNull.Value, "42", "Bergen" }, dt.Rows[1].ItemArray);

                File.WriteAllText(file, "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet /></Workbook>");
                // A worksheet without a table gives null.
                Assert.Null(BVExcelReader.ReadExcelXML(file));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SetCol_AndAddRow_FillTheTable()
        {
            var dt = new DataTable();
            // The column does not allow nulls and has a default of 5, so a new row can be added
            // without a value.
            dt.Columns.Add(new DataColumn("Qty", typeof(int)) { AllowDBNull = false, DefaultValue = 5 });
            // AddRow returns the new row's index. With true the row is accepted, so its state is
            // Unchanged, not Added.
            Assert.Equal(0, BVExcelReader.AddRow(dt, true));
            Assert.Equal(5, dt.Rows[0]["Qty"]);
            Assert.Equal(DataRowState.Unchanged, dt.Rows[0].RowState);

            // Row 1 does not exist yet, so SetCol adds the column and a new row. That row stays in
            // the Added state.
            DataColumn name = BVExcelReader.SetCol(dt, 1, "Name", "Ann", typeof(string));
            Assert.Equal(1, name.Ordinal);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Ann", dt.Rows[1]["Name"]);
            Assert.Equal(DataRowState.Added, dt.Rows[1].RowState);

            // Row index -1 writes the value into every existing row, here both.
            var flag = BVExcelReader.SetCol(dt, -1, "Flag", true, typeof(bool));
            Assert.Equal(typeof(bool), flag.DataType);
            Assert.Equal(new object[] { true, true }, new[] { dt.Rows[0]["Flag"], dt.Rows[1]["Flag"] });
            // null is stored as DBNull.
            BVExcelReader.SetCol(dt, 1, "Name", null, typeof(string));
            Assert.Equal(DBNull.Value, dt.Rows[1]["Name"]);

            dt.Columns["Name"].ReadOnly = true;
            // A read-only column still takes the value through SetCol.
            BVExcelReader.SetCol(dt, 0, "Name", "Bob", typeof(string));
            Assert.Equal("Bob", dt.Rows[0]["Name"]);
            // An empty column name or a null table gives null.
            Assert.Null(BVExcelReader.SetCol(dt, 0, "", "x", typeof(string)));
            Assert.Null(BVExcelReader.SetCol(null, 0, "Name", "x", typeof(string)));
        }
    }
}
