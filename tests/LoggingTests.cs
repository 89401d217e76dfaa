/*
 * Checks the messages BVCommon sends to log4net and the event log entries BVLogger writes. The
 * log4net test catches events in a MemoryAppender on the repository of BVCommon's assembly and
 * resets it afterwards. The event log tests read the entries back as files from the folder named
 * by MONO_EVENTLOG_TYPE. They pick out their own entries by a fresh GUID marker in each message,
 * then match a header of instance id, entry type and source, followed by the message text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BraveNor.Utilities;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace DralaNo.Tests
{
    public class LoggingTests
    {
        private static readonly string NL = Environment.NewLine;

        /// <summary>The texts of the event log entries holding the marker, in the order written.</summary>
        private static string[] Entries(string marker)
        {
            var setting = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") ?? "";
            // The setting is expected as "local:" followed by a folder; Substring(6) drops those
            // six characters.
            Assert.StartsWith("local:", setting);
            // Each entry is a file whose name is a number. Sorting by int.Parse instead of by name
            // puts 10.log after 9.log, so the array follows the order written.
            return Directory.GetFiles(setting.Substring(6), "*.log", SearchOption.AllDirectories)
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .Select(File.ReadAllText).Where(t => t.Contains(marker)).ToArray();
        }

        private static string Marker()
        {
            // The "N" format gives 32 hex digits without hyphens, so entries left in the same
            // folder by other tests or earlier runs do not match.
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void LogInfoAndLogComputerInfoReachLog4net()
        {
            var repository = LogManager.GetRepository(typeof(BVCommon).Assembly);
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(repository, memory);
            try
            {
                BVCommon.LogInfo("plain message");
                BVCommon.LogInfo(12, "Started");
                BVCommon.LogComputerInfo(7, true);
                BVCommon.LogComputerInfo(8, false);

                var events = memory.GetEvents();
                Assert.Equal(4, events.Length);
                Assert.All(events, e => Assert.Equal("DralaNo/INFO", e.LoggerName + "/" + e.Level));
                Assert.Equal("plain message", events[0].RenderedMessage);
                // With a number, LogInfo puts " # " and the number before the text, with no space
                // after the number.
                Assert.Equal(" # 12Started", events[1].RenderedMessage);
                Assert.StartsWith("$$ Logging Started $$ " + Environment.MachineName + " # ", events[2].RenderedMessage);
                // The call with true is expected to lead with "Started", the call with false with
                // "Completed"; each message ends with " # " and its number.
                Assert.EndsWith(" # disable get CPU usage $ disabled memory usage $ disabled free memroy # 7", events[2].RenderedMessage);
                Assert.StartsWith("$$ Logging Completed $$ ", events[3].RenderedMessage);
                Assert.EndsWith("# 8", events[3].RenderedMessage);
            }
            finally
            {
                // Resetting keeps the memory appender from catching log4net events of later tests.
                repository.ResetConfiguration();
            }
        }

        [Fact]
        public void WriteReachesTheEventLog()
        {
            var marker = Marker();
            BVLogger.Write(EventLogEntryType.Warning, BVLogger.LogBVLevel.DebugLight, 7, "first " + marker, "second");
            var entry = Assert.Single(Entries(marker));
            // The message starts with the source and the id padded to three digits (7 becomes
            // 007), then the level name and each text on its own line. The header lines use \n,
            // while the message parts use Environment.NewLine; entry type 2 is Warning.
            Assert.True(entry.Contains("Application007" + NL + "DebugLight" + NL + "first " + marker + NL + "second"), entry);
            Assert.True(entry.StartsWith("InstanceID: 7\nEntryType: 2\nSource: Application\n"), entry);

            BVLogger.Write("DralaNoTestSource", EventLogEntryType.Information, BVLogger.LogBVLevel.AlwaysLog, 1234, marker + "-own", "x");
            entry = Assert.Single(Entries(marker + "-own"));
            // A four-digit id is not cut, so 1234 stays 1234, and the given source replaces
            // Application; entry type 4 is Information.
            Assert.True(entry.Contains("DralaNoTestSource1234" + NL + "AlwaysLog" + NL), entry);
            Assert.True(entry.StartsWith("InstanceID: 1234\nEntryType: 4\nSource: DralaNoTestSource\n"), entry);

            // A blank source falls back to Application, and id 0 is padded to 000.
            BVLogger.Write(" ", EventLogEntryType.Error, BVLogger.LogBVLevel.DebugHeavy, 0, marker + "-blank", "x");
            Assert.Contains("Application000" + NL + "DebugHeavy", Assert.Single(Entries(marker + "-blank")));

            // Nothing is asserted, so this call only has to return without throwing for an id of
            // 70000.
            BVLogger.Write(EventLogEntryType.Error, BVLogger.LogBVLevel.AlwaysLog, 70000, marker + "-bad id", "x");
        }

        [Fact]
        public void InformationAndWarningHelpers()
        {
            var marker = Marker();
            BVLogger.LogInformation("info1 " + marker, "act1", 11);
            BVLogger.LogInformation("info2 " + marker, BVLogger.LogBVLevel.DebugMedium, "act2", 12);
            BVLogger.LogWarning("warn1 " + marker, "diag1", 13);
            BVLogger.LogWarning("warn2 " + marker, BVLogger.LogBVLevel.DebugLight, "diag2", 14);

            var entries = Entries(marker);
            Assert.Equal(4, entries.Length);
            // Each string holds five fields split by '|': the instance id with the entry type line
            // after it, the id digits after "Application0", the level, the word before the marker,
            // and the second text. The overloads without a level are expected to log AlwaysLog.
            var expected = new[] { "11\nEntryType: 4|11|AlwaysLog|info1|act1", "12\nEntryType: 4|12|DebugMedium|info2|act2",
                                   "13\nEntryType: 2|13|AlwaysLog|warn1|diag1", "14\nEntryType: 2|14|DebugLight|warn2|diag2" };
            for (var i = 0; i < 4; i++)
            {
                var p = expected[i].Split('|');
                Assert.StartsWith("InstanceID: " + p[0] + "\n", entries[i]);
                // "Application0" plus "11" gives "Application011", the same three-digit padding
                // that Write uses.
                Assert.Contains("Application0" + p[1] + NL + p[2] + NL + p[3] + " " + marker + NL + p[4], entries[i]);
            }
        }

        [Fact]
        public void LogExceptionTakesTheIdFromTheCode()
        {
            var marker = Marker();
            BVLogger.LogException("plain " + marker, new InvalidOperationException("boom"));
            var entry = Assert.Single(Entries("plain " + marker));
            Assert.Contains("Application999" + NL + "AlwaysLog" + NL + "plain " + marker + NL + "System.InvalidOperationException: boom", entry);
            // An exception without a code is expected to get id 999 and entry type 1, Error, with
            // the exception's type and message after the text.
            Assert.StartsWith("InstanceID: 999\nEntryType: 1\n", entry);

            BVLogger.LogException("coded " + marker, new BVException("42", "numbered"));
            Assert.Contains("Application042" + NL, Assert.Single(Entries("coded " + marker)));
            BVLogger.LogException("lettered " + marker, new BVException("EISSL023", "lettered"));
            // The code "42" gives id 42, while the lettered code falls back to 999 although it
            // ends in digits.
            Assert.Contains("Application999" + NL, Assert.Single(Entries("lettered " + marker)));

            BVLogger.LogException("two " + marker, "the diagnostic", new BVException("77", "second part " + marker));
            // The two-part overload writes two entries with id 77; filtering on the padded id
            // keeps both, in the order written.
            var entries = Entries(marker).Where(t => t.Contains("Application077")).ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Contains("two " + marker + NL + "See following message.", entries[0]);
            Assert.StartsWith("InstanceID: 77\nEntryType: 1\n", entries[0]);
            Assert.Contains("DralaNoTests: [77] - BraveNor.Utilities.BVException: second part " + marker + NL + "the diagnostic", entries[1]);
            // The first entry is an Error that points on with "See following message.". The second
            // has entry type 16, FailureAudit, and holds the bracketed code, the exception and
            // then the diagnostic.
            Assert.StartsWith("InstanceID: 77\nEntryType: 16\n", entries[1]);
        }

        [Fact]
        public void LongMessageIsCutWithItsNote()
        {
            var marker = Marker();
            BVLogger.Write("Application", EventLogEntryType.Information, BVLogger.LogBVLevel.AlwaysLog, 5, marker + new string('x', 40000), "tail");
            var entry = Assert.Single(Entries(marker));
            // The expected text is the whole message as Write lays it out, cut at 30000
            // characters. With a one-character newline, 14 + 1 + 9 + 1 + 32 = 57 characters come
            // before the x run, so 29943 x characters remain and "tail" after them is dropped.
            var text = ("Application005" + NL + "AlwaysLog" + NL + marker + new string('x', 40000)).Substring(0, 30000);
            Assert.Contains(text + "..." + NL + "NOTE: Event message exceeded 30000 characters and has been truncated.", entry);
            Assert.DoesNotContain("tail", entry);
        }
    }
}
