/*
 * Builds XML text from a schema description and row data by filling a System.Data DataSet, with
 * one DataTable per schema table and one column per schema property. After all tables exist,
 * nested DataRelations are added so that child rows are written inside their parent elements.
 * DataSet.GetXml produces the raw XML, which is reparsed into an XDocument to set the declaration,
 * add root attributes and widen empty elements. Rows come from plain objects read through
 * TypeDescriptor, from string dictionaries with date formatting and fallback defaults, or from
 * both in mix mode. Each public method builds its own DataSet; the one piece of shared mutable
 * state is CurrentEncoding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BraveNor.Utilities
{
    public static class BVXMLExporter
    {
        #region Properties
        /// <summary>
        /// Version, encoding and standalone values are used both for XDeclaration and for the
        /// declaration text that is prepended by hand to string output.
        /// </summary>
        private static string version = "1.0";
        private static string encoding = "UTF-8";
        private static string standalone = "yes";
        private static string xsi = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Public and static, so it is shared by every caller. Only GetXMLOutputMixMode writes it,
        /// setting it on every call to the encoding named in that call's declaration, so the last
        /// mix-mode call wins.
        /// </summary>
        public static string CurrentEncoding = "UTF-8";
        #endregion

        #region Methods

        /// <summary>
        /// Deserializes the schema text into an XMLDataSet and then runs the object-based export
        /// into the given stream.
        /// </summary>
        public static void ExportToXML(string xmlSchema, Dictionary<string, List<object>> toExport, Stream exportStream)
        {
            ExportToXML(XMLSerializer.Deserialize<XMLDataSet>(xmlSchema), toExport, exportStream);
        }

        /// <summary>
        /// toExport is keyed by each table's DisplayName. A table with no entry makes the
        /// dictionary indexer throw KeyNotFoundException, so every schema table needs a list, even
        /// an empty one. Each item is read property by property through FieldName and written as
        /// text into the column named by DisplayName.
        /// </summary>
        public static void ExportToXML(XMLDataSet xmlDataSet, Dictionary<string, List<object>> toExport, Stream exportStream)
        {
            DataSet resultSet = new DataSet();
            resultSet.DataSetName = xmlDataSet.DisplayName;
            resultSet.Namespace = xmlDataSet.NameSpace;
            foreach (XMLDataTable dataTabel in xmlDataSet.DataTabels)
            {
                DataTable dt = new DataTable();
                dt.TableName = dataTabel.DisplayName;
                foreach (var property in dataTabel.Properties)
                {
                    DataColumn column = new DataColumn();
                    column.ColumnName = property.DisplayName;
                    if (!property.Display)
                    {
                        // Hidden columns are left out of the GetXml output, but they still hold
                        // values, so they can serve as relation keys without appearing in the XML.
                        column.ColumnMapping = MappingType.Hidden;
                    }
                    dt.Columns.Add(column);
                }
                string key = dataTabel.DisplayName;
                foreach (var item in toExport[key])
                {
                    DataRow row = dt.NewRow();
                    foreach (var property in dataTabel.Properties)
                    {
                        object value = GetObjectPropertyValue(property.FieldName, item);
                        // Every cell is stored as a string. For example, an int 5 becomes "5", and
                        // a missing property or a null value becomes an empty string rather than
                        // DBNull.
                        row[property.DisplayName] = (value == null) ? String.Empty : value.ToString();
                    }
                    dt.Rows.Add(row);
                }
                resultSet.Tables.Add(dt);
            }
            // Relations are built only after every table has been added, because both ends are
            // looked up by name in resultSet.Tables. A name with no matching table gives null
            // there, and the Columns access that follows fails.
            foreach (var relation in xmlDataSet.Relations)
            {
                DataTable parentTabel = resultSet.Tables[relation.ParentName];
                DataTable childTabel = resultSet.Tables[relation.ChildName];
                List<DataColumn> parentColumns = new List<DataColumn>();
                foreach (string field in relation.ParentFields)
                {
                    parentColumns.Add(parentTabel.Columns[field]);
                }
                List<DataColumn> childColumns = new List<DataColumn>();
                foreach (string field in relation.ChildFields)
                {
                    childColumns.Add(childTabel.Columns[field]);
                }
                // Passing true creates a unique constraint on the parent columns and a foreign-key
                // constraint on the child columns. Adding the relation throws if the rows already
                // loaded break either one, for example through a duplicate parent key or a child
                // key with no parent. This overload does not remove such rows first.
                DataRelation dataRelation = new DataRelation(relation.Name, parentColumns.ToArray(), childColumns.ToArray(), true);
                // With Nested set, GetXml writes each child row as an element inside its matching
                // parent row instead of as a sibling under the root.
                dataRelation.Nested = true;
                resultSet.Relations.Add(dataRelation);
            }

            // GetXml returns the XML without a declaration, so the text is reparsed so that a
            // declaration and the xsi namespace attribute can be attached before saving.
            XDocument doc = XDocument.Parse(resultSet.GetXml());
            doc.Declaration = new XDeclaration(version, encoding, standalone);
            doc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi));
            doc.Save(exportStream);
        }

        /// <summary>
        /// Builds the same document as the stream export but returns it as a string. Unlike
        /// ExportToXML, it skips missing keys nowhere either, so toExport still needs an entry for
        /// every table.
        /// </summary>
        public static string GetXMLOutput(XMLDataSet xmlDataSet, Dictionary<string, List<object>> toExport)
        {
            DataSet resultSet = new DataSet();
            resultSet.DataSetName = xmlDataSet.DisplayName;
            resultSet.Namespace = xmlDataSet.NameSpace;
            bool addDeclaration = true;
            // Only the value "FALSE", in any letter case, turns the declaration off. A null, empty
            // or any other value keeps it.
            if (!String.IsNullOrEmpty(xmlDataSet.AddDeclaration) && xmlDataSet.AddDeclaration.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                addDeclaration = false;
            }

            foreach (XMLDataTable dataTabel in xmlDataSet.DataTabels)
            {
                DataTable dt = new DataTable();
                dt.TableName = dataTabel.DisplayName;
                foreach (var property in dataTabel.Properties)
                {
                    DataColumn column = new DataColumn();
                    column.ColumnName = property.DisplayName;
                    if (!property.Display)
                    {
                        column.ColumnMapping = MappingType.Hidden;
                    }
                    dt.Columns.Add(column);
                }
                string key = dataTabel.DisplayName;
                foreach (var item in toExport[key])
                {
                    DataRow row = dt.NewRow();
                    foreach (var property in dataTabel.Properties)
                    {
                        object value = GetObjectPropertyValue(property.FieldName, item);
                        row[property.DisplayName] = (value == null) ? String.Empty : value.ToString();
                    }
                    dt.Rows.Add(row);
                }
                resultSet.Tables.Add(dt);
            }
            foreach (var relation in xmlDataSet.Relations)
            {
                DataTable parentTabel = resultSet.Tables[relation.ParentName];
                DataTable childTabel = resultSet.Tables[relation.ChildName];
                List<DataColumn> parentColumns = new List<DataColumn>();
                foreach (string field in relation.ParentFields)
                {
                    parentColumns.Add(parentTabel.Columns[field]);
                }
                List<DataColumn> childColumns = new List<DataColumn>();
                foreach (string field in relation.ChildFields)
                {
                    childColumns.Add(childTabel.Columns[field]);
                }
                DataRelation dataRelation = new DataRelation(relation.Name, parentColumns.ToArray(), childColumns.ToArray(), true);
                dataRelation.Nested = true;
                resultSet.Relations.Add(dataRelation);
            }

            XDocument doc = XDocument.Parse(resultSet.GetXml());

            // Elements with no content, such as <Name />, get an empty text node, so they
            // serialize as <Name></Name> instead of in self-closing form.
            foreach (var element in doc.DescendantNodes().OfType<XElement>().Where(x => x.IsEmpty))
            {
                element.Value = string.Empty;
            }

            if (addDeclaration)
            {
                doc.Declaration = new XDeclaration(version, encoding, standalone);
            }
            doc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi));
            // XDocument.ToString leaves the declaration out even when one is set, so the
            // declaration text is built here and prepended with a line break whenever
            // addDeclaration is true.
            return (addDeclaration ? $"<?xml version=\"{version}\" encoding=\"{encoding}\" standalone=\"{standalone}\" ?>"
            + Environment.NewLine : "") + doc.ToString();
        }

        /// <summary>
        /// Looks up the property by name through TypeDescriptor and reads it from the item. It
        /// returns null when the name is null or empty, when the item's type has no property of
        /// that name, or when the property's value is null. Callers turn each of these into an
        /// empty string.
        /// </summary>
        private static object GetObjectPropertyValue(string propertyName, object item)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                var prop = System.ComponentModel.TypeDescriptor.
                           GetProperties(item)[propertyName];
                if (prop != null)
                {
                    return prop.GetValue(item);
                }
            }
            return null;
        }

        /// <summary>
        /// Each row is a field-name-to-text dictionary. Unlike the object overload, rows are found
        /// by the table's ClassName rather than its DisplayName, and a table with no entry in
        /// allData is emitted with no rows instead of throwing.
        /// </summary>
        public static string GetXMLOutput(XMLDataSet xmlDataSet, Dictionary<string, List<Dictionary<string, string>>> allData)
        {
            DataSet resultSet = new DataSet();
            resultSet.DataSetName = xmlDataSet.DisplayName;
            resultSet.Namespace = xmlDataSet.NameSpace;
            // The prefix set here is applied to the DataSet's elements in the GetXml output.
            resultSet.Prefix = xmlDataSet.Prefix;

            // These are the default formats. The zzz specifier writes the UTC offset, for example
            // +02:00. Only the date-time format can be overridden through the schema; the
            // date-only format is fixed.
            string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
            string dateFormat = "yyyy-MM-dd";
            bool addDeclaration = true;
            if (!String.IsNullOrEmpty(xmlDataSet.AddDeclaration) && xmlDataSet.AddDeclaration.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                addDeclaration = false;
            }

            if (!string.IsNullOrEmpty(xmlDataSet.DateTimeFormat))
            {
                dateTimeFormat = xmlDataSet.DateTimeFormat;
            }

            List<Dictionary<string, string>> defaultDataSource = new List<Dictionary<string, string>>();
            // The "DefaultData" entry is a list of dictionaries that supply fallback values for
            // fields a row does not contain. Without it the list stays empty, and a missing field
            // falls back to an empty string.
            if (allData.ContainsKey("DefaultData"))
            {
                defaultDataSource = allData["DefaultData"];
            }

            foreach (XMLDataTable dataTabel in xmlDataSet.DataTabels)
            {
                DataTable dt = new DataTable();
                dt.TableName = dataTabel.DisplayName;
                foreach (var property in dataTabel.Properties)
                {
                    DataColumn column = new DataColumn();
                    column.ColumnName = property.DisplayName;
                    if (!property.Display)
                    {
                        column.ColumnMapping = MappingType.Hidden;
                    }
                    // This check runs after the Display check, so a property marked both hidden
                    // and as an attribute ends up as an attribute.
                    if (property.IsAttribute)
                    {
                        column.ColumnMapping = MappingType.Attribute;
                    }
                    dt.Columns.Add(column);
                }
                string key = dataTabel.ClassName;
                if (allData.ContainsKey(key))
                {
                    foreach (Dictionary<string, string> item in allData[key])
                    {
                        DataRow row = dt.NewRow();

                        foreach (var property in dataTabel.Properties)
                        {
                            // A field present in the row is used even when its value is empty; the
                            // defaults are consulted only when the key is absent.
                            if (item.ContainsKey(property.FieldName))
                            {
                                string value = item[property.FieldName];
                                if (!string.IsNullOrEmpty(property.FieldDataType))
                                {
                                    if (property.FieldDataType == "DateTime")
                                    {
                                        DateTime d = DateTime.Now;
                                        // TryParse uses the current culture. If the text cannot be
                                        // parsed, the original text is kept as it is, so a bad
                                        // value passes through unformatted rather than failing.
                                        if (DateTime.TryParse(value, out d))
                                        {
                                            value = d.ToString(dateTimeFormat);
                                        }
                                    }
                                    else if (property.FieldDataType == "Date")
                                    {
                                        DateTime d = DateTime.Now;
                                        if (DateTime.TryParse(value, out d))
                                        {
                                            value = d.ToString(dateFormat);
                                        }
                                    }
                                }

                                row[property.DisplayName] = value;
                            }
                            else
                            {
                                // Picks the first default dictionary whose keys include this
                                // FieldName. Dictionaries earlier in the DefaultData list win when
                                // several of them carry the same field.
                                Dictionary<string, string> defaultData = defaultDataSource.FirstOrDefault(h => h.Keys.FirstOrDefault(k => k == property.FieldName) != null);
                                if (defaultData == null)
                                {
                                    row[property.DisplayName] = string.Empty;
                                }
                                else
                                {
                                    row[property.DisplayName] = defaultData[property.FieldName];
                                }
                            }
                        }

                        dt.Rows.Add(row);
                    }
                }

                resultSet.Tables.Add(dt);
            }

            foreach (var relation in xmlDataSet.Relations)
            {
                DataTable parentTabel = resultSet.Tables[relation.ParentName];
                DataTable childTabel = resultSet.Tables[relation.ChildName];
                List<DataColumn> parentColumns = new List<DataColumn>();
                foreach (string field in relation.ParentFields)
                {
                    parentColumns.Add(parentTabel.Columns[field]);
                }
                List<DataColumn> childColumns = new List<DataColumn>();
                foreach (string field in relation.ChildFields)
                {
                    childColumns.Add(childTabel.Columns[field]);
                }
                // Rows whose key has no parent are removed first, because the constraint added
                // below would otherwise throw. Only the first child field is checked, against the
                // first parent field.
                List<DataRow> invalidRows = GetInvalidRowInChildTable(parentTabel, childTabel, relation.ChildFields.FirstOrDefault(), relation.ParentFields.FirstOrDefault());
                if (invalidRows.Count > 0)
                {
                    foreach (DataRow row in invalidRows)
                    {
                        childTabel.Rows.Remove(row);
                    }
                }

                DataRelation dataRelation = new DataRelation(relation.Name, parentColumns.ToArray(), childColumns.ToArray(), true);
                dataRelation.Nested = true;
                resultSet.Relations.Add(dataRelation);
            }

            // From here on the steps match the object overload: reparse, widen empty elements,
            // optional declaration. Root attributes come from the schema instead of a fixed xsi
            // attribute.
            XDocument doc = XDocument.Parse(resultSet.GetXml());

            foreach (var element in doc.DescendantNodes().OfType<XElement>().Where(x => x.IsEmpty))
            {
                element.Value = string.Empty;
            }

            if (addDeclaration)
            {
                doc.Declaration = new XDeclaration(version, encoding, standalone);
            }

            foreach (var att in xmlDataSet.RootAttributes)
            {
                string attName = att.FieldName;
                // A field name containing "xmlns:" becomes a namespace declaration. For example,
                // FieldName "xmlns:abc" with DefaultValue v produces xmlns:abc="v" on the root.
                // Any other name is added as an ordinary attribute.
                if (attName.Contains("xmlns:"))
                {
                    attName = attName.Replace("xmlns:", "");
                    doc.Root.Add(new XAttribute(XNamespace.Xmlns + attName, att.DefaultValue));
                }
                else
                {
                    doc.Root.Add(new XAttribute(att.FieldName, att.DefaultValue));
                }
            }

            // As in the other overload, the declaration is written by hand because doc.ToString
            // omits it.
            string xmlOutput = string.Empty;
            if (addDeclaration)
            {
                xmlOutput = $"<?xml version=\"{version}\" encoding=\"{encoding}\" standalone=\"{standalone}\" ?>"
                 + Environment.NewLine + doc.ToString();
            }
            else
            {
                xmlOutput = doc.ToString();
            }
            return xmlOutput;
        }

        /// <summary>
        /// Fills each table from two sources in turn. First come dictionary rows keyed by
        /// ClassName, handled as in the dictionary overload, then object rows keyed by DisplayName,
        /// handled as in the object overload. Either source may be missing for a table. When both
        /// are present, the dictionary rows come first in the table and so in the XML.
        /// </summary>
        public static string GetXMLOutputMixMode(XMLDataSet xmlDataSet, Dictionary<string, List<Dictionary<string, string>>> allData, Dictionary<string, List<object>> toExport)
        {
            DataSet resultSet = new DataSet();
            resultSet.DataSetName = xmlDataSet.DisplayName;
            resultSet.Namespace = xmlDataSet.NameSpace;
            resultSet.Prefix = xmlDataSet.Prefix;

            string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
            string dateFormat = "yyyy-MM-dd";
            bool addDeclaration = true;
            if (!String.IsNullOrEmpty(xmlDataSet.AddDeclaration) && xmlDataSet.AddDeclaration.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                addDeclaration = false;
            }

            if (!string.IsNullOrEmpty(xmlDataSet.DateTimeFormat))
            {
                dateTimeFormat = xmlDataSet.DateTimeFormat;
            }

            List<Dictionary<string, string>> defaultDataSource = new List<Dictionary<string, string>>();
            if (allData.ContainsKey("DefaultData"))
            {
                defaultDataSource = allData["DefaultData"];
            }

            foreach (XMLDataTable dataTabel in xmlDataSet.DataTabels)
            {
                DataTable dt = new DataTable();
                dt.TableName = dataTabel.DisplayName;
                foreach (var property in dataTabel.Properties)
                {
                    DataColumn column = new DataColumn();
                    column.ColumnName = property.DisplayName;
                    if (!property.Display)
                    {
                        column.ColumnMapping = MappingType.Hidden;
                    }
                    if (property.IsAttribute)
                    {
                        column.ColumnMapping = MappingType.Attribute;
                    }
                    dt.Columns.Add(column);
                }

                string rawDataKey = dataTabel.ClassName;
                if (allData.ContainsKey(rawDataKey))
                {
                    foreach (Dictionary<string, string> item in allData[rawDataKey])
                    {
                        DataRow row = dt.NewRow();

                        foreach (var property in dataTabel.Properties)
                        {
                            if (item.ContainsKey(property.FieldName))
                            {
                                string value = item[property.FieldName];
                                if (!string.IsNullOrEmpty(property.FieldDataType))
                                {
                                    if (property.FieldDataType == "DateTime")
                                    {
                                        DateTime d = DateTime.Now;
                                        if (DateTime.TryParse(value, out d))
                                        {
                                            value = d.ToString(dateTimeFormat);
                                        }
                                    }
                                    else if (property.FieldDataType == "Date")
                                    {
                                        DateTime d = DateTime.Now;
                                        if (DateTime.TryParse(value, out d))
                                        {
                                            value = d.ToString(dateFormat);
                                        }
                                    }
                                }

                                row[property.DisplayName] = value;
                            }
                            else
                            {
                                Dictionary<string, string> defaultData = defaultDataSource.FirstOrDefault(h => h.Keys.FirstOrDefault(k => k == property.FieldName) != null);
                                if (defaultData == null)
                                {
                                    row[property.DisplayName] = string.Empty;
                                }
                                else
                                {
                                    row[property.DisplayName] = defaultData[property.FieldName];
                                }
                            }
                        }

                        dt.Rows.Add(row);
                    }
                }

                string key = dataTabel.DisplayName;
                // Unlike the object-only methods, this checks for the key first, so a table with
                // no object rows is simply left with its dictionary rows.
                if (toExport.ContainsKey(key))
                {
                    foreach (var item in toExport[key])
                    {
                        DataRow row = dt.NewRow();
                        foreach (var property in dataTabel.Properties)
                        {
                            object value = GetObjectPropertyValue(property.FieldName, item);
                            row[property.DisplayName] = (value == null) ? String.Empty : value.ToString();
                        }
                        dt.Rows.Add(row);
                    }
                }
                resultSet.Tables.Add(dt);
            }

            foreach (var relation in xmlDataSet.Relations)
            {
                DataTable parentTabel = resultSet.Tables[relation.ParentName];
                DataTable childTabel = resultSet.Tables[relation.ChildName];
                List<DataColumn> parentColumns = new List<DataColumn>();
                foreach (string field in relation.ParentFields)
                {
                    parentColumns.Add(parentTabel.Columns[field]);
                }
                List<DataColumn> childColumns = new List<DataColumn>();
                foreach (string field in relation.ChildFields)
                {
                    childColumns.Add(childTabel.Columns[field]);
                }
                // The same orphan-row removal as in the dictionary overload runs before the
                // constraint-creating relation is added.
                List<DataRow> invalidRows = GetInvalidRowInChildTable(parentTabel, childTabel, relation.ChildFields.FirstOrDefault(), relation.ParentFields.FirstOrDefault());
                if (invalidRows.Count > 0)
                {
                    foreach (DataRow row in invalidRows)
                    {
                        childTabel.Rows.Remove(row);
                    }
                }

                DataRelation dataRelation = new DataRelation(relation.Name, parentColumns.ToArray(), childColumns.ToArray(), true);
                dataRelation.Nested = true;
                resultSet.Relations.Add(dataRelation);
            }

            XDocument doc = XDocument.Parse(resultSet.GetXml());

            foreach (var element in doc.DescendantNodes().OfType<XElement>().Where(x => x.IsEmpty))
            {
                element.Value = string.Empty;
            }

            // The schema's Encoding, when set, replaces the default in the declaration and is
            // recorded in CurrentEncoding. The returned string itself is not re-encoded; only the
            // declaration names the encoding.
            string useEncoding = encoding;
            if (!string.IsNullOrEmpty(xmlDataSet.Encoding))
            {
                useEncoding = xmlDataSet.Encoding;
                CurrentEncoding = useEncoding;
            }
            else
            {
                CurrentEncoding = useEncoding;
            }

            if (addDeclaration)
            {
                doc.Declaration = new XDeclaration(version, useEncoding, standalone);
            }

            foreach (var att in xmlDataSet.RootAttributes)
            {
                string attName = att.FieldName;
                if (attName.Contains("xmlns:"))
                {
                    attName = attName.Replace("xmlns:", "");
                    doc.Root.Add(new XAttribute(XNamespace.Xmlns + attName, att.DefaultValue));
                }
                else
                {
                    doc.Root.Add(new XAttribute(att.FieldName, att.DefaultValue));
                }
            }

            // Root elements are added only when the schema lists a GeneralInfo data source and
            // allData also carries GeneralInfo rows. If either is missing, none are added.
            if (xmlDataSet.DataSources.FirstOrDefault(x => x.DataSourceName.Equals("GeneralInfo")) != null)
            {
                if (allData.ContainsKey("GeneralInfo"))
                {
                    List<Dictionary<string, string>> sourceData = allData["GeneralInfo"];
                    // The elements are taken in reverse order, leaving the schema's own list as it
                    // is. Adding each element with AddFirst in that order puts them at the top of
                    // the root in the schema's original order.
                    foreach (var element in Enumerable.Reverse(xmlDataSet.RootElements))
                    {
                        string defaultValue = string.Empty;
                        // A field's value comes from the first GeneralInfo dictionary that
                        // contains it. If no dictionary has it, the element is written with empty
                        // content.
                        Dictionary<string, string> eles = sourceData.FirstOrDefault(x => x.ContainsKey(element.FieldName));
                        if (eles != null && eles.ContainsKey(element.FieldName))
                        {
                            defaultValue = eles[element.FieldName];
                        }
                        // These elements are inserted after the pass that widens empty elements
                        // and are created with no namespace, unlike the DataSet's own elements.
                        doc.Root.AddFirst(new XElement(element.FieldName, defaultValue));
                    }
                }
            }

            string xmlOutput = string.Empty;
            if (addDeclaration)
            {
                // The hand-written declaration uses useEncoding, so it matches the one set on the
                // document.
                xmlOutput = $"<?xml version=\"{version}\" encoding=\"{useEncoding}\" standalone=\"{standalone}\" ?>"
                    + Environment.NewLine + doc.ToString();
            }
            else
            {
                xmlOutput = doc.ToString();
            }
            return xmlOutput;
        }

        /// <summary>
        /// Returns the child rows whose key value matches no parent row's value in the parent key
        /// column.
        /// </summary>
        private static List<DataRow> GetInvalidRowInChildTable(DataTable parentDataTable, DataTable childDataTable, string foreignKeyColumnName, string parentKeyColumnName)
        {
            // Runs one Select query over the parent table for every child row, so the cost grows
            // with the product of the two row counts.
            List<DataRow> invalidRows = new List<DataRow>();
            foreach (DataRow row in childDataTable.Rows)
            {
                // Columns are created with no data type and so hold strings. An unset cell holds
                // DBNull, which gives null here and turns into an empty quoted value in the
                // filter.
                string key = row[foreignKeyColumnName] as string;
                // Single quotes are doubled so they survive inside the quoted literal. For
                // example, a'b becomes a''b, and the filter reads Key = 'a''b'.
                string filter = string.Format("{0} = '{1}'", parentKeyColumnName, key?.Replace("'", "''"));
                DataRow parentRow = parentDataTable.Select(filter).FirstOrDefault();
                if (parentRow == null)
                {
                    invalidRows.Add(row);
                }
            }

            return invalidRows;
        }

        #endregion
    }
}
