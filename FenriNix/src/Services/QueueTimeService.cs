/*
 * Loads queue information for an airport from the API and keeps the latest successful result for
 * 60 seconds. The clock comes from the date-time shim, so tests can substitute time. Airport loads
 * share _airportData, _lastLoaded and LoadedAirportIata. Flight loads go straight to the API and
 * touch none of that state.
 */
using System;
using System.Threading.Tasks;
using FenriNix.Shims;
using FenriNix.ViewModels.Flights;
using FenriNix.ViewModels.QueueTime;
using FenriNix.WebApi;

namespace FenriNix.Services
{
    public class QueueTimeService : IQueueTimeService
    {
        #region Private Fields
        private const int CacheTtlSeconds = 60;

        private readonly ITalsarioApi _api;
        private readonly IDateTimeShim _dateTimeShim;
        private QueueInformationViewModel _airportData;
        private DateTime _lastLoaded;
        #endregion

        #region Constructor

        public QueueTimeService(ITalsarioApi api, IDateTimeShim dateTimeShim = null)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            // Falls back to the real clock when no shim is passed.
            _dateTimeShim = dateTimeShim ?? new DateTimeShim();

            // Starts with a view model built over null, so AirportData is never null before the
            // first successful load.
            _airportData = new QueueInformationViewModel(null);
            // Example: if now is 10:00:00, _lastLoaded becomes 09:58:00, which is 120 seconds back
            // and so at least 60.
            _lastLoaded = _dateTimeShim.Now.AddSeconds(-(CacheTtlSeconds * 2)); // Simple initialize so first load will always be loaded.In a new service instance.
        }

        #endregion

        #region IQueueTimeService API

        public QueueInformationViewModel AirportData => _airportData;

        public string LoadedAirportIata { get; private set; }

        public bool IsLoadedAirportIata(string airportIata) => LoadedAirportIata == airportIata;

        public async Task<QueueInformationViewModel> LoadForAirport(string airportIata, bool invalidateCache)
        {
            // The cached result is returned only when the caller doesn't force a reload and fewer
            // than 60 seconds have passed since the last successful load.
            if (!invalidateCache && !IsTimeToInvalidateCache())
                return _airportData;

            LoadedAirportIata = airportIata; //capture iata right away, even before the time we actually have loaded.
            try
            {
                var data = await _api.GetQueuesForAirport(airportIata);
                // A null response leaves both the data and the timestamp unchanged, so the next
                // call tries the API again.
                if (data != null)
                {
                    _lastLoaded = _dateTimeShim.Now;
                    _airportData = new QueueInformationViewModel(data);
                }
            }
            catch (Exception error)
            {
                // Errors are reported rather than thrown, and the caller gets the previously
                // loaded data.
                ServiceLocator.Instance.CrashHandler.ReportError("QueueTimeService::LoadForAirport()", error);
            }

            return _airportData;
        }

        public async Task<QueueInformationViewModel> LoadForFlight(FlightItemViewModel flight)
        {
            var data = await _api.GetQueuesForFlight(flight);
            return new QueueInformationViewModel(data);
        }
        #endregion

        #region Utilities
        private bool IsTimeToInvalidateCache()
        {
            var now = _dateTimeShim.Now;
            // Example: with a load at 10:00:00, a call at 10:00:59 gives 59 and keeps the cache,
            // while 10:01:00 gives 60 and reloads.
            return (now - _lastLoaded).TotalSeconds >= CacheTtlSeconds;
        }
        #endregion
    }
}
