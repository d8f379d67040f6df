/*
 * Backs the flights list page: it loads departures or arrivals for a chosen date, filters them by
 * terminal and search text, marks saved flights, and asks the view to scroll to a relevant row.
 * Loads run as background tasks whose results are marshalled to the main thread, where a result
 * for a flight type no longer shown is dropped. Data updated under 60 seconds ago is served from
 * the service's cache, and picking a date backdates the service timestamps so the next load is
 * fresh. A 5-second timer cycles each flight's remark text, and MessagingCenter messages for
 * airport change, app resume and favourites keep the list and saved count current. Terminal and
 * date choices are made on shared picker view models and read back in OnAppearing and
 * DateSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Extensions;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using FenriNix.Shims;
using FenriNix.ViewModels.Generic;
using FenriNix.ViewModels.ListPicker;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Flights
{
    /// <summary>
    /// The navigation query key flightType is routed into NavToFlightType, which switches the list
    /// type.
    /// </summary>
    [QueryProperty(nameof(NavToFlightType), "flightType")]
    public class FlightsViewModel : TalsarioBaseViewModel, IDisposable
    {
        private readonly IFlightsService _flightService;
        private readonly IMyFlightsService _myFlightsService;
        private readonly IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        private readonly IDateTimeShim _dateTimeShim;
        /// <summary>
        /// Empty means all terminals; otherwise only flights whose terminal identifier is listed
        /// are kept.
        /// </summary>
        private readonly List<TerminalSelectionIdentifier> _terminalFilter;
        private FlightItemViewModel _selectedItem;
        private FlightsType _flightType;
        private DateTime _searchDate;
        private string _searchDateText;
        private DateTime _minSearchDate;
        private DateTime _maxSearchDate;
        /// <summary>
        /// Set when the terminal filter page is pushed, so the next OnAppearing knows to read the
        /// filter selection back.
        /// </summary>
        private bool _isShowingPicker;
        /// <summary>
        /// Blocks opening flight details a second time until the page appears again.
        /// </summary>
        private bool _isShowingFlightDetails;
        private string _terminalFilterString;
        /// <summary>
        /// False until the first OnAppearing has loaded data; an airport change resets it so the
        /// next appearance reloads from scratch.
        /// </summary>
        private bool _initialLoadDone;
        /// <summary>
        /// Non-null only between StartAnimatingRemarks and StopAnimatingRemarks or Dispose.
        /// </summary>
        private Timer _remarksAnimTimer;
        /// <summary>
        /// Timestamp of the current type's last load, copied from the service; SetSearchDates
        /// compares its date with today.
        /// </summary>
        private DateTime _lastUpdatedTime;
        private bool _lastUpdateIsOld;
        private bool _showOverlay;
        private string _nrSavedFlights;
        private bool SelectingDate { get; set; }

        public string PressToChange => Strings.PressToChange;

        public string SearchFlight => Strings.SearchFlight;

        private string _searchForText = "";
        private string _lastUpdatedText = "";
        public ObservableCollection<string> Dates { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<FlightItemViewModel> Flights { get; set; } = new ObservableCollection<FlightItemViewModel>();

        /// <summary>
        /// Type of the load in flight, or None when idle; LoadFlights uses it to skip a repeat
        /// request for the same type.
        /// </summary>
        private FlightsType _loadingDataForType = FlightsType.None;

        public FlightsViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation nav,
            IFlightsService flightService,
            IMyFlightsService myFlightsService,
            IMessagingCenterShim msgCenter,
            IAnalyticsRecorder analyticsRecorder,
            IDateTimeShim dateTimeShim = null)
            : base(dispatcher, nav)
        {
            // Every dependency except the saved-flights service is null-checked, and the date shim
            // defaults to the real clock.
            _flightService = flightService ?? throw new ArgumentNullException(nameof(flightService));
            _myFlightsService = myFlightsService;
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            _dateTimeShim = dateTimeShim ?? new DateTimeShim();
            _terminalFilter = new List<TerminalSelectionIdentifier>();
            SearchForTextCommand = new DelegateCommand(SearchFor);
            DateClickedCommand = new DelegateCommand(DateClicked);
            DateSelectedCommand = new DelegateCommand(DateSelected);
            ShowTerminalFilterCommand = new DelegateCommand(ShowTerminalFilter);
            ShowDeparturesCommand = new DelegateCommand(ShowDepartures);
            ShowArrivalsCommand = new DelegateCommand(ShowArrivals);
            FlightSelectedCommand = new DelegateCommand<FlightItemViewModel>(FlightSelected);
            RefreshFlightsCommand = new DelegateCommand(RefreshFlights);
            CloseOverLayList = new DelegateCommand(HideOverLayList);

            // Set through the field so the constructor neither invokes the hook nor starts a load.
            _flightType = FlightsType.Departure;

            // At construction _lastUpdatedTime is still DateTime.MinValue, whose date is never
            // today, so the search date starts at now with the Today label.
            SetSearchDates();
            UpdateTerminalFilterUI();

            // Airport changes arrive through the injectable messaging shim, while resume and
            // favourites messages use Xamarin's static MessagingCenter keyed on this instance.
            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);

            MessagingCenter.Unsubscribe<string>(this, "AppResumed"); // fixes multiple subscriptions on app resume
            MessagingCenter.Subscribe<string>(this, "AppResumed", (s) =>
            {
                AppResumed();
            });

            MessagingCenter.Unsubscribe<string>(this, "FavoritesAnimated"); // fixes multiple subscriptions on app resume
            MessagingCenter.Subscribe<string>(this, "FavoritesAnimated", (s) => FavoritesUpdated());

            MessagingCenter.Unsubscribe<string>(this, "FavoritesUpdated"); // fixes multiple subscriptions on app resume
            MessagingCenter.Subscribe<string>(this, "FavoritesUpdated", (s) =>
            {
                RebindFavorites();
            });

            // The help overlay shows until it has been dismissed once, as recorded in app
            // settings.
            ShowOverlay = !ServiceLocator.Instance.AppSettings.HasShoweHelpOnFlightList;

            // Initialises the saved-flight count before the page first appears.
            FavoritesUpdated();
        }

        public void StartAnimatingRemarks()
        {
            // Disposing any earlier timer first keeps a single timer running; the first tick comes
            // five seconds after start, then every five seconds.
            StopAnimatingRemarks();
            _remarksAnimTimer = new Timer(AnimationTimerCallback, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        }



        public void StopAnimatingRemarks()
        {
            _remarksAnimTimer?.Dispose();
            _remarksAnimTimer = null;
        }

        private void AnimationTimerCallback(object state)
        {
            // Timer callbacks run on a thread-pool thread, so the remark update is sent to the
            // main thread because it changes bound flight items.
            Dispatcher.InvokeOnMainThread(UpdateRemarksAnimations);
        }

        public DelegateCommand SearchForTextCommand { get; }
        public DelegateCommand DatePickerDateChangedCommand { get; }
        public DelegateCommand ShowTerminalFilterCommand { get; }
        public DelegateCommand ShowDeparturesCommand { get; }
        public DelegateCommand ShowArrivalsCommand { get; }
        public DelegateCommand<FlightItemViewModel> FlightSelectedCommand { get; }
        public DelegateCommand RefreshFlightsCommand { get; }
        public DelegateCommand DateClickedCommand { get; }
        public DelegateCommand DateSelectedCommand { get; }
        public DelegateCommand CloseOverLayList { get; }

        public Action<FlightItemViewModel> ScrollToItemHook { get; set; }
        public Action<FlightsType> ChangeFlightTypeHook { get; set; }

        public List<TerminalSelectionIdentifier> TerminalFilter
        {
            get => _terminalFilter;
        }

        public bool ShowOverlay
        {
            get => _showOverlay;
            set => SetProperty(ref _showOverlay, value);
        }

        public string TerminalFilterString
        {
            get => _terminalFilterString;
            set => SetProperty(ref _terminalFilterString, value);
        }

        public bool IsShowingPicker
        {
            get => _isShowingPicker;
            set => SetProperty(ref _isShowingPicker, value);
        }

        public string LastUpdatedText
        {
            get => _lastUpdatedText;
            set => SetProperty(ref _lastUpdatedText, value);
        }

        public FlightsType FlightsType
        {
            get => _flightType;
            set
            {
                // Only a real change invokes the view hook and reloads; assigning the current type
                // does nothing.
                var changed = SetProperty(ref _flightType, value);

                if (changed)
                {
                    ChangeFlightTypeHook?.Invoke(value);
                    LoadFlights();
                }
            }
        }

        public FlightItemViewModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public DateTime SearchDate
        {
            get => _searchDate;
            set => SetProperty(ref _searchDate, value);
        }

        public string SearchDateText
        {
            get => _searchDateText;
            set
            {
                // Unlike the other setters, this raises change notification on every assignment,
                // even when the text is the same.
                _searchDateText = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MinSearchDate
        {
            get => _minSearchDate;
            set => SetProperty(ref _minSearchDate, value);
        }

        public DateTime MaxSearchDate
        {
            get => _maxSearchDate;
            set => SetProperty(ref _maxSearchDate, value);
        }

        public bool LastUpdateIsOld
        {
            get => _lastUpdateIsOld;
            set => SetProperty(ref _lastUpdateIsOld, value);
        }

        public string SearchForText
        {
            get => _searchForText;
            set
            {
                // A search starts only when the text changed and is empty or longer than two
                // characters: typing S and SK does nothing, SK1 searches, and clearing the box
                // reloads the full list.
                if (SetProperty(ref _searchForText, value) &&
                    (string.IsNullOrEmpty(value) || value.Length > 2))
                    SearchFor();
            }
        }

        public string NavToFlightType
        {
            get => _flightType.ToString();
            set
            {
                // Values that do not parse into a FlightsType are ignored; a parsed value goes
                // through the FlightsType setter and reloads only if it differs.
                if (Enum.TryParse(value, out FlightsType flightType))
                    FlightsType = flightType;
            }
        }

        public string NrSavedFlights
        {
            get => _nrSavedFlights;
            set => SetProperty(ref _nrSavedFlights, value);
        }

        public override void OnAppearing()
        {
            // Coming back from details or the picker clears these guards; _isShowingPicker is
            // cleared through the field, so no change notification is raised.
            _isShowingFlightDetails = false;
            var wasShowingPicker = _isShowingPicker;
            _isShowingPicker = false;

            var date = SearchDate;
            _analyticsRecorder.ViewItemList("flights", "", "", date, date);

            if (_initialLoadDone)
            {
                // After the first load, reappearing restarts the remark timer and refreshes the
                // saved count before deciding whether to reload.
                StartAnimatingRemarks();
                FavoritesUpdated();

                try
                {
                    if (wasShowingPicker)
                    {
                        // When every terminal is ticked the filter stays empty, which means no
                        // filtering rather than a list of all terminals.
                        _terminalFilter.Clear();
                        var allSelected = ViewModelLocator.Instance.TerminalFilterPageViewModel.AllTerminalsSelected();

                        if (!allSelected)
                        {
                            _terminalFilter
                                .AddRange(ViewModelLocator.Instance.TerminalFilterPageViewModel.GetSelectedTerminals());
                        }

                        // Analytics receives the identifiers joined by underscores, or All when
                        // the filter is empty.
                        var analyticsStr = string.Join("_", _terminalFilter.Select(x => x.ToString()));

                        if (string.IsNullOrEmpty(analyticsStr))
                            analyticsStr = "All";

                        _analyticsRecorder.Search($"terminal_filter_{analyticsStr}");

                        UpdateTerminalFilterUI();
                        LoadFlights();
                        return;
                    }

                    // Data outside the one-minute cache window is reloaded; fresh data keeps the
                    // current list and only restores the scroll position.
                    if (!UseCachedData())
                    {
                        LoadFlights();
                        return;
                    }

                    if (SelectedItem != null)
                    {
                        // The tapped flight's favourite state may have changed on the details
                        // page, so it is resynced before scrolling back to it.
                        SelectedItem.SyncFavoriteStatus();
                        ScrollToItemHook?.Invoke(SelectedItem);
                    }
                    else
                        ScrollToCurrentFlight(SearchDate, _dateTimeShim.Now);
                }
                finally
                {
                    // Runs on every path, including the early returns above, and clears the
                    // selection on the main thread 525 ms later.
                    Task
                        .Delay(525)
                        .ContinueWith(
                            t =>
                            {
                                Dispatcher.InvokeOnMainThread(() => { SelectedItem = null; });
                            },
                            TaskContinuationOptions.None);
                }
            }
            else
            {
                // First appearance normalises the date, loads, and marks the initial load done so
                // later appearances take the branch above.
                SetSearchDates();
                LoadFlights();
                FavoritesUpdated();
                _initialLoadDone = true;
            }
        }

        public override void OnDisappearing()
        {
            // Stopping the timer here also makes AppResumed skip its refresh while the page is
            // hidden.
            StopAnimatingRemarks();
        }

        public void OnAirportChanged()
        {
            // Puts the page back to a fresh state, so the next OnAppearing reloads. Clearing a
            // non-empty SearchForText goes through its setter and starts a search load at once.
            // The type is reset through the field, so that step triggers no hook or load.
            _initialLoadDone = false;
            SearchForText = "";
            _terminalFilter.Clear();
            UpdateTerminalFilterUI();
            Flights = new ObservableCollection<FlightItemViewModel>();
            RaisePropertyChanged(nameof(Flights));
            _flightType = FlightsType.Departure;
            SearchDate = _dateTimeShim.Now;
            SearchDateText = Strings.Today;
        }

        private void SetSearchDates()
        {
            // A last update from an earlier day, or none yet, resets the search date to now.
            if (_lastUpdatedTime.Date != DateTime.Now.Date)
                SearchDate = _dateTimeShim.Now;

            // A search date more than 24 hours before now is reset to today: at 10:00, a date of
            // yesterday 09:00 is reset, while yesterday 11:00 is kept with its existing text.
            var yesterday = DateTime.Now.AddDays(-1);

            if (SearchDate < yesterday)
            {
                SearchDate = _dateTimeShim.Now;
                SearchDateText = Strings.Today;
            }
            else if (SearchDate.Date == _dateTimeShim.Now.Date)
                SearchDateText = Strings.Today;
        }

        private void SearchFor()
        {
            // Every search records its text, an empty one included, before reloading; the actual
            // filtering happens in FlightsDataLoaded.
            _analyticsRecorder.Search(SearchForText);
            LoadFlights();
        }

        private void ShowTerminalFilter()
        {
            // Marked before the modal is pushed so that OnAppearing, on return, applies the
            // selection from the shared filter view model.
            _isShowingPicker = true;
            var navParams = new NavigationParameters();
            navParams.Add("onlyTerminals", true);
            Navigation.PushModalAsync(KnownPage.TerminalFilter, navParams);
        }

        private void ShowArrivals()
        {
            FlightsType = FlightsType.Arrival;
        }

        private void ShowDepartures()
        {
            FlightsType = FlightsType.Departure;
        }

        private void RefreshFlights()
        {
            LoadFlights();
        }

        private void HideOverLayList()
        {
            ShowOverlay = false;
            // Persisted so later instances start with the overlay hidden.
            ServiceLocator.Instance.AppSettings.HasShoweHelpOnFlightList = true;
        }

        private void AppResumed()
        {
            // lazy way to test if we're visible, should detect if were visible or not
            if (_remarksAnimTimer != null)
            {
                RefreshFlights();
            }
        }

        private void FavoritesUpdated()
        {
            // Formatted with invariant culture, so the count is plain digits such as 3 whatever
            // the device culture.
            NrSavedFlights =
                _myFlightsService
                    .FlightCount
                    .ToString(CultureInfo.InvariantCulture);
        }

        private void RebindFavorites()
        {
            // this is needed if a flight is removed from another page
            foreach (var flight in Flights)
            {
                // Unlike FlightsDataLoaded, this sets the flag both ways by matching UniqueKey
                // against the saved list, which is fetched again for each flight.
                flight.IsFavorite =
                    _myFlightsService
                        .GetFlights()
                        .FirstOrDefault(ff => ff.UniqueKey == flight.UniqueKey) != null;
            }
        }

        private void SetLastUpdatedInfo()
        {
            _lastUpdatedTime = _flightService.LastUpdated[FlightsType];
            LastUpdatedText = Strings.LastUpdated + " " + _lastUpdatedTime.ToTime();
            // The stored timestamp is compared with the current time passed through
            // ToSwedishDateTime; more than three minutes marks the data old, so 10:00 against
            // 10:04 is old and against 10:02 is not.
            if (DateTime.Now.ToSwedishDateTime() - _lastUpdatedTime > new TimeSpan(0, 3, 0))
            {
                LastUpdateIsOld = true;
            }
            else
            {
                LastUpdateIsOld = false;
            }
        }

        private void UpdateTerminalFilterUI()
        {
            // An empty filter shows the all-terminals label; otherwise the terminal label is
            // followed by each identifier's integer value, so values 2 and 5 give the label plus
            // 2, 5.
            if (_terminalFilter.Count < 1)
                TerminalFilterString = Strings.AllTerminals ?? "";
            else
                TerminalFilterString = Strings.TerminalLabel + " " +
                                       string.Join(", ", _terminalFilter.Select(x => (int)x).ToArray());
        }

        private void FlightSelected(FlightItemViewModel flight)
        {
            // Null taps, and taps while details are already opening, are ignored; the flag is
            // reset in OnAppearing.
            if (flight == null)
                return;

            if (_isShowingFlightDetails)
                return;

            _isShowingFlightDetails = true;

            var flightId = flight.FlightId;
            var navParams = new NavigationParameters();
            navParams.Add("flightId", flightId);
            navParams.Add("flightType", _flightType);
            // The scheduled UTC time is sent as an invariant-culture string, so its format does
            // not depend on the device culture.
            navParams.Add("date", flight.ScheduledUTCDateTime.ToString(CultureInfo.InvariantCulture));
            Navigation.PushAsync(KnownPage.FlightDetails, navParams);
        }

        private void LoadFlights()
        {
            // A load already in flight for the same type absorbs the request; switching to the
            // other type while busy starts a second load.
            if (IsBusy && _loadingDataForType == _flightType)
                return;

            IsBusy = true;
            _loadingDataForType = _flightType;
            // Captured so the continuation can tell whether the user has switched type since this
            // load started.
            var loadingType = _flightType;

            var searchDate = SearchDate;
            // When under 60 seconds have passed since the last update, the service is asked to use
            // its cache.
            var useCachedDate = UseCachedData();

            Task<FlightItemViewModel[]> task;

            if (FlightsType == FlightsType.Departure)
                task = _flightService.LoadDepartures(searchDate, useCachedDate);
            else
                task = _flightService.LoadArrivals(searchDate, useCachedDate);

            // If the load faulted, t.Result rethrows and control lands in the catch below.
            task.ContinueWith(t =>
            {
                try
                {
                    var loadedFlights = t.Result;
                    // We need to provide a dispatcher because this is a background thread and we want to modify the UI
                    Dispatcher.InvokeOnMainThread(() =>
                    {
                        // a load for the other list type, left behind by a switch, is dropped
                        if (loadingType == _flightType)
                            FlightsDataLoaded(loadedFlights);
                    });
                }
                catch (Exception e)
                {
                    // A failed load reaches FlightsDataLoaded as an empty array rather than null,
                    // so with no active filter the user sees the no-flights warning instead of the
                    // load error.
                    ServiceLocator.Instance.CrashHandler.ReportError(nameof(FlightsViewModel) + "::LoadFlights()", e);
                    Dispatcher.InvokeOnMainThread(() =>
                    {
                        FlightsDataLoaded(Array.Empty<FlightItemViewModel>());
                    });
                }
            });
        }

        private void FlightsDataLoaded(FlightItemViewModel[] flights)
        {
            var now = _dateTimeShim.Now;
            var currentDate = now;
            // Combines the search date's day with the current hour and minute: searching tomorrow
            // at 14:37 gives tomorrow 14:37:00.
            currentDate = new DateTime(SearchDate.Year, SearchDate.Month, SearchDate.Day, currentDate.Hour, currentDate.Minute, 0);

            // A null array from the service shows the load error and clears the busy flag, leaving
            // the current list untouched.
            if (flights == null)
            {
                ServiceLocator.Instance.PopupService.DisplayAlert(Strings.Error,
                    Strings.Error_FailedToLoadFlights, Strings.Ok);
                SetLastUpdatedInfo();
                IsBusy = false;
                return;
            }

            var filtered = false;

            try
            {
                // The terminal filter is applied before text search; either one marks the result
                // as filtered, which suppresses the empty-list warning.
                if (_terminalFilter.Count > 0)
                {
                    flights = flights.Where(x => _terminalFilter.Contains(x.TerminalIdentifier)).ToArray();
                    filtered = true;
                }

                if (!string.IsNullOrWhiteSpace(SearchForText))
                {
                    flights = flights.Where(x => x.IsPartialMatch(SearchForText)).ToArray();
                    filtered = true;
                }

                // This loop only turns favourites on; a flight already marked stays marked even if
                // it is no longer saved.
                foreach (var flight in flights)
                {
                    var fav = _myFlightsService.IsSubscribedToFlight(flight);
                    if (fav)
                        flight.IsFavorite = true;
                }

                // Flights has an auto-property setter with no notification, so the replacement is
                // announced explicitly.
                Flights = new ObservableCollection<FlightItemViewModel>(flights);
                RaisePropertyChanged(nameof(Flights));
                // An empty result with no filters gets a warning and no scroll; an empty filtered
                // result just shows an empty list. The return still runs the finally block.
                if (Flights.Count < 1 && !filtered)
                {
                    ServiceLocator.Instance.PopupService.DisplayAlert(Strings.Warning,
                        Strings.ErrorNoFlightsFound, Strings.Ok);
                    // no scrolling, empty list
                    return;
                }
                DelayedScroll(now, currentDate);
            }
            catch (Exception exc)
            {
                ServiceLocator.Instance.CrashHandler.ReportError($"{nameof(FlightsViewModel)}::{nameof(FlightsDataLoaded)}()", exc);
            }
            finally
            {
                // Runs for every outcome, including the empty-list return and exceptions, so the
                // busy state is cleared, the timestamp text refreshed and the remark timer
                // restarted.
                _loadingDataForType = FlightsType.None;
                IsBusy = false;
                SetLastUpdatedInfo();
                StartAnimatingRemarks();
            }
        }

        private async Task DelayedScroll(DateTime currentDate, DateTime now)
        {
            // Scrolling waits 200 ms after the list is replaced; FlightsDataLoaded does not await
            // this task.
            await Task.Delay(200);
            ScrollToCurrentFlight(currentDate, now);
        }

        private void ScrollToCurrentFlight(DateTime currentDate, DateTime now)
        {
            if (Flights.Count < 1)
                return;

            // On the search date's own day, the target is the first flight at or after the current
            // Swedish time, else the last one: with flights at 09:00, 10:00 and 11:00, 10:30 picks
            // 11:00, and 12:00 falls back to 11:00 as the last.
            if (currentDate.Date == now.Date)
            {
                // if today, try scrolling to current time
                now = now.ToSwedishDateTime();
                var firstFlight = Flights.FirstOrDefault(x => x.ScheduledDateTime >= now) ??
                                  Flights.LastOrDefault();
                if (firstFlight != null)
                    ScrollToItemHook?.Invoke(firstFlight);
            }
            else
            {
                // if not today, scroll to top
                ScrollToItemHook?.Invoke(Flights.First());
            }
        }

        private void DateClicked()
        {
            // Seven date strings, from yesterday to five days ahead, are built in yyyy-MM-dd form;
            // the picker below uses only the first six.
            Dates.Clear();
            for (int i = -1; i < 6; i++)
            {
                DateTime date = _dateTimeShim.Now;
                date = date.AddDays(i);
                string dateText = date.ToString("yyyy'-'MM'-'dd");
                Dates.Add(dateText);
            }
            try
            {
               if(!Dates.Any()) return;                
                    SelectingDate = true;
                    var pvm = ViewModelLocator.Instance.ListPickerPageViewModel;
                    pvm.Clear();
                    pvm.HeadingText = Strings.DateFilter;
                    pvm.ItemSelectedCommand = DateSelectedCommand;
                    // Indices 0, 1 and 2 get the localised Yesterday, Today and Tomorrow labels,
                    // and later ones show the raw date; every item's id is the date string that
                    // DateSelected parses.
                    for (int i = 0; i < 6; i++)
                    {
                        string Text = "";
                        if (i == 0)
                        {
                            Text = Strings.Yesterday;
                        }
                        else if (i == 1)
                        {
                            Text = Strings.Today;
                        }
                        else if (i == 2)
                        {
                            Text = Strings.Tomorrow;
                        }
                        else
                        {
                            Text = Dates[i];
                        }
                        pvm.AddItem(Dates[i], Text);
                    }

                    var navParams = new NavigationParameters();
                    Navigation.PushModalAsync(KnownPage.ListPicker, navParams);
                
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.CrashHandler.ReportError(nameof(FlightsViewModel) + "::DateClicked()", e);
            }
        }        

        private void DateSelected()
        {
            var pvm = ViewModelLocator.Instance.ListPickerPageViewModel;
            // The picked id parses back to that date at midnight, and the item's display text
            // becomes the date label.
            SearchDate = DateTime.Parse(pvm.SelectedItemId);
            SearchDateText = pvm.SelectedListItem.Text;
            // Backdating both timestamps by a day makes UseCachedData return false, so the load
            // below fetches fresh data for the new date.
            _flightService.LastUpdated[FlightsType.Departure] = _dateTimeShim.Now.AddDays(-1);
            _flightService.LastUpdated[FlightsType.Arrival] = _dateTimeShim.Now.AddDays(-1);
            IsShowingPicker = false;
            LoadFlights();

        }

        private bool UseCachedData()
        {
            // The cache is used only while under a minute has passed for the current type: 45
            // seconds reuses it, while 60 or more reloads.
            var timeSinceLastUpdate = _dateTimeShim.Now - _flightService.LastUpdated[FlightsType];
            return timeSinceLastUpdate.TotalSeconds < 60;
        }

        // Animate the remarks
        private void UpdateRemarksAnimations()
        {
            // Each tick advances every listed flight to its next remark string.
            foreach (var flight in Flights)
                flight.MoveToNextRemarkString();
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Dispose pattern that releases only the remark timer; the flag turns repeated calls into
        /// no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _remarksAnimTimer?.Dispose();
                    _remarksAnimTimer = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
