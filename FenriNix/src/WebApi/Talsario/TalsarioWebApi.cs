/*
 * Builds request paths for configuration, content, map, flight, queue, transport and feedback
 * services, then hands each request to an HTTP client and returns its task. Sixteen methods use
 * the injected IHttpApi with a relative path. LoadAirportMobileSettings, RegisterForNotifications,
 * SubmitUserFeedback and GetCrowdLevels instead create a fresh HttpApi with a fixed base address
 * on every call. Parameters are put into paths as the caller passes them, so dates and codes must
 * already be formatted. Apart from the injected client, the only state touched is the per-language
 * ETag that LoadAirportMobileSettings stores in app settings.
 */
using FenriNix.WebApi.Http;
using FenriNix.WebApi.Models;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace FenriNix.WebApi.Talsario
{
    public class TalsarioWebApi : ITalsarioWebApi
    {
        /// <summary>
        /// This client serves every relative path below; its base address is set by whoever
        /// constructs it.
        /// </summary>
        private readonly IHttpApi _http;

        /// <summary>
        /// There is no null check here, so a null client fails only when a method that uses _http
        /// is called.
        /// </summary>
        public TalsarioWebApi(IHttpApi http)
        {
            _http = http;
        }

        #region NEW API'S

        /// <summary>
        /// The timestamp is written as a plain decimal number in the last path segment, and the
        /// body deserializes straight into a list of ConfigurationData.
        /// </summary>
        public Task<List<ConfigurationData>> LoadConfigurationAsync(string languageCode, long timestamp)
        {
            var url = $"/services/mobile/configuration/settings/{languageCode}/{timestamp}";

            return _http.Get<List<ConfigurationData>>(url);
        }

        /// <summary>
        /// Get the Mobilesettings for all airports <paramref name="languageCode"/>.
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="etag"></param>
        /// <returns></returns>
        public async Task<List<AirportSettings>> LoadAirportMobileSettings(string languageCode, string etag = "")
        {
            const string baseUrl = "https://public-api.example";
            // A new client is created per call, separate from _http, so this request goes to the
            // fixed base address and its ETag is read from this instance afterwards.
            var newEndpoint = new HttpApi(baseUrl);
            var eTag = FenriNix.Services.ServiceLocator.Instance.AppSettings.GetValue("mobile/settings/" + languageCode, "");

            var headers = new Dictionary<string, string>();
            // This header dictionary goes with this request only; no other method in this class
            // passes headers.
            headers.Add("x-apiKey", "YOUR_API_KEY");

            var result = await newEndpoint.Get<List<AirportSettings>>($"/api/1/mobile/settings/{languageCode}", headers);
            // After the request the client exposes the response ETag. A non-blank value replaces
            // the one stored under the per-language key, for example "mobile/settings/en" for
            // languageCode "en". A blank or null value leaves the earlier stored value in place.
            // The result is returned either way.
            if (!string.IsNullOrWhiteSpace(newEndpoint.ETag))
            {
                Services.ServiceLocator.Instance.AppSettings.SetValue("mobile/settings/" + languageCode, newEndpoint.ETag);
            }

            return result;
        }

        public async Task<string> LoadEncryptedAppConfiguration(string languageCode, string datetime, string os, string osVersion, string appVersion)
        {
            // Values are joined with '/' exactly as given, so a value that contains '/' adds extra
            // path segments.
            var url = "/services/mobile/configuration/startupconfigurationreadable/" + languageCode + "/" + datetime + "/" + os + "/" + osVersion + "/" + appVersion;
            var result = await _http.Get(url);
            // A null result or any status other than 200 maps to string.Empty, not null.
            if (result == null || result.StatusCode != 200)
                return string.Empty;

            // Leading and trailing double quotes and spaces are stripped, so a JSON string body
            // such as "abc" becomes abc. A 200 response with null RawData returns null.
            return result.RawData?.Trim(new char[] { '"', ' ' });
        }

        public Task<TerminalMapCollection> LoadTerminalMapsAsync(string languageCode, string icao, long timestamp)
        {
            // The path is formed from language, ICAO code and timestamp, for example "en", "X" and
            // 0 give /v2/MobileService.svc/en/terminalmaps/X/lastupdated/0.
            var url = $"/v2/MobileService.svc/{languageCode}/terminalmaps/{icao}/lastupdated/{timestamp}";
            return _http.Get<TerminalMapCollection>(url);
        }

        public Task<ParkingMapData> LoadParkingMap(string languageCode, string icao, long timestamp)
        {
            // Same pattern as the terminal maps path, with the parkingmapitem segment instead.
            var url = $"/v2/MobileService.svc/{languageCode}/parkingmapitem/{icao}/lastupdated/{timestamp}";
            return _http.Get<ParkingMapData>(url);
        }

        public Task<StartScreenCardItems> LoadStartScreen(string languageCode, string iata)
        {
            // Here the IATA code comes before the language, unlike most other paths in this class.
            string url = $"/services/mobile/content/startscreen/{iata}/{languageCode}";
            return _http.Get<StartScreenCardItems>(url);
        }

        public Task<StartScreenCardItems> LoadStartScreenForFlight(string languageCode, string iata, string flightId, string dateTime)
        {
            // The segment order is language, IATA, dateTime, then flightId; dateTime is sent as
            // the caller formatted it.
            string url = $"/services/mobile/content/flightoffers/departures/{languageCode}/{iata}/{dateTime}/{flightId}";
            return _http.Get<StartScreenCardItems>(url);
        }

        #endregion NEW API'S

        public Task<TalsarioApiFlightResult> LoadFlights(string languageCode, string iata, string formattedApiSearchDate, bool isArriving, string flightToFind, string utcDateTimeString)
        {
            // isArriving selects the board: true gives "arrivals" and false gives "departures".
            string arriveOrDepart = isArriving ? "arrivals" : "departures";

            string url = $"/services/publicflightsboard/v2/{arriveOrDepart}/{languageCode}/{iata}/{formattedApiSearchDate}";

            // With a flight to find, its id and a scheduledUTC query are appended: flightToFind
            // "SK1" and utcDateTimeString "T" add "/SK1?scheduledUTC=T". A null, empty or
            // whitespace flightToFind keeps the whole-board path, and utcDateTimeString is then
            // not used.
            if (!string.IsNullOrWhiteSpace(flightToFind))
                url += $"/{flightToFind}?scheduledUTC={utcDateTimeString}";

            return _http.Get<TalsarioApiFlightResult>(url);
        }

        public Task<List<SalesPoint>> LoadSalesPoints(string languageCode, string icao, string salespointstype)
        {
            // The sales point type comes before the ICAO code in the path.
            string url = $"/v2/MobileService.svc/{languageCode}/salespoint/{salespointstype}/{icao}";
            return _http.Get<List<SalesPoint>>(url);
        }

        public Task<TransportationData> LoadTransportation(string languageCode, string iata, string transporterId, bool isAtAirport, string fromStationId, string toStationId, double longitude, double latitude)
        {
            // A null or blank station id is sent as the literal segment "null", so the path never
            // gets an empty "//" segment and keeps its fixed segment count.
            string fromId = string.IsNullOrWhiteSpace(fromStationId) ? "null" : fromStationId;
            string toId = string.IsNullOrWhiteSpace(toStationId) ? "null" : toStationId;

            // transporterId must not be null, because ToLowerInvariant is called on it. The bool
            // becomes "true" or "false". Coordinates use invariant culture, so 17.5 gives "17.5"
            // on any device culture. Very small or large doubles can still come out in exponent
            // form such as "1E-05".
            string url =
                $"services/mobile/airport/gettransportation/{languageCode}/{transporterId.ToLowerInvariant()}/" +
                $"{iata}/{isAtAirport.ToString(CultureInfo.InvariantCulture).ToLowerInvariant()}/{fromId}/" +
                $"{toId}/{longitude.ToString(CultureInfo.InvariantCulture).Replace(',', '.')}/" +
                $"{latitude.ToString(CultureInfo.InvariantCulture).Replace(',', '.')}";

            return _http.Get<TransportationData>(url);
        }

        public async Task<bool> RegisterForNotifications(string language, List<string> flightTags)
        {
            const string baseUrl = "https://flight-subscriptions.example";
            var http = new HttpApi(baseUrl);
            // flightTags must not be null, because string.Join throws on null; an empty list gives
            // an empty string. The tags become one comma-separated value.
            string tags = string.Join(",", flightTags);

            // That value is wrapped in double quotes, so the tags A and B give the body "A,B"
            // including the quotes.
            var result = await http.Post<string>("/api/Subscription/AddSubscriptions", $"\"{tags}\"");

            // False comes back only for a null result or a status below 200; every status from 200
            // upward returns true.
            if (result == null || result.StatusCode < 200)
                return false;

            return true;
        }

        public Task<ImportantInfoItemModel[]> LoadImportantInfo(string language, string icao)
        {
            // The reseapp segment is fixed for every call, and the ICAO code comes before the
            // language.
            string url = $"/services/publicimportantannouncements/getimportantannouncements/reseapp/{icao}/{language}";
            return _http.Get<ImportantInfoItemModel[]>(url);
        }

        public Task<QueueInformation> GetQueuesForFlight(string language, string airportIata, string flightId, string date)
        {
            // Both trailing true segments are fixed, so every flight queue request sends the same
            // flag values.
            string url = $"/services/queuetimes/V2/flightnumber/{language}/{airportIata}/{flightId}/{date}/true/true";
            return _http.Get<QueueInformation>(url);
        }

        public Task<QueueInformation> GetQueuesForAirport(string language, string iata)
        {
            // The airport queue path ends in a single fixed true segment.
            string url = $"/services/queuetimes/V2/airport/{language}/{iata}/true";
            return _http.Get<QueueInformation>(url);
        }

        public Task<InfoScreenData> GetInfoScreenData(string language, string iata, string contentId)
        {
            // The content id sits between the IATA code and the language.
            string url = $"/services/mobile/content/infoscreen/{iata}/{contentId}/{language}";
            return _http.Get<InfoScreenData>(url);
        }

        public Task<JsonResult<UserFeedbackResultModel>> SubmitUserFeedback(UserFeedbackModel feedback)
        {
            const string baseUrl = "https://public-api.example";
            // A fresh client with the fixed base address is created per call. Its result comes
            // back wrapped in JsonResult rather than as the bare model.
            var newEndpoint = new HttpApi(baseUrl);

            return newEndpoint.Post<UserFeedbackResultModel, UserFeedbackModel>("/api/1/userfeedback", feedback, false);
        }

        /// <summary>
        /// Return a list of crowdlevels for date <paramref name="formattedDateTime"/>.
        /// </summary>
        /// <param name="iata"></param>
        /// <param name="formattedDateTime"></param>
        /// <returns></returns>
        public Task<List<CrowdLevelModel>> GetCrowdLevels(string iata, string formattedDateTime)
        {
            const string baseUrl = "https://public-api.example";
            // A fresh client is created on each call. Unlike LoadAirportMobileSettings, it passes
            // no headers and stores no ETag.
            var newEndpoint = new HttpApi(baseUrl);

            return newEndpoint.Get<List<CrowdLevelModel>>($"/api/1/crowdlevels/{iata}/{formattedDateTime}");
        }

        public Task<DestinationInfo> GetDestinationInfo(string departureAirportIata, string destinationAirportIata, string language)
        {
            // The language comes first, then the departure and destination IATA codes.
            string url = $"/services/mobile/destination/getdestinationinfo/{language}/{departureAirportIata}/{destinationAirportIata}";
            return _http.Get<DestinationInfo>(url);
        }

        /// <summary>
        /// Get slot advice <paramref name="iata"/> <paramref name="date"/> <paramref name="flightId"/> <paramref name="language"/>.
        /// </summary>
        /// <param name="iata"></param>
        /// <param name="date"></param>
        /// <param name="flightId"></param>
        /// <param name="language"></param>
        public Task<SlotAdvice> GetSlotAdvice(string iata, string date, string flightId, string language)
        {
            // The segment order is iata, language, date, flightId, which differs from the
            // parameter order.
            string url = $"/services/slotadvice/{iata}/{language}/{date}/{flightId}";
            return _http.Get<SlotAdvice>(url);
        }

        /// <summary>
        /// Get flights for <paramref name="query"/>
        /// </summary>
        /// <param name="iata"></param>
        /// <param name="date"></param>
        /// <param name="arrival"></param>
        /// <param name="language"></param>
        /// <param name="query"></param>
        public Task<List<SlotAdviceFlight>> GetFlightsBySearchInput(string iata, string date, bool arrival, string language, string query)
        {
            // The bool is interpolated with its default text, "True" or "False", capitalized
            // unlike LoadTransportation's lowercase value. The query is the first variable segment
            // and is inserted as typed, before date, language and IATA.
            string url = $"/services/publicflightsboard/v2/searchflyto/{query}/{date}/{language}/{iata}/{arrival}";
            return _http.Get<List<SlotAdviceFlight>>(url);
        }
    }
}
