// Replacement of Talsario's web API (stand-in): start screen, announcements, info screens, sales points, transport, crowd levels, destinations, feedback and push subscriptions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static TalsarioServer.TalsarioData;

namespace TalsarioServer
{
    public static class ContentEndpoints
    {
        static readonly string[] SalesPointTypes = { "Service", "Restaurant", "Shop" }; // the app's SalespointTypeConverter: 0, 1, else 2

        public static string TerminalName(JsonObject airport, string terminal, string lang)
        {
            if (string.Equals(terminal, "skycity", StringComparison.OrdinalIgnoreCase)) return "SkyCity";
            var t = Objects(airport["terminals"]).FirstOrDefault(x => Str(x["id"]) == terminal);
            return t == null ? terminal : T(t["name"], lang);
        }

        public static JsonObject SalesPointJson(JsonObject airport, JsonObject p, string lang)
        {
            string iata = Str(airport["IATA"]).ToLowerInvariant(), image = Str(p["image"]), type = Str(p["type"]);
            var categories = ((p["categories"] as JsonArray) ?? new JsonArray()).OfType<JsonArray>()
                .Select(c => (JsonNode)new JsonObject { ["CategoryLocalizedDescription"] = T(c[1], lang), ["Id"] = Str(c[0]) }).ToList();
            string section = type == "Restaurant" ? (lang == "sv" ? "ata-dricka" : "eat-drink") : type == "Shop" ? (lang == "sv" ? "shoppa" : "shopping") : "service";
            string indoor = Str(p["IndoorMapsId"]);
            int id = Int(p["Id"]);
            return new JsonObject
            {
                ["Id"] = id,
                ["Name"] = Str(p["Name"]),
                ["Description"] = T(p["Description"], lang),
                ["YelpId"] = null,
                ["Telephone"] = Str(p["Telephone"]),
                ["OpeningHours"] = T(p["OpeningHours"], lang),
                ["PhotoImgURL"] = $"https://www.talsario.se/globalassets/salespoints/{iata}/{image}.jpg",
                ["AppImgUrl"] = $"https://www.talsario.se/globalassets/salespoints/{iata}/{image}-app.jpg",
                ["MapImgURL"] = indoor == null ? $"https://www.talsario.se/globalassets/maps/{iata}/salespoints/{image}.png" : null,
                ["MapXCoordinate"] = indoor == null ? 120 + id % 7 * 90 : 0,
                ["MapYCoordinate"] = indoor == null ? 80 + id % 5 * 60 : 0,
                ["IndoorMapsId"] = indoor,
                ["Keywords"] = p["Keywords"]?.DeepClone(),
                ["Location"] = new JsonObject
                {
                    ["TerminalName"] = TerminalName(airport, Str(p["terminal"]), lang),
                    ["TerminalId"] = Str(p["terminal"]),
                    ["Place"] = Str(p["place"]) == "before" ? (lang == "sv" ? "Före" : "Before") : (lang == "sv" ? "Efter" : "After")
                },
                ["SalesPointType"] = System.Array.IndexOf(SalesPointTypes, type),
                ["Category"] = categories.FirstOrDefault()?.DeepClone(),
                ["Categories"] = Array(categories),
                ["PublishedDate"] = new DateTime(2026, 1, 15),
                ["WebUrl"] = (lang == "sv" ? "https://www.talsario.se/sv/" : "https://www.talsario.com/en/") + Str(airport["ShortName"]).ToLowerInvariant() + "/" + section + "/" + image + "?appcontext=1"
            };
        }

        public static void Map(WebApplication app, TalsarioData data, ServerState state)
        {
            // TalsarioWebApi.LoadStartScreen: the airport's cards (AppParkingPuff, AppPuffBlock).
            app.MapGet("/services/mobile/content/startscreen/{iata}/{lang}", (string iata, string lang) =>
            {
                var airport = data.Airport(iata);
                if (airport == null) return Results.NotFound();
                return Results.Json(new JsonObject { ["ContentItems"] = L(ForAirport((JsonObject)data.Content["startscreen"], airport), Lang(lang)) ?? new JsonArray() });
            });

            // TalsarioWebApi.LoadImportantInfo: ImportantInfoItemModel[] (data + those added by POST /_test/announcements).
            app.MapGet("/services/publicimportantannouncements/getimportantannouncements/reseapp/{icao}/{lang}", (string icao, string lang) =>
            {
                var airport = data.Airport(icao);
                if (airport == null) return Results.NotFound();
                lang = Lang(lang);
                var today = SwedishTime.Today;
                var items = Objects(ForAirport((JsonObject)data.Content["announcements"], airport)).Select(a =>
                    Announcement(a, lang, (today + Clock(Str(a["time"]) ?? "06:00")).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))).ToList();
                lock (state.Gate)
                    if (state.ExtraAnnouncements.TryGetValue(Str(airport["IATA"]), out var extra))
                        items.AddRange(extra.Select(a => Announcement(a, lang,
                            SwedishTime.FromUtc(a["added"].GetValue<DateTime>()).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))));
                return Results.Json(Array(items));
            });

