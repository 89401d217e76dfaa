namespace BraveNor.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.Mail;
    using System.Net.NetworkInformation;
    using System.Text;
    using WinSCP;

    /// <summary>
    /// Common Utilities Class Documentation
    /// </summary>
    public class BVCommon
    {
        #region Application Logger

        /// <summary>
        /// Entries go to the log4net logger named "DralaNo", so the log4net configuration must
        /// route that name or the root logger.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger("DralaNo"); 

        #endregion

        #region SMTP Server

        /// <summary>
        /// This is one static value for the whole process, and every smtpSend overload checks it
        /// before sending.
        /// </summary>
        public static string SmtpServer { get; set; } 

        #endregion

        #region Text

        /// <summary>
        /// Converts the string value to a clean string.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string ToCleanString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var newValue = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                // Symbols such as '+', '=', '$' and '<' are not letters, digits, punctuation or
                // whitespace, so they are dropped. For example, "a+b=c!" becomes "abc!". Tabs and
                // line breaks count as whitespace and are kept.
                if (char.IsLetterOrDigit(c) || char.IsPunctuation(c) || char.IsWhiteSpace(c))
                {
                    newValue.Append(c);
                }
            }

            return newValue.ToString();
        }

        /// <summary>
        /// Convert the value to title case.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>title cased string.</returns>
        public static string ToTitleCase(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // The whole string is lowercased first, so "McDONALD" becomes "Mcdonald". Only
            // whitespace starts a new word, so "o'neil-smith" becomes "O'neil-smith". The flag
            // survives non-letters, so "1st" becomes "1St".
            value = value.Trim().ToLower();
            var newValue = new StringBuilder(value.Length);
            var upperCaseNextLetter = true;
            foreach (var nextLetter in value)
            {
                if (char.IsLetter(nextLetter) && upperCaseNextLetter)
                {
                    newValue.Append(char.ToUpper(nextLetter));
                    upperCaseNextLetter = false;
                }
                else
                {
                    newValue.Append(nextLetter);
                }

                // check if it's white space to capialise the next letter in the string
                if (char.IsWhiteSpace(nextLetter))
                {
                    upperCaseNextLetter = true;
                }
            }

            return newValue.ToString();
        }

        /// <summary>
        /// Convert the value to uppercase.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>uppercased string.</returns>
        public static string ToUpper(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Trimming happens before characters are removed, so whitespace exposed by the removal
            // stays. For example, "$ abc" gives " ABC".
            return ToCleanString(value.Trim()).ToUpper();
        }

        /// <summary>
        /// Converts to datetime.
        /// </summary>
        /// <param name="value">
        /// The string value.
        /// </param>
        /// <returns>
        /// Converted <see cref="DateTime"/>.
        /// </returns>
        public static DateTime ToDateTime(string value)
        {
            if (value == null)
            {
                return DateTime.MinValue;
            }

            var convertedValue = DateTime.MinValue;
            try
            {
                // TryParse uses the current culture and sets the result to DateTime.MinValue on
                // failure. So MinValue means either null or unparseable input.
                DateTime.TryParse(value, out convertedValue);
            }
            catch
            {
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts to short date.
        /// </summary>
        /// <param name="value">
        /// The date value.
        /// </param>
        /// <returns>
        /// <see cref="string"/>.
        /// </returns>
        public static string ToString(DateTime value)
        {
            // In a custom format, '/' is the culture's date separator, so a culture that uses '.'
            // produces dots instead of slashes.
            return value.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Converts to friendly date.
        /// </summary>
        /// <param name="value">
        /// The date value.
        /// </param>
        /// <returns>
        /// <see cref="string"/>.
        /// </returns>
        public static string ToLongString(DateTime value)
        {
            return value.ToString("dd MMMM yyyy");
        }

        /// <summary>
        /// Determines whether input is a date.
        /// </summary>
        /// <param name="obj">
        /// The input.
        /// </param>
        /// <returns>
        /// True if the input is a date, otherwise false.
        /// </returns>
        public static bool IsDate(object obj)
        {
            // obj must not be null, because ToString runs before the try. A value that parses to
            // exactly MinValue or MaxValue is reported as not a date.
            var strDate = obj.ToString();
            try
            {
                DateTime dt;
                DateTime.TryParse(strDate, out dt);
                if (dt != DateTime.MinValue && dt != DateTime.MaxValue)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// checks whether the input is a number or not
        /// </summary>
        /// <param name="strValue"> string to be checked</param>
        /// <returns> returns whether number or not </returns>
        public static bool IsNumber(string strValue)
        {
            var returnvalue = false;
            try
            {
                // int.Parse uses the current culture and the Int32 range, and it allows
                // surrounding whitespace and a leading sign. " -42 " is true. "3.5", "2147483648"
                // and null are false.
                int.Parse(strValue);
                returnvalue = true;
            }
            catch { returnvalue = false; }

            return returnvalue;
        }

        /// <summary>
        /// Extract text inside a pair of braces in to a list.
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <returns>List of <see cref="string"/>.</returns>
        public static List<string> GetBracePairs(string text)
        {
            var braceList = new List<string>();
            var startBraceIndex = -1;
            var endBraceIndex = 0;
            // The text must not be null. Braces nested inside an open pair are kept but stripped,
            // and an unmatched '}' is ignored. For example, "a{x}b{y{z}w}" gives "x" and "yz". A
            // '{' with no closing brace yields nothing.
            for (var i = 0; i < text.Length; i++)
            {
                if (text.Substring(i, 1) == "{" && startBraceIndex == -1)
                {
                    startBraceIndex = i;
                }

                if (text.Substring(i, 1) == "}" && startBraceIndex > -1)
                {
                    endBraceIndex = i;
                    braceList.Add(text.Substring(startBraceIndex, endBraceIndex - startBraceIndex).Replace("{", string.Empty).Replace("}", string.Empty));
                    startBraceIndex = -1;
                    endBraceIndex = 0;
                }
            }

            return braceList;
        }

        /// <summary>
        /// Extract all the property names from the string.
        /// Alternate text will be the display. If none defined the name will be displayed.
        /// </summary>
        /// <param name="text">Text to be used.</param>
        /// <returns>Dictionary of names and display texts.</returns>
        public static Dictionary<string, string> GetBracePairsIncludeHeader(string text)
        {
            var braceDictionary = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return braceDictionary;
            }

            // Each entry is trimmed as a whole, but the parts around ':' are not. For example, "{A
            // : B}" maps "A " to " B". Text after a second ':' is dropped. A repeated name, or two
            // empty entries such as a doubled comma, makes Dictionary.Add throw ArgumentException.
            var braceList = text.Split(',').ToList();
            foreach (var item in braceList)
            {
                var value = item.Trim().Replace("{", string.Empty).Replace("}", string.Empty);
                var splitValue = value.Split(':').ToList();
                if (splitValue.Count == 1)
                {
                    braceDictionary.Add(value, value);
                }
                else if (splitValue.Count > 1)
                {
                    braceDictionary.Add(splitValue[0], splitValue[1]);
                }
            }

            return braceDictionary;
        }

        #endregion

        #region File Operations
        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The <see cref="StreamWriter"/>.</returns>
        public static StreamWriter CreateFile(string filePath)
        {
            return File.CreateText(filePath);
        }

        /// <summary>
        /// Reads a file from a given path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The file contents.</returns>
        public static string ReadFile(string filePath)
        {
            // A missing file and a read error both return an empty string, the same as an empty
            // file.
            string fileCOntents = string.Empty;
            try
            {
                if (File.Exists(filePath))
                {
                    fileCOntents = File.ReadAllText(filePath);
                }
            }
            catch
            {
            }

            return fileCOntents;
        }

        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="fileData">The file Data.</param>
        /// <param name="w">The w.</param>
        public static void WriteData(string fileData, TextWriter w)
        {
            // Write a line of text to the file
            w.WriteLine("{0}", fileData);

            // Flush the stream
            w.Flush();
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>True if deleted, otherwise false.</returns>
        public static bool DeleteFile(string filePath)
        {
            var isDeleted = false;
            try
            {
                // Returns false both when the file is absent and when the delete throws.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    isDeleted = true;
                }
            }
            catch
            {
                isDeleted = false;
            }

            return isDeleted;
        }

        /// <summary>
        /// Creates a folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>True if created, otherwise false.</returns>
        public static bool CreateFolder(string folderPath)
        {
            var isCreated = false;
            try
            {
                // CreateDirectory also creates any missing parent folders and succeeds if the
                // folder already exists, so true does not mean the folder is new.
                Directory.CreateDirectory(folderPath);
                isCreated = true;
            }
            catch
            {
                isCreated = false;
            }

            return isCreated;
        }

        /// <summary>
        /// Deletes a folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>True if deleted, otherwise false.</returns>
        public static bool DeleteFolder(string folderPath)
        {
            var isDeleted = false;
            try
            {
                // The recursive flag removes all contents. A folder that does not exist returns
                // false.
                Directory.Delete(folderPath, true);
                isDeleted = true;
            }
            catch
            {
                isDeleted = false;
            }

            return isDeleted;
        }

        /// <summary>
        /// Checks whether a file exists
        /// </summary>
        /// <param name="fileName">The Full name of the file</param>
        /// <returns>True if it exists, otherwise false</returns>
        public static bool FileExists(string fileName)
        {
            var isExists = false;
            try
            {
                if (File.Exists(fileName))
                {
                    isExists = true;
                }
            }
            catch
            {
                isExists = false;
            }

            return isExists;
        }

        /// <summary>
        /// Move a file from one location to another
        /// </summary>
        /// <param name="sourceFileName">Full Path of the source file</param>
        /// <param name="destFileName">Full path to the destination of the file name</param>
        /// <returns>True if file has been moved, otherwise false</returns>
        public static bool MoveFile(string sourceFileName, string destFileName)
        {
            var isMoved = false;
            try
            {
                if (File.Exists(sourceFileName))
                {
                    // Returns false if the source is missing or the destination already exists.
                    File.Move(sourceFileName, destFileName);
                    isMoved = true;
                }
            }
            catch
            {
                isMoved = false;
            }

            return isMoved;
        }

        /// <summary>
        /// Copies stream data from already created streams.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="completed">The completed.</param>
        public static void CopyStreamToStream(Stream source, Stream destination, Action<Stream, Stream, Exception> completed)
        {
            // Data is copied in chunks of 4096 bytes until Read returns 0.
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    destination.Write(buffer, 0, read);
                }

                // The callback runs exactly once when the copy succeeds. If the callback itself
                // throws, the catch below calls it a second time with that exception. Without a
                // callback, every exception is swallowed. Neither stream is closed, and copying
                // starts at the source's current position.
                if (completed != null)
                {
                    completed(source, destination, null);
                }
            }
            catch (Exception ex)
            {
                if (completed != null)
                {
                    completed(source, destination, ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Determines whether the file is locked.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if the file is locked, otherwise false.</returns>
        public static bool IsFileLocked(string fileName)
        {
            FileStream stream = null;

            try
            {
                FileInfo file = new FileInfo(fileName);
                // The open asks for exclusive read and write access, so any other open handle
                // makes it fail. FileNotFoundException is an IOException, so a missing file also
                // reports true. UnauthorizedAccessException is not caught, so a read-only file or
                // a denied path throws. The stream is closed at once, so the answer is only true
                // at the moment of the check.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        #region SMTP

        /// <summary>
        /// Sends an email from the SMTP server.
        /// Requires the SMTP Server property to be set.
        /// </summary>
        /// <param name="sendTo">The email address of the recipient.</param>
        /// <param name="ccEmail">The CC email address of the recipient.</param>
        /// <param name="fromEmail">The From email address.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="body">The body of the email.</param>
        /// <param name="sAttachmentPath">The attachment path.</param>
        /// <param name="sPriority">The priority of the email.</param>
        /// <returns>The error message, or empty if no error occurred.</returns>
        public static string smtpSend(string sendTo, string ccEmail, string fromEmail, string subject, string body,
                                      string sAttachmentPath, string sPriority, out bool isSent, string bccEmail = "", bool isHtmlFormat = false, 
                                      SmtpClient customSmtpCl = null, string replyTo = "")
        {
            isSent = false;
            MailMessage msg = null;
            SmtpClient smtp = null;
            string sErr = string.Empty;

            try
            {
                if(string.IsNullOrWhiteSpace(fromEmail))
                    fromEmail = "NoReply@mailer.example";
                // MailMessage.Subject throws ArgumentException on carriage returns or line feeds,
                // so each one becomes a space. For example, "Report\r\nMonday" is sent as "Report
                // Monday".
                msg = new MailMessage() { From = new MailAddress(fromEmail), Subject = subject?.Replace('\r', ' ')?.Replace('\n', ' '), Body = body };

                if (!string.IsNullOrWhiteSpace(replyTo))
                {
                    foreach (var replyEmail in replyTo.Split(',').ToList())
                    {
                        msg.ReplyToList.Add(replyEmail);
                    }
                }
                    
                if (!string.IsNullOrWhiteSpace(sendTo))
                    msg.To.Add(sendTo);
                if (!string.IsNullOrWhiteSpace(ccEmail))
                    msg.CC.Add(ccEmail);
                if (!string.IsNullOrWhiteSpace(bccEmail))
                    msg.Bcc.Add(bccEmail);
                if (!string.IsNullOrWhiteSpace(sAttachmentPath))
                {

                    List<string> attachments = new List<string>();
                    //check whether it is multilple attachments
                    if (sAttachmentPath.Contains(";"))
                    {
                        attachments = new List<string>(sAttachmentPath.Split(';'));
                    }
                    else
                    {
                        attachments.Add(sAttachmentPath);
                    }
                    foreach (string attachFile in attachments)
                    {
                        if (!string.IsNullOrWhiteSpace(attachFile))
                        {
                            if (FileExists(attachFile))
                            {
                                Attachment Attchfile = new Attachment(attachFile);
                                msg.Attachments.Add(Attchfile);
                            }
                        }
                    }
                }
                // The match is exact and case-sensitive. Any other value leaves the default Normal
                // priority.
                if (sPriority == "Normal")
                {
                    msg.Priority = MailPriority.Normal;
                }
                else if (sPriority == "Low")
                {
                    msg.Priority = MailPriority.Low;
                }
                else if (sPriority == "High")
                {
                    msg.Priority = MailPriority.High;
                }

                msg.IsBodyHtml = isHtmlFormat;

                if (string.IsNullOrWhiteSpace(SmtpServer))
                {
                    throw new Exception("Please set SMTP server details using BVCommon.SmtpServer");
                }

                // The method disposes the client it is given, so a passed-in client cannot be
                // reused after the call. SmtpServer must be set even when a custom client is
                // supplied, because the check above runs first.
                if (customSmtpCl != null)
                {
                    smtp = customSmtpCl;
                }
                else
                {
                    smtp = new SmtpClient(SmtpServer);
                }
                smtp.Send(msg);
                isSent = true;

                msg?.Dispose();
                smtp?.Dispose();


            }
            catch (SmtpFailedRecipientException smtpEx)
            {
                Logger.Error("SmtpFailedRecipientException-Sending email." + smtpEx.Message, smtpEx);
                if (smtpEx.Message?.IndexOf("Mailbox unavailable", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    isSent = false;
                }
                throw smtpEx;
            }
            catch (SmtpException smtpEx)
            {
                Logger.Error("SmtpException-Sending email." + smtpEx.Message, smtpEx);
                isSent = false;
                throw smtpEx;
            }
            catch (InvalidOperationException invalidEx)
            {
                Logger.Error("InvalidOperationException-Sending email." + invalidEx.Message, invalidEx);
                isSent = false;
                throw invalidEx;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception-Sending email. " + ex.Message,ex);
                isSent = false;
                sErr = ex.Message;
            }
            finally
            {
                msg?.Dispose();
                smtp?.Dispose();
            }

            return sErr;
        }

        /// <summary>
        /// Sends an email from the SMTP server.
        /// Requires the SMTP Server property to be set.
        /// </summary>
        /// <param name="sendTo">The email address of the recipient.</param>
        /// <param name="ccEmail">The CC email address of the recipient.</param>
        /// <param name="fromEmail">The From email address.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="body">The body of the email.</param>
        /// <param name="attachments">The list of attachments.</param>
        /// <param name="sPriority">The priority of the email.</param>
        /// <returns>The error message, or empty if no error occurred.</returns>
        public static string smtpSend(string sendTo,
                                string ccEmail,
                                string fromEmail,
                                string subject,
                                string body,
                                IList<Attachment> attachments,
                                string sPriority, out bool isSent, string bccEmail = "",
                                bool isHtmlFormat = false,
                                SmtpClient customSmtpCl = null, string replyTo = "")
        {
            isSent = false;
            MailMessage msg = null;
            SmtpClient smtp = null;
            string sErr = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(fromEmail))
                    fromEmail = "NoReply@mailer.example";
                msg = new MailMessage() { From = new MailAddress(fromEmail), Subject = subject?.Replace('\r', ' ')?.Replace('\n', ' '), Body = body };

                if (!string.IsNullOrWhiteSpace(replyTo))
                {
                    foreach (var replyEmail in replyTo.Split(',').ToList())
                    {
                        msg.ReplyToList.Add(replyEmail);
                    }
                }

                if (!string.IsNullOrWhiteSpace(sendTo))
                    msg.To.Add(sendTo);
                if (!string.IsNullOrWhiteSpace(ccEmail))
                    msg.CC.Add(ccEmail);
                if (!string.IsNullOrWhiteSpace(bccEmail))
                    msg.Bcc.Add(bccEmail);
                if (attachments != null && attachments.Count > 0)
                    foreach (System.Net.Mail.Attachment attach in attachments)
                    {
                        // The caller's Attachment objects are added to the message and disposed
                        // with it, so they cannot be sent again after this call.
                        msg.Attachments.Add(attach);
                    }
                switch (sPriority)
                {
                    case "Normal":
                        msg.Priority = MailPriority.Normal;
                        break;
                    case "Low":
                        msg.Priority = MailPriority.Low;
                        break;
                    case "High":
                        msg.Priority = MailPriority.High;
                        break;
                }

                msg.IsBodyHtml = isHtmlFormat;

                if (string.IsNullOrWhiteSpace(SmtpServer))
                {
                    throw new Exception("Please set SMTP server details using BVCommon.SmtpServer");
                }

                if (customSmtpCl != null)
                {
                    smtp = customSmtpCl;
                }
                else
                {
                    smtp = new SmtpClient(SmtpServer);
                }

                smtp.Send(msg);
                isSent = true;


                msg?.Dispose();
                smtp?.Dispose();

            }
            catch (SmtpFailedRecipientException smtpEx)
            {
                Logger.Error("SmtpFailedRecipientException-Sending email." + smtpEx.Message, smtpEx);
                if (smtpEx.Message?.IndexOf("Mailbox unavailable", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    isSent = false;
                }
                throw smtpEx;
            }
            catch (SmtpException smtpEx)
            {
                Logger.Error("SmtpException-Sending email." + smtpEx.Message, smtpEx);
                isSent = false;
                throw smtpEx;
            }
            catch (InvalidOperationException invalidEx)
            {
                Logger.Error("InvalidOperationException-Sending email." + invalidEx.Message, invalidEx);
                isSent = false;
                throw invalidEx;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception-Sending email. " + ex.Message, ex);
                isSent = false;
                sErr = ex.Message;
            }
            finally
            {
                msg?.Dispose();
                smtp?.Dispose();
            }

            return sErr;
        }

        /// <summary>
        /// Sends an email from the SMTP server.
        /// Requires additional SMTP client parameters.
        /// </summary>
        /// <param name="sendTo">The email address of the recipient.</param>
        /// <param name="ccEmail">The CC email address of the recipient.</param>
        /// <param name="fromEmail">The From email address.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="body">The body of the email.</param>
        /// <param name="attachments">The list of attachments.</param>
        /// <param name="sPriority">The priority of the email.</param>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="port">The port number.</param>
        /// <returns>The error message, or empty if no error occurred.</returns>
        public static string smtpSend(string sendTo,
                                      string ccEmail,
                                      string fromEmail,
                                      string subject,
                                      string body,
                                      IList<Attachment> attachments,
                                      string sPriority,
                                      out bool isSent,
                                      string userName, string password, int port, string bccEmail = "", bool isHtmlFormat = false, string replyTo = "")
        {
            SmtpClient cl = new SmtpClient(SmtpServer);
            // The port is applied only when both the user name and the password are non-empty.
            // Otherwise the client keeps its default port.
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                cl.Credentials = new NetworkCredential(userName, password);
                cl.Port = port;
            }
            return smtpSend(sendTo, ccEmail, fromEmail, subject, body, attachments, sPriority, out isSent, bccEmail, isHtmlFormat, cl, replyTo);
        }

        /// <summary>
        /// Sends an email from the SMTP server.
        /// Requires additional SMTP client parameters.
        /// </summary>
        /// <param name="sendTo">The email address of the recipient.</param>
        /// <param name="ccEmail">The CC email address of the recipient.</param>
        /// <param name="fromEmail">The From email address.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="body">The body of the email.</param>
        /// <param name="sAttachmentPath">The attachment path.</param>
        /// <param name="sPriority">The priority of the email.</param>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="port">The port number.</param>
        /// <returns>The error message, or empty if no error occurred.</returns>
        public static string smtpSend(string sendTo,
                                        string ccEmail,
                                        string fromEmail,
                                        string subject,
                                        string body,
                                        string sAttachmentPath,
                                        string sPriority,
                                        out bool isSent,
                                        string userName,
                                        string password,
                                        int port, string bccEmail = "", bool isHtmlFormat = false, string replyTo = "")
        {
            SmtpClient cl = new SmtpClient(SmtpServer);
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                cl.Credentials = new NetworkCredential(userName, password);
                cl.Port = port;
            }
            return smtpSend(sendTo, ccEmail, fromEmail, subject, body, sAttachmentPath, sPriority, out isSent, bccEmail, isHtmlFormat, cl, replyTo);
        }

        #endregion

        #region SFTP

        public static void SFTPSendWinSCP(Dictionary<string, bool> files, string hostName, string userName, string password, string digitalCertificate)
        {
            // The loop enumerates this copy while results are written into the caller's
            // dictionary. Setting a value through the indexer of the dictionary being enumerated
            // would end the loop with InvalidOperationException. The caller's bool values are
            // ignored on input. On return, true means the upload call was made and false means the
            // local file was not found. If an exception is thrown, entries already visited keep
            // their new values and the rest keep the caller's.
            Dictionary<string, bool> dicCopyFiles = new Dictionary<string, bool>(files);
            try
            {
                // Setup session options
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Sftp,
                    HostName = hostName,
                    UserName = userName,
                    Password = password,
                    SshHostKeyFingerprint = digitalCertificate
                };

                // Opening the session fails unless the server's host key matches
                // digitalCertificate.
                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);
                    TransferOptions transferOptions = new TransferOptions();
                    transferOptions.TransferMode = TransferMode.Binary;

                    // Upload files
                    foreach (var fileToCopy in dicCopyFiles.Keys)
                    {
                        if (FileExists(fileToCopy))
                        {
                            FileInfo fileInfo = new FileInfo(fileToCopy);
                            // Each file is uploaded under its bare name, relative to the session's
                            // remote directory. The local file is kept.
                            session.PutFiles(fileToCopy, fileInfo.Name, false, transferOptions);
                            files[fileToCopy] = true;
                        }
                        else
                        {
                            files[fileToCopy] = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BVLogger.LogException("There was an error sending the report via SFTP", ex);
                throw ex;
            }
        }

        #endregion

        public static string HTTPPost(string file, string httpEndPoint, string userName, string password)
        {
            System.Net.WebRequest req = null;
            System.Net.WebResponse rsp = null;
            // The network connection to the folder holding the file is opened before the file is
            // read and stays open until the post finishes.
            using (ConnectNetwork.NegotiateServerConnection(file.Replace(Path.GetFileName(file), ""), false, false))
            {
                string fileContents = string.Empty;
                String insideText = String.Empty;
                // Lines are joined with their line breaks dropped. For example, "<a>", "<b/>",
                // "</a>" on three lines is posted as "<a><b/></a>".
                using (StreamReader streamReader = File.OpenText(file))
                {
                    while ((insideText = streamReader.ReadLine()) != null)
                    {
                        fileContents = fileContents + insideText;
                    }
                }
                try
                {
                    req = System.Net.WebRequest.Create(httpEndPoint);
                    req.Credentials = new System.Net.NetworkCredential(userName, password);
                    req.Method = "POST";
                    req.ContentType = "text/xml";

                    //here we will write user request xml
                    using (StreamWriter streamWriter = new StreamWriter(req.GetRequestStream()))
                    {
                        // StreamWriter writes UTF-8 here by default.
                        streamWriter.Write(fileContents);
                    }


                    // GetResponse throws WebException for an error status, so only success codes
                    // come back here. The returned value is the status name, for example "OK".
                    rsp = req.GetResponse();
                    //here we will receive server response                
                    var status = ((HttpWebResponse)rsp).StatusCode;
                    return status.ToString();
                }
                catch (Exception ex)
                {
                    throw ex;                    
                }
                finally
                {
                    if (rsp != null)
                        rsp.GetResponseStream().Close();
                }
            }

        }

        public static string HTTPPostText(string text, string httpEndPoint, string webMethod, string userName, string password, int numberOfTries = 1)
        {
            System.Net.HttpWebRequest req = null;
            System.Net.WebResponse rsp = null;
            string output = string.Empty;
            string fileContents = text;
            
            // A new request object is created on each attempt because an HttpWebRequest cannot be
            // sent twice. Attempts run back to back with no delay. Only the last failure is
            // rethrown, and earlier ones are discarded. If numberOfTries is zero or less, nothing
            // is sent and an empty string is returned.
            for (int counter = 1; counter <= numberOfTries; counter++)
            {
                try
                {
                    req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(httpEndPoint);
                    
                    // The SOAPAction header carries webMethod unchanged.
                    req.Headers.Add("SOAPAction", webMethod);
                    req.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
                    // This pairs with the Accept-Encoding header above, so compressed replies are
                    // decompressed before they are read.
                    req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    // The Basic header is built by hand so the credentials go out on the first
                    // request instead of only after a 401 challenge. For example, "u" and "p" are
                    // sent as "Basic " plus the Base64 of "u:p".
                    req.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(userName + ":" + password)));
                    req.PreAuthenticate = true;
                    req.Method = "POST";
                    req.ContentType = "text/xml; encoding='utf-8'";
                    //here we will write user request xml
                    using (StreamWriter streamWriter = new StreamWriter(req.GetRequestStream()))
                    {
                        streamWriter.Write(fileContents);
                    }

                    rsp = req.GetResponse();
                    using (StreamReader reader = new StreamReader(rsp.GetResponseStream()))
                    {
                        // Read the content.
                        output = reader.ReadToEnd();
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (counter >= numberOfTries)
                        throw ex;
                }
                finally
                {
                    if (rsp != null)
                        rsp.GetResponseStream().Close();
                }
            }
            return output;

        }

        #region CSV Files
        /// <summary>
        ///  converts csv file to Datatable
        /// </summary>
        /// <param name="strFilePath">path of the csv file </param>
        /// <returns> DataTable</returns>
        public static DataTable ConvertCSVtoDataTable(string strFilePath)
        {
            try
            {
                DataTable dt = new DataTable();

                if (string.IsNullOrWhiteSpace(strFilePath) || !FileExists(strFilePath))
                {
                    // A null, blank or missing path throws FileNotFoundException.
                    throw new FileNotFoundException();
                }

                // The first line supplies the column names, and every column is a string. Lines
                // are split on plain commas, so a quoted field that contains a comma becomes two
                // fields. An empty file throws NullReferenceException on the header line. A
                // repeated header name throws DuplicateNameException.
                using (StreamReader sr = new StreamReader(strFilePath))
                {
                    string[] headers = sr.ReadLine().Split(',');
                    foreach (string header in headers)
                        dt.Columns.Add(header);
                    while (!sr.EndOfStream)
                    {
                        string[] rows = sr.ReadLine().Split(',');
                        DataRow dr = dt.NewRow();
                        // A data row with fewer fields than the header throws
                        // IndexOutOfRangeException, and extra fields are ignored. A blank line is
                        // one empty field, so it throws whenever there is more than one column.
                        for (int i = 0; i < headers.Length; i++)
                        {
                            dr[i] = rows[i];
                        }
                        dt.Rows.Add(dr);
                    }

                }

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region File Access using Credentails

        /// <summary>
        /// Writes to file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileContents">The file contents.</param>
        /// <param name="credentials">The credentials.</param>
        public static void WriteToFile(string filePath, byte[] fileContents, NetworkCredential credentials)
        {
            // The connection is made to the file's folder and lasts only for the write.
            using (new NetworkConnection(Path.GetDirectoryName(filePath), credentials))
            {
                File.WriteAllBytes(filePath, fileContents);
            }
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="credentials">The credentials.</param>
        /// <returns><see cref="FileStream"/>.</returns>
        public static FileStream OpenFile(string filePath, NetworkCredential credentials)
        {
            var dirPath = Path.GetDirectoryName(filePath);
            FileStream fileStream = null;
            using (new NetworkConnection(dirPath, credentials))
            {
                if (FileExists(filePath))
                {
                    // File.Open with only a mode opens for read and write with no sharing, so a
                    // read-only file throws. The stream outlives the network connection above, and
                    // the caller must dispose it. The result is null when the file does not exist.
                    fileStream = File.Open(filePath, FileMode.Open);
                }
            }

            return fileStream;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logs information.
        /// </summary>
        public static void LogInfo(string msg)
        {
            Logger.Info(msg);
        }

        /// <summary>
        /// Logs information for a location.
        /// </summary>
        public static void LogInfo(int iLocationID, string msg)
        {
            // No separator follows the ID. For example, ID 12 with "Started" logs " # 12Started".
            Logger.Info(" # " + iLocationID.ToString() + msg);
        }

        /// <summary>
        /// Logs computer information.
        /// </summary>
        public static void LogComputerInfo(int iLocationID, bool bVal)
        {
            // WorkingSet64 is in bytes. The CPU and memory fields are fixed text, so none of the
            // helpers below are called here.
            string strMsg = (bVal == true ? "$$ Logging Started $$ " : "$$ Logging Completed $$ ") +
                            Environment.MachineName + " # " + Environment.UserDomainName + " # " + Process.GetCurrentProcess().WorkingSet64.ToString() +
                            " # disable get CPU usage $ disabled memory usage $ disabled free memroy # " +
                            iLocationID.ToString();

            Logger.Info(strMsg);
        }

        private static double getCPUUsage()
        {
            ManagementObject mo = new ManagementObject("Win32_PerfFormattedData_PerfOS_Processor.Name='_Total'");
            mo.Get();

            // For the '_Total' instance, this is the load across all processors.
            return double.Parse(mo.Properties["PercentProcessorTime"].Value.ToString());
        }

        private static MemoryDetails getPhysicalMemory()
        {
            ManagementObjectSearcher objMOS = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
            MemoryDetails objMemDetails = new MemoryDetails();
            var records = (from ManagementObject mo in objMOS.Get()
                           select new
                           {
                               FreePhysicalMemory = double.Parse(mo["FreePhysicalMemory"].ToString()),
                               TotalVisibleMemorySize = double.Parse(mo["TotalVisibleMemorySize"].ToString())
                           }).FirstOrDefault();
            if (records != null)
            {
                // Win32_OperatingSystem reports both values in kilobytes. For example, a total of
                // 16,000,000 with 4,000,000 free gives 75. Only the first row is used. With no
                // rows, every field stays zero.
                var percentageUsage = ((records.TotalVisibleMemorySize - records.FreePhysicalMemory) / records.TotalVisibleMemorySize) * 100;

                objMemDetails.TotalVisibleMemorySize = records.TotalVisibleMemorySize;
                objMemDetails.FreePhysicalMemory = records.FreePhysicalMemory;
                objMemDetails.MemoryPercentageUsed = percentageUsage;
            }
            return objMemDetails;
        }

        #endregion
    }

    /// <summary>
    /// The memory sizes are in kilobytes, and the usage is a percentage from 0 to 100.
    /// </summary>
    internal struct MemoryDetails
    {
        public double FreePhysicalMemory { get; set; }
        public double TotalVisibleMemorySize { get; set; }
        public double MemoryPercentageUsed { get; set; }
    }

    public static class NotepadHelper
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowText")]
        static extern int SetWindowText(IntPtr hWnd, string text);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        static extern Int32 SendMessage(IntPtr hWnd, int Msg, int wParam, string lParam);

        public static void ShowMessage(string message = null, string title = null)
        {
            System.Diagnostics.Process notepadProcess = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("notepad.exe"));
            if (notepadProcess != null)
            {
                // Waiting for input idle lets Notepad finish creating its main window before the
                // title and the child "Edit" control are looked up. The method returns without
                // waiting for the window to close.
                notepadProcess.WaitForInputIdle();
                if (!string.IsNullOrEmpty(title))
                    SetWindowText(notepadProcess.MainWindowHandle, title);
                if (!string.IsNullOrEmpty(message))
                    SendMessage(FindWindowEx(notepadProcess.MainWindowHandle, new IntPtr(0), "Edit", null), 0x000C, 0, message);
            }
        }
    }
}
