// Stand-in for the club's server: the JSON API under /api/unified that the app's ModernJsonClient talks to
// (GET bodies in ?json=, other bodies as JSON or as the "json" part of a multipart form, the token in the
// X-Brasalia-Token header or the session cookie). Replies carry the field names of the app's models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Stubs.Server
{
    /// <summary>
    /// Builds the server over the club's data; Program runs it, a test starts it in-process with <see cref="Start"/>.
    /// </summary>
    public static class ClubServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string Prefix = "/api/unified";
        public const string TokenHeader = "X-Brasalia-Token";
        public const string SessionCookie = "_brasalia_session";

        /// <summary>
        /// The server on --urls (else 127.0.0.1:5080) over the data at dataPath (else --data, else data.json
        /// beside the assembly).
        /// </summary>
        public static WebApplication Build(string[] args, string dataPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrl);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);

            var data = ClubData.Load(dataPath ?? builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(data);

            var app = builder.Build();
            // The app names most paths with ".json"; a path without it is the same resource.
            app.Use((context, next) =>
            {
                var path = context.Request.Path.Value ?? "";
                if (path.StartsWith(Prefix) && !path.EndsWith(".json"))
                    context.Request.Path = path.TrimEnd('/') + ".json";
                return next(context);
            });
            app.UseRouting();

            var routes = new Routes(app, data);
            app.MapGet("/health", () => Results.Json(new { status = "ok" }));
            SessionsApi.Map(routes);
            ClubsApi.Map(routes);
            UsersApi.Map(routes);
            AppApi.Map(routes);
            DirectoriesApi.Map(routes);
            TransactionsApi.Map(routes);
            TrainersApi.Map(routes);
            MediaApi.Map(routes);
            AppointmentsApi.Map(routes);
            FeedbackApi.Map(routes);
            ScheduleApi.Map(routes);
            TagsApi.Map(routes);
            ShopApi.Map(routes);
            StripeStandIn.Map(app);
            AccountApi.Map(routes);
            SettingsApi.Map(routes);
            IdentityApi.Map(routes);
            ImagesApi.Map(routes);
            app.MapFallback("{**path}", context => routes.Dispatch(context, false, call =>
                Reply.Error(404, $"No route for {context.Request.Method} {context.Request.Path}.")));
            return app;
        }

        /// <summary>Starts the server on 127.0.0.1 (port 0: a free one) and returns it with its URL and data.</summary>
        public static (WebApplication App, string Url, ClubData Data) Start(int port = 0, string dataPath = null)
        {
            var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" }, dataPath);
            app.StartAsync().GetAwaiter().GetResult();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return (app, url, app.Services.GetRequiredService<ClubData>());
        }
    }

    /// <summary>
    /// Maps API paths to handlers: reads the request's JSON, finds the session, refuses a missing one with 401
    /// where a member must be signed in, runs the handler under the data's lock and records the request.
    /// </summary>
    public class Routes
    {
        readonly WebApplication _app;
        readonly ClubData _data;

        public Routes(WebApplication app, ClubData data)
        {
            _app = app;
            _data = data;
        }

        /// <summary>The server, for what is not a JSON API path (e.g. media files).</summary>
        public WebApplication App => _app;

        public void Map(string method, string path, bool signedIn, Func<Call, Reply> handler)
        {
            _app.MapMethods(ClubServer.Prefix + path, new[] { method }, context => Dispatch(context, signedIn, handler));
        }

        public void Get(string path, bool signedIn, Func<Call, Reply> handler) => Map("GET", path, signedIn, handler);
        public void Post(string path, bool signedIn, Func<Call, Reply> handler) => Map("POST", path, signedIn, handler);
        public void Put(string path, bool signedIn, Func<Call, Reply> handler) => Map("PUT", path, signedIn, handler);
        public void Delete(string path, bool signedIn, Func<Call, Reply> handler) => Map("DELETE", path, signedIn, handler);

        public async Task Dispatch(HttpContext context, bool signedIn, Func<Call, Reply> handler)
        {
            var request = context.Request;
            JsonObject json = null;
            IFormFileCollection files = null;
            Reply reply = null;
            try
            {
                string raw = null;
                if (request.Query.ContainsKey("json"))
                    raw = request.Query["json"];
                else if (request.HasFormContentType)
                {
                    var form = await request.ReadFormAsync();
                    raw = form["json"];
                    files = form.Files;
                }
                else if (request.ContentLength != 0 && !HttpMethods.IsGet(request.Method))
                    raw = await new StreamReader(request.Body).ReadToEndAsync();
                json = string.IsNullOrWhiteSpace(raw) ? new JsonObject() : JsonNode.Parse(raw) as JsonObject ?? new JsonObject();
            }
            catch (JsonException e)
            {
                reply = Reply.Error(400, "Malformed JSON: " + e.Message);
            }

            string token = request.Headers[ClubServer.TokenHeader];
            if (string.IsNullOrEmpty(token))
                token = request.Cookies[ClubServer.SessionCookie];

            Call call;
            lock (_data.Sync)
            {
                _data.Sessions.TryGetValue(token ?? "", out var session);
                call = new Call(context, _data, json ?? new JsonObject(), files, session);
                if (reply == null)
                    reply = signedIn && call.User == null
                        ? Reply.Error(401, "You need to sign in.", "brasalia_token", "invalid")
                        : handler(call);
                _data.Requests.Add(new RecordedRequest
                {
                    At = DateTime.UtcNow,
                    Method = request.Method,
                    Path = request.Path,
                    Json = json,
                    UserId = call.Session?.UserId,
                    Status = reply.Status,
                    Cookies = request.Cookies.ToDictionary(x => x.Key, x => x.Value)
                });
            }

            Console.WriteLine($"{request.Method} {request.Path} -> {reply.Status}");
            context.Response.StatusCode = reply.Status;
            if (reply.SetCookie != null)
                context.Response.Headers.Append("Set-Cookie", reply.SetCookie);
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync((reply.Body ?? new JsonObject()).ToJsonString(Nodes.Options));
        }
    }

    /// <summary>One API request as a handler sees it.</summary>
    public class Call
    {
        public HttpContext Context { get; }
        public ClubData Data { get; }

        /// <summary>The request's JSON (?json= for GET, else the body); empty when none was sent.</summary>
        public JsonObject Json { get; }

        public IFormFileCollection Files { get; }

        /// <summary>The session of the request's token; null when it carries none or an unknown one.</summary>
        public Session Session { get; }

        public JsonObject User { get; }

        /// <summary>The user's club; before sign-in the club of the app_id cookie, else the first club.</summary>
        public JsonObject Club { get; }

        public Call(HttpContext context, ClubData data, JsonObject json, IFormFileCollection files, Session session)
        {
            Context = context;
            Data = data;
            Json = json;
            Files = files;
            Session = session;
            User = data.UserOf(session);
            string appId = context.Request.Cookies["app_id"];
            Club = data.ClubOf(User)
                ?? data.All("clubs").FirstOrDefault(x => appId != null && (string)x["app_id"] == appId)
                ?? data.All("clubs").FirstOrDefault();
        }

        /// <summary>A value at a path of the request's JSON, e.g. Value("unified_filters", "hidden").</summary>
        public JsonNode Value(params string[] path)
        {
            JsonNode node = Json;
            foreach (var key in path)
                node = node is JsonObject o ? o[key] : null;
            return node;
        }

        public long RouteId(string name = "id") => long.Parse((string)Context.Request.RouteValues[name]);

        /// <summary>The items paged by the request's limit {start, count} (a count of 0: all).</summary>
        public IEnumerable<T> Page<T>(IEnumerable<T> items)
        {
            var start = (int?)Value("limit", "start") ?? 0;
            var count = (int?)Value("limit", "count") ?? 0;
            return items.Skip(start).Take(count > 0 ? count : int.MaxValue);
        }

        /// <summary>A path of this server (data.json names pictures and media files by one) made absolute with the
        /// request's address; other values stay.</summary>
        public string Absolute(string url) =>
            url != null && url.StartsWith("/") ? $"{Context.Request.Scheme}://{Context.Request.Host}{url}" : url;
    }

    /// <summary>A reply: status, JSON body and, when a session opens or ends, its cookie.</summary>
    public class Reply
    {
        public int Status { get; set; } = 200;
        public JsonNode Body { get; set; }
        public string SetCookie { get; set; }

        public static Reply Ok(JsonNode body = null) => new Reply { Body = body ?? new JsonObject() };

        /// <summary>An error in the shapes the app reads: "exception" text and an "errors" list of {on, type}.</summary>
        public static Reply Error(int status, string message, string on = "base", string type = "invalid")
        {
            return new Reply
            {
                Status = status,
                Body = new JsonObject
                {
                    ["exception"] = message,
                    ["errors"] = new JsonArray(new JsonObject { ["on"] = on, ["type"] = type, ["message"] = message })
                }
            };
        }
    }

    /// <summary>Helpers for reading and copying JSON values.</summary>
    public static class Nodes
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static JsonNode Copy(JsonNode node) => node?.DeepClone();

        public static IEnumerable<long> Ids(JsonNode node) =>
            (node as JsonArray ?? new JsonArray()).Where(x => x != null).Select(x => (long)x);

        /// <summary>Copies the named fields of an item (absent ones as null).</summary>
        public static JsonObject Pick(JsonObject item, params string[] names)
        {
            var result = new JsonObject();
            foreach (var name in names)
                result[name] = Copy(item[name]);
            return result;
        }
    }
}
