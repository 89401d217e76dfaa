/*
 * Builds two sample employees and exports them twice: as CSV text with the dictionary's captions
 * as headers, and as an .xlsx file in the temp folder. It then reads that file back as CSV. The
 * Excel export gets only the dictionary's keys, the property names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveNor.Utilities;
using DralaNo;

namespace Example
{
    public class Employee
    {
        public int EmpId { get; set; }

        public string FirstName { get; set; }

        public decimal Salary { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            var employees = new List<Employee>
            {
                new Employee { EmpId = 1, FirstName = "Ada", Salary = 5200.5m },
                new Employee { EmpId = 2, FirstName = "Linus", Salary = 4800m }
            };
            var fields = new Dictionary<string, string> { { "EmpId", "Employee ID" }, { "FirstName", "First Name" }, { "Salary", "Salary" } };

            Console.WriteLine("CSV:");
            Console.WriteLine(CSVExporter.ExportListToCSV(employees, fields));

            string xlsxPath = Path.Combine(Path.GetTempPath(), "employees.xlsx");
            using (var stream = File.Create(xlsxPath))
            {
                // The using block closes the stream when it ends, so the workbook is fully written
                // to disk before it is loaded again below.
                BVExcelWriter.ExportCollectionToExcel(employees, new List<string>(fields.Keys), stream, "Employees");
            }

            Console.WriteLine("Read back from " + xlsxPath + ":");
            Console.WriteLine(BVExcelLoader.ConvertExcelFileIntoCSV(xlsxPath));
        }
    }
}
