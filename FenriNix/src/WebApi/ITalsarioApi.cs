/*
 * App-level API covering configuration, maps, the start screen, flights, sales points, transport,
 * notifications, important info, queues, info screens, feedback, crowd levels, destination info
 * and slot advice. Unlike ITalsarioWebApi, most methods take no language or airport argument;
 * SetLanguage sets the language separately, and dates arrive as DateTime values instead of
 * preformatted strings.
 */
using System.Threading.Tasks; //Task
using System.Collections.Generic;  //List<T>
using FenriNix.WebApi.Models;
using FenriNix.ViewModels.Flights;

namespace FenriNix.WebApi
{
    public interface ITalsarioApi
    {
		void SetLanguage(string language);
		Task<List<ConfigurationData>> LoadConfiguration(bool forceReload = false);
		Task<List<AirportSettings>> LoadAirportMobileSettings(); 
		Task<ConfigurationResponse> LoadAppConfiguration();

		Task<TerminalMapCollection> LoadTerminalMaps();
		Task<ParkingMapData> LoadParkingMap();
		Task<StartScreenCardItems> LoadStartScreen();
		Task<StartScreenCardItems> LoadStartScreenForFlight(string flightId, System.DateTime date);
        /// <summary>
        /// isArriving selects arrivals rather than departures; flightToFind and airportOverride are
        /// optional and default to null.
        /// </summary>
        Task<TalsarioApiFlightResult> LoadFlights(
			System.DateTime searchDate, 
			bool isArriving, 
			string flightToFind = null, 
            string airportOverride = null);
		Task<List<SalesPoint>> LoadSalesPoints(string salespointstype);
        Task<TransportationData> LoadTransportation(
            string transporterId, bool isAtAirport, string fromStationId, string toStationId, double longitude, double latitude);
        Task<bool> RegisterForNotifications(List<string> flightTags);
        Task<ImportantInfoItemModel[]> LoadImportantInfo();
        /// <summary>
        /// Takes the flight view model, whereas the web API version takes language, airport, flight
        /// id and date strings.
        /// </summary>
        Task<QueueInformation> GetQueuesForFlight(FlightItemViewModel flight);
        Task<QueueInformation> GetQueuesForAirport(string airportIata);
        /// <summary>
        /// One of the few methods here that still takes the language and airport explicitly.
        /// </summary>
        Task<InfoScreenData> GetInfoScreenData(string language, string airportIata, string contentId);
        Task<UserFeedbackResultModel> SubmitUserFeedback(UserFeedbackModel feedback);
		/// <summary>
		/// Takes a DateTime here; the web API version takes a formatted date-time string.
		/// </summary>
		Task<List<CrowdLevelModel>> GetCrowdLevels(string airportIata, System.DateTime dateTime);
        Task<DestinationInfo> GetDestinationInfo(string departureAirportIata, string destinationAirportIata, string language);
        Task<SlotAdvice> GetSlotAdvice(string iata, string date, string flightId, string language);
        Task<List<SlotAdviceFlight>> GetSlotAdviceFlightsBySearchInput(string iata, string slotAdviceDate, string language, string searchFlightInput);
    }
}
