using System;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Linq;

namespace BraveNor.Utilities
{
    /// <summary>
    /// Static writer for the Windows event log. Every public method builds one text block and sends
    /// it under the configured or given event source.
    /// </summary>
    public class BVLogger
    {
        #region Class Constants
        private const string DEFAULT_OBJECT_NAME = "";
        private const int INDENT_AMOUNT = 3;
        private const int LOG_OBJECT_MAX_RECURSION_LEVEL = 5;
        private const int LOG_OBJECT_MAX_STRING_LENGTH = 15000;
        /// <summary>
        /// Longer messages are cut to this many characters before writing, and a note is appended,
        /// so the final text is a little longer than this.
        /// </summary>
        private const int EVENT_LOG_MAX_STRING_LENGTH = 30000;  //max length of text passed to windows event log
        #endregion

        #region "Variables"
        static Regex eventIdExtractRegEx;
        private static string _logName;
        private static string _sourceName;
        #endregion
        #region enums
        public enum LogBVLevel
        {
            AlwaysLog,
            DebugLight,
            DebugMedium,
            DebugHeavy,

        }
        #endregion
        #region Constructor
        /// <summary>
        /// Re-reads the settings and rebuilds the regex, replacing the values the static
        /// constructor already set for every caller.
        /// </summary>
        public BVLogger()
        {
            _logName = BVConfigReader.getAppConfigSetting("EventLogName", "Application");
            _sourceName = BVConfigReader.getAppConfigSetting("EventSourceName", "Application");
            eventIdExtractRegEx = new Regex(@"^(0|[1-9][0-9]+)$", RegexOptions.IgnoreCase);

        }
        /// <summary>
        /// Runs before first use. BVConfigReader supplies "Application" for both names when the
        /// keys are absent.
        /// </summary>
        static BVLogger()
        {
            _logName = BVConfigReader.getAppConfigSetting("EventLogName", "Application");
            _sourceName = BVConfigReader.getAppConfigSetting("EventSourceName", "Application");
            eventIdExtractRegEx = new Regex(@"^(0|[1-9][0-9]+)$", RegexOptions.IgnoreCase);
        }
        #endregion
        #region window log write methods
        public static void Write(EventLogEntryType icon, BVLogger.LogBVLevel msgLevel, int eventId, string message1, string message2)
        {
            Write(_sourceName, icon, msgLevel, eventId, message1, message2);
        }

        /// <summary>
        /// A null, empty or whitespace source falls back to "Application".
        /// </summary>
        public static void Write(string eventSource, EventLogEntryType icon, BVLogger.LogBVLevel msgLevel, int eventId, string message1, string message2)
        {
            if (string.IsNullOrWhiteSpace(eventSource))
            {
                //always use Application event source as fall back.

                eventSource = "Application";
            }

            // The event id is padded to three digits, so 7 becomes "007" while 1234 stays "1234".
            // The level is written by its enum name.
            string logMessage = eventSource + eventId.ToString("000") +  Environment.NewLine + msgLevel + Environment.NewLine + message1 + Environment.NewLine + message2; // message1, message2

            WriteEventLogInternal(eventSource, icon, eventId, logMessage);
        }

        private static void WriteEventLogInternal(string eventSource, EventLogEntryType icon, int eventId, string message)
        {
            //if message is too long, truncate before logging
            if (message.Length > EVENT_LOG_MAX_STRING_LENGTH)
            {
                message = message.Substring(0, EVENT_LOG_MAX_STRING_LENGTH) + "..." + Environment.NewLine + "NOTE: Event message exceeded " + EVENT_LOG_MAX_STRING_LENGTH + " characters and has been truncated.";
            }
            // Failures from WriteEntry, such as an unregistered source or an event id outside 0 to
            // 65535, are caught here and never reach the caller.
            try
            {
                EventLog.WriteEntry(eventSource, message, icon, eventId);
            }
            catch (Exception ex)
            {
                message = "WARNING: Couldn't Write to " + eventSource + " log (Reason: " + ex.Message +
                    "). Original message: " + message;
            }
        }
        #endregion WriteEventLog
        #region helper methods
        public static void LogInformation(string diagnostic, string action, int eventId)
        {
            Write(_sourceName, EventLogEntryType.Information, LogBVLevel.AlwaysLog, eventId, diagnostic, action);
        }

