/*
 * Lower-level web API in which each call carries its language code and airport identifier
 * explicitly, IATA or ICAO depending on the endpoint, and dates travel as preformatted strings.
 * Several loads accept a timestamp or ETag that defaults to 0 or empty, and the configuration
 * endpoint returns an encrypted string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenriNix.WebApi.Http;
using FenriNix.WebApi.Models;

namespace FenriNix.WebApi.Talsario
{
    public interface ITalsarioWebApi
    {
        Task<List<ConfigurationData>> LoadConfigurationAsync(string languageCode, long timestamp = 0);
        Task<List<AirportSettings>> LoadAirportMobileSettings(string languageCode, string etag = "");
        /// <summary>
        /// Sends the date, OS, OS version and app version with the request and returns the
        /// configuration as an encrypted string.
        /// </summary>
        Task<string> LoadEncryptedAppConfiguration(string languageCode, string datetime, string os, string osVersion, string appVersion);
        /// <summary>
        /// Maps, parking, sales points and important info are keyed by ICAO, while the start
        /// screen, flights, queues, info screens and crowd levels use IATA.
        /// </summary>
        Task<TerminalMapCollection> LoadTerminalMapsAsync(string languageCode, string icao, long timestamp = 0);
        Task<ParkingMapData> LoadParkingMap(string languageCode, string icao, long timestamp = 0);
        Task<StartScreenCardItems> LoadStartScreen(string languageCode, string iata);
        Task<StartScreenCardItems> LoadStartScreenForFlight(string languageCode, string iata, string flightId, string dateTime);
        /// <summary>
        /// The search date is passed preformatted; flightToFind and utcDateTimeString are optional
        /// and default to null.
        /// </summary>
        Task<TalsarioApiFlightResult> LoadFlights(
            string languageCode,
            string iata,
            string formattedApiSearchDate,
            bool isArriving,
            string flightToFind = null,
            string utcDateTimeString = null);
        Task<List<SalesPoint>> LoadSalesPoints(string languageCode, string icao, string salespointstype);
        Task<bool> RegisterForNotifications(string language, List<string> flightTags);
        Task<ImportantInfoItemModel[]> LoadImportantInfo(string language, string icao);
        Task<QueueInformation> GetQueuesForFlight(string language, string airportIata, string flightId, string date);
        Task<QueueInformation> GetQueuesForAirport(string language, string iata);
        Task<InfoScreenData> GetInfoScreenData(string language, string iata, string contentId);
        /// <summary>
        /// Unlike the other methods, it takes no language and returns the JsonResult wrapper rather
        /// than the bare model.
        /// </summary>
        Task<JsonResult<UserFeedbackResultModel>> SubmitUserFeedback(UserFeedbackModel feedback);
        /// <summary>
        /// Takes no language, only the airport and a preformatted date-time.
        /// </summary>
        Task<List<CrowdLevelModel>> GetCrowdLevels(string iata, string formattedDateTime);
    }
}