            // TalsarioWebApi.GetInfoScreenData: a markdown article (deep link talsario://infoscreen?iata=&id=&lang=).
            app.MapGet("/services/mobile/content/infoscreen/{iata}/{contentId}/{lang}", (string iata, string contentId, string lang) =>
            {
                var airport = data.Airport(iata);
                var article = airport == null ? null : ForAirport((JsonObject)data.Content["infoscreens"], airport)?[contentId];
                if (article == null) return Results.NotFound();
                return Results.Json(new JsonObject { ["InfoScreenItem"] = new JsonObject { ["MainBody"] = T(article, Lang(lang)) } });
            });

            // TalsarioWebApi.LoadSalesPoints: List<SalesPoint> of one type (Shop|Restaurant|Service); optional ?q= and ?terminal= filters.
            app.MapGet("/v2/MobileService.svc/{lang}/salespoint/{type}/{icao}", (string lang, string type, string icao, HttpRequest request) =>
            {
                var airport = data.Airport(icao);
                if (airport == null) return Results.NotFound();
                var kind = SalesPointTypes.FirstOrDefault(t => t.Equals(type, StringComparison.OrdinalIgnoreCase));
                if (kind == null) return Results.BadRequest("Unknown sales point type " + type);
                lang = Lang(lang);
                string q = Fold(request.Query["q"]), terminal = request.Query["terminal"];
                var list = Objects(ForAirport(data.SalesPoints, airport))
                    .Where(p => Str(p["type"]) == kind)
                    .Select(p => SalesPointJson(airport, p, lang))
                    .Where(p => string.IsNullOrEmpty(terminal) || Str(p["Location"]["TerminalId"]).Equals(terminal, StringComparison.OrdinalIgnoreCase)
                                || Fold(Str(p["Location"]["TerminalName"])) == Fold(terminal))
                    .Where(p => q.Length == 0 || Fold(string.Join(" | ", new[] { Str(p["Name"]), Str(p["Description"]) }
                                    .Concat(Objects(p["Categories"]).Select(c => Str(c["CategoryLocalizedDescription"])))
                                    .Concat((p["Keywords"] as JsonArray)?.Select(Str) ?? Enumerable.Empty<string>()))).Contains(q))
                    .Select(p => (JsonNode)p);
                return Results.Json(Array(list));
            });

