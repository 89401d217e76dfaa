using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class MailTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bvmail-" + Guid.NewGuid().ToString("N"));
        private readonly string pickup;
        private readonly string server = BVCommon.SmtpServer;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets
        /// its own temporary and pickup folders.
        /// </summary>
        public MailTests()
        {
            pickup = Directory.CreateDirectory(Path.Combine(dir, "pickup")).FullName;
            // smtpSend refuses to send while SmtpServer is null or blank, as the test without a
            // server shows, so it is set even for the tests that use the pickup client.
            BVCommon.SmtpServer = "127.0.0.1";
        }

        public void Dispose()
        {
            BVCommon.SmtpServer = server;
            Directory.Delete(dir, true);
        }

        private SmtpClient Pickup()
        {
            // With a specified pickup directory the client writes the message to a file instead of
            // connecting, so no server is needed.
            return new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = pickup };
        }

        private static void AssertHas(string text, params string[] parts)
        {
            foreach (var part in parts)
            {
                Assert.True(text.Contains(part), part + " missing in:\n" + text);
            }
        }

        private string Eml()
        {
            // Exactly one .eml file must be in the pickup folder, otherwise Assert.Single fails.
            return File.ReadAllText(Assert.Single(Directory.GetFiles(pickup, "*.eml")));
        }

        [Fact]
        public void SmtpSendWithAttachmentPathsWritesTheMessage()
        {
            var one = Path.Combine(dir, "one.txt");
            var two = Path.Combine(dir, "two.csv");
            File.WriteAllText(one, "first attachment");
            File.WriteAllText(two, "a,b");
            bool sent;
            // Attachments come as one string split on ';'. The trailing ';' leaves an empty part
            // and the third path does not exist; the test expects both to be skipped and no error
            // returned.
            var err = BVCommon.smtpSend("to1@mail.example,to2@mail.example", "cc@mail.example", "from@mail.example", "Report\r\nMonday",
                "Hello from the test", one + ";" + two + ";" + Path.Combine(dir, "missing.txt") + ";", "High", out sent,
                "bcc@mail.example", false, Pickup(), "reply@mail.example");

            Assert.Equal("", err);
            Assert.True(sent);
            var eml = Eml();
            // The subject's CR and LF each become a space, which gives two spaces, and "High" maps
            // to X-Priority 1.
            AssertHas(eml, "to1@mail.example", "to2@mail.example", "cc@mail.example", "from@mail.example",
                "Subject: Report  Monday", "X-Priority: 1", "one.txt", "two.csv", "Hello from the test");
            Assert.DoesNotContain("missing.txt", eml);
        }

        [Fact]
        public void SmtpSendWithAttachmentListWritesTheMessage()
        {
            var attachments = new List<Attachment> { new Attachment(new MemoryStream(Encoding.ASCII.GetBytes("note body")), "notes.txt") };
            bool sent;
            var err = BVCommon.smtpSend("to@mail.example", "", null, "Weekly", "<b>Hello</b>", attachments, "Low", out sent,
                "bcc@mail.example", true, Pickup());

            Assert.Equal("", err);
            Assert.True(sent);
            var eml = Eml();
            // With a null sender the message is expected to come from a fixed no-reply address.
            // "Low" maps to X-Priority 5, and the true flag sends the body as text/html.
            AssertHas(eml, "to@mail.example", "NoReply@mailer.example", "Subject: Weekly", "X-Priority: 5", "notes.txt", "text/html");
            // An empty cc string must not produce a Cc header at all.
            Assert.DoesNotContain("Cc:", eml);
        }

        [Fact]
        public void SmtpSendWithoutServerReturnsTheError()
        {
            BVCommon.SmtpServer = null;
            bool sent;
            Assert.Equal("Please set SMTP server details using BVCommon.SmtpServer",
                BVCommon.smtpSend("to@mail.example", "", "from@mail.example", "s", "b", "", "Normal", out sent, customSmtpCl: Pickup()));
            Assert.False(sent);
            BVCommon.SmtpServer = " ";
            Assert.Equal("Please set SMTP server details using BVCommon.SmtpServer",
                BVCommon.smtpSend("to@mail.example", "", "from@mail.example", "s", "b", new List<Attachment>(), "Normal", out sent, customSmtpCl: Pickup()));
            Assert.False(sent);
            // Neither call may write a message, so the check on SmtpServer is expected to stop
            // sending even when a custom client is passed.
            Assert.Empty(Directory.GetFiles(pickup));
        }

        [Fact]
        public void SmtpSendWithUserPasswordAndPortTalksToTheServer()
        {
            var file = Path.Combine(dir, "att.txt");
            File.WriteAllText(file, "attached");
            bool sent;
            using (var smtp = new SmtpListener())
            {
                Assert.Equal("", BVCommon.smtpSend("to@mail.example", "cc@mail.example", "from@mail.example", "Path overload", "Body one",
                    file, "High", out sent, "mailer", "s3cret", smtp.Port));
                Assert.True(sent);
                var log = smtp.Transcript();
                // USER and PASS are lines that SmtpListener adds after decoding the login, not
                // SMTP commands. Each To and Cc address gets its own RCPT TO.
                AssertHas(log, "USER mailer", "PASS s3cret", "RCPT TO:<to@mail.example>", "RCPT TO:<cc@mail.example>", "Subject: Path overload", "att.txt");
            }

            using (var smtp = new SmtpListener())
            {
                Assert.Equal("", BVCommon.smtpSend("to@mail.example", "", "from@mail.example", "List overload", "Body two",
                    new List<Attachment>(), "Low", out sent, "mailer2", "pw2", smtp.Port, "bcc@mail.example"));
                Assert.True(sent);
                var log = smtp.Transcript();
                // The bcc address shows up as a recipient in RCPT TO.
                AssertHas(log, "USER mailer2", "PASS pw2", "RCPT TO:<bcc@mail.example>", "Subject: List overload", "Body two");
            }
        }

        /// <summary>Accepts one client on 127.0.0.1 and answers just enough SMTP, logging what it gets.</summary>
        private sealed class SmtpListener : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which is read back through Port.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Task<string> session;

            public SmtpListener()
            {
                listener.Start();
                session = Task.Run(() => Serve());
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public string Transcript()
            {
                // The session ends after QUIT or when the client closes the connection; waiting up
                // to 15 seconds fails the test if neither happens.
                Assert.True(session.Wait(15000), "no SMTP session ended");
                return session.Result;
            }

            public void Dispose()
            {
                listener.Stop();
            }

            private string Serve()
            {
                var log = new StringBuilder();
                using (var client = listener.AcceptTcpClient())
                {
                    // A stalled client makes ReadLine throw after 10 seconds instead of blocking
                    // the session for good.
                    client.ReceiveTimeout = 10000;
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    writer.WriteLine("220 localhost ESMTP");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        log.AppendLine(line);
                        var cmd = line.Split(' ')[0].ToUpperInvariant();
                        if (cmd == "EHLO")
                        {
                            // A multi-line SMTP reply marks every line but the last with "250-".
                            // Advertising AUTH LOGIN gives a client with credentials a way to log
                            // in.
                            writer.Write("250-localhost\r\n250 AUTH LOGIN\r\n");
                        }
                        else if (line == "AUTH LOGIN")
                        {
                            // This branch runs only when the whole line is AUTH LOGIN. After each
                            // 334 prompt the client sends one base64 line, the user name and then
                            // the password, and both are decoded into the log before 235 accepts
                            // them.
                            writer.WriteLine("334 VXNlcm5hbWU6");
                            log.AppendLine("USER " + Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine())));
                            writer.WriteLine("334 UGFzc3dvcmQ6");
                            log.AppendLine("PASS " + Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine())));
                            writer.WriteLine("235 accepted");
                        }
                        else if (cmd == "DATA")
                        {
                            writer.WriteLine("354 go ahead");
                            // The message ends at a line holding a single dot; every line before
                            // it, headers, body and attachment parts alike, goes into the log.
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                log.AppendLine(line);
                            }
                            writer.WriteLine("250 queued");
                        }
                        else if (cmd == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        else
                        {
                            // Any other command, such as MAIL FROM or RCPT TO, is simply accepted.
                            writer.WriteLine("250 ok");
                        }
                    }
                }
                return log.ToString();
            }
        }
    }
}