        public static void LogInformation( string diagnostic, LogBVLevel level, string action, int eventId)
        {
            Write(_sourceName, EventLogEntryType.Information, level, eventId, diagnostic, action);
        }

        public static void LogWarning(string message, string diagnostic, int eventId )
        {
            Write(_sourceName, EventLogEntryType.Warning, LogBVLevel.AlwaysLog, eventId, message, diagnostic);
        }

        public static void LogWarning(string message, LogBVLevel level, string diagnostic, int eventId)
        {
            Write(_sourceName, EventLogEntryType.Warning, level, eventId, message, diagnostic);
        }

        /// <summary>
        /// The event id is 999 unless it can be taken from the exception's code.
        /// </summary>
        public static void LogException(string message, Exception e)
        {

            int eventId = 999;
            string eventSource = _sourceName;
            GetEventSourceAndEventId(e, ref eventSource, ref eventId);

            Write(eventSource, EventLogEntryType.Error, LogBVLevel.AlwaysLog, eventId, message, e.ToString());
        }

        public static void LogException(string message, string diagnostic, Exception e)
        {
            int eventId = 999;
            string eventSource = _sourceName;
            GetEventSourceAndEventId(e, ref eventSource, ref eventId);

            // Writes two entries under the same id: the message as Error, then the exception text
            // and diagnostic as FailureAudit.
            Write(eventSource, EventLogEntryType.Error, LogBVLevel.AlwaysLog, eventId, message, "See following message.");
            Write(eventSource, EventLogEntryType.FailureAudit, LogBVLevel.AlwaysLog, eventId, e.ToString(), diagnostic);
        }

        /// <summary>
        /// Only eventId can change here. eventSource comes back as passed in. A non-BVException is
        /// tested against "EBVE999".
        /// </summary>
        private static void GetEventSourceAndEventId(Exception e, ref string eventSource, ref int eventId)
        {
            string eventCode = "EBVE999";
            //if this is one of our bvExceptions, get eventId from its error code.

            if (e is BVException)
            {
                //BVExceptions will have an error code like EISSL023.

                eventCode = ((BVException)e).ErrorCode;

            }

            //use regEx match to see if it contains a valid event.

            Match match = eventIdExtractRegEx.Match(eventCode);
            // On no match the caller's eventId is left as it was.
            if (match.Success)
            {
                eventId = int.Parse(match.Value);
            }

        }
        #endregion
        #region eventsource creation

        //HELPER FUCNTION FOR CREATING A VALID EVENTSOURCE...SHOULD HELP RESTORE EVENTLOGGING IN APPS THAT 
        //HAVE BROKEN IT. TO TEST, CREATE A WORKING EVENT SOURCE WITH THIS METHOD, THEN DELETE FROM 
        //REGISTRY. THEN FIX CODE AND RE-TEST USING METHOD

        //note that source name must be unique...you can't have an EventLog named "test" and an EventSource named test.
        //eventcreate creates the LOG, not the source. What this means is you must it before you run your app, as you can't
        //create a SOURCE for a log that does not yet exist
        //ALSO NOTE: requires Administrative privileges
        private static void CreateEventSourceWithEventCreateTool(string sourceName, string targetLogName)
        {
            try
            {
                string fileName = "eventcreate";
                // Double quotes are removed so a name can't close its quoted argument early. A
                // null name becomes empty.
                string safeLogName = (targetLogName ?? string.Empty).Replace("\"", string.Empty);
                string safeSourceName = (sourceName ?? string.Empty).Replace("\"", string.Empty);
                string arguments = string.Format(" /ID 1 /L \"{0}\" /T INFORMATION  /SO \"{1}\" /D \"{1} source created.\"", safeLogName, safeSourceName);
                // The "runas" verb asks for elevation through the shell. The call blocks until
                // eventcreate exits, and any failure, including a declined prompt, is swallowed.
                Process p = new Process { StartInfo = { FileName = fileName, Arguments = arguments, Verb = "runas" } };
                p.Start();
                p.WaitForExit();
            }
            catch
            {
            }
        }
        #endregion
    }
}
