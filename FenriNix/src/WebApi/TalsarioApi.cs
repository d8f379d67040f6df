/*
 * Wraps TalsarioWebApi calls and adds the current language to most of them, plus the current
 * airport's IATA or ICAO code taken from ViewModelLocator. The configuration, terminal map and
 * parking map loads send a timestamp stored in AppSettings and save the update time that comes
 * back with the data. The app configuration load sends a stored last-modified string, or a
 * DateTime.MinValue string on the first run after an app version change. The host is chosen once
 * from the startup language; SetLanguage changes only the language sent with later calls.
 */
using Newtonsoft.Json;
using FenriNix.Extensions;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Flights;
using FenriNix.WebApi.Http;
using FenriNix.WebApi.Models;
using FenriNix.WebApi.Talsario;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenriNix.WebApi
{
    public class TalsarioApi : ITalsarioApi
    {
        readonly IServiceLocator _serviceLocator;

        readonly HttpApi _http;
        readonly TalsarioWebApi _webApi;

        /// <summary>
        /// Starts as Strings.Language and is replaced by SetLanguage. It is part of every timestamp
        /// key, so each language keeps its own timestamps.
        /// </summary>
        string _language;

        public TalsarioApi(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;

            _language = Strings.Language;

            // "sv" selects the .se host and any other language selects the .com host. A later
            // SetLanguage does not switch hosts.
            _http = new HttpApi(_language == "sv" ? "https://www.talsario.se" : "https://www.talsario.com");

            _webApi = new TalsarioWebApi(_http);
        }

        public void SetLanguage(string language)
        {
            _language = language;
        }

        /// <summary>
        /// Load setup data app-settings as a dictionary of asset name with corresponding file contents
        /// </summary>
        /// <returns></returns>
        public async Task<List<ConfigurationData>> LoadConfiguration(bool forceReload)
        {
            // The key differs per language, for example "configuration_sv" versus
            // "configuration_en".
            string timestampKey = string.Format(CultureInfo.InvariantCulture, "configuration_{0}", _language);

            // Returns 0 when nothing has been stored yet.
            long timestamp = GetTimestamp(timestampKey);

            // force we force a reload with an old timestamp we will actually get the data
            if (forceReload) timestamp = 0;

            // A null result leaves the stored timestamp untouched. A non-empty list stores its
            // newest UpdateTime. An empty list stores 0, so the next call sends 0 again.
            var data = await _webApi.LoadConfigurationAsync(_language, timestamp);

            // got the data, update timestamp
            if (data != null)
                SetTimestamp(timestampKey, data.OrderByDescending(x => x.UpdateTime).FirstOrDefault()?.UpdateTime ?? 0);

            return data;
        }

        /// <summary>
        /// Load configuration data which includes mobile settings on airports to find features in other services.
        /// </summary>
        /// <returns></returns>
        public async Task<List<AirportSettings>> LoadAirportMobileSettings()
        {
            // Passes null as the second argument, so unlike the other loads no timestamp is sent
            // or stored.
            return await _webApi.LoadAirportMobileSettings(_language, null);
        }

        /// <summary>
        /// Loads app configuration from API.
        /// </summary>
        /// <returns></returns>
        public async Task<ConfigurationResponse> LoadAppConfiguration()
        {
            // Either the stored last-modified string for this language or a MinValue string; see
            // GetDateForConfiguration.
            var datetime = GetAppConfigurationDateTime(_language);
            // The platform, OS version and app version are sent as strings alongside the date.
            var os = DeviceInfo.Platform.ToString();
            var osVersion = DeviceInfo.Version.ToString();
            var appVersion = VersionTracking.CurrentVersion;

            var data = await _webApi.LoadEncryptedAppConfiguration(_language, datetime, os, osVersion, appVersion);
            // The API returns a raw string, which is parsed here with Json.NET into
            // ConfigurationResponse.
            return JsonConvert.DeserializeObject<ConfigurationResponse>(data);
        }

        /// <summary>
        /// Load terminal map of an airport
        /// </summary>
        /// <returns></returns>
        public async Task<TerminalMapCollection> LoadTerminalMaps()
        {
            // The key combines language and airport ICAO, so switching airports uses a separate
            // timestamp.
            string timestampKey = string.Format(CultureInfo.InvariantCulture, "terminal_map_timestamp_{0}_{1}", _language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO);

            long timestamp = GetTimestamp(timestampKey);

            var data = await _webApi.LoadTerminalMapsAsync(_language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO, timestamp);

            // There is no forceReload option here; the response's UpdateTime is stored as-is
            // whenever data is returned.
            if(data != null)
                SetTimestamp(timestampKey, data.UpdateTime);

            return data;
        }

        /// <summary>
        /// Loads parking map data
        /// </summary>
        /// <returns></returns>
        public async Task<ParkingMapData> LoadParkingMap()
        {
            // Same per-language, per-airport timestamp scheme as LoadTerminalMaps, with its own
            // key prefix.
            string timestampKey = string.Format(CultureInfo.InvariantCulture, "parking_map_timestamp_{0}_{1}", _language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO);

            long timestamp = GetTimestamp(timestampKey);

            var data = await _webApi.LoadParkingMap(_language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO, timestamp);

            if (data != null)
                SetTimestamp(timestampKey, data.UpdateTime);

            return data;
        }

        /// <summary>
        /// Load start screen items
        /// </summary>
        /// <returns></returns>
        public async Task<StartScreenCardItems> LoadStartScreen()
        {
            var data = await _webApi.LoadStartScreen(_language, ViewModelLocator.Instance.CurrentAirportViewModel.IATA);
            // A null response becomes an empty StartScreenCardItems, so this method does not
            // return null for a missing result.
            if (data == null) return new StartScreenCardItems();
            return data;
        }

        /// <summary>
        /// Loads start screen cards for given flight
        /// </summary>
        /// <param name="flightId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public Task<StartScreenCardItems> LoadStartScreenForFlight(string flightId, DateTime date)
        {
            // The task is returned without awaiting it. The date goes through
            // ToFlightAPISearchDate.
            return _webApi.LoadStartScreenForFlight(_language, ViewModelLocator.Instance.CurrentAirportViewModel.IATA, flightId, date.ToFlightAPISearchDate());
        }

        /// <summary>
        /// Load flights for given date and airport data.
        /// </summary>
        /// <param name="searchDate"></param>
        /// <param name="isArriving"></param>
        /// <param name="flightToFind"></param>
        /// <param name="airportOverride"></param>
        /// <returns></returns>
        public async Task<TalsarioApiFlightResult> LoadFlights(DateTime searchDate, bool isArriving, string flightToFind, string airportOverride)
        {
            Airport apOverride = null;

            // The override is matched against both the IATA and ICAO codes of the configured
            // airports. If none matches, apOverride stays null and the current airport is used.
            if (!string.IsNullOrWhiteSpace(airportOverride))
            {
                apOverride = _serviceLocator.ConfigurationService.ConfigurationData.AirportsContainer.Airports.FirstOrDefault(x=>x.IATA == airportOverride || x.ICAO == airportOverride);
            }


            // A plain date search formats searchDate directly. When a specific flight is sought,
            // the date is first passed through ToSwedishDateTime, and a UTC timestamp is added
            // where K writes "Z". Otherwise the UTC string is empty.
            string dateString = string.IsNullOrWhiteSpace(flightToFind) ? searchDate.ToFlightAPISearchDate() : searchDate.ToSwedishDateTime().ToFlightAPISearchDate();
            string utcDateTimeString = string.IsNullOrWhiteSpace(flightToFind) ? "" : searchDate.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture);

            string airportIata = apOverride != null ? apOverride.IATA : ViewModelLocator.Instance.CurrentAirportViewModel.IATA;

            return await _webApi.LoadFlights(_language, airportIata, dateString, isArriving, flightToFind, utcDateTimeString);
        }

        /// <summary>
        /// Loads sales points of given type for current airport.
        /// </summary>
        /// <param name="salespointstype"></param>
        /// <returns></returns>
        public async Task<List<SalesPoint>> LoadSalesPoints(string salespointstype)
        {
            // Sales points are keyed by the airport's ICAO code, while start screen and
            // transportation calls use IATA.
            return await _webApi.LoadSalesPoints(_language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO, salespointstype);
        }

        /// <summary>
        /// Loads transportation options for given arguments.
        /// </summary>
        /// <param name="transporterId"></param>
        /// <param name="isAtAirport"></param>
        /// <param name="fromStationId"></param>
        /// <param name="toStationId"></param>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        public async Task<TransportationData> LoadTransportation(string transporterId, bool isAtAirport, string fromStationId, string toStationId, double longitude, double latitude)
        {
            return await _webApi.LoadTransportation(_language, ViewModelLocator.Instance.CurrentAirportViewModel.IATA, transporterId, isAtAirport, fromStationId, toStationId, longitude, latitude);
        }

        /// <summary>
        /// Registers for notifications for given tags that represents flight ids.
        /// </summary>
        /// <param name="flightTags"></param>
        /// <returns></returns>
        public async Task<bool> RegisterForNotifications(List<string> flightTags)
        {
            // The tags are passed through unchanged; the returned bool is whatever the web API
            // reports.
            return await _webApi.RegisterForNotifications(_language, flightTags);
        }

        public async Task<ImportantInfoItemModel[]> LoadImportantInfo()
        {
            return await _webApi.LoadImportantInfo(_language, ViewModelLocator.Instance.CurrentAirportViewModel.ICAO);
        }

        public async Task<QueueInformation> GetQueuesForFlight(FlightItemViewModel flight)
        {
            // A null or arriving flight gets an empty QueueInformation and no request is made, so
            // only departures are queried.
            if (flight == null || flight.IsArriving)
                return new QueueInformation();
            // The scheduled time is sent as a 14-digit invariant-culture string, year down to
            // seconds.
            return await _webApi.GetQueuesForFlight(_language, flight.AirportIata, flight.FlightId, flight.ScheduledDateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        public async Task<QueueInformation> GetQueuesForAirport(string airportIata)
        {
            return await _webApi.GetQueuesForAirport(_language, airportIata);
        }

        /// <summary>
        /// Uses the caller's language argument rather than _language. GetDestinationInfo,
        /// GetSlotAdvice and the slot-advice search do the same.
        /// </summary>
        public async Task<InfoScreenData> GetInfoScreenData(string language, string airportIata, string contentId)
        {
            return await _webApi.GetInfoScreenData(language, airportIata, contentId);
        }

        public async Task<UserFeedbackResultModel> SubmitUserFeedback(UserFeedbackModel feedback)
        {
            var result = await _webApi.SubmitUserFeedback(feedback);
            // Unwraps the response; a null response yields null.
            return result?.Result;
        }

        public async Task<List<CrowdLevelModel>> GetCrowdLevels(string airportIata, DateTime dateTime)
        {
            // In this format string T and Z are literal characters. dateTime is formatted as
            // given, with no conversion here.
            return await _webApi.GetCrowdLevels(airportIata, dateTime.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture));
        }

        public async Task<DestinationInfo> GetDestinationInfo(string departureAirportIata, string destinationAirportIata, string language)
        {
            return await _webApi.GetDestinationInfo(departureAirportIata, destinationAirportIata, language);
        }

        public async Task<SlotAdvice> GetSlotAdvice(string iata, string date, string flightId, string language)
        {
            return await _webApi.GetSlotAdvice(iata, date, flightId, language);
        }

        public async Task<List<SlotAdviceFlight>> GetSlotAdviceFlightsBySearchInput(string iata, string date, string language, string query)
        {
            // The third argument is always false for this search.
            return await _webApi.GetFlightsBySearchInput(iata, date, false, language, query);
        }


        #region Private

        /// <summary>
        /// Missing keys read as 0L, which LoadConfiguration also uses to force a reload.
        /// </summary>
        long GetTimestamp(string key)
        {
            return _serviceLocator.AppSettings.GetValue(key, 0L);
        }

        void SetTimestamp(string key, long value)
        {
            _serviceLocator.AppSettings.SetValue(key, value);
        }

        string GetAppConfigurationDateTime(string languageCode)
        {
            var datetime = GetDateForConfiguration(languageCode);
            // With no stored value, DateTime.MinValue formatted this way gives "00010101000000".
            return string.IsNullOrWhiteSpace(datetime)
                ? DateTime.MinValue.ToString("yyyyMMddHHmmss", new CultureInfo("en-GB"))
                : datetime;
        }

        string GetDateForConfiguration(string languageCode)
        {
            var currentVersion = VersionTracking.CurrentVersion;
            // Returns an empty string if no version has ever been recorded, which counts as a
            // version change.
            var previousVersion = _serviceLocator.AppSettings.GetValue("RunOnceVersionNo", "");

            // When the version is unchanged, the stored "app_configuration_{language}" string is
            // returned, or empty if none exists.
            if (currentVersion == previousVersion)
            {
                var lastModifiedKey = string.Format(CultureInfo.InvariantCulture, "app_configuration_{0}", languageCode);
                return _serviceLocator.AppSettings.GetValue(lastModifiedKey, string.Empty);
            }
            else
            {
                // Recording the version here means only the first call after an upgrade or first
                // install returns empty. Later calls in the same version read the stored date.
                _serviceLocator.AppSettings.SetValue("RunOnceVersionNo", currentVersion);
            }

            return string.Empty;
        }

        #endregion
    }
}
