/*
 * Tests the BVCommon helpers from BraveNor.Utilities: text cleaning and casing, date and number
 * parsing, brace placeholders, file and folder operations, stream copying with a callback, lock
 * detection and CSV loading. xUnit creates a new instance for each test and calls Dispose after
 * it, so each test gets its own temporary folder, which is deleted with its contents afterwards.
 * The date checks switch the thread culture to invariant and restore it in finally, so the
 * expected formats do not depend on the machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class BVCommonTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form (32 hex digits, no hyphens) gives each instance its own folder
        /// name, so tests running in parallel never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bvcommon-" + Guid.NewGuid().ToString("N"));

        public BVCommonTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CleanTitleAndUpperText()
        {
            // Symbols such as +, =, $ and < are dropped, while letters, "!", space, tab and
            // newline are kept: "a+b=c$! x\ty\n<" becomes "abc! x\ty\n". A null input gives an
            // empty string.
            Assert.Equal("abc! x\ty\n", BVCommon.ToCleanString("a+b=c$! x\ty\n<"));
            Assert.Equal("", BVCommon.ToCleanString(null));

            // The ends are trimmed but the double space inside stays. Each word gets an upper
            // first letter and lower case after it, and an apostrophe or hyphen does not start a
            // new word, so "o'neil-smith" becomes "O'neil-smith".
            Assert.Equal("Hello Big  World", BVCommon.ToTitleCase("  hELLO big  WORLD "));
            Assert.Equal("Mcdonald O'neil-smith", BVCommon.ToTitleCase("McDONALD o'neil-smith"));
            Assert.Equal("", BVCommon.ToTitleCase(null));

            // "+" is dropped but "-" is kept. In "$ abc" the leading space survives as " ABC", so
            // the symbol is removed after the trim.
            Assert.Equal("AB-C", BVCommon.ToUpper("  a+b-c  "));
            Assert.Equal(" ABC", BVCommon.ToUpper("$ abc"));
            Assert.Equal("", BVCommon.ToUpper(null));
        }

        [Fact]
        public void DatesAndNumbers()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Unparseable or null input gives DateTime.MinValue instead of an exception.
                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), BVCommon.ToDateTime("2024-03-05 14:30"));
                Assert.Equal(DateTime.MinValue, BVCommon.ToDateTime("not a date"));
                Assert.Equal(DateTime.MinValue, BVCommon.ToDateTime(null));

                // Short form is day/month/year. Under the invariant culture the long form spells
                // the month in English.
                Assert.Equal("05/03/2024", BVCommon.ToString(new DateTime(2024, 3, 5)));
                Assert.Equal("05 March 2024", BVCommon.ToLongString(new DateTime(2024, 3, 5)));

                Assert.True(BVCommon.IsDate("2024-03-05"));
                Assert.False(BVCommon.IsDate("32/13/2024"));
                // The MinValue sentinel counts as no date. The string overload throws on null, and
                // this test pins that behaviour.
                Assert.False(BVCommon.IsDate(DateTime.MinValue));
                Assert.Throws<NullReferenceException>(() => BVCommon.IsDate(null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Surrounding spaces and a sign are accepted, but only whole numbers within Int32 are:
            // 2147483648 is int.MaxValue + 1.
            Assert.True(BVCommon.IsNumber(" -42 "));
            Assert.False(BVCommon.IsNumber("3.5"));
            Assert.False(BVCommon.IsNumber("2147483648"));
            Assert.False(BVCommon.IsNumber(null));
        }

        [Fact]
        public void BracePairs()
        {
            Assert.Equal(new[] { "Name", "Order" }, BVCommon.GetBracePairs("Dear {Name}, order {Order} shipped"));
            // Inside "{y{z}w}}" the inner "{" is dropped and the name ends at the first "}",
            // giving "yz". The text after it opens no new pair.
            Assert.Equal(new[] { "x", "yz" }, BVCommon.GetBracePairs("a{x}b{y{z}w}}"));
            Assert.Empty(BVCommon.GetBracePairs("no {close"));

            // The header is the text after the first colon and defaults to the name. Spaces are
            // kept ("A " maps to " B"), and text after a second colon ("C") is lost. A repeated
            // name throws ArgumentException.
            var headers = BVCommon.GetBracePairsIncludeHeader("{Id}, {Name:Full name},{A : B:C}");
            Assert.Equal(new Dictionary<string, string> { { "Id", "Id" }, { "Name", "Full name" }, { "A ", " B" } }, headers);
            Assert.Empty(BVCommon.GetBracePairsIncludeHeader(""));
            Assert.Empty(BVCommon.GetBracePairsIncludeHeader(null));
            Assert.Throws<ArgumentException>(() => BVCommon.GetBracePairsIncludeHeader("{Id},{Id:Other}"));
        }

        [Fact]
        public void CreateReadMoveAndDeleteFiles()
        {
            var file = Path.Combine(dir, "a.txt");
            using (var w = BVCommon.CreateFile(file))
            {
                BVCommon.WriteData("first", w);
                // The writer still holds the file, so the reader must allow ReadWrite sharing.
                // Seeing "first" before the writer is disposed shows that WriteData flushes each
                // line.
                using (var r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    Assert.Equal("first" + Environment.NewLine, r.ReadToEnd());
                }
                BVCommon.WriteData("second", w);
            }
            Assert.True(BVCommon.FileExists(file));
            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, BVCommon.ReadFile(file));
            // A missing file reads as an empty string.
            Assert.Equal("", BVCommon.ReadFile(Path.Combine(dir, "missing.txt")));

            var moved = Path.Combine(dir, "b.txt");
            Assert.True(BVCommon.MoveFile(file, moved));
            Assert.False(BVCommon.FileExists(file));
            Assert.True(BVCommon.FileExists(moved));
            // Moving fails, returning false, when the source is gone or, as below, when the target
            // exists; both files are then left as they were.
            Assert.False(BVCommon.MoveFile(file, Path.Combine(dir, "c.txt")));

            File.WriteAllText(file, "other");
            Assert.False(BVCommon.MoveFile(file, moved));
            Assert.Equal("other", File.ReadAllText(file));
            Assert.StartsWith("first", File.ReadAllText(moved));

            Assert.True(BVCommon.DeleteFile(moved));
            Assert.False(File.Exists(moved));
            Assert.False(BVCommon.DeleteFile(moved));
        }

        [Fact]
        public void CreateAndDeleteFolders()
        {
            var nested = Path.Combine(dir, "p", "q");
            // Nested folders are created in one call, and creating an existing folder still
            // returns true.
            Assert.True(BVCommon.CreateFolder(nested));
            Assert.True(Directory.Exists(nested));
            Assert.True(BVCommon.CreateFolder(nested));
            File.WriteAllText(Path.Combine(nested, "f.txt"), "x");

            // A folder holding files is deleted with its contents. Deleting it again returns
            // false.
            Assert.True(BVCommon.DeleteFolder(Path.Combine(dir, "p")));
            Assert.False(Directory.Exists(Path.Combine(dir, "p")));
            Assert.False(BVCommon.DeleteFolder(Path.Combine(dir, "p")));
        }

        [Fact]
        public void CopyStreamToStreamCallsBackOnce()
        {
            var data = new byte[10000];
            // Seed 1 makes the 10,000 bytes the same on every run.
            new Random(1).NextBytes(data);
            var source = new MemoryStream(data);
            var dest = new MemoryStream();
            var calls = new List<Exception>();
            BVCommon.CopyStreamToStream(source, dest, (s, d, ex) => { Assert.Same(source, s); Assert.Same(dest, d); calls.Add(ex); });
            Assert.Equal(data, dest.ToArray());
            Assert.Equal(new Exception[] { null }, calls);

            calls.Clear();
            // A MemoryStream built with writable false throws NotSupportedException on write. The
            // exception reaches the callback exactly once and is not thrown to the caller, even
            // with no callback (next call).
            BVCommon.CopyStreamToStream(new MemoryStream(data), new MemoryStream(new byte[10], false), (s, d, ex) => calls.Add(ex));
            Assert.IsType<NotSupportedException>(Assert.Single(calls));

            BVCommon.CopyStreamToStream(new MemoryStream(data), new MemoryStream(new byte[10], false), null);
        }

        [Fact]
        public void IsFileLockedWhileAnotherHandleHoldsIt()
        {
            var file = Path.Combine(dir, "lock.txt");
            File.WriteAllText(file, "x");
            Assert.False(BVCommon.IsFileLocked(file));
            // Even a handle that shares ReadWrite makes the file count as locked, and a missing
            // file counts as locked too.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Assert.True(BVCommon.IsFileLocked(file));
            }
            Assert.False(BVCommon.IsFileLocked(file));
            Assert.True(BVCommon.IsFileLocked(Path.Combine(dir, "missing.txt")));
        }

        [Fact]
        public void ConvertCSVtoDataTable()
        {
            var csv = Path.Combine(dir, "t.csv");
            // The first line names the columns, the extra field in Bob's row is dropped, and
            // values stay strings ("41"). A row with fewer fields than the header throws
            // IndexOutOfRangeException, and a blank path throws FileNotFoundException.
            File.WriteAllText(csv, "Name,Age\nAnn,30\nBob,41,extra\n");
            var table = BVCommon.ConvertCSVtoDataTable(csv);
            Assert.Equal(new[] { "Name", "Age" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(new object[] { "Bob", "41" }, table.Rows[1].ItemArray);

            Assert.Throws<FileNotFoundException>(() => BVCommon.ConvertCSVtoDataTable(Path.Combine(dir, "missing.csv")));
            Assert.Throws<FileNotFoundException>(() => BVCommon.ConvertCSVtoDataTable(" "));
            File.WriteAllText(csv, "Name,Age\nAnn\n");
            Assert.Throws<IndexOutOfRangeException>(() => BVCommon.ConvertCSVtoDataTable(csv));
        }
    }
}
