/*
 * Keeps the user's followed flights as a list persisted to a local JSON file, and ties the push
 * notification tags to that list. LoadFlights reads the file and either refreshes each flight
 * through IFlightsService or only drops past ones, then sorts by scheduled time. Subscribe and
 * unsubscribe edit the list under a static lock, send "MyFlightsChanged" and restart a two-second
 * one-shot timer, so a burst of changes leads to a single BulkUpdatePushSubscriptions run. That
 * run saves the file, unregisters every notification and registers the current flight tags plus an
 * airport tag with both the push service and the API. Bulk rewrites copy the list under the lock,
 * work on the copy outside it and swap a new list back in.
 */
using System;
using System.Collections.Generic;
using FenriNix.Extensions;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Flights;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenriNix.Globalization;
using FenriNix.Shims;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;

namespace FenriNix.Services
{
    public sealed class MyFlightsService : IMyFlightsService
    {
        public const string CacheFilename = "my-flights.json";
        /// <summary>
        /// Static, so all instances share it; it guards both the flight list and the debounce
        /// timer.
        /// </summary>
        private readonly static object FlightsLockObj = new object();
        private readonly ITalsarioApi _api;
        private readonly IO.ILocalCache _cache;
        private readonly IFlightsService _flightsService;
        private readonly IMessagingCenterShim _msgCenter;
        private readonly IPushNotificationService _pushNotificationService;
        /// <summary>
        /// Sorted by scheduled UTC time after each load, subscribe and unsubscribe; bulk refreshes
        /// replace it with a new list rather than editing it.
        /// </summary>
        private List<Flight> _flights;
        private Timer _bulkUpdatePendingTimer;
        /// <summary>
        /// While set, RefreshFlights returns at once and leaves the list untouched.
        /// </summary>
        public bool IsLoadingNotification { get; set; }
        /// <summary>
        /// Holds the comma-joined tags of the last bulk update attempt and is reset to empty if
        /// registration throws.
        /// </summary>
        private string _lastTagsSubscription = "";

