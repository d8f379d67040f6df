// Replacement of Talsario's web API (stand-in): flight boards generated per date, flight search, slot advice, queue times and flight offers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static TalsarioServer.TalsarioData;

namespace TalsarioServer
{
    public static class FlightEndpoints
    {
        static readonly string[] EuCountries = { "SE", "DK", "FI", "DE", "NL", "FR", "ES", "LV", "EE", "LT", "PL", "IT", "GR", "PT", "AT", "BE", "IE" };

        // One flight of a board: a template of data/flights.json placed on a date (Swedish local time).
        public sealed class Gen
        {
            public JsonObject T, Airport, Own, Remote, Airline;
            public bool Arrival, Cancelled;
            public DateTime Date, Local, Utc;
            public int Delay;
            public string Id => Str(T["id"]);
            public string Iata => Str(Airport["IATA"]);
            public string RemoteIata => Str(T["remote"]);
            public string Terminal => Str(T["terminal"]);
            public DateTime Effective => Local.AddMinutes(Delay);
            public bool Domestic => Str(Remote?["cc"]) == "SE";
            public bool LeavesEu => !EuCountries.Contains(Str(Remote?["cc"]));
            public bool Matches(string id) =>
                string.Equals(Norm(id), Norm(Id), StringComparison.OrdinalIgnoreCase);
        }

        static string Norm(string id) => (id ?? "").Replace(" ", "").Trim();

        // No flights on the data's noFlightDates, nor further ahead than scheduleDaysAhead days (the board is not published yet).
        public static bool NoFlights(TalsarioData data, DateTime date)
        {
            var cfg = data.App["flights"];
            if ((cfg?["noFlightDates"] as JsonArray)?.Any(d => Str(d) == date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) == true)
                return true;
            return (date.Date - SwedishTime.Today).TotalDays > Int(cfg?["scheduleDaysAhead"], 3);
        }

        public static List<Gen> Board(TalsarioData data, JsonObject airport, DateTime date, bool arrivals)
        {
            var list = new List<Gen>();
            if (airport == null || NoFlights(data, date)) return list;
            var today = SwedishTime.Today;
            foreach (var t in Objects(ForAirport(data.Flights, airport)?[arrivals ? "arrivals" : "departures"]))
            {
                if (t["days"] is JsonArray days && !days.Any(d => Int(d) == ((int)date.DayOfWeek == 0 ? 7 : (int)date.DayOfWeek))) continue;
                var local = date.Date + Clock(Str(t["time"]));
                var status = Str(t["status"]) ?? "";
                int delay = status.StartsWith("delayed:", StringComparison.Ordinal) ? int.Parse(status.Substring(8), CultureInfo.InvariantCulture) : 0;
                list.Add(new Gen
                {
                    T = t, Airport = airport, Arrival = arrivals, Date = date.Date, Local = local, Utc = SwedishTime.ToUtc(local),
                    Own = data.Destination(Str(airport["IATA"])), Remote = data.Destination(Str(t["remote"])),
                    Airline = data.Airlines[Str(t["airline"])] as JsonObject,
                    Cancelled = status == "cancelled", Delay = date.Date <= today ? delay : 0
                });
            }
            return list.OrderBy(f => f.Local).ToList();
        }

