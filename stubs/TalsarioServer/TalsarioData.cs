// Replacement of Talsario's web API (stand-in): the data files in data/, Swedish time and the shared helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TalsarioServer
{
    public sealed class TalsarioData
    {
        public TalsarioData(string dir)
        {
            Dir = dir;
            App = (JsonObject)Load("app.json");
            Airports = (JsonArray)Load("airports.json");
            Flights = (JsonObject)Load("flights.json");
            Destinations = (JsonObject)Load("destinations.json");
            Airlines = (JsonObject)Load("airlines.json");
            SalesPoints = (JsonObject)Load("salespoints.json");
            Content = (JsonObject)Load("content.json");
        }

        public string Dir { get; }
        public JsonObject App { get; }
        public JsonArray Airports { get; }
        public JsonObject Flights { get; }
        public JsonObject Destinations { get; }
        public JsonObject Airlines { get; }
        public JsonObject SalesPoints { get; }
        public JsonObject Content { get; }

        JsonNode Load(string name)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            return JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, name)), null, options);
        }

        // An airport by IATA or ICAO code (case-insensitive), or null.
        public JsonObject Airport(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) return null;
            return Airports.OfType<JsonObject>().FirstOrDefault(a =>
                string.Equals(Str(a["IATA"]), code, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(Str(a["ICAO"]), code, StringComparison.OrdinalIgnoreCase));
        }

        public JsonObject Destination(string iata) => iata == null ? null : Destinations[iata.ToUpperInvariant()] as JsonObject;

        // Per-airport section of a data file keyed by IATA.
        public static JsonNode ForAirport(JsonObject file, JsonObject airport) => file?[Str(airport["IATA"])];

        // "sv..." selects Swedish, everything else English.
        public static string Lang(string lang) =>
            lang != null && lang.StartsWith("sv", StringComparison.OrdinalIgnoreCase) ? "sv" : "en";

        // A deep copy where every {"sv": .., "en": ..} object is replaced by the value for the language.
        public static JsonNode L(JsonNode node, string lang)
        {
            switch (node)
            {
                case null:
                    return null;
                case JsonObject o when o.Count == 2 && o.ContainsKey("sv") && o.ContainsKey("en"):
                    return L(o[lang], lang);
                case JsonObject o:
                    var copy = new JsonObject();
                    foreach (var kv in o) copy[kv.Key] = L(kv.Value, lang);
                    return copy;
                case JsonArray a:
                    var list = new JsonArray();
                    foreach (var item in a) list.Add(L(item, lang));
                    return list;
                default:
                    return node.DeepClone();
            }
        }

        public static string T(JsonNode node, string lang) => Str(L(node, lang));

        // Only the fields the app's models know (PascalCase); lower-case keys are this server's own data.
        public static JsonObject Public(JsonObject o, string lang)
        {
            var result = new JsonObject();
            foreach (var kv in o)
                if (kv.Key.Length > 0 && char.IsUpper(kv.Key[0])) result[kv.Key] = L(kv.Value, lang);
            return result;
        }

        public static string Str(JsonNode node)
        {
            if (node is JsonValue v)
            {
                if (v.TryGetValue<string>(out var s)) return s;
                return v.ToJsonString();
            }
            return null;
        }

        public static int Int(JsonNode node, int fallback = 0) =>
            node is JsonValue v && v.TryGetValue<int>(out var i) ? i : fallback;

        public static double Num(JsonNode node, double fallback = 0) =>
            node is JsonValue v && v.TryGetValue<double>(out var d) ? d : fallback;

        public static bool Bool(JsonNode node) => node is JsonValue v && v.TryGetValue<bool>(out var b) && b;

        public static IEnumerable<JsonObject> Objects(JsonNode node) =>
            node is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

        public static JsonArray Array(IEnumerable<JsonNode> items)
        {
            var a = new JsonArray();
            foreach (var i in items) a.Add(i);
            return a;
        }

        public static TimeSpan Clock(string hhmm) =>
            TimeSpan.ParseExact(hhmm, @"hh\:mm", CultureInfo.InvariantCulture);

        // Lower case, without diacritics: "Köpenhamn" matches "kopen".
        public static string Fold(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            var sb = new StringBuilder();
            foreach (var c in s.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) sb.Append(char.ToLowerInvariant(c));
            return sb.ToString();
        }

        // Unix seconds of an ISO date in the data ("updated" fields): the maps' and configuration's UpdateTime.
        public static long UnixSeconds(JsonNode isoDate) =>
            DateTimeOffset.Parse(Str(isoDate), CultureInfo.InvariantCulture).ToUnixTimeSeconds();

        // Queue load (minutes at load 1.0) for a local time of day, interpolated between the hourly values.
        public double QueueProfile(DateTime local)
        {
            var p = App["queueProfile"].AsArray().Select(x => Num(x)).ToArray();
            var h = local.TimeOfDay.TotalHours;
            int i = (int)Math.Floor(h) % 24;
            double f = h - Math.Floor(h);
            return p[i] * (1 - f) + p[(i + 1) % 24] * f;
        }
    }

    public static class SwedishTime
    {
        static readonly TimeZoneInfo Zone = Find("Europe/Stockholm");

        static TimeZoneInfo Find(string id)
        {
            // If the system has no Europe/Stockholm zone, this falls back to a fixed UTC+1 offset
            // with no summer time, unlike the real Stockholm zone, which moves to UTC+2 in summer.
            try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
            catch (Exception) { return TimeZoneInfo.CreateCustomTimeZone(id, TimeSpan.FromHours(1), id, id); }
        }

        /// <summary>
        /// An id the system does not know gives the Stockholm zone, or its fixed-offset fallback,
        /// where TimeZoneInfo.FindSystemTimeZoneById would throw.
        /// </summary>
        public static TimeZoneInfo FindZone(string id)
        {
            try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
            catch (Exception) { return Zone; }
        }

        public static DateTime Now => FromUtc(DateTime.UtcNow);
        public static DateTime Today => Now.Date;

        public static DateTime FromUtc(DateTime utc) =>
            DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), Zone), DateTimeKind.Unspecified);

        public static DateTime ToUtc(DateTime local)
        {
            local = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
            // A local time that falls in the spring-forward gap is moved one hour later instead of
            // being rejected, whereas TimeZoneInfo.ConvertTimeToUtc throws an ArgumentException
            // for such a time.
            if (Zone.IsInvalidTime(local)) local = local.AddHours(1);
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeToUtc(local, Zone), DateTimeKind.Utc);
        }

        public static bool TryDate(string s, out DateTime date) =>
            DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

        // "yyyyMMddHHmmss" (the app's formats for configuration and flight queues), also with a 'T' and 'Z' like crowd levels.
        public static bool TryStamp(string s, out DateTime value) =>
            DateTime.TryParseExact(s, new[] { "yyyyMMddHHmmss", "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyy-MM-dd'T'HH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out value);

        public static string Hm(DateTime t) => t.ToString("HH:mm", CultureInfo.InvariantCulture);
    }
}