        public MyFlightsService(
            ITalsarioApi api,
            IO.ILocalCache cache,
            IFlightsService flightsService,
            IMessagingCenterShim msgCenter,
            IPushNotificationService pushNotificationService)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
            _flightsService = flightsService ?? throw new ArgumentNullException(nameof(flightsService));
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));
            _pushNotificationService = pushNotificationService ?? throw new ArgumentNullException(nameof(pushNotificationService));
            _flights = new List<Flight>();
        }

        public bool HasFlights => _flights?.Count > 0;

        public int FlightCount => _flights?.Count ?? 0;

        public async Task LoadFlights(bool refresh = true)
        {
            try
            {
                // The file contents replace the list entirely; any in-memory flights not saved are
                // lost here.
                _flights = await _cache.ReadJsonFileAsync<List<Flight>>(CacheFilename);
                if (refresh)
                    await RefreshFlights();
                else
                    RemoveOldFlights();

                SortFlights();
            }
            catch (System.IO.FileNotFoundException)
            {
                // No file yet means no followed flights, so this case is not reported as an error.
                _flights.Clear();
            }
            catch (Exception error)
            {
                _flights.Clear();
                ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::LoadFlights()", error);
            }
        }

        public async Task SaveFlights()
        {
            // Writes a copy of the list so later edits do not change what is being serialized.
            await _cache?.WriteJsonFileAsync(CacheFilename, _flights?.ToList());
        }

        // returns if we subscribed to this new flight (false if we already have a subscription to the flight)
        public bool SubscribeToFlight(FlightItemViewModel flight)
        {
            if (flight == null)
                throw new ArgumentNullException(nameof(flight));

            try
            {
                lock (FlightsLockObj)
                {
                    // Duplicates are detected with IsSameFlight, not by reference, so the same
                    // flight found twice in a search is only stored once.
                    if (_flights.Any(x => IsSameFlight(x, flight.Raw)))
                    {
                        // already subscribed to flight
                        return false;
                    }

                    _flights.Add(flight.Raw);
                    SortFlights();
                }
                // The message and timer restart happen after the lock is released.
                _msgCenter.Send("MyFlightsChanged");

                // Each change pushes the pending tag update two seconds further out.
                ResetBulkUpdateTimer();
                return true;
            }
            catch (Exception error)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::SubscribeToFlight()", error);
            }
            return false;
        }

        // returns false if we havent subscribed to this flight
        public bool UnsubscribeToFlight(FlightItemViewModel flight)
        {
            if (flight == null)
                throw new ArgumentNullException(nameof(flight));

            try
            {
                Flight flightFromCache;
                lock (FlightsLockObj)
                {
                    // Removes the stored entry that IsSameFlight matches, which may be a different
                    // object from flight.Raw.
                    flightFromCache = _flights.FirstOrDefault(x => IsSameFlight(x, flight.Raw));
                    if (flightFromCache == null)
                        return false;

                    _flights.Remove(flightFromCache);
                    SortFlights();
                }

                _msgCenter.Send("MyFlightsChanged");

                ResetBulkUpdateTimer();
                return true;
            }
            catch (Exception error)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::UnsubscribeToFlight()", error);
            }
            return false;
        }

        public void RemoveOldFlights()
        {
            var newFlightsList = new List<Flight>();
            Flight[] flightsCopy;

            lock (FlightsLockObj)
            {
                flightsCopy = _flights.ToArray();
            }
            foreach (var flight in flightsCopy)
            {
                var scheduled = GetScheduledSwedenFromFlight(flight);
                // Both sides are Swedish calendar dates, so a flight earlier today is kept and one
                // scheduled yesterday is dropped.
                if (scheduled.Date < DateTime.UtcNow.ToSwedishDateTime().Date)
                    continue;

                newFlightsList.Add(flight);
            }

            lock (FlightsLockObj)
            {
                _flights = new List<Flight>(newFlightsList);
            }
        }

        public async Task RefreshFlights()
        {
            if (IsLoadingNotification) return;
            
            var newFlightsList = new List<Flight>();

            Flight[] flightsCopy;
            lock (FlightsLockObj)
            {
                flightsCopy = _flights.ToArray();
            }

            foreach (var f in flightsCopy)
            {
                try
                {
                    var scheduledTime = GetScheduledSwedenFromFlight(f);
                    // Same past-flight rule as RemoveOldFlights; skipped flights are not copied
                    // into the new list, so they are removed.
                    if (scheduledTime.Date < DateTime.UtcNow.ToSwedishDateTime().Date)
                    {
                        // ignore old flights
                        continue;
                    }

                    // A flight with an arrival time is treated as an arrival, and the other end's
                    // airport is passed so the lookup is not limited to the current airport.
                    var type = f.arrivalTime != null ? FlightsType.Arrival : FlightsType.Departure;
                    FlightItemViewModel loadedFlight;
                    if (type == FlightsType.Departure)
                    {
                        var airport = f.flightLegIdentifier?.departureAirportIata;
                        loadedFlight = await _flightsService.LoadDepartureFlight(scheduledTime, f.flightId, airport);
                    }
                    else
                    {
                        var airport = f.flightLegIdentifier?.arrivalAirportIata;
                        loadedFlight = await _flightsService.LoadArrivingFlight(scheduledTime, f.flightId, airport);
                    }

                    // When the API returns nothing, the stored copy is kept so a lookup failure
                    // never drops a followed flight.
                    if (loadedFlight == null)
                    {
                        newFlightsList.Add(f);
                        continue;
                    }
                    // Fresh data from the API does not carry the favourite flag, so it is set
                    // before the raw flight is stored.
                    loadedFlight.IsFavorite = true;

                    newFlightsList.Add(loadedFlight.Raw);
                }
                catch (Exception error)
                {
                    // On an exception the old copy is kept as well, and the loop carries on with
                    // the next flight.
                    newFlightsList.Add(f);
                    ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::RefreshFlights()", error);
                }
            }

            lock (FlightsLockObj)
            {
                _flights = new List<Flight>(newFlightsList);
            }
        }

        public FlightItemViewModel[] GetFlights()
        {
            lock (FlightsLockObj)
            {
                // New view models are built on each call, so callers never share objects with the
                // stored list.
                return _flights.Select(x => new FlightItemViewModel(x)).ToArray();
            }
        }

        public FlightItemViewModel GetFlight(string flightId, DateTime dateOfFlight, string airport, bool isDeparting)
        {
            lock (FlightsLockObj)
            {
                if (isDeparting)
                {
                    // Matches id, departure airport, scheduled UTC date and direction; arrivals
                    // use the arrival fields below.
                    return new FlightItemViewModel(_flights.FirstOrDefault(x =>
                        x.flightId == flightId
                        && x.flightLegIdentifier.departureAirportIata == airport
                        && x.departureTime.scheduledUtc.Date == dateOfFlight.Date
                        && x.IsDeparture)
                    );
                }

                return new FlightItemViewModel(_flights.FirstOrDefault(x =>
                    x.flightId == flightId
                    && x.flightLegIdentifier.arrivalAirportIata == airport
                    && x.arrivalTime.scheduledUtc.Date == dateOfFlight.Date
                    && !x.IsDeparture)
                );
            }
        }

        public bool IsSubscribedToFlight(FlightItemViewModel flight)
        {
            if (flight == null)
                return false;

            lock (FlightsLockObj)
            {
                return _flights.Any((x) => IsSameFlight(x, flight.Raw));
            }
        }

        /// <summary>
        /// Two flights are the same when they share id and direction, their scheduled UTC dates
        /// fall on the same day, and the far-end airport name agrees, which is the destination for
        /// departures and the origin for arrivals. Null on either side never matches.
        /// </summary>
        private bool IsSameFlight(Flight x, Flight y)
        {
            if (x == null || y == null)
                return false;

            if (x.flightId != y.flightId)
                return false;
            if (x.IsDeparture != y.IsDeparture)
                return false;

            if (x.IsDeparture)
            {
                // check departure times are the same
                if (x.departureTime.scheduledUtc.Date == y.departureTime.scheduledUtc.Date
                    && x.arrivalAirportSwedish == y.arrivalAirportSwedish)
                {
                    return true;
                }
            }
            else
            {
                // check arrival time instead
                if (x.arrivalTime.scheduledUtc.Date == y.arrivalTime.scheduledUtc.Date
                    && x.departureAirportSwedish == y.departureAirportSwedish)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does not take the lock itself; subscribe and unsubscribe call it while holding the lock.
        /// </summary>
        public void SortFlights()
        {
            if (_flights.Count < 2)
                return;

            _flights.Sort(SortFlightHandler);
        }

        /// <summary>
        /// Orders by arrival time when present, else departure time, ascending, with nulls at the
        /// end.
        /// </summary>
        private int SortFlightHandler(Flight x, Flight y)
        {
            if (x == null && y == null)
                // If x is null and y is null, they're equal.
                return 0;
            if (x == null)
                // Nulls sort last.
                return 1;

            if (y == null)
                // Nulls sort last.
                return -1;

            var first = GetScheduledFromFlight(x);
            var second = GetScheduledFromFlight(y);

            return first.CompareTo(second);
        }

        /// <summary>
        /// Produces airport_type_flightId_date_language, using the arrival airport for arrivals and
        /// the departure airport otherwise; a departure of XY12 from AAA gives "AAA_D_XY12_"
        /// followed by the search-formatted date and the language.
        /// </summary>
        private string BuildTag(Flight flight)
        {
            var isArrival = flight.arrivalTime != null;
            var typeString = isArrival ? "A" : "D";

            var time = flight.arrivalTime ?? flight.departureTime;
            var airport = isArrival ? flight.flightLegIdentifier?.arrivalAirportIata : flight.flightLegIdentifier?.departureAirportIata;

            return airport + "_" + typeString + "_" + flight.flightId + "_" + time.scheduledUtc.ToFlightSearchDate()
                + "_" + Strings.Language;
        }
        private DateTime GetScheduledFromFlight(Flight f)
        {
            return f.arrivalTime != null ? f.arrivalTime.scheduledUtc : f.departureTime.scheduledUtc;
        }
        private DateTime GetScheduledSwedenFromFlight(Flight f)
        {
            return f.arrivalTime != null ? f.arrivalTime.scheduledUtc.ToSwedishDateTime() : f.departureTime.scheduledUtc.ToSwedishDateTime();
        }

        /// <summary>
        /// Save failures are reported but do not stop the tag update, and registration runs only
        /// after every existing notification has been unregistered.
        /// </summary>
        public async Task BulkUpdatePushSubscriptions()
        {
            List<string> flightTags;
            lock (FlightsLockObj)
            {
                flightTags = _flights.Select((x) => BuildTag(x)).ToList();
            }

            var allTags = string.Join(",", flightTags);
            _lastTagsSubscription = allTags;
            try
            {
                await SaveFlights();
            }
            catch (Exception error)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::BulkUpdatePushSubscriptions() - Save flights", error);
            }

            try
            {
                await _pushNotificationService.UnregisterAllNotifications();

                // With no followed flights and the important-info setting off, nothing is
                // registered, so the unregister above leaves the device with no tags.
                bool register = flightTags != null && (flightTags.Any() || ViewModelLocator.Instance.UserSettingsViewModel.ImportantInfoNotifications);
                if (register)
                {
                    // clear out all flight tags (and only leave the important ones)
                    if (!ViewModelLocator.Instance.UserSettingsViewModel.FlightNotifications)
                        flightTags.Clear();

                    var importantInfoTag = CreateImportantInfoTag();
                    if (ViewModelLocator.Instance.UserSettingsViewModel.ImportantInfoNotifications
                        && !flightTags.Contains(importantInfoTag))
                    {
                        flightTags.Add(importantInfoTag);
                    }

                    if (flightTags.Any())
                    {
                        // The API is contacted only after the push service accepts the tags;
                        // either failure shows one alert and one report.
                        var fail = !await _pushNotificationService.RegisterForNotifications(flightTags);
                        if (!fail)
                            fail = !await _api.RegisterForNotifications(flightTags);

                        if (fail)
                        {
                            ServiceLocator.Instance.PopupService.DisplayAlert(Strings.Error,
                                Strings.AnErrorHasOccurredPleaseTryAgain, Strings.Ok);
                            ServiceLocator.Instance.CrashHandler.ReportError(
                                "MyFlightsService::BulkUpdatePushSubscriptions() - failed to register for notifications",
                                    new Exception("Failed to register for notifications"));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                _lastTagsSubscription = "";
                ServiceLocator.Instance.CrashHandler.ReportError("MyFlightsService::BulkUpdatePushSubscriptions()", error);
            }
        }

        private string CreateImportantInfoTag()
        {
            // Upper-cased current airport IATA code joined to the language by an underscore.
            return (ViewModelLocator.Instance.CurrentAirportViewModel.IATA + "_" + Strings.Language).ToUpperInvariant();
        }

        private void ResetBulkUpdateTimer()
        {
            lock (FlightsLockObj)
            {
                if (_bulkUpdatePendingTimer == null)
                {
                    _bulkUpdatePendingTimer = new Timer(BulkUpdateTimerElapsed);
                }

                // A due time of two seconds and a period of -1 millisecond make the timer fire
                // once; calling Change again before it fires pushes that single run back.
                _bulkUpdatePendingTimer.Change(TimeSpan.FromSeconds(2), TimeSpan.FromMilliseconds(-1));
            }
        }

        private void StopBulkUpdateTimer()
        {
            lock (FlightsLockObj)
            {
                // Disposing and nulling means the next ResetBulkUpdateTimer builds a fresh timer.
                _bulkUpdatePendingTimer?.Dispose();
                _bulkUpdatePendingTimer = null;
            }
        }

        private void BulkUpdateTimerElapsed(object state)
        {
            StopBulkUpdateTimer();
            // Runs on the timer's callback thread and starts the update without awaiting it; the
            // update reports its own errors.
            BulkUpdatePushSubscriptions();
        }
    }
    /// <summary>
    /// Carries an incoming push payload to event handlers.
    /// </summary>
    public class IncomingPushEventArgs : EventArgs
    {
        public IncomingPushData PushData { get; set; }

        public IncomingPushEventArgs(IncomingPushData data)
        {
            PushData = data;
        }
    }
}
