/*
 * Checks BVCommon's HTTP helpers and ConnectNetwork's host check against a throwaway HttpServer on
 * the loopback address. Each test starts a server with a list of status codes. The server answers
 * one request per code, in that order, on a background task. The test then reads what arrived
 * through Requests(), which first waits for that task. The answers tell apart what HTTPPost
 * returns, the status description such as "Accepted" for 202, from what HTTPPostText returns, the
 * body "answer 200".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// The expected Authorization header for user "user" with password "pa:ss". The colon
        /// inside the password must reach the server unchanged, so the header is built from the
        /// joined text "user:pa:ss".
        /// </summary>
        private static readonly string Basic = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:pa:ss"));

        [Fact]
        public void HTTPPostSendsTheFileAndReturnsTheStatus()
        {
            // A fresh folder named with 32 hex digits of a GUID keeps runs apart, and the finally
            // block removes it with everything inside.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bvhttp-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var file = Path.Combine(dir, "request.xml");
                File.WriteAllText(file, "<a>\n  <b/>\n</a>\n");
                using (var http = new HttpServer(202))
                {
                    Assert.Equal("Accepted", BVCommon.HTTPPost(file, http.Url, "user", "pa:ss"));
                    var request = Assert.Single(http.Requests());
                    // The file is written with line breaks; the assertion expects them gone while
                    // the two spaces of indentation stay.
                    Assert.Equal("<a>  <b/></a>", request.Body);
                    Assert.Equal("text/xml", request.Headers["Content-Type"]);
                }

                // The first answer is a 401 with a Basic challenge, so the test expects a second
                // request that carries the credentials, and that request's success becomes the
                // result.
                using (var http = new HttpServer(401, 200))
                {
                    Assert.Equal("OK", BVCommon.HTTPPost(file, http.Url, "user", "pa:ss"));
                    var requests = http.Requests();
                    Assert.Equal(2, requests.Count);
                    Assert.Equal(Basic, requests[1].Headers["Authorization"]);
                    Assert.Equal("<a>  <b/></a>", requests[1].Body);
                }

                using (var http = new HttpServer(500))
                {
                    var ex = Assert.Throws<WebException>(() => BVCommon.HTTPPost(file, http.Url, "user", "pa:ss"));
                    Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HTTPPostClosesTheFileAfterSuccessAndFailure()
        {
            var file = Path.Combine(Path.GetTempPath(), "bvhttp-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<a/>\n");
            try
            {
                using (var http = new HttpServer(200))
                {
                    Assert.Equal("OK", BVCommon.HTTPPost(file, http.Url, "user", "pa:ss"));
                    // IsFileLocked stays false after a success and after a thrown failure, so the
                    // file handle must be released on both paths.
                    Assert.False(BVCommon.IsFileLocked(file));
                }

                using (var http = new HttpServer(500))
                {
                    Assert.Throws<WebException>(() => BVCommon.HTTPPost(file, http.Url, "user", "pa:ss"));
                    Assert.False(BVCommon.IsFileLocked(file));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HTTPPostTextSendsHeadersAndReturnsTheAnswer()
        {
            using (var http = new HttpServer(200))
            {
                // The é lies outside ASCII and the server decodes the body as UTF-8, so the exact
                // match checks that the text arrives in that encoding.
                Assert.Equal("answer 200", BVCommon.HTTPPostText("<q>é</q>", http.Url, "urn:Do", "user", "pa:ss"));
                var request = Assert.Single(http.Requests());
                Assert.Equal("<q>é</q>", request.Body);
                Assert.Equal("urn:Do", request.Headers["SOAPAction"]);
                Assert.Equal(Basic, request.Headers["Authorization"]);
            }
        }

        [Fact]
        public void HTTPPostTextRetriesAndRethrowsTheLastFailure()
        {
            using (var http = new HttpServer(500, 200))
            {
                // With the last argument 2, the 500 is followed by a second request that gets 200,
                // and that attempt's body is returned.
                Assert.Equal("answer 200", BVCommon.HTTPPostText("<q/>", http.Url, "urn:Do", "user", "pa:ss", 2));
                Assert.Equal(2, http.Requests().Count);
            }

            using (var http = new HttpServer(503, 500))
            {
                var ex = Assert.Throws<WebException>(() => BVCommon.HTTPPostText("<q/>", http.Url, "urn:Do", "user", "pa:ss", 2));
                // Both attempts fail, and the expected status is the 500 of the second answer, not
                // the first 503, so the last failure is the one rethrown.
                Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
                Assert.Equal(2, http.Requests().Count);
            }
        }

        [Fact]
        public void CheckMachingStatus()
        {
            Assert.True(ConnectNetwork.CheckMachingStatus("localhost"));
            // Assert.Throws matches the exact type, so both calls must throw Exception itself
            // rather than a subclass.
            Assert.Equal("Host name cannot be empty", Assert.Throws<Exception>(() => ConnectNetwork.CheckMachingStatus("")).Message);
            Assert.Throws<Exception>(() => ConnectNetwork.CheckMachingStatus(null));
        }

        /// <summary>Answers one request per given status on 127.0.0.1, with the body "answer N", and records each request.</summary>
        private sealed class HttpServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly List<Request> requests = new List<Request>();
            private readonly Task task;

            public HttpServer(params int[] statuses)
            {
                // The listener prefix needs a concrete port, so a TCP listener on port 0 gets one
                // from the system and is stopped again to free it for the HttpListener.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/service/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Serves exactly one request per status, in the given order, then ends; Requests()
                // relies on that end.
                task = Task.Run(() =>
                {
                    foreach (var status in statuses)
                    {
                        var ctx = listener.GetContext();
                        using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        {
                            requests.Add(new Request { Body = reader.ReadToEnd(), Headers = ctx.Request.Headers });
                        }
                        ctx.Response.StatusCode = status;
                        // Only this status carries a Basic challenge, which gives the client a
                        // WWW-Authenticate header to answer with credentials.
                        if (status == 401)
                        {
                            ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
                        }
                        var body = Encoding.UTF8.GetBytes("answer " + status);
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public string Url { get; private set; }

            public List<Request> Requests()
            {
                // Waiting up to 15 seconds for every answer makes the list complete before it is
                // read. It fails the test when fewer requests arrive than statuses were given.
                Assert.True(task.Wait(15000), "the HTTP answers were not all taken");
                return requests;
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        private sealed class Request
        {
            public string Body;
            public System.Collections.Specialized.NameValueCollection Headers;
        }
    }
}
