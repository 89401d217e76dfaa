using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DralaNo
{
    /// <summary>
    /// Writes objects as CSV text with a header line from the dictionary's values and one line per
    /// item, columns in dictionary order.
    /// </summary>
    public class CSVExporter
    {
        /// <summary>
        /// Export an Enumerable object (list) to a CSV string.
        /// fieldsToExport maps the property name of the objects (key) to the CSV column name (value);
        /// the columns are written in the order of the dictionary.
        ///
        /// Example ...
        ///  var fields = new Dictionary&lt;string, string&gt; { { "EmpId", "Employee ID" }, { "FirstName", "First Name" } };
        ///  string csvString = CSVExporter.ExportListToCSV(employees, fields);
        ///
        /// Properties that are not found are written as empty values; string values, and other values
        /// whose text holds the separator, are quoted with their inner quotes doubled.
        /// </summary>
        public static string ExportListToCSV<T>(IEnumerable<T> listToExport, Dictionary<string, string> fieldsToExport, string seperateChar = ",")
        {
            // Count() enumerates the sequence once here and again below, so lazy sequences are
            // evaluated more than once.
            if (listToExport.Count() == 0)
            {
                return string.Empty;
            }
            var startRow = 0;
            var stringBuilder = new StringBuilder();

            try
            {

                //Loop through to export the headers
                string seperator = "";
                var headerLine = new StringBuilder();
                var fakeObject = listToExport.First();
                // Properties are taken again from each item's runtime type below, so items of other
                // types get empty columns where names don't match.
                var properties = fakeObject.GetType().GetProperties();

                foreach (var field in fieldsToExport)
                {
                    // Header cells are written as given, without quoting.
                    headerLine.Append(seperator).Append(field.Value);
                    seperator = seperateChar;
                }
                stringBuilder.AppendLine(headerLine.ToString());

                //Loop through again to print out the data

                //We will now loop through each object in the entire list
                foreach (var item in listToExport)
                {
                    seperator = "";
                    properties = item.GetType().GetProperties();

                    var currentLine = new StringBuilder();
                    //For each object in the list, we will now loop through each of the desired columns (properties) and print that value assigned to that object
                    //That way all values will be placed into the correct columns
                    foreach (var field in fieldsToExport)
                    {
                        var property = properties.FirstOrDefault(obj => obj.Name == field.Key);
                        if (property != null)
                        {

                            var propertyValue = property.GetValue(item, null);
                            string currentValue = propertyValue == null ? string.Empty : propertyValue.ToString();
                            if (property.PropertyType == typeof(string))
                            {

                                // String values are wrapped in quotes, inner quotes doubled.
                                currentLine.Append(seperator).Append("\"").Append(currentValue.Replace("\"", "\"\"")).Append("\"");
                            }
                            else
                            {
                                // A value whose text holds the separator (a decimal comma, say) is quoted.
                                currentLine.Append(seperator).Append(currentValue.Contains(seperateChar) ? "\"" + currentValue.Replace("\"", "\"\"") + "\"" : currentValue);
                            }

                            // The separator is set after the first field so no leading separator
                            // appears; the line has no trailing one.
                            seperator = seperateChar;

                        }
                        else
                        {
                            string dummyValue = "";
                            // Unknown property names still write an empty field so later columns
                            // stay aligned.
                            currentLine.Append(seperator).Append(dummyValue);
                            seperator = seperateChar;
                        }
                    }
                    startRow++;
                    stringBuilder.AppendLine(currentLine.ToString());
                }

            }
            catch (Exception exception)
            {

                throw exception;
            }

            //return the string that was created
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Untyped version that also supports "sep=" hints, nested dotted names and an optional
        /// apostrophe prefix that makes Excel treat values as text.
        /// </summary>
        public static string ExportListToCSV(IEnumerable<object> listToExport, Dictionary<string, string> fieldsToExport, string seperateChar = ",", bool usePrefixForSpecialData = false)
        {
            if (listToExport.Count() == 0)
            {
                return string.Empty;
            }
            var startRow = 0;
            var stringBuilder = new StringBuilder();

            try
            {
                var fakeObject = listToExport.First();
                var properties = fakeObject.GetType().GetProperties();

                //Loop through to export the headers
                string seperator = "";
                var headerLine = new StringBuilder();

                if (seperateChar != ",")
                {
                    // The "sep=" hint is joined into the header builder, so it lands on its own
                    // line before the column names.
                    headerLine.Append($"sep={seperateChar}\n");
                }
                foreach (var field in fieldsToExport)
                {
                    headerLine.Append(seperator).Append(field.Value);
                    seperator = seperateChar;
                }
                stringBuilder.AppendLine(headerLine.ToString());

                //Loop through again to print out the data

                //We will now loop through each object in the entire list
                foreach (var item in listToExport)
                {
                    seperator = "";
                    properties = item.GetType().GetProperties();
                    string forceDataAsExcelStringPrefix = "";
                    if (usePrefixForSpecialData)
                    {
                        forceDataAsExcelStringPrefix = "'";
                    }
                    var currentLine = new StringBuilder();
                    //For each object in the list, we will now loop through each of the desired columns (properties) and print that value assigned to that object
                    //That way all values will be placed into the correct columns
                    foreach (var field in fieldsToExport)
                    {
                        var property = properties.FirstOrDefault(obj => obj.Name == field.Key);
                        if (property != null)
                        {
                            var propertyValue = property.GetValue(item, null);
                            string currentValue = propertyValue == null ? string.Empty : propertyValue.ToString();
                            if (property.PropertyType == typeof(string))
                            {
                                // Empty strings are written without quotes, leaving an empty field
                                // instead of "".
                                if (!string.IsNullOrEmpty(currentValue))
                                {
                                    currentLine.Append(seperator).Append("\"").Append(forceDataAsExcelStringPrefix).Append(currentValue.Replace("\"", "\"\"")).Append("\"");
                                }
                                else
                                {
                                    currentLine.Append(seperator).Append(currentValue);
                                }
                            }
                            else
                            {
                                // A value whose text holds the separator (a decimal comma, say) is quoted.
                                currentLine.Append(seperator).Append(currentValue.Contains(seperateChar) ? "\"" + currentValue.Replace("\"", "\"\"") + "\"" : currentValue);
                            }

                            seperator = seperateChar;

                        }
                        else
                        {
                            string dummyValue = "";
                            // A dotted key such as "Address.City" is not a direct property, so it
                            // is resolved through the object graph.
                            if (field.Key.Contains("."))
                            {
                                dummyValue = GetPropValueNestedLevel(item, field.Key)?.ToString();
                                if (!string.IsNullOrEmpty(dummyValue))
                                {
                                    currentLine.Append(seperator).Append("\"").Append(forceDataAsExcelStringPrefix).Append(dummyValue.Replace("\"", "\"\"")).Append("\"");
                                }
                                else
                                {
                                    currentLine.Append(seperator).Append(dummyValue);
                                }
                                seperator = seperateChar;
                            }
                            else
                            {
                                currentLine.Append(seperator).Append(dummyValue);
                                seperator = seperateChar;
                            }

                        }
                    }
                    startRow++;
                    stringBuilder.AppendLine(currentLine.ToString());
                }

            }
            catch (Exception exception)
            {

                throw exception;
            }

            //return the string that was created
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Follows a dotted path one property at a time from the runtime type of each step; a null
        /// along the way or an unknown name gives null.
        /// </summary>
        public static object GetPropValueNestedLevel(object obj, string propName)
        {
            // A name without dots gives one segment and goes to the plain lookup.
            string[] nestedLevelPropNames = propName.Split('.');

            if (nestedLevelPropNames.Length == 1)
            {
                return GetPropertyValue(obj, propName);
            }
            else
            {
                foreach (var currentPropName in nestedLevelPropNames)
                {

                    if (obj == null)
                    {
                        return null;
                    }
                    else
                    {
                        var currentProp = obj.GetType().GetProperty(currentPropName);
                        if (currentProp == null)
                        {
                            return null;
                        }
                        else
                        {
                            obj = currentProp.GetValue(obj, null);
                        }
                    }
                }

            }

            return obj;
        }

        /// <summary>
        /// Returns null for a null item, empty name or a property the runtime type does not have,
        /// instead of throwing.
        /// </summary>
        public static object GetPropertyValue(object item, string propertyName)
        {
            if (item == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            var currentType = item.GetType();
            PropertyInfo currentPropertyInfo = currentType.GetProperty(propertyName);
            if (currentPropertyInfo == null)
            {
                return null;
            }
            else
            {
                return currentPropertyInfo.GetValue(item, null);
            }
        }
    }
}
