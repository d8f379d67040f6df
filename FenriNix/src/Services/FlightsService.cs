/*
 * Keeps an in-memory cache of arrival and departure lists, each tagged with the search date it
 * holds and the time it was last fetched, and loads single flights straight from the API.
 * LoadDepartures and LoadArrivals both go through LoadFlights, which serves the cached list only
 * if it was fetched under a minute ago for the same date; otherwise it refetches and replaces it.
 * GetFlight and TryGetFlightFromCache read only what the last load stored. An "AirportChanged"
 * message backdates both fetch times so the next list load always goes to the API.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenriNix.Shims;
using FenriNix.ViewModels.Flights;
using System.Linq;
using FenriNix.WebApi;

namespace FenriNix.Services
{
    public class FlightsService : IFlightsService
    {
        private readonly ITalsarioApi _api;
        private readonly IMessagingCenterShim _msgCenter;

        /// <summary>
        /// One list per type; LoadFlights clears it and refills it in place, so it always holds
        /// only the most recent fetch.
        /// </summary>
        private readonly Dictionary<FlightsType, List<FlightItemViewModel>> _flights;
        /// <summary>
        /// Starts at yesterday's date so TryGetFlightFromCache finds nothing for today until a real
        /// load has run.
        /// </summary>
        private readonly Dictionary<FlightsType, DateTime> _flightsDate;
        /// <summary>
        /// DateTime.MinValue means the list has never been fetched, and UseCachedData then refuses
        /// the cache.
        /// </summary>
        private readonly Dictionary<FlightsType, DateTime> _lastUpdated; // keep track of last load of each list

        public FlightsService(
            ITalsarioApi api,
            IMessagingCenterShim msgCenter)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));

            // setup cache
            _flights = new Dictionary<FlightsType, List<FlightItemViewModel>>();
            _flights[FlightsType.Arrival] = new List<FlightItemViewModel>();
            _flights[FlightsType.Departure] = new List<FlightItemViewModel>();
            _flightsDate = new Dictionary<FlightsType, DateTime>();
            _flightsDate[FlightsType.Arrival] = DateTime.Now.Date.AddDays(-1);
            _flightsDate[FlightsType.Departure] = DateTime.Now.Date.AddDays(-1);

            _lastUpdated = new Dictionary<FlightsType, DateTime>();
            _lastUpdated[FlightsType.Departure] = DateTime.MinValue;
            _lastUpdated[FlightsType.Arrival] = DateTime.MinValue;

            // OnAirportChanged runs on every "AirportChanged" message for the lifetime of this
            // service.
            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);
        }

        public Dictionary<FlightsType, DateTime> LastUpdated => _lastUpdated;

        public FlightItemViewModel GetFlight(FlightsType type, string flightId, DateTime utcDateTime)
        {
            // Matches the scheduled UTC time exactly, not just its date, so the caller must pass
            // the same instant the API returned.
            return _flights[type]?.Where(x => x.FlightId == flightId && x.ScheduledUTCDateTime == utcDateTime).FirstOrDefault();
        }

        public FlightItemViewModel TryGetFlightFromCache(FlightsType type, string flightId, DateTime date)
        {
            // A cache filled for another date cannot contain the flight, so null is returned
            // without scanning the list.
            if (_flightsDate[type] != date.Date)
                return null;
            return GetFlight(type, flightId, date);
        }

        public Task<FlightItemViewModel[]> LoadDepartures(DateTime searchDate, bool useCache)
        {
            return LoadFlights(FlightsType.Departure, searchDate, useCache);
        }
        public Task<FlightItemViewModel[]> LoadArrivals(DateTime searchDate, bool useCache)
        {
            return LoadFlights(FlightsType.Arrival, searchDate, useCache);
        }

        /// <summary>
        /// Fetches departures filtered by flightId and optionally another airport. When several
        /// legs come back, the one whose scheduled UTC departure equals searchDate exactly is
        /// chosen, and any exception while building its view model yields null; a single result is
        /// used as is.
        /// </summary>
        public async Task<FlightItemViewModel> LoadDepartureFlight(DateTime searchDate, string flightId, string airportOverride = null)
        {
            var data = await _api.LoadFlights(searchDate, false, flightId, airportOverride);
            if (data?.flights == null || data.flights.Length < 1)
            {
                return null;
            }

            if (data.flights.Length > 1)
            {
                try
                {
                    var f = data.flights.Where(x => x.departureTime.scheduledUtc == searchDate).FirstOrDefault();
                    return new FlightItemViewModel(f);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            var first = data.flights[0];
            return new FlightItemViewModel(first);
        }

        /// <summary>
        /// Mirror of LoadDepartureFlight that asks for arrivals and matches on the scheduled UTC
        /// arrival time.
        /// </summary>
        public async Task<FlightItemViewModel> LoadArrivingFlight(DateTime searchDate, string flightId, string airportOverride = null)
        {

            var data = await _api.LoadFlights(searchDate, true, flightId, airportOverride);
            if (data?.flights == null || data.flights.Length < 1)
            {
                return null;
            }

            if (data.flights.Length > 1)
            {
                try
                {
                    var f = data.flights.Where(x => x.arrivalTime.scheduledUtc == searchDate)
                        .FirstOrDefault();
                    return new FlightItemViewModel(f);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            var first = data.flights[0];
            return new FlightItemViewModel(first);
        }
        private async Task<FlightItemViewModel[]> LoadFlights(FlightsType type, DateTime searchDate, bool useCache)
        {
            // check if cached data is still valid
            bool localCacheAvailable = UseCachedData(type);
            // All three must hold: the caller allows caching, the list was fetched under 60
            // seconds ago, and it covers the requested date. For example, a list for today fetched
            // 30 seconds ago is reused, but a request for tomorrow refetches.
            if (useCache && localCacheAvailable && _flightsDate[type] == searchDate.Date)
            {
                var cache = _flights[type];
                return cache.ToArray();
            }

            // load data
            var data = await _api.LoadFlights(searchDate, type == FlightsType.Arrival, null, null);
            // Only a response that carries a flights array counts as a fetch; a null response
            // leaves the fetch time unchanged.
            if (data?.flights != null)
            {
                // update last updated
                _lastUpdated[type] = DateTime.Now;
            }

            // clear and insert data into cache
            _flights[type].Clear();
            // The list was already cleared, so a response without flights leaves the cache empty
            // for this date.
            if (data != null && data.flights != null)
            {
                _flights[type].AddRange(data.flights.Select(x => new FlightItemViewModel(x)));
            }

            // update flights date (in case of older dates)
            _flightsDate[type] = searchDate.Date;

            return _flights[type].ToArray();
        }

        private bool UseCachedData(FlightsType flightsType)
        {
            var lastUpdated = _lastUpdated[flightsType];
            if (lastUpdated == DateTime.MinValue)
            {
                return false;
            }

            var now = DateTime.Now;
            // Fetched at 10:00:00 and checked at 10:00:45 gives 45 seconds, so the cache is used;
            // at 10:01:05 it is 65, so it is not.
            return (now - _lastUpdated[flightsType]).TotalSeconds < 60;
        }

        public void OnAirportChanged()
        {
            // reset last updated for all flights types
            var now = DateTime.Now;
            // Five minutes is past the 60-second window, so the next load refetches, while
            // LastUpdated still shows a real time instead of DateTime.MinValue.
            _lastUpdated[FlightsType.Departure] = now.AddMinutes(-5);
            _lastUpdated[FlightsType.Arrival] = now.AddMinutes(-5);
        }
    }
}
