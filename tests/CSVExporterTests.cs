/*
 * Tests CSVExporter's conversion of object lists to CSV text, through both the typed overload and
 * the object overload, and its helpers that read property values along dotted paths. The fields
 * dictionary maps each property name or path to its header, in column order. Staff() builds a
 * fresh list on each call: one full employee, and one whose Name and Home are null, so every test
 * sees missing values unchanged by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DralaNo;
using Xunit;

namespace DralaNo.Tests
{
    public class CSVExporterTests
    {
        public class Address { public string City { get; set; } public int Zip { get; set; } }
        public class Employee
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public Address Home { get; set; }
        }

        private static readonly string NL = Environment.NewLine;

        private static List<Employee> Staff() => new List<Employee>
        {
            new Employee { Id = 1, Name = "Ann", Home = new Address { City = "Oslo", Zip = 150 } },
            new Employee { Id = 2, Name = null },
        };

        [Fact]
        public void ExportListToCSV_Typed_WritesHeaderAndQuotedStrings()
        {
            // "Missing" names no property, so its column stays empty. Strings are quoted, and a
            // null Name becomes an empty quoted "" in the typed overload. Numbers are not quoted.
            // An empty list gives an empty string, without even a header line.
            var fields = new Dictionary<string, string> { { "Id", "Employee ID" }, { "Missing", "X" }, { "Name", "First Name" } };
            Assert.Equal("Employee ID,X,First Name" + NL + "1,,\"Ann\"" + NL + "2,,\"\"" + NL,
                CSVExporter.ExportListToCSV(Staff(), fields));
            Assert.Equal("Employee ID;X;First Name" + NL + "1;;\"Ann\"" + NL + "2;;\"\"" + NL,
                CSVExporter.ExportListToCSV(Staff(), fields, ";"));
            Assert.Equal("", CSVExporter.ExportListToCSV(new List<Employee>(), fields));
        }

        [Fact]
        public void ExportListToCSV_Untyped_SepLinePrefixAndDottedNames()
        {
            var rows = Staff().Cast<object>().ToList();
            var fields = new Dictionary<string, string> { { "Id", "Id" }, { "Name", "Name" }, { "Home.City", "City" }, { "Home.Zip", "Zip" }, { "Nope", "N" } };

            // In the object overload the values of dotted paths are quoted, even the int Zip,
            // while the top-level Id is not. A null value is written with no quotes at all. A
            // separator other than comma adds a "sep=" line ended by "\n" rather than
            // Environment.NewLine.
            Assert.Equal("Id,Name,City,Zip,N" + NL + "1,\"Ann\",\"Oslo\",\"150\"," + NL + "2,,,," + NL,
                CSVExporter.ExportListToCSV(rows, fields, ",", false));
            Assert.Equal("sep=;\nId;Name;City;Zip;N" + NL + "1;\"Ann\";\"Oslo\";\"150\";" + NL + "2;;;;" + NL,
                CSVExporter.ExportListToCSV(rows, fields, ";", false));
            // The prefix goes inside the quotes, for dotted names too.
            Assert.Equal("Id,Name,City,Zip,N" + NL + "1,\"'Ann\",\"'Oslo\",\"'150\"," + NL + "2,,,," + NL,
                CSVExporter.ExportListToCSV(rows, fields, ",", true));
            // With no rows, the prefix option still gives an empty string.
            Assert.Equal("", CSVExporter.ExportListToCSV(new List<object>(), fields, ",", true));
        }

        [Fact]
        public void ExportListToCSV_Typed_QuoteInStringDoubled()
        {
            var staff = new List<Employee> { new Employee { Id = 3, Name = "5\" pipe" } };
            // The embedded quote is doubled, so 5" pipe becomes "5"" pipe".
            Assert.Equal("Id,Name" + NL + "3,\"5\"\" pipe\"" + NL,
                CSVExporter.ExportListToCSV(staff, new Dictionary<string, string> { { "Id", "Id" }, { "Name", "Name" } }));
        }

        [Fact]
        public void ExportListToCSV_Untyped_QuoteInStringDoubled()
        {
            var rows = new List<object> { new Employee { Id = 3, Name = "5\" pipe", Home = new Address { City = "\"Old\" Oslo" } } };
            // Quotes are doubled the same way on a dotted path: "Old" Oslo becomes """Old"" Oslo".
            Assert.Equal("Name,City" + NL + "\"5\"\" pipe\",\"\"\"Old\"\" Oslo\"" + NL,
                CSVExporter.ExportListToCSV(rows, new Dictionary<string, string> { { "Name", "Name" }, { "Home.City", "City" } }, ",", false));
        }

        [Fact]
        public void ExportListToCSV_NumberWithSeparatorInItsText_Quoted()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 2.5 prints as "2,5". That text holds the comma separator, so both
            // overloads quote it. The culture is restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var fields = new Dictionary<string, string> { { "Id", "Id" }, { "Price", "Price" } };
                var items = new[] { new { Id = 1, Price = 2.5m } };
                Assert.Equal("Id,Price" + NL + "1,\"2,5\"" + NL, CSVExporter.ExportListToCSV(items, fields));
                Assert.Equal("Id,Price" + NL + "1,\"2,5\"" + NL, CSVExporter.ExportListToCSV(items.Cast<object>(), fields, ",", false));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GetPropValueNestedLevel_FollowsThePath()
        {
            var ann = Staff()[0];
            // The path is followed one property at a time. An unknown property or a null step on
            // the way, such as the second employee's Home, gives null instead of an exception, as
            // do a null object and an empty name.
            Assert.Equal("Oslo", CSVExporter.GetPropValueNestedLevel(ann, "Home.City"));
            Assert.Equal("Ann", CSVExporter.GetPropValueNestedLevel(ann, "Name"));
            Assert.Null(CSVExporter.GetPropValueNestedLevel(ann, "Home.Street"));
            Assert.Null(CSVExporter.GetPropValueNestedLevel(Staff()[1], "Home.City"));
            Assert.Null(CSVExporter.GetPropValueNestedLevel(ann, "Nope"));
            Assert.Null(CSVExporter.GetPropertyValue(null, "Name"));
            Assert.Null(CSVExporter.GetPropertyValue(ann, ""));
        }
    }
}