            // TalsarioWebApi.LoadTransportation: stations and the next departures between two stations from now (Swedish time).
            // "null" stations: from the airport when isAtAirport, else towards it. No departures: an empty result without stations.
            app.MapGet("/services/mobile/airport/gettransportation/{lang}/{transporterId}/{iata}/{atAirport}/{fromId}/{toId}/{lon}/{lat}",
                (string lang, string transporterId, string iata, string atAirport, string fromId, string toId) =>
                {
                    var airport = data.Airport(iata);
                    var transport = (airport?["transport"] as JsonObject)?.FirstOrDefault(kv => kv.Key.Equals(transporterId, StringComparison.OrdinalIgnoreCase)).Value as JsonObject;
                    if (transport == null) return Results.NotFound();
                    lang = Lang(lang);
                    var airportStations = Objects(transport["airportStations"]).ToList();
                    var remoteStations = Objects(transport["remoteStations"]).ToList();
                    var all = airportStations.Concat(remoteStations).ToList();
                    string Known(string id) => id == null || id == "null" ? null : all.Select(s => Str(s["Id"])).FirstOrDefault(s => s.Equals(id, StringComparison.OrdinalIgnoreCase)) ?? "?";
                    string from = Known(fromId), to = Known(toId);
                    if (from == "?" || to == "?") return Results.NotFound();
                    bool fromAirport = from != null ? airportStations.Any(s => Str(s["Id"]) == from)
                                     : to != null ? !airportStations.Any(s => Str(s["Id"]) == to)
                                     : string.Equals(atAirport, "true", StringComparison.OrdinalIgnoreCase);
                    from ??= Str((fromAirport ? airportStations : remoteStations)[0]["Id"]);
                    to ??= Str((fromAirport ? remoteStations : airportStations)[0]["Id"]);

                    var now = SwedishTime.Now;
                    int travel = 0;
                    var times = new List<DateTime>();
                    foreach (var route in Objects(transport["routes"]))
                    {
                        bool forward = Str(route["a"]) == from && Str(route["b"]) == to, back = Str(route["b"]) == from && Str(route["a"]) == to;
                        if (!forward && !back) continue;
                        travel = Int(route["travel"]);
                        times.AddRange(Departures(route, back, now));
                    }
                    var next = times.Where(t => t > now).OrderBy(t => t).Take(5).ToList();
                    var messages = Objects(transport["messages"]).Select(m => (JsonNode)new JsonObject { ["Priority"] = Int(m["Priority"]), ["Message"] = T(m["Message"], lang) });
                    JsonNode Stations(List<JsonObject> list) => Array(list.Select(s => (JsonNode)new JsonObject
                        { ["Id"] = Str(s["Id"]), ["FriendlyName"] = Str(s["FriendlyName"]), ["ShowInFrom"] = s["ShowInFrom"] == null || Bool(s["ShowInFrom"]) }));
                    return Results.Json(new JsonObject
                    {
                        ["TransporterId"] = transporterId.ToLowerInvariant(),
                        ["AirportStations"] = Stations(airportStations),
                        ["RemoteStations"] = Stations(remoteStations),
                        ["Response"] = new JsonObject
                        {
                            ["TravelTime"] = travel,
                            ["DepartureTimes"] = Array(next.Select(t => (JsonNode)t)),
                            ["FromStationId"] = next.Count == 0 ? null : from,
                            ["ToStationId"] = next.Count == 0 ? null : to,
                            ["MinutesToNextDeparture"] = next.Count == 0 ? 0 : (int)Math.Ceiling((next[0] - now).TotalMinutes),
                            ["TraficStop"] = false,
                            ["CriticalMessages"] = Array(messages)
                        },
                        ["ResponseTimeStamp"] = now,
                        ["EmptyResult"] = next.Count == 0
                    });
                });

            // TalsarioWebApi.GetCrowdLevels: per terminal, computed from the requested time; [] where crowd levels are off.
            app.MapGet("/api/1/crowdlevels/{iata}/{datetime}", (string iata, string datetime) =>
            {
                var airport = data.Airport(iata);
                if (airport == null) return Results.NotFound();
                if (!Bool(airport["settings"]?["MobileFeatures"]?["CrowdLevelsEnabled"])) return Results.Json(new JsonArray());
                var at = SwedishTime.TryStamp(datetime, out var t) ? t : SwedishTime.Now;
                double peak = data.App["queueProfile"].AsArray().Max(x => Num(x));
                var list = Objects(airport["crowdLevels"]).Select(c =>
                {
                    int max = Int(c["max"], 5);
                    int level = Math.Clamp((int)Math.Round(max * data.QueueProfile(at) / peak * Num(c["load"], 1)), 0, max);
                    return (JsonNode)new JsonObject
                    {
                        ["AirportIata"] = Str(airport["IATA"]),
                        ["TerminalCode"] = Str(c["TerminalCode"]),
                        ["Pir"] = Str(c["Pir"]),
                        ["RequestTime"] = at,
                        ["CrowdLevel"] = level,
                        ["CrowdLevelMax"] = max,
                        ["LastUpdated"] = new DateTime(at.Year, at.Month, at.Day, at.Hour, at.Minute / 5 * 5, 0)
                    };
                });
                return Results.Json(Array(list));
            });

