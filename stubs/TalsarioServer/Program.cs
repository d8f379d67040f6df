// Replacement of Talsario's web API (stand-in): the program, the in-process host for the tests and the /_test endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TalsarioServer
{
    public static class Program
    {
        // dotnet run --project stubs/TalsarioServer -- [--urls http://127.0.0.1:5080] [--data DIR]
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080", dataDir = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                // Only the first address of a semicolon-separated --urls list is used, whereas
                // ASP.NET Core's own --urls option listens on every address in the list.
                if (args[i] == "--urls") url = args[++i].Split(';')[0];
                else if (args[i] == "--data") dataDir = args[++i];
            }
            var app = TalsarioServerHost.Start(url, dataDir);
            Console.WriteLine("TalsarioServer listening on " + TalsarioServerHost.BaseUrl(app));
            app.WaitForShutdown();
        }
    }

    // What the server was told by the app (and by tests); one per started server.
    public sealed class ServerState
    {
        public readonly object Gate = new object();
        public readonly List<JsonObject> Feedback = new List<JsonObject>();
        public readonly List<JsonObject> Subscriptions = new List<JsonObject>();
        public readonly List<string> Requests = new List<string>();
        public readonly Dictionary<string, List<JsonObject>> ExtraAnnouncements = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
        public bool? ForceUpgrade;
        public int ReportCount;

        // Forced upgrade: POST /_test/force-upgrade, else env TALSARIO_FORCE_UPGRADE=1, else a file "force-upgrade" in the data folder, else app.json.
        public bool IsForceUpgrade(TalsarioData data)
        {
            if (ForceUpgrade.HasValue) return ForceUpgrade.Value;
            var env = Environment.GetEnvironmentVariable("TALSARIO_FORCE_UPGRADE");
            if (!string.IsNullOrEmpty(env)) return env == "1" || env.Equals("true", StringComparison.OrdinalIgnoreCase);
            return File.Exists(Path.Combine(data.Dir, "force-upgrade")) || TalsarioData.Bool(data.App["version"]?["ForceUpgrade"]);
        }
    }

    public static class TalsarioServerHost
    {
        // Starts the server on url (http://127.0.0.1:0 picks a free port; read it with BaseUrl) and returns the running app.
        public static WebApplication Start(string url, string dataDir = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(TalsarioServerHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
                Args = Array.Empty<string>()
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            });

            var data = new TalsarioData(FindDataDir(dataDir));
            var state = new ServerState();
            var app = builder.Build();

            app.Use(async (context, next) =>
            {
                if (!context.Request.Path.StartsWithSegments("/_test"))
                    lock (state.Gate) state.Requests.Add(context.Request.Method + " " + context.Request.Path + context.Request.QueryString);
                await next();
            });

            ConfigurationEndpoints.Map(app, data, state);
            ContentEndpoints.Map(app, data, state);
            FlightEndpoints.Map(app, data);
            MapTestEndpoints(app, data, state);

            app.Start();
            return app;
        }

        public static string BaseUrl(WebApplication app) => app.Urls.First().TrimEnd('/');

        static string FindDataDir(string dataDir)
        {
            if (!string.IsNullOrEmpty(dataDir)) return Path.GetFullPath(dataDir);
            var candidates = new List<string>
            {
                Path.Combine(AppContext.BaseDirectory, "data"),
                Path.Combine(Path.GetDirectoryName(typeof(TalsarioServerHost).Assembly.Location) ?? "", "data")
            };
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                candidates.Add(Path.Combine(dir.FullName, "stubs", "TalsarioServer", "data"));
            return candidates.FirstOrDefault(c => File.Exists(Path.Combine(c, "airports.json")))
                ?? throw new DirectoryNotFoundException("TalsarioServer: no data folder with airports.json found");
        }

        static void MapTestEndpoints(WebApplication app, TalsarioData data, ServerState state)
        {
            app.MapGet("/_test/feedback", () => { lock (state.Gate) return Results.Json(state.Feedback.ToList()); });
            app.MapGet("/_test/subscriptions", () => { lock (state.Gate) return Results.Json(state.Subscriptions.ToList()); });
            app.MapGet("/_test/requests", () => { lock (state.Gate) return Results.Json(state.Requests.ToList()); });

            // ?on=true|false sets forced upgrade for this server; without "on" it goes back to env/file/data.
            app.MapPost("/_test/force-upgrade", (HttpRequest request) =>
            {
                string on = request.Query["on"];
                lock (state.Gate) state.ForceUpgrade = string.IsNullOrEmpty(on) ? null : (on == "1" || on.Equals("true", StringComparison.OrdinalIgnoreCase));
                return Results.Json(new { ForceUpgrade = state.ForceUpgrade });
            });

            // Adds an announcement: {"HeadLine": .., "Body": .., "Urgent": bool, "Link": .., "LinkTitle": ..}; texts may be {"sv","en"}.
            app.MapPost("/_test/announcements/{airport}", async (string airport, HttpRequest request) =>
            {
                var ap = data.Airport(airport);
                if (ap == null) return Results.NotFound();
                airport = TalsarioData.Str(ap["IATA"]);
                JsonObject body;
                try { body = await JsonNode.ParseAsync(request.Body) as JsonObject; }
                catch (System.Text.Json.JsonException) { body = null; }
                if (body == null) return Results.BadRequest();
                body["NewsGuid"] = Guid.NewGuid().ToString();
                body["added"] = DateTime.UtcNow;
                lock (state.Gate)
                {
                    if (!state.ExtraAnnouncements.TryGetValue(airport, out var list)) state.ExtraAnnouncements[airport] = list = new List<JsonObject>();
                    list.Add(body);
                }
                return Results.Json(body);
            });

            app.MapPost("/_test/reset", () =>
            {
                lock (state.Gate)
                {
                    state.Feedback.Clear();
                    state.Subscriptions.Clear();
                    state.Requests.Clear();
                    state.ExtraAnnouncements.Clear();
                    state.ForceUpgrade = null;
                }
                return Results.Ok();
            });
        }
    }
}
