/*
 * Sends GET requests through ModernJsonClient.SendAsyncNew to a TinyServer on a loopback port and
 * checks four replies: a good one, a 500 with HTML, a 200 with broken JSON, and a 404. Get
 * registers fakes for configuration, device info, repository and logging, with BaseUrl pointing at
 * the server. It then builds one client and sends one request. The server records every request
 * line, so the test can also check how the empty request body was placed in the query string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Api.Network;
using App.Platform.Providers;
using App.Platform.Services;
using App.Platform.Services.DatabaseService;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Error;
using Xunit;
using CheckResponse = Brasalia.Core.Api.Models.Versions.Check.Response;

namespace Program.Tests.Platform
{
    /// <summary>
    /// The client never throws for a bad reply: an HTTP error or a body that is not JSON comes back
    /// as a failed DataResponseModel. The replies come from a small server on 127.0.0.1.
    /// </summary>
    [Collection("Resolver")]
    public class ModernJsonClientTests
    {
        /// <summary>
        /// Answers each connection with the reply set for the request's path, then closes it.
        /// </summary>
        private sealed class TinyServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port. BaseUrl reads the chosen port after
            /// Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Keyed by path without the query, so a request carrying "?json=..." still finds its
            /// reply.
            /// </summary>
            private readonly Dictionary<string, (int Status, string Body)> _replies;
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();

            public string BaseUrl { get; }

            /// <summary>
            /// Filled on the server task and read by the test, so additions are made under a lock.
            /// </summary>
            public List<string> RequestLines { get; } = new List<string>();

            public TinyServer(Dictionary<string, (int, string)> replies)
            {
                _replies = replies;
                _listener.Start();
                BaseUrl = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/";
                // The listener is already started, so a request sent right after construction
                // waits in the backlog rather than being refused.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (!_stop.IsCancellationRequested)
                {
                    // Connections are handled one at a time, one request each. Cancelling _stop
                    // ends the wait with an exception, which ends the background task.
                    using var client = await _listener.AcceptTcpClientAsync(_stop.Token);
                    using var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = await reader.ReadLineAsync();
                    string line;
                    // Reads and discards the headers up to the blank line. A body is never read,
                    // since only GET requests are sent.
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    {
                    }
                    lock (RequestLines) RequestLines.Add(requestLine);

                    // "GET /api/unified/versions/check.json?json=%7B%7D HTTP/1.1" gives
                    // "/api/unified/versions/check.json".
                    var path = requestLine.Split(' ')[1].Split('?')[0];
                    // A path with no reply set gets 404 with "{}".
                    var (status, body) = _replies.TryGetValue(path, out var reply) ? reply : (404, "{}");
                    var bytes = Encoding.UTF8.GetBytes(body);
                    // Content-Length counts UTF-8 bytes, not characters. "Connection: close"
                    // matches the socket being closed once the body is written.
                    var head = $"HTTP/1.1 {status} X\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                    await stream.WriteAsync(bytes);
                }
            }

            public void Dispose()
            {
                _stop.Cancel();
                _listener.Stop();
            }
        }

        /// <summary>
        /// Builds a fresh client and fresh registrations for each call, so one reply cannot affect
        /// the next.
        /// </summary>
        private static async Task<DataResponseModel<CheckResponse>> Get(TinyServer server, string path)
        {
            TestPlatformServices.Ensure();
            var configuration = Fake<IConfiguration>.With(new() { ["BaseUrl"] = _ => server.BaseUrl, ["App"] = _ => "test" });
            using (TestRegistrator.Use(c =>
            {
                c.RegisterSingle(configuration);
                c.RegisterSingle(Fake<IDeviceInfo>.With(new() { ["GetUniqueId"] = _ => Task.FromResult("device-1") }));
                c.RegisterSingle(Fake<IRepository>.With());
                c.RegisterSingle(Fake<ILoggingServiceProvider>.With());
            }))
            {
                var client = new ModernJsonClient(configuration);
                // An empty RequestMessage is sent, and the final assert of the test expects it to
                // show up in the query string.
                return await client.SendAsyncNew<RequestMessage, CheckResponse>(path, HttpMethod.Get, new RequestMessage());
            }
        }

        [Fact]
        public async Task A_good_reply_is_read_and_an_http_error_or_bad_json_fails()
        {
            using var server = new TinyServer(new Dictionary<string, (int, string)>
            {
                ["/api/unified/versions/check.json"] = (200, "{\"version\":\"2.1\",\"url\":\"https://store\"}"),
                ["/api/unified/broken.json"] = (500, "<html>Internal Server Error</html>"),
                ["/api/unified/garbled.json"] = (200, "{\"version\": oops"),
                ["/api/unified/missing.json"] = (404, "{\"version\":\"0\"}"),
            });

            var ok = await Get(server, "/api/unified/versions/check.json");
            Assert.True(ok.IsSuccessStatusCode);
            Assert.Equal("2.1", ok.Data.Version);
            // On success the client also copies the HTTP status onto the returned data.
            Assert.Equal(HttpStatusCode.OK, ok.Data.HttpStatusCode);

            var broken = await Get(server, "/api/unified/broken.json");
            Assert.False(broken.IsSuccessStatusCode);
            // A 500 with an HTML body fails with Exception on both the response and its data. Data
            // is not null: it is an empty model with no Version.
            Assert.Equal(ResponseErrorType.Exception, broken.ErrorType);
            Assert.Equal(ResponseErrorType.Exception, broken.Data.ErrorType);
            Assert.Null(broken.Data.Version);

            var garbled = await Get(server, "/api/unified/garbled.json");
            // A 200 status alone is not enough; a body that does not parse also fails.
            Assert.False(garbled.IsSuccessStatusCode);
            Assert.Equal(ResponseErrorType.Exception, garbled.ErrorType);

            var missing = await Get(server, "/api/unified/missing.json");
            // A 404 fails even though its body is valid JSON, and Data still carries NotFound.
            Assert.False(missing.IsSuccessStatusCode);
            Assert.Equal(HttpStatusCode.NotFound, missing.Data.HttpStatusCode);

            // "%7B%7D" is the URL-encoded "{}", the serialized empty request passed as the json
            // query parameter.
            Assert.Contains(server.RequestLines, l => l.StartsWith("GET /api/unified/versions/check.json?json=%7B%7D "));
        }
    }
}