        public static void Map(WebApplication app, TalsarioData data)
        {
            // TalsarioWebApi.LoadFlights: the board of one day.
            app.MapGet("/services/publicflightsboard/v2/{direction}/{lang}/{iata}/{date}", (string direction, string lang, string iata, string date) =>
                FlightsResult(data, direction, lang, iata, date, null, null));

            // TalsarioWebApi.LoadFlights with flightToFind: one flight (by id, and scheduledUTC when several match).
            app.MapGet("/services/publicflightsboard/v2/{direction}/{lang}/{iata}/{date}/{flightId}", (string direction, string lang, string iata, string date, string flightId, HttpRequest request) =>
                FlightsResult(data, direction, lang, iata, date, flightId, request.Query["scheduledUTC"]));

            // TalsarioWebApi.GetFlightsBySearchInput (slot advice search): flights of the day whose destination, id or via matches the query.
            app.MapGet("/services/publicflightsboard/v2/searchflyto/{query}/{date}/{lang}/{iata}/{arrival}", (string query, string date, string lang, string iata, string arrival) =>
            {
                var airport = data.Airport(iata);
                if (airport == null || !SwedishTime.TryDate(date, out var day)) return Results.NotFound();
                lang = Lang(lang);
                bool arrivals = string.Equals(arrival, "true", StringComparison.OrdinalIgnoreCase);
                var q = Fold(query?.Trim());
                var found = Board(data, airport, day, arrivals).Where(f => q.Length > 0 && SearchText(data, f).Contains(q)).Select(f => (JsonNode)new JsonObject
                {
                    ["FlightId"] = f.Id,
                    ["DepartureTime"] = f.Local,
                    ["ArrivalAirport"] = T(f.Remote?["city"], lang),
                    ["DepartureAirport"] = f.Iata,
                    ["Terminal"] = TerminalName(f, lang),
                    ["IsFlightCanceled"] = f.Cancelled
                });
                return Results.Json(Array(found));
            });

            // TalsarioWebApi.GetSlotAdvice: when to pass security for a departure, from its time, domestic/international and the queue forecast.
            app.MapGet("/services/slotadvice/{iata}/{lang}/{date}/{flightId}", (string iata, string lang, string date, string flightId) =>
            {
                var airport = data.Airport(iata);
                var settings = airport?["settings"]?["SlotAdviceSettings"];
                if (airport == null || !Bool(settings?["SlotAdviceEnabled"]) || !SwedishTime.TryDate(date, out var day)) return Results.NotFound();
                lang = Lang(lang);
                var f = Board(data, airport, day, false).FirstOrDefault(x => x.Matches(flightId));
                if (f == null) return Results.NotFound();
                var now = SwedishTime.Now;
                var advice = new JsonObject
                {
                    ["flightId"] = f.Id,
                    ["scheduledDepartureDate"] = f.Local.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                    ["flightDetailsUrl"] = $"talsario://flight/{f.Iata}_D_{f.Id}_{f.Date:yyyyMMdd}",
                    ["startTime"] = null,
                    ["endTime"] = null
                };
                int maxDays = Int(settings["MaxDaysInFuture"], 3);
                string city = T(f.Remote?["city"], lang);
                if ((day - SwedishTime.Today).TotalDays > maxDays)
                    advice["message"] = lang == "sv" ? $"Rekommendationen visas tidigast {maxDays} dagar före avgång." : $"Advice is available at most {maxDays} days before departure.";
                else if (f.Cancelled)
                    advice["message"] = lang == "sv" ? $"{f.Id} till {city} är inställt." : $"{f.Id} to {city} is cancelled.";
                else if (now > f.Effective)
                    advice["message"] = lang == "sv" ? $"{f.Id} till {city} har redan avgått." : $"{f.Id} to {city} has already departed.";
                else
                {
                    var lead = TimeSpan.FromMinutes(f.Domestic ? 60 : 90);
                    var at = f.Effective - lead;
                    var queue = Checkpoints(airport, f.Terminal).Select(cp => QueueMinutes(data, cp, at)).DefaultIfEmpty(0).Min();
                    var start = RoundDown5(at.AddMinutes(-queue));
                    var end = f.Domestic ? start : start.AddMinutes(30);
                    advice["startTime"] = SwedishTime.Hm(start);
                    advice["endTime"] = SwedishTime.Hm(end);
                    advice["message"] = lang == "sv" ? $"Rekommenderad tid vid säkerhetskontrollen för {f.Id} till {city}." : $"Recommended time at the security check for {f.Id} to {city}.";
                }
                return Results.Json(advice);
            });

            // TalsarioWebApi.GetQueuesForAirport: every security checkpoint of the airport, now.
            app.MapGet("/services/queuetimes/V2/airport/{lang}/{iata}/{flag}", (string lang, string iata) =>
            {
                var airport = data.Airport(iata);
                if (airport == null) return Results.NotFound();
                return Results.Json(QueueInfo(data, airport, Objects(airport["checkpoints"]), SwedishTime.Now, Lang(lang)));
            });

            // TalsarioWebApi.GetQueuesForFlight: the checkpoints of the flight's terminal, forecast for when the passenger gets there.
            app.MapGet("/services/queuetimes/V2/flightnumber/{lang}/{iata}/{flightId}/{date}/{flag1}/{flag2}", (string lang, string iata, string flightId, string date) =>
            {
                var airport = data.Airport(iata);
                if (airport == null || !SwedishTime.TryStamp(date, out var scheduled)) return Results.NotFound();
                var f = Board(data, airport, scheduled.Date, false).FirstOrDefault(x => x.Matches(flightId));
                var checkpoints = f == null ? Enumerable.Empty<JsonObject>() : Checkpoints(airport, f.Terminal);
                var at = f == null ? SwedishTime.Now : Max(SwedishTime.Now, f.Effective.AddMinutes(f.Domestic ? -60 : -90));
                return Results.Json(QueueInfo(data, airport, checkpoints, at, Lang(lang)));
            });

            // TalsarioWebApi.LoadStartScreenForFlight: offers for a tracked departure (a restaurant in its terminal; tax free outside the EU).
            app.MapGet("/services/mobile/content/flightoffers/departures/{lang}/{iata}/{date}/{flightId}", (string lang, string iata, string date, string flightId) =>
            {
                var airport = data.Airport(iata);
                if (airport == null || !SwedishTime.TryDate(date, out var day)) return Results.NotFound();
                lang = Lang(lang);
                var items = new JsonArray();
                var f = Board(data, airport, day, false).FirstOrDefault(x => x.Matches(flightId));
                if (f != null && !f.Cancelled)
                {
                    var texts = data.Content["flightOffers"];
                    var points = Objects(ForAirport(data.SalesPoints, airport)).ToList();
                    string city = T(f.Remote?["city"], lang);
                    var restaurant = points.Where(p => Str(p["type"]) == "Restaurant")
                        .OrderByDescending(p => Str(p["terminal"]) == f.Terminal && Str(p["place"]) == "after").FirstOrDefault();
                    if (restaurant != null)
                        items.Add(Offer(data, airport, restaurant, lang, string.Format(CultureInfo.InvariantCulture, T(texts["restaurant"]["Heading"], lang), city),
                            T(restaurant["Description"], lang), T(texts["restaurant"]["Usp"], lang), "#0072CE"));
                    var taxfree = points.FirstOrDefault(p => (p["categories"] as JsonArray)?.Any(c => Str(c[0]) == "taxfree") == true);
                    if (f.LeavesEu && taxfree != null)
                        items.Add(Offer(data, airport, taxfree, lang, string.Format(CultureInfo.InvariantCulture, T(texts["taxfree"]["Heading"], lang), city),
                            string.Format(CultureInfo.InvariantCulture, T(texts["taxfree"]["MainBody"], lang), city, ContentEndpoints.TerminalName(airport, Str(taxfree["terminal"]), lang)),
                            T(texts["taxfree"]["Usp"], lang), "#E4003A"));
                }
                return Results.Json(new JsonObject { ["ContentItems"] = items });
            });
        }

