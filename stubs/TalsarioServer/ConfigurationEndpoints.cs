// Replacement of Talsario's web API (stand-in): app configuration, mobile settings and the terminal/parking maps.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static TalsarioServer.TalsarioData;

namespace TalsarioServer
{
    public static class ConfigurationEndpoints
    {
        static readonly string[] SettingKeys = { "ParkingBookingUrl", "TaxiPageUrl", "MapIndoorsUrl" };

        public static void Map(WebApplication app, TalsarioData data, ServerState state)
        {
            // TalsarioWebApi.LoadEncryptedAppConfiguration: the whole ConfigurationResponse as JSON. A datetime at or after
            // the configuration's LatestUpdate gets the "no news" answer (no airports), on which the app reads its cached copy.
            app.MapGet("/services/mobile/configuration/startupconfigurationreadable/{lang}/{datetime}/{os}/{osVersion}/{appVersion}",
                (string lang, string datetime, string os, string osVersion, string appVersion) =>
                {
                    lang = Lang(lang);
                    var latestText = Str(data.App["latestUpdate"]);
                    SwedishTime.TryStamp(latestText, out var latest);
                    bool upToDate = SwedishTime.TryStamp(datetime, out var since) && since >= latest;
                    bool force = state.IsForceUpgrade(data);
                    var version = data.App["version"];

                    var airports = upToDate ? new JsonArray() : Array(data.Airports.OfType<JsonObject>().Select(a => (JsonNode)Public(a, lang)));
                    var response = new JsonObject
                    {
                        ["RequestSuccess"] = true,
                        ["ResponseMessages"] = new JsonArray(upToDate ? "No changes since " + datetime : "Configuration for " + os + " " + osVersion + ", app " + appVersion),
                        ["VersionContainer"] = new JsonObject
                        {
                            ["ForceUpgrade"] = force,
                            ["UpgradeUrl"] = Str(version?["UpgradeUrl"]),
                            ["UpgradeMessage"] = new JsonObject
                            {
                                ["Language"] = lang,
                                ["Message"] = T(version?["UpgradeMessage"], lang),
                                ["MessageId"] = Int(version?["MessageId"])
                            }
                        },
                        ["ConfigurationContainer"] = new JsonObject
                        {
                            ["DataNeedsToBeUpdated"] = !upToDate,
                            ["ConfigKeys"] = upToDate ? new JsonArray() : Array(SettingKeys.Select(k => (JsonNode)k))
                        },
                        ["AirportsContainer"] = new JsonObject { ["DataNeedsToBeUpdated"] = !upToDate, ["Airports"] = airports },
                        ["LatestUpdate"] = latestText
                    };
                    return Results.Content(response.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }), "application/json; charset=utf-8");
                });

            // TalsarioWebApi.LoadAirportMobileSettings: List<AirportSettings>; needs the x-apiKey header like the real one.
            app.MapGet("/api/1/mobile/settings/{lang}", (string lang, HttpRequest request) =>
            {
                if (string.IsNullOrWhiteSpace(request.Headers["x-apiKey"])) return Results.Unauthorized();
                lang = Lang(lang);
                var list = data.Airports.OfType<JsonObject>().Select(a =>
                {
                    var s = (JsonObject)L(a["settings"], lang);
                    var result = new JsonObject { ["Icao"] = Str(a["ICAO"]) };
                    foreach (var kv in s) result[kv.Key] = kv.Value?.DeepClone();
                    return (JsonNode)result;
                });
                return Results.Json(Array(list));
            });

            // TalsarioWebApi.LoadConfigurationAsync (not called by the app today): List<ConfigurationData> newer than timestamp.
            app.MapGet("/services/mobile/configuration/settings/{lang}/{timestamp}", (string lang, long timestamp) =>
            {
                lang = Lang(lang);
                SwedishTime.TryStamp(Str(data.App["latestUpdate"]), out var latest);
                long updated = new DateTimeOffset(SwedishTime.ToUtc(latest)).ToUnixTimeSeconds();
                var list = data.Airports.OfType<JsonObject>().Select(a =>
                {
                    bool news = timestamp < updated;
                    var pairs = new JsonArray();
                    if (news)
                        foreach (var key in SettingKeys)
                            pairs.Add(new JsonObject { ["Key"] = key, ["Value"] = T(a["settings"]?[key], lang) });
                    return (JsonNode)new JsonObject { ["DataNeedsToBeUpdated"] = news, ["UpdateTime"] = updated, ["ValuePairs"] = pairs, ["ICAO"] = Str(a["ICAO"]) };
                });
                return Results.Json(Array(list));
            });

            // TalsarioWebApi.LoadTerminalMapsAsync: the maps, and whether they changed after timestamp (unix seconds): the app keeps no copy of them.
            app.MapGet("/v2/MobileService.svc/{lang}/terminalmaps/{icao}/lastupdated/{timestamp}", (string lang, string icao, long timestamp) =>
            {
                var airport = data.Airport(icao);
                if (airport == null) return Results.NotFound();
                lang = Lang(lang);
                var maps = airport["maps"];
                long updated = UnixSeconds(maps["updated"]);
                bool news = timestamp < updated;
                return Results.Json(new JsonObject
                {
                    ["TerminalMaps"] = L(maps["terminals"], lang),
                    ["UpdateTime"] = updated,
                    ["DataNeedsToBeUpdated"] = news
                });
            });

            // TalsarioWebApi.LoadParkingMap: like the terminal maps; 404 for an airport without a parking map.
            app.MapGet("/v2/MobileService.svc/{lang}/parkingmapitem/{icao}/lastupdated/{timestamp}", (string lang, string icao, long timestamp) =>
            {
                var parking = data.Airport(icao)?["maps"]?["parking"] as JsonObject;
                if (parking == null) return Results.NotFound();
                long updated = UnixSeconds(parking["updated"]);
                bool news = timestamp < updated;
                return Results.Json(new JsonObject
                {
                    ["UpdateTime"] = updated,
                    ["DataNeedsToBeUpdated"] = news,
                    ["ImageUrl"] = Str(parking["ImageUrl"])
                });
            });
        }
    }
}
