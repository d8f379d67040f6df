using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using FenriNix.WebApi;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Flights
{
    public class FlightDetailsPageViewModel : TalsarioBaseViewModel
    {
        private readonly IFlightsService _flightsService;
        private readonly IMyFlightsService _myFlightsService;
        private readonly ITalsarioApi _api;
        private readonly IDeepLinkingService _deepLinkingService;
        private readonly IPopupService _popupService;
        private readonly IAnalyticsRecorder _analyticsRecorder;

        private FlightItemViewModel _flight;
        private bool _isRefreshing;
        private FlightsType _flightType;
        private DateTime _date;
        private bool _fetch;
        private string _airport;

        public FlightDetailsPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IFlightsService flightsService,
            IMyFlightsService myFlightsService, ITalsarioApi api, IDeepLinkingService deepLinkingService, IPopupService popupService,
            IAnalyticsRecorder analyticsRecorder)
            : base(dispatcher, navigation)
        {
            _flightsService = flightsService ?? throw new ArgumentNullException(nameof(flightsService));
            _myFlightsService = myFlightsService ?? throw new ArgumentNullException(nameof(myFlightsService));
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _deepLinkingService = deepLinkingService ?? throw new ArgumentNullException(nameof(deepLinkingService));
            _popupService = popupService ?? throw new ArgumentNullException(nameof(popupService));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));

            ShowBackButton = true;
            // A refresh skips both the cache and my flights, and always loads the flight from the
            // API.
            RefreshFlightCommand = new DelegateCommand(async () => await OnAppearingAsync(null, true));
            AirportInfoCommand = new DelegateCommand(() => Flight?.ShowDestinationCommand.Execute());
        }

        public DelegateCommand RefreshFlightCommand { get; set; }

        public ICommand AirportInfoCommand { get; }

        public ObservableCollection<ToolbarItem> ToolBarItems { get; } = new ObservableCollection<ToolbarItem>();

        public string FlightId { get; private set; }

        public FlightItemViewModel Flight
        {
            get => _flight;
            set => SetProperty(ref _flight, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            FlightId = parameters?.GetValue<object>("flightId")?.ToString();
            var type = parameters?.GetValue<object>("flightType");
            // flightType may arrive as the enum or as its name in any letter case. Anything else
            // counts as a departure.
            _flightType = type is FlightsType t ? t : Enum.TryParse(type?.ToString(), true, out FlightsType parsed) ? parsed : FlightsType.Departure;
            // "fetch" comes as bool (start page) or as "True" (deep link); the flight list sends none and keeps its flights in the cache
            _fetch = bool.TryParse(parameters?.GetValue<object>("fetch")?.ToString(), out var fetch) && fetch;
            _airport = parameters?.GetValue<object>("airport")?.ToString();
            // The date is read as Swedish local time only when fetch is set. Otherwise it is read
            // as UTC.
            _date = ParseDate(parameters?.GetValue<object>("date")?.ToString(), _fetch);

            if (bool.TryParse(parameters?.GetValue<object>("notification")?.ToString(), out var fromNotification) && fromNotification)
                _analyticsRecorder.ViewItem(FlightId, itemCategory: "notification");

            // The load is started without awaiting, so navigation is not held up. IsBusy covers
            // the load.
            _ = OnAppearingAsync(null, false);
        }

        // The flight list sends the scheduled UTC time, the start page the Swedish local time, a deep link only the day
        private static DateTime ParseDate(string date, bool isLocal)
        {
            // A date-only value is returned as that day, with no time zone. Text that parses
            // neither way falls back to today's UTC date.
            if (DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                return day;
            if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                return DateTime.UtcNow.Date;
            if (!isLocal)
                return DateTime.SpecifyKind(time, DateTimeKind.Utc);
            try
            {
                // Local times are converted from the Stockholm zone. If the device does not know
                // that zone id, the device's own local zone is used instead.
                return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Europe/Stockholm"));
            }
            catch (Exception)
            {
                return time.ToUniversalTime();
            }
        }

        public async Task OnAppearingAsync(Dictionary<string, string> parameters, bool force)
        {
            // Nothing loads without a flight id.
            if (string.IsNullOrEmpty(FlightId))
                return;

            IsBusy = true;
            // Lookup goes to the cache first, then to my flights when fetch is set, then to the
            // API. Force skips the first two and always reloads.
            var flight = force ? null : _flightsService.TryGetFlightFromCache(_flightType, FlightId, _date);
            if (flight == null && _fetch && !force)
            {
                try
                {
                    // The last argument is true for departures and false for arrivals.
                    flight = _myFlightsService.GetFlight(FlightId, _date, _airport, _flightType != FlightsType.Arrival);
                }
                catch (ArgumentNullException)
                {
                    // not one of my flights
                }
            }

            if (flight == null || force)
            {
                flight = _flightType == FlightsType.Arrival
                    ? await _flightsService.LoadArrivingFlight(_date, FlightId, _airport)
                    : await _flightsService.LoadDepartureFlight(_date, FlightId, _airport);
            }

            if (flight == null)
            {
                IsBusy = false;
                await _popupService.DisplayAlert(Strings.Error, Strings.AnErrorHasOccurredPleaseTryAgain, Strings.Ok);
                return;
            }

            // The flight is shown and IsBusy cleared before queue times and destination info load,
            // so those fill in later. The final change event refreshes bindings that read them
            // through Flight.
            flight.IsDetailPage = true;
            flight.SyncFavoriteStatus();
            Flight = flight;
            IsBusy = false;
            _analyticsRecorder.ViewItem(FlightId, itemCategory: _flightType.ToString());

            await flight.LoadQueueTimes();
            await flight.LoadDestinationInfo();
            RaisePropertyChanged(nameof(Flight));
        }

        public async Task ShowDestinationInfoAsync()
        {
            // Destination info loads only if it is not already set for this flight.
            if (Flight != null && Flight.FlightDestinationInfo == null)
                await Flight.LoadDestinationInfo();
        }

        // The flight's airport name is what the geofence of the current airport is compared with
        public Task UpdateCurrentAirportShortNameForGeoFenceAsync()
        {
            return Task.CompletedTask;
        }
    }
}