        static IResult FlightsResult(TalsarioData data, string direction, string lang, string iata, string date, string flightId, string scheduledUtc)
        {
            bool arrivals = string.Equals(direction, "arrivals", StringComparison.OrdinalIgnoreCase);
            if (!arrivals && !string.Equals(direction, "departures", StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
            var airport = data.Airport(iata);
            if (airport == null) return Results.NotFound();
            if (!SwedishTime.TryDate(date, out var day)) return Results.BadRequest();
            lang = Lang(lang);
            var flights = Board(data, airport, day, arrivals);
            if (flightId != null)
            {
                DateTime? wanted = null;
                if (!string.IsNullOrWhiteSpace(scheduledUtc) && DateTime.TryParse(scheduledUtc.Replace(' ', '+'), CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var s))
                    wanted = DateTime.SpecifyKind(s, DateTimeKind.Utc);
                var matches = flights.Where(f => f.Matches(flightId)).ToList();
                if (matches.Count == 0 && wanted.HasValue)
                    matches = Board(data, airport, SwedishTime.FromUtc(wanted.Value).Date, arrivals).Where(f => f.Matches(flightId)).ToList();
                if (wanted.HasValue && matches.Any(f => f.Utc == wanted.Value)) matches = matches.Where(f => f.Utc == wanted.Value).ToList();
                flights = matches;
            }
            var now = SwedishTime.Now;
            var own = data.Destination(Str(airport["IATA"]));
            var side = new JsonObject
            {
                [arrivals ? "arrivalAirportIata" : "departureAirportIata"] = Str(airport["IATA"]),
                [arrivals ? "arrivalAirportIcao" : "departureAirportIcao"] = Str(airport["ICAO"]),
                [arrivals ? "arrivalAirportSwedish" : "departureAirportSwedish"] = T(own?["airport"], "sv"),
                [arrivals ? "arrivalAirportEnglish" : "departureAirportEnglish"] = T(own?["airport"], "en"),
                [arrivals ? "flightArrivalDate" : "flightDepartureDate"] = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            };
            return Results.Json(new JsonObject
            {
                ["numberOfFlights"] = flights.Count,
                ["flights"] = Array(flights.Select(f => (JsonNode)FlightJson(data, f, lang, now))),
                ["lastUpdated"] = DateTime.UtcNow,
                ["from"] = arrivals ? null : side,
                ["to"] = arrivals ? side : null,
                ["timeTicks"] = DateTime.UtcNow.Ticks
            });
        }

        static readonly Dictionary<string, (string sv, string en)> StatusTexts = new Dictionary<string, (string, string)>
        {
            ["SCH"] = ("Planerad", "Scheduled"), ["DEL"] = ("Försenad", "Delayed"), ["BRD"] = ("Gå till gate", "Go to gate"),
            ["GCL"] = ("Gate stängd", "Gate closed"), ["DEP"] = ("Startat", "Departed"), ["LAN"] = ("Landat", "Landed"),
            ["EXP"] = ("Ankommer", "Arriving"), ["CNX"] = ("Inställd", "Cancelled")
        };

        static JsonObject FlightJson(TalsarioData data, Gen f, string lang, DateTime now)
        {
            var eff = f.Effective;
            bool past = f.Date < now.Date, today = f.Date == now.Date;
            var remarks = new List<(string sv, string en, string indicator)>();
            string code = "SCH", gateAction = "";
            DateTime? actual = null;
            if (f.Cancelled)
            {
                code = "CNX";
                remarks.Add(("Inställd", "Cancelled", "NEGATIVE"));
            }
            else if (!f.Arrival)
            {
                if (past || (today && now >= eff.AddMinutes(5)))
                {
                    actual = eff.AddMinutes(3);
                    code = "DEP";
                    remarks.Add(($"Startat {SwedishTime.Hm(actual.Value)}", $"Departed {SwedishTime.Hm(actual.Value)}", "POSITIVE"));
                }
                else
                {
                    if (f.Delay > 0)
                    {
                        code = "DEL";
                        remarks.Add(($"Försenad, ny tid {SwedishTime.Hm(eff)}", $"Delayed, new time {SwedishTime.Hm(eff)}", "NEGATIVE"));
                    }
                    if (today && now >= eff.AddMinutes(-10))
                    {
                        code = "GCL"; gateAction = "CLOSED";
                        remarks.Add(("Gate stängd", "Gate closed", "NEUTRAL"));
                    }
                    else if (today && now >= eff.AddMinutes(-40))
                    {
                        code = "BRD"; gateAction = "OPEN";
                        remarks.Add(("Gå till gate", "Go to gate", "POSITIVE"));
                    }
                }
            }
            else if (past || (today && now >= eff))
            {
                actual = eff;
                code = "LAN";
                remarks.Add(($"Landat {SwedishTime.Hm(eff)}", $"Landed {SwedishTime.Hm(eff)}", "POSITIVE"));
            }
            else if (f.Delay > 0)
            {
                code = "DEL";
                remarks.Add(($"Försenad, ankommer {SwedishTime.Hm(eff)}", $"Delayed, arrives {SwedishTime.Hm(eff)}", "NEGATIVE"));
            }
            else if (today && now >= eff.AddMinutes(-45))
            {
                code = "EXP";
                remarks.Add(($"Ankommer {SwedishTime.Hm(eff)}", $"Arrives {SwedishTime.Hm(eff)}", "POSITIVE"));
            }

            var time = new JsonObject
            {
                ["scheduledUtc"] = f.Utc,
                ["estimatedUtc"] = SwedishTime.ToUtc(eff),
                ["actualUtc"] = actual.HasValue ? SwedishTime.ToUtc(actual.Value) : DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)
            };
            var dep = f.Arrival ? f.Remote : f.Own;
            var arr = f.Arrival ? f.Own : f.Remote;
            string depIata = f.Arrival ? f.RemoteIata : f.Iata, arrIata = f.Arrival ? f.Iata : f.RemoteIata;
            string airlineIcao = Str(f.Airline?["AirlineIcao"]) ?? "";
            uint hash = Hash(f.Id + f.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            string Utc(DateTime local) => SwedishTime.ToUtc(local).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

            var (checkIn, checkInSv, checkInEn) =
                f.Cancelled || past || code == "DEP" || code == "GCL" || code == "BRD" || (today && now >= eff.AddMinutes(-40)) ? ("CLOSED", "Stängd", "Closed")
                : today && now >= eff.AddHours(f.Domestic ? -2 : -3) ? ("OPEN", "Öppen", "Open")
                : ("NOT_OPEN", "Ej öppen", "Not open");
            var desks = f.T["desks"] as JsonArray;
            bool landed = code == "LAN";
            string belt = Str(f.T["belt"]);

            return new JsonObject
            {
                ["flightId"] = f.Id,
                ["arrivalAirportSwedish"] = T(arr?["airport"], "sv"),
                ["arrivalAirportEnglish"] = T(arr?["airport"], "en"),
                ["departureAirportSwedish"] = T(dep?["airport"], "sv"),
                ["departureAirportEnglish"] = T(dep?["airport"], "en"),
                ["airlineOperator"] = new JsonObject { ["iata"] = Str(f.T["airline"]), ["icao"] = airlineIcao, ["name"] = Str(f.Airline?["Name"]) },
                ["departureTime"] = f.Arrival ? null : time,
                ["arrivalTime"] = f.Arrival ? time : null,
                ["locationAndStatus"] = new JsonObject
                {
                    ["terminal"] = f.Terminal,
                    ["gate"] = Str(f.T["gate"]),
                    ["gateAction"] = gateAction,
                    ["gateActionSwedish"] = gateAction == "OPEN" ? "Gate öppen" : gateAction == "CLOSED" ? "Gate stängd" : "",
                    ["gateActionEnglish"] = gateAction == "OPEN" ? "Gate open" : gateAction == "CLOSED" ? "Gate closed" : "",
                    ["gateOpenUtc"] = f.Arrival ? null : Utc(eff.AddMinutes(-40)),
                    ["gateCloseUtc"] = f.Arrival ? null : Utc(eff.AddMinutes(-10)),
                    ["flightLegStatus"] = code,
                    ["flightLegStatusSwedish"] = StatusTexts[code].sv,
                    ["flightLegStatusEnglish"] = StatusTexts[code].en
                },
                ["checkIn"] = f.Arrival ? null : new JsonObject
                {
                    ["checkInStatus"] = checkIn, ["checkInStatusSwedish"] = checkInSv, ["checkInStatusEnglish"] = checkInEn,
                    ["checkInDeskFrom"] = Int(desks?[0]), ["checkInDeskTo"] = Int(desks?[1])
                },
                ["baggage"] = new JsonObject
                {
                    ["estimatedFirstBagUtc"] = f.Arrival && !f.Cancelled ? Utc(eff.AddMinutes(12)) : null,
                    ["baggageClaimUnit"] = f.Arrival ? belt : null,
                    ["firstBagUtc"] = landed && (past || now >= eff.AddMinutes(12)) ? Utc(eff.AddMinutes(12)) : null,
                    ["lastBagUtc"] = landed && (past || now >= eff.AddMinutes(30)) ? Utc(eff.AddMinutes(30)) : null
                },
                ["codeShareData"] = Array(new[] { f.Id }.Concat((f.T["codeShares"] as JsonArray)?.Select(Str) ?? Enumerable.Empty<string>()).Select(s => (JsonNode)s)),
                ["flightLegIdentifier"] = new JsonObject
                {
                    ["ifplId"] = "AA" + (hash % 100000000).ToString("D8", CultureInfo.InvariantCulture),
                    ["callsign"] = airlineIcao + new string(f.Id.Where(char.IsDigit).ToArray()),
                    ["aircraftRegistration"] = Str(f.T["reg"]),
                    ["ssrCode"] = Convert.ToString(512 + (int)(hash % 3584), 8),
                    ["flightId"] = f.Id,
                    ["flightDepartureDateUtc"] = f.Utc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["departureAirportIata"] = depIata,
                    ["arrivalAirportIata"] = arrIata,
                    ["departureAirportIcao"] = Str(dep?["icao"]),
                    ["arrivalAirportIcao"] = Str(arr?["icao"])
                },
                ["remarksEnglish"] = Array(remarks.Select(r => (JsonNode)new JsonObject { ["text"] = r.en, ["indicator"] = r.indicator })),
                ["remarksSwedish"] = Array(remarks.Select(r => (JsonNode)new JsonObject { ["text"] = r.sv, ["indicator"] = r.indicator })),
                ["viaDestinations"] = Array(((f.T["via"] as JsonArray)?.Select(Str) ?? Enumerable.Empty<string>()).Select(v => (JsonNode)new JsonObject
                {
                    ["airportIATA"] = v,
                    ["airportSwedish"] = T(data.Destination(v)?["city"], "sv"),
                    ["airportEnglish"] = T(data.Destination(v)?["city"], "en")
                })),
                ["diIndicator"] = f.Domestic ? "D" : "I",
                ["epiAirline"] = L(f.Airline, lang),
                ["epiDestinationPage"] = new JsonObject
                {
                    ["Href"] = (lang == "sv" ? "https://www.talsario.se/sv/" : "https://www.talsario.com/en/") + Str(f.Airport["ShortName"]).ToLowerInvariant()
                               + (lang == "sv" ? "/destinationer/" : "/destinations/") + Str(f.Remote?["page"]),
                    ["Text"] = T(f.Remote?["city"], lang),
                    ["Target"] = "_self"
                },
                ["epiTerminal"] = new JsonObject { ["Id"] = f.Terminal, ["Name"] = TerminalName(f, lang), ["ShortName"] = f.Terminal },
                ["epiAirport"] = new JsonObject
                {
                    ["CountryName"] = T(f.Remote?["country"], lang),
                    ["AirportName"] = T(f.Remote?["airport"], lang),
                    ["CityCode"] = Str(f.Remote?["cityCode"])
                }
            };
        }

        static string TerminalName(Gen f, string lang) => ContentEndpoints.TerminalName(f.Airport, f.Terminal, lang);

        static string SearchText(TalsarioData data, Gen f)
        {
            var parts = new List<string> { f.Id, f.RemoteIata, T(f.Remote?["city"], "sv"), T(f.Remote?["city"], "en"), T(f.Remote?["airport"], "sv"), T(f.Remote?["airport"], "en"), Str(f.Airline?["Name"]) };
            parts.AddRange((f.T["codeShares"] as JsonArray)?.Select(Str) ?? Enumerable.Empty<string>());
            foreach (var v in (f.T["via"] as JsonArray)?.Select(Str) ?? Enumerable.Empty<string>())
                parts.AddRange(new[] { v, T(data.Destination(v)?["city"], "sv"), T(data.Destination(v)?["city"], "en") });
            return Fold(string.Join(" | ", parts.Where(p => p != null)));
        }

        static JsonObject Offer(TalsarioData data, JsonObject airport, JsonObject point, string lang, string heading, string body, string usp, string color)
        {
            var sp = ContentEndpoints.SalesPointJson(airport, point, lang);
            return new JsonObject
            {
                ["ContentType"] = "AppPuffBlock",
                ["ContentGuid"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Str(airport["IATA"]) + "/" + Str(point["Id"]) + "/" + heading))).ToString(),
                ["Heading"] = heading,
                ["MainHeading"] = Str(point["Name"]),
                ["MainBody"] = body,
                ["Usp"] = new JsonObject { ["Text"] = usp, ["Style"] = new JsonObject { ["Color"] = color } },
                ["BackgroundColor"] = "#FFFFFF",
                ["Link"] = Str(sp["WebUrl"]),
                ["PrimaryImage"] = new JsonObject { ["Url"] = Str(sp["PhotoImgURL"]), ["AltText"] = Str(point["Name"]), ["Width"] = 750, ["Height"] = 420 }
            };
        }