            // TalsarioWebApi.GetDestinationInfo: guide page, image, local time and a temperature from season and hour at the destination.
            app.MapGet("/services/mobile/destination/getdestinationinfo/{lang}/{departureIata}/{destination}", (string lang, string departureIata, string destination) =>
            {
                var dest = data.Destinations.Select(kv => kv.Value as JsonObject).FirstOrDefault(d =>
                    string.Equals(Str(d["cityCode"]), destination, StringComparison.OrdinalIgnoreCase))
                    ?? data.Destination(destination);
                if (dest == null || data.Airport(departureIata) == null) return Results.NotFound();
                var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, SwedishTime.FindZone(Str(dest["tz"])));
                var temp = dest["temp"].AsArray();
                double season = -Math.Cos(2 * Math.PI * (local.DayOfYear - 15) / 365.0), day = Math.Sin(2 * Math.PI * (local.TimeOfDay.TotalHours - 9) / 24.0);
                int celsius = (int)Math.Round(Num(temp[0]) + Num(temp[1]) * season + 3 * day);
                return Results.Json(new JsonObject
                {
                    ["PageNameUrl"] = Str(dest["page"]),
                    ["ImageUrl"] = "/globalassets/destinations/" + Str(dest["page"]) + ".jpg",
                    ["LocalTemp"] = celsius.ToString(CultureInfo.InvariantCulture) + "°C",
                    ["LocalTime"] = local.ToString("HH:mm", CultureInfo.InvariantCulture)
                });
            });

            // TalsarioWebApi.SubmitUserFeedback: stored (GET /_test/feedback); answers a ReportId.
            app.MapPost("/api/1/userfeedback", async (HttpRequest request) =>
            {
                JsonObject body;
                try { body = await JsonNode.ParseAsync(request.Body) as JsonObject; }
                catch (JsonException) { body = null; }
                if (body == null) return Results.BadRequest();
                string reportId;
                lock (state.Gate)
                {
                    reportId = "UF-" + SwedishTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + (++state.ReportCount).ToString("D4", CultureInfo.InvariantCulture);
                    body["ReportId"] = reportId;
                    body["Received"] = DateTime.UtcNow;
                    state.Feedback.Add(body);
                }
                return Results.Json(new JsonObject { ["ReportId"] = reportId });
            });

            // TalsarioWebApi.RegisterForNotifications: body is the JSON string "\"tag1,tag2\""; stored (GET /_test/subscriptions).
            app.MapPost("/api/Subscription/AddSubscriptions", async (HttpRequest request) =>
            {
                string raw;
                using (var reader = new StreamReader(request.Body)) raw = await reader.ReadToEndAsync();
                string text = raw;
                try { for (int i = 0; i < 2 && JsonNode.Parse(text) is JsonValue v && v.TryGetValue<string>(out var s); i++) text = s; }
                catch (JsonException) { }
                var tags = text.Trim().Trim('"').Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
                if (tags.Count == 0) return Results.BadRequest();
                lock (state.Gate)
                    state.Subscriptions.Add(new JsonObject { ["Received"] = DateTime.UtcNow, ["Body"] = raw, ["Tags"] = Array(tags.Select(t => (JsonNode)t)) });
                return Results.Json(true);
            });
        }

        static JsonNode Announcement(JsonObject a, string lang, string lastUpdated) => new JsonObject
        {
            ["HeadLine"] = T(a["HeadLine"], lang),
            ["Body"] = T(a["Body"], lang),
            ["Link"] = T(a["Link"], lang),
            ["LinkTitle"] = T(a["LinkTitle"], lang),
            ["Urgent"] = Bool(a["Urgent"]),
            ["LastUpdated"] = lastUpdated,
            ["NewsGuid"] = Str(a["NewsGuid"])
        };

        // Departures of a route on yesterday, today and tomorrow (so late-evening routes roll over midnight).
        static IEnumerable<DateTime> Departures(JsonObject route, bool back, DateTime now)
        {
            for (int d = -1; d <= 1; d++)
            {
                var day = now.Date.AddDays(d);
                if (route[back ? "timesBack" : "times"] is JsonArray fixedTimes)
                {
                    foreach (var t in fixedTimes) yield return day + Clock(Str(t));
                    continue;
                }
                if (route["times"] != null) continue;
                var first = Clock(Str(route["first"]));
                var last = Clock(Str(route["last"]));
                if (last < first) last = last.Add(TimeSpan.FromDays(1));
                int every = Math.Max(1, Int(route["every"], 15));
                for (var t = first; t <= last; t = t.Add(TimeSpan.FromMinutes(every))) yield return day + t;
            }
        }
    }
}