        // ---- security queues ----

        static IEnumerable<JsonObject> Checkpoints(JsonObject airport, string terminal) =>
            Objects(airport["checkpoints"]).Where(cp => Str(cp["terminal"]) == terminal);

        static bool IsOpen(JsonObject cp, DateTime at)
        {
            var t = at.TimeOfDay;
            return t >= Clock(Str(cp["opens"])) && t < Clock(Str(cp["closes"])).Add(TimeSpan.FromMinutes(Str(cp["closes"]) == "23:59" ? 1 : 0));
        }

        static int QueueMinutes(TalsarioData data, JsonObject cp, DateTime at) =>
            IsOpen(cp, at) ? (int)Math.Round(data.QueueProfile(at) * Num(cp["load"], 1)) : 0;

        static string Interval(int minutes)
        {
            if (minutes < 5) return "0-5 min";
            if (minutes >= 30) return "30+ min";
            int low = minutes / 5 * 5;
            return $"{low}-{low + 5} min";
        }

        static JsonObject QueueInfo(TalsarioData data, JsonObject airport, IEnumerable<JsonObject> checkpoints, DateTime at, string lang)
        {
            var cps = checkpoints.ToList();
            var list = cps.Select(cp =>
            {
                bool open = IsOpen(cp, at);
                int minutes = QueueMinutes(data, cp, at);
                string terminal = Str(cp["terminal"]);
                return (JsonNode)new JsonObject
                {
                    ["Id"] = Int(cp["Id"]),
                    ["LongId"] = Str(cp["LongId"]),
                    ["TerminalId"] = new JsonArray(terminal),
                    ["Name"] = T(cp["LocationName"], lang),
                    ["ShortName"] = Str(cp["ShortName"]),
                    ["TerminalName"] = ContentEndpoints.TerminalName(airport, terminal, lang),
                    ["LocationName"] = T(cp["LocationName"], lang),
                    ["Interval"] = open ? Interval(minutes) : "-",
                    ["CurrentProjectedQueueTime"] = minutes,
                    ["IsFastTrack"] = Bool(cp["IsFastTrack"]),
                    ["IsDisabled"] = !open
                };
            });
            bool allClosed = cps.Count > 0 && cps.All(cp => !IsOpen(cp, at));
            string opens = cps.Count == 0 ? null : cps.Select(cp => Str(cp["opens"])).OrderBy(o => o, StringComparer.Ordinal).First();
            return new JsonObject
            {
                ["QueueTimesDisabled"] = allClosed,
                ["QueueTimesReplacementMessage"] = allClosed
                    ? (lang == "sv" ? $"Säkerhetskontrollen är stängd. Den öppnar {opens}." : $"The security check is closed. It opens at {opens}.")
                    : null,
                ["QueueTimesList"] = Array(list)
            };
        }

        static DateTime RoundDown5(DateTime t) => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute / 5 * 5, 0);
        static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;

        static uint Hash(string s)
        {
            uint h = 2166136261;
            foreach (var c in s) { h ^= c; h *= 16777619; }
            return h;
        }
    }
}
