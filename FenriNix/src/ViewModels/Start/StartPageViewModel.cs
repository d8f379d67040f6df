/*
 * Drives the start screen: it builds the ordered Items list of cards the view binds to, and keeps
 * subscribed flights, queue times, crowd levels and important messages up to date. OnAppearing
 * runs a full LoadData when data is missing or at least 60 seconds old. Otherwise it only reloads
 * my flights and restarts the timers; AirportChanged and MyFlightsChanged messages force the next
 * appearance down the full path. While the page is shown, one threading timer rotates flight
 * remarks every 5 seconds and another refreshes important info and queue times every 30 seconds.
 * The SlotAdvice region runs a separate popup flow: date plus search text drive a flight search,
 * picking a flight fetches recommendation texts, and the favorites switch subscribes to that
 * flight and reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenriNix.Extensions;
using FenriNix.Globalization;
using FenriNix.Helpers;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.ViewModels.Flights;
using FenriNix.ViewModels.ImportantInfo;
using FenriNix.WebApi;
using FenriNix.ViewModels.SlotAdvice;
using FenriNix.WebApi.Models;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using FenriNix.ViewModels.Airports;

namespace FenriNix.ViewModels.Start
{
    public class StartPageViewModel : TalsarioBaseViewModel, IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every instance of this view model; taken by LoadImportantInfo
        /// around the decision to post message updates to the main thread.
        /// </summary>
        private static readonly object ImportantInfoLockObj = new object();

        /// <summary>
        /// Static and shared across instances; held while LoadMyFlights swaps in its freshly built
        /// list and raises the change notification.
        /// </summary>
        private static readonly object myFlightsLock = new object();

        private readonly ITalsarioApi _api;

        private readonly IMyFlightsService _myFlightsService;

        private readonly IImportantInfoService _importantInfoService;

        private readonly IQueueTimeService _queueTimeService;

        private readonly IDeepLinkingService _deepLinkingService;

        private readonly IAnalyticsRecorder _analyticsRecorder;

        private readonly IMessagingCenterShim _msgCenter;

        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Set during LoadData from the start-screen item whose ContentType is "AppParkingPuff";
        /// the same view model is also placed in Items as the parking card's Data.
        /// </summary>
        private ContentItemViewModel _parkingItem;

        /// <summary>
        /// True once a full LoadData has been started. OnAppearing clears it when the last refresh
        /// is 60 seconds old or more, and the airport and my-flights messages clear it so the next
        /// appearance rebuilds everything.
        /// </summary>
        private bool _hasLoadedData;

        private bool _isQueueTimesVisible = true;

        /// <summary>
        /// Never mutated item by item from outside LoadMyFlights; that method builds a new list and
        /// assigns it, so bindings switch to the new instance on the raised notification.
        /// </summary>
        private List<FlightItemViewModel> _myFlights = new List<FlightItemViewModel>();

        private StartPageItemViewModel _selectedItem;

        private WaitingTimesViewModel _waitingTimeViewModel;

        private FlightItemViewModel _myCurrentSelectedFlight;

        /// <summary>
        /// Stamped in LoadData's finally block; OnAppearing subtracts it from now to decide between
        /// the light and full refresh paths.
        /// </summary>
        private DateTime _lastRefreshed;

        /// <summary>
        /// Written by ItemAppearingCommand and read back through LastItemToAppear; it starts at 0
        /// and is not reset when Items is rebuilt.
        /// </summary>
        private int _lastItemIndexToAppear;

        /// <summary>
        /// Stays false until the first LoadData finishes. Until then LoadMyFlights reads flights
        /// already held by the service and skips the RefreshFlights network call.
        /// </summary>
        private bool _firstLoadCompleted;

        private bool _startPageListHasUnevenRows;

        /// <summary>
        /// Fires every 5 seconds while the page is visible; null whenever remarks animation is
        /// stopped.
        /// </summary>
        private Timer _remarksAnimTimer;
        private bool _crowdLevelsVisible;
        private bool _slotAdviceVisible;
        /// <summary>
        /// Fires every 30 seconds while the page is visible; null when stopped.
        /// </summary>
        private Timer _importantInfoUpdateTimer;

        /// <summary>
        /// Re-entry guard: a second LoadMyFlights call made while one is still awaiting returns at
        /// once, without waiting for the first to finish.
        /// </summary>
        private bool _isLoadingMyFlights;

        /// <summary>
        /// Defines if the crowd levels cell should be displayed.
        /// </summary>
        public bool CrowdLevelsVisible { get => _crowdLevelsVisible; set => Set(ref _crowdLevelsVisible, value); }
        private string _crowdLevelsText;
        /// <summary>
        /// One line per terminal with a nonzero maximum, built by LoadCrowdLevels.
        /// </summary>
        public string CrowdLevelsText { get => _crowdLevelsText; set => Set(ref _crowdLevelsText, value); }
        private string _crowdLevelsUpdated;
        /// <summary>
        /// "Updated" label plus the newest update time among the terminals shown; an empty string
        /// when no terminal qualifies.
        /// </summary>
        public string CrowdLevelsUpdated { get => _crowdLevelsUpdated; set => Set(ref _crowdLevelsUpdated, value); }
        /// <summary>
        /// Defines that the slot advice cell should be displayed.
        /// </summary>
        public bool SlotAdviceVisible { get => _slotAdviceVisible; set => Set(ref _slotAdviceVisible, value); }
        /// <summary>
        /// Search text sent with SlotAdviceDate by LoadFlightListBySearchInput; separate from
        /// SlotAdviceText, which drives the popup search.
        /// </summary>
        public string SearchFlightInput { get => _searchFlightInput; set => Set(ref _searchFlightInput, value); }
        /// <summary>
        /// Date string in yyyy-MM-dd form; it is not kept in step with SelectedSlotDate.
        /// </summary>
        public string SlotAdviceDate { get => _slotAdviceDate; set => Set(ref _slotAdviceDate, value); }

        /// <summary>
        /// Indicates if the list of all cards to show, has all row heights the same, or if they are differen
        /// (We have an uneven row when we don't have any important messages).
        /// </summary>
        public bool StartPageListHasUnevenRows { get => _startPageListHasUnevenRows; set => Set(ref _startPageListHasUnevenRows, value); }
        /// <summary>
        /// All elements that should be displayed on the start screen.
        /// </summary>
        public List<StartPageItemViewModel> Items { get; set; }
        /// <summary>
        /// The currently selected item.
        /// </summary>
        public StartPageItemViewModel SelectedItem
        {
            // Cleared back to null on appearing, disappearing and after loads, so re-selecting the
            // same card raises a change again.
            get => _selectedItem;
            set => Set(ref _selectedItem, value);
        }
        /// <summary>
        /// The flights should be visible on the start screen.
        /// </summary>
        public List<FlightItemViewModel> MyFlights
        {
            get => _myFlights;
            // Assigning here raises no notification; LoadMyFlights raises PropertyChanged for
            // MyFlights itself after the swap.
            set { _myFlights = value; }
        }

        public DelegateCommand ShowDeparturesPageCommand { get; private set; }
        public DelegateCommand ShowArrivalsPageCommand { get; private set; }
        public DelegateCommand RefreshPageCommand { get; private set; }
        public DelegateCommand SlotAdviceCalendarCommand { get; private set; }
        public DelegateCommand<string> OpenParkingCommand { get; }
        public DelegateCommand<object> ItemAppearingCommand { get; }

        public DelegateCommand SelectSlotAdviceCommand { get; private set; }
        public DelegateCommand CloseSlotAdviceCommand { get; private set; }
        public DelegateCommand SlotAdviceShowFlightCommand { get; private set; }
        public DelegateCommand ClearSlotAdviceCommand { get; private set; }

        public WaitingTimesViewModel WaitingTimeViewModel
        {
            get => _waitingTimeViewModel;
            set => Set(ref _waitingTimeViewModel, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => Set(ref _isRefreshing, value);
        }

        public bool IsQueueTimesVisible
        {
            get => _isQueueTimesVisible;
            set => Set(ref _isQueueTimesVisible, value);
        }

        public FlightItemViewModel MyCurrentSelectedFlight
        {
            get => _myCurrentSelectedFlight;
            set
            {
                // Navigation happens only when the value really changes to a non-null flight.
                // ShowFlightDetails then resets it to null, which re-enters this setter harmlessly
                // and lets the same flight be tapped again.
                if (Set(ref _myCurrentSelectedFlight, value) && _myCurrentSelectedFlight != null)
                {
                    ShowFlightDetails(_myCurrentSelectedFlight);
                }
            }
        }

        /// <summary>
        /// False both for a null list and for an empty one; true as soon as any subscribed flight
        /// reports a negative status.
        /// </summary>
        public bool HasNegativeStatus => MyFlights?.FirstOrDefault(st => st.HasNegativeStatus) != null;

        /// <summary>
        /// With 6 items, indexes 0 to 5 map to items, while -1 or 6 yields null, so the view can
        /// restore a scroll position without indexing out of range.
        /// </summary>
        public object LastItemToAppear =>
            _lastItemIndexToAppear < 0 || _lastItemIndexToAppear >= Items.Count ? null : Items[_lastItemIndexToAppear];

        public ContentItemViewModel ParkingItem
        {
            get => _parkingItem;
            set => Set(ref _parkingItem, value);
        }

        public List<ContentItemViewModel> OfferCards { get; set; }

        public ImportantMessagesViewModel ImportantMessages { get; }

        /// <summary>
        /// Set by the view; OnAppearing invokes it with the previously selected item and false
        /// before clearing the selection.
        /// </summary>
        public Action<object, bool> ScrollToItemHook { get; set; }

        public Action<double, double, bool> ScrollToPositionHook { get; set; }


        public StartPageViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation navigation,
            ITalsarioApi api,
            IMyFlightsService myFlightsService,
            IImportantInfoService importantInfoService,
            IQueueTimeService queueTimeService,
            IDeepLinkingService deepLinkingService,
            IAnalyticsRecorder analyticsRecorder,
            IMessagingCenterShim msgCenter,
            IConfigurationService configurationService
            )
            : base(dispatcher, navigation)
        {
            // Every injected dependency is mandatory; a null one fails construction with
            // ArgumentNullException.
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _myFlightsService = myFlightsService ??
                                throw new ArgumentNullException(nameof(myFlightsService));
            _importantInfoService = importantInfoService ??
                                    throw new ArgumentNullException(nameof(importantInfoService));
            _queueTimeService = queueTimeService ?? throw new ArgumentNullException(nameof(queueTimeService));
            _deepLinkingService = deepLinkingService ??
                                  throw new ArgumentNullException(nameof(deepLinkingService));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));

            // Shares the injected queue-time service, so after its LoadData, LoadData can check
            // _queueTimeService.AirportData to decide IsQueueTimesVisible.
            _waitingTimeViewModel = new WaitingTimesViewModel(_queueTimeService, msgCenter);

            _startPageListHasUnevenRows = true;
            Items = new List<StartPageItemViewModel>();
            OfferCards = new List<ContentItemViewModel>();
            // Uses the base class Navigation, so it must be created after the base constructor has
            // run.
            ImportantMessages = new ImportantMessagesViewModel(Navigation);

            ShowDeparturesPageCommand = new DelegateCommand(ShowDeparturesPage);
            ShowArrivalsPageCommand = new DelegateCommand(ShowArrivalsPage);
            OpenParkingCommand = new DelegateCommand<string>(OpenParkingPage);
            ItemAppearingCommand = new DelegateCommand<object>(ItemAppearing);
            // IsRefreshing is cleared only after both the queue-time and my-flights loads in
            // RefreshPage have completed.
            RefreshPageCommand = new DelegateCommand(async () => { await RefreshPage(); });
            SelectSlotAdviceCommand = new DelegateCommand(ShowSlotAdvicePage);
            CloseSlotAdviceCommand = new DelegateCommand(HideSlotAdvicePage);
            SlotAdviceShowFlightCommand = new DelegateCommand(ShowSlotFlightDetails);
            ClearSlotAdviceCommand = new DelegateCommand(ResetSlotAdvice);

            // This runs the SelectedSlotDate setter, which also starts a search with
            // SlotAdviceText. That text is still null here, so the search returns before touching
            // SlotAdviceFlights, which is only created on the next line.
            SelectedSlotDate = DateTime.Today;
            SlotAdviceFlights = new ObservableRangeCollection<SlotAdviceItemViewModel>();
            MinSlotDate = DateTime.Today;
            // The window comes from the current airport's slot advice settings, with 3 days as the
            // fallback; MaxDaysInFuture of 5 gives today plus 5 days.
            MaxSlotDate = DateTime.Today.AddDays(ViewModelLocator.Instance.CurrentAirportViewModel?.SlotAdviceSettings?.MaxDaysInFuture ?? 3);
            // The airport's disclaimer is stripped of HTML with CleanHtml; a fixed English
            // sentence is used when no airport or disclaimer is set.
            DisclaimerString =
                ViewModelLocator.Instance.CurrentAirportViewModel?.SlotAdviceSettings?.Disclaimer?.CleanHtml() ??
                "As a traveller you need to verify the correctness with your airline";




            // These handlers only reset flags and visibility state; the actual rebuild waits for
            // the next OnAppearing.
            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);
            _msgCenter.Subscribe("MyFlightsChanged", OnMyFlightsChanged);
            // The message name is spelled as the publisher uses it. The handler reloads my flights
            // without awaiting the returned task.
            MessagingCenter.Subscribe<string>(this, "NotificationRecieved", (s) =>
            {
                LoadMyFlights();
            });
            // The string argument is a flight UniqueKey; SelectMyFlight opens details only when
            // that key is among MyFlights.
            MessagingCenter.Subscribe<FlightItemViewModel, string>(this, "FlightSelected",
                (sender, arg) => { SelectMyFlight(arg); });
        }

        private void SelectMyFlight(string uniqueKey)
        {
            // Unknown keys leave the current selection untouched.
            var selectedFlight = MyFlights.FirstOrDefault(m => m.UniqueKey == uniqueKey);
            if (selectedFlight != null)
                MyCurrentSelectedFlight = selectedFlight;
        }

        public void StartAnimatingRemarks()
        {
            // Stopping first means repeated starts, such as OnAppearing after LoadData, never
            // leave two timers ticking.
            StopAnimatingRemarks();

            // The first tick comes 5 seconds after the start, then one every 5 seconds.
            _remarksAnimTimer = new Timer(AnimationTimerCallback, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        }

        public void StopAnimatingRemarks()
        {
            _remarksAnimTimer?.Dispose();
            _remarksAnimTimer = null;
        }

        private void UpdateRemarksAnimations()
        {
            foreach (var flight in MyFlights)
                flight.MoveToNextRemarkString();
        }

        private void AnimationTimerCallback(object state)
        {
            // Timer callbacks run on a thread-pool thread, so the bound flight view models are
            // advanced on the main thread instead.
            Dispatcher.InvokeOnMainThread(UpdateRemarksAnimations);
        }

        private void ItemAppearing(object itemIndex)
        {
            // Appearance events are ignored while a full load rebuilds Items, since indices
            // reported then refer to a list being replaced.
            if (IsBusy)
                return;

            // The command parameter must be a boxed int; any other type throws at this cast.
            _lastItemIndexToAppear = (int)itemIndex;
        }

        public override async void OnAppearing()
        {
            if (IsBusy)
                return;

            // Configuration is reloaded, and awaited, before the staleness check so the rest of
            // the load uses current settings.
            if (_configurationService.NeedsUpdate)
            {
                await ServiceLocator.Instance.ConfigurationService.LoadConfigurations();
            }

            // _lastRefreshed starts at DateTime.MinValue, but on the very first appearance
            // _hasLoadedData is false anyway, so the huge delta does not matter.
            var deltaSinceLastRefresh = DateTime.Now - _lastRefreshed;

            // Last refresh 90 seconds ago gives a full reload; 30 seconds ago keeps the light path
            // below.
            if (_hasLoadedData && deltaSinceLastRefresh.TotalSeconds >= 60)
                _hasLoadedData = false;

            if (_hasLoadedData)
            {
                // Light path: restore the scroll position, reload only my flights, and restart
                // both timers.
                if (SelectedItem != null)
                    ScrollToItemHook?.Invoke(SelectedItem, false);

                SelectedItem = null;

                await LoadMyFlights();

                if (MyFlights.Count > 0)
                    StartAnimatingRemarks();

                StartImportantInfoUpdateTimer();

                return;
            }

            _hasLoadedData = true;
            // Not awaited, so OnAppearing returns while LoadData continues; LoadData's IsBusy flag
            // blocks overlapping loads and item-appearing updates.
            LoadData(false);
        }

        public override void OnDisappearing()
        {
            // Resetting IsBusy here means the next OnAppearing is not skipped by the busy guard.
            IsBusy = false;
            SelectedItem = null;
            StopAnimatingRemarks();

            StopImportantInfoUpdateTimer();
        }

        private void ShowArrivalsPage()
        {
            _analyticsRecorder.RecordTapOrClick(KnownPage.Flights.ToString(), FlightsType.Arrival.ToString());
            // The Flights page reads the "flightType" key, set to Arrival here and Departure in
            // ShowDeparturesPage.
            Navigation.GoToAsync(KnownPage.Flights,
                new Dictionary<string, string>
                {
                            { "flightType", FlightsType.Arrival.ToString() }
                });
        }

        private void ShowDeparturesPage()
        {
            _analyticsRecorder.RecordTapOrClick(KnownPage.Flights.ToString(), FlightsType.Departure.ToString());
            Navigation.GoToAsync(KnownPage.Flights,
                new Dictionary<string, string>
                {
                            { "flightType", FlightsType.Departure.ToString() }
                });
        }

        private async Task RefreshPage()
        {
            // Passing true asks the queue-time view model to reload with its caches ignored; my
            // flights are reloaded after it.
            await WaitingTimeViewModel.LoadData(true);
            await LoadMyFlights();
            IsRefreshing = false;
        }

        private void ShowFlightDetails(FlightItemViewModel flight)
        {
            if (flight == null)
                return;

            // The date is written with the invariant culture, so the string does not depend on the
            // device's regional settings.
            var parameters = new NavigationParameters
            {
                { "flightId", flight.FlightId },
                { "flightType", (flight.IsArriving ? FlightsType.Arrival : FlightsType.Departure).ToString() },
                { "fetch", true },
                { "date", flight.ScheduledDateTime.ToString(CultureInfo.InvariantCulture) },
                { "airport", flight.AirportIata }
            };

            // Analytics receives the parameters object's ToString output as its detail value.
            _analyticsRecorder.RecordTapOrClick(KnownPage.FlightDetails.ToString(), parameters.ToString());

            // Clearing the selection before pushing lets the same flight trigger navigation again
            // on the next tap.
            MyCurrentSelectedFlight = null;

            Navigation.PushAsync(KnownPage.FlightDetails, parameters, true);
        }

        /// <summary>
        /// Variant for flights that are not in MyFlights; the slot advice flow passes a flight
        /// number as flightId and false for isArriving.
        /// </summary>
        private void ShowFlightDetails(string flightId, bool isArriving, DateTime scheduledTime, string airportIata)
        {
            var parameters = new NavigationParameters
            {
                { "flightId", flightId },
                { "flightType", (isArriving ? FlightsType.Arrival : FlightsType.Departure).ToString() },
                { "fetch", true },
                { "date", scheduledTime.ToString(CultureInfo.InvariantCulture) },
                { "airport", airportIata }
            };

            _analyticsRecorder.RecordTapOrClick(KnownPage.FlightDetails.ToString(), parameters.ToString());

            MyCurrentSelectedFlight = null;
            Navigation.PushAsync(KnownPage.FlightDetails, parameters, true);
        }


        private void OpenParkingPage(string link)
        {
            _analyticsRecorder.RecordTapOrClick(KnownPage.Parking.ToString(), link);
            // The raw link is formatted by WebViewUrlHelper before being handed to the
            // deep-linking service.
            _deepLinkingService.NavigateTo(WebViewUrlHelper.FormatUrl(link));
        }

        /// <summary>
        /// Builds a complete replacement list before publishing it. On any load error the new list
        /// is empty, so MyFlights becomes empty rather than keeping older entries.
        /// </summary>
        private async Task LoadMyFlights()
        {
            if (_isLoadingMyFlights)
                return;

            _isLoadingMyFlights = true;
            var newFlights = new List<FlightItemViewModel>();
            try
            {
                if (_firstLoadCompleted)
                    await _myFlightsService.RefreshFlights();

                // A copy of the service's flights is taken, so later changes inside the service do
                // not alter the list published below.
                newFlights = new List<FlightItemViewModel>(_myFlightsService.GetFlights());
            }
            catch (AggregateException age)
            {
                // Both catch blocks behave the same way; the error is reported to the crash
                // handler and the page continues with no flights.
                newFlights.Clear();
                ServiceLocator.Instance.CrashHandler.ReportError("Failed to refresh subscribed flights", age);
            }
            catch (Exception error)
            {
                newFlights.Clear();
                ServiceLocator.Instance.CrashHandler.ReportError("Failed to refresh subscribed flights", error);
            }

            try
            {
                // Queue times are loaded one flight after another before publication, so the view
                // receives flights that already have them. An exception here skips the swap, but
                // the finally block still clears the guard.
                foreach (var flight in newFlights)
                    await flight.LoadQueueTimes();

                lock (myFlightsLock)
                {
                    // The previous list instance is emptied before being replaced, so anything
                    // still holding that reference sees it empty.
                    MyFlights.Clear();
                    MyFlights = newFlights;
                    RaisePropertyChanged(nameof(MyFlights));
                }
            }
            finally
            {
                _isLoadingMyFlights = false;
            }
        }


        /// <summary>
        /// Full rebuild of the start screen. It clears the current cards, collects new ones into
        /// local lists, and in the finally block publishes them and inserts the feature cards. The
        /// final order is optional important info, header, terminal overview, slot advice, then the
        /// flight card(s), parking and offers.
        /// </summary>
        private async Task LoadData(bool ignoreCaches = false)
        {
            if (!IsBusy)
            {
                MyCurrentSelectedFlight = null;
                ImportantMessages.Clear();

                OfferCards.Clear();
                // The false-then-true toggle raises two change notifications for
                // StartPageListHasUnevenRows around clearing Items, ending at true.
                StartPageListHasUnevenRows = false;
                Items.Clear();
                StartPageListHasUnevenRows = true;

                var newOfferCards = new List<ContentItemViewModel>();
                var newItems = new List<StartPageItemViewModel>();
                // The header goes in first; LoadImportantInfo may insert an ImportantInfo card
                // ahead of it at index 0.
                newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.AirportHeader });

                // Set only after the clears, and it also blocks OnAppearing and ItemAppearing
                // until the finally block resets it.
                IsBusy = true;

                try
                {
                    // Runs before my flights so that any important info card lands at the top of
                    // the new list.
                    await LoadImportantInfo(newItems);

                    //////////////////////////////////////////////////////////////////
                    // My Flights
                    var hasSubscribedFlights = false;
                    await LoadMyFlights();
                    // With subscribed flights, the list card plus a small add card are shown;
                    // without them, a large add card is shown instead.
                    if (MyFlights.Count > 0)
                    {
                        hasSubscribedFlights = true;
                        newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.MyFlights });
                        newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.AddFlightsSmall });
                    }
                    else
                    {
                        newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.AddFlightsLarge });
                    }

                    // Queue times load only when the current airport flags support for them, and
                    // become visible only if the service actually holds airport data afterwards.
                    if (ViewModelLocator.Instance.CurrentAirportViewModel?.Airport?.HasQueueTimes == true)
                    {
                        await WaitingTimeViewModel.LoadData(ignoreCaches);
                        IsQueueTimesVisible = _queueTimeService?.AirportData != null;
                    }
                    else
                        IsQueueTimesVisible = false;

                    //////////////////////////////////////////////////////////////////
                    // Offers and Parking
                    var startScreenCards = await _api.LoadStartScreen();

                    // Parking items are always added; "AppPuffBlock" items become offer cards only
                    // when no flights are subscribed; every other content type is dropped.
                    foreach (var item in startScreenCards.Items)
                    {
                        var contentItem = new ContentItemViewModel(_deepLinkingService, item);

                        if (item.ContentType == "AppParkingPuff")
                        {
                            ParkingItem = contentItem;
                            newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.ParkingCard, Data = contentItem });
                        }
                        else if (!hasSubscribedFlights)
                        {
                            if (item.ContentType == "AppPuffBlock")
                            {
                                newOfferCards.Add(contentItem);
                                newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.OfferCard, Data = contentItem });
                            }
                        }
                    }

                    //////////////////////////////////////////////////////////////////
                    // Offers from the latest tracked Flight (if exist)
                    if (hasSubscribedFlights)
                    {
                        // Flight-specific offers use the first subscribed flight and today's date
                        // from ToSwedishDateTime; they replace the generic offers skipped above.
                        var latestFlightCards = await _api.LoadStartScreenForFlight(MyFlights[0].FlightId, DateTime.Now.ToSwedishDateTime().Date);
                        if (latestFlightCards != null)
                            foreach (var item in latestFlightCards?.Items)
                            {
                                var contentItem = new ContentItemViewModel(_deepLinkingService, item);

                                newOfferCards.Add(contentItem);
                                newItems.Add(new StartPageItemViewModel { ItemType = StartPageItemType.OfferCard, Data = contentItem });
                            }
                    }
                }
                catch (Exception e)
                {
                    // Any failure shows an alert, and the finally block still publishes whatever
                    // cards were gathered before the error.
                    ServiceLocator.Instance.PopupService.DisplayAlert("Error loading data", e.Message, "OK");
                }
                finally
                {
                    // Publishing happens here, so a partial load still produces a consistent list
                    // and clears the busy flag.
                    _firstLoadCompleted = true;
                    SelectedItem = null;
                    IsBusy = false;
                    _lastRefreshed = DateTime.Now;

                    OfferCards = newOfferCards ?? new List<ContentItemViewModel>();
                    Items = newItems ?? new List<StartPageItemViewModel>();

                    // Slot advice visibility is refreshed just before its card is inserted, so the
                    // insert uses the current airport setting.
                    SyncSlotAdviceState();
                    SyncSlotadviceCellState();

                    // CrowdLevelsVisible is read here with the value from the last
                    // SyncCrowdLevelState, since this block's own crowd-level sync runs further
                    // down.
                    SyncAirportInformationCellState();

                    // Items and OfferCards were reassigned without notification, so both are
                    // raised explicitly once every insert is done.
                    RaisePropertyChanged(nameof(Items));
                    RaisePropertyChanged(nameof(OfferCards));
                    ImportantMessages.FinishedAddingItems();

                    SyncCrowdLevelState();

                    // Remarks animate only when there is at least one subscribed flight, matching
                    // the light path in OnAppearing.
                    if (MyFlights.Count > 0)
                        StartAnimatingRemarks();

                    StartImportantInfoUpdateTimer();
                }
            }
        }

        public async Task<bool> LoadFlightListBySearchInput()
        {
            // Uses SlotAdviceDate and SearchFlightInput, not SelectedSlotDate and SlotAdviceText,
            // and stores the result in the flights field.
            flights = await ServiceLocator.Instance.TalsarioApi.GetSlotAdviceFlightsBySearchInput(ViewModelLocator.Instance.CurrentAirportViewModel.IATA, SlotAdviceDate,Strings.Language, SearchFlightInput);
            // True whenever the API returned a list, even an empty one; false only for null.
            return flights != null;
        }


        /// <summary>
        /// With isRefreshing true, as from the 30-second timer, messages and the card are updated
        /// but no urgent modal opens. An empty result leaves the current messages and card as they
        /// are.
        /// </summary>
        private async Task LoadImportantInfo(List<StartPageItemViewModel> newItems, bool isRefreshing = false)
        {
            var importantMessages = await _importantInfoService.Load();
            var hasImportantInfo = importantMessages.Count > 0;

            lock (ImportantInfoLockObj)
            {
                if (hasImportantInfo)
                {
                    // The message collection and the items list are changed on the main thread,
                    // and the lock is released once this work has been handed to the dispatcher.
                    Dispatcher.InvokeOnMainThread(() =>
                    {
                        ImportantMessages.Clear();
                        importantMessages.ForEach(x => ImportantMessages.Items.Add(x));

                        // The check keeps timer refreshes, which pass the live Items list, from
                        // adding a second ImportantInfo card at the top.
                        if (!newItems.Any() || newItems[0].ItemType != StartPageItemType.ImportantInfo)
                            newItems.Insert(0, new StartPageItemViewModel { ItemType = StartPageItemType.ImportantInfo });


                        // On a normal load, the first urgent message is opened modally by its
                        // NewsGuid, and the selection is cleared first.
                        if (_importantInfoService.AnyUrgentMessages && !isRefreshing)
                        {
                            var parameters = new NavigationParameters
                            {
                                { "newsGuid", importantMessages.First(x => x.Urgent).NewsGuid.ToString() }
                            };

                            SelectedItem = null;
                            Navigation.PushModalAsync(KnownPage.ImportantInfo, parameters, true);
                        }
                    });
                }
            }
        }
        
        /// <summary>
        /// The terminal overview card is inserted right after the header. With important messages
        /// the list starts [ImportantInfo, Header], so the index is 2; without them it is 1.
        /// </summary>
        private void SyncAirportInformationCellState()
        {
            if (IsQueueTimesVisible || CrowdLevelsVisible)
                Items.Insert(1 + (ImportantMessages.Items.Count > 0 ? 1 : 0), new StartPageItemViewModel() { ItemType = StartPageItemType.TerminalOverview });
        }

        /// <summary>
        /// Uses the same index as the terminal overview insert, which runs after this one and
        /// pushes the slot advice card one place down.
        /// </summary>
        private void SyncSlotadviceCellState()
        {
            if (SlotAdviceVisible)
                Items.Insert(1 + (ImportantMessages.Items.Count > 0 ? 1 : 0), new StartPageItemViewModel() { ItemType = StartPageItemType.SlotAdviceCard });
        }


        /// <summary>
        /// The important info cache is invalidated so the next load fetches the new airport's
        /// messages. Crowd levels and slot advice visibility update at once, while Items is rebuilt
        /// on the next appearance.
        /// </summary>
        public void OnAirportChanged()
        {
            _importantInfoService.InvalidateCache();
            _hasLoadedData = false;
            SyncCrowdLevelState();
            SyncSlotAdviceState();
        }

        private void OnMyFlightsChanged()
        {
            // Only marks the data as stale; the reload waits for the next OnAppearing.
            _hasLoadedData = false;
        }

        private void SyncCrowdLevelState()
        {
            // Crowd levels show only when the current airport's mobile settings enable them;
            // missing settings count as disabled.
            CrowdLevelsVisible = ViewModelLocator.Instance.CurrentAirportViewModel?.MobileSettings?.MobileFeatures?.CrowdLevelsEnabled ?? false;
            if (CrowdLevelsVisible)
                _ = LoadCrowdLevels();
        }

        /// <summary>
        /// Refreshes crowd data for the current airport, then formats the four fixed terminal
        /// codes. For example, T2 at 3 with crowLevelMax 5 and T3 with max 0 give the text "T2
        /// 3/5"; T3 is left out.
        /// </summary>
        private async Task LoadCrowdLevels()
        {
            var iata = ViewModelLocator.Instance.CurrentAirportViewModel.IATA;
            await ServiceLocator.Instance.CrowdLevelsService.Refresh(iata);
            var levels = new[] { "T2", "T3", "T4", "T5" }
                .Select(terminal => (terminal, level: ServiceLocator.Instance.CrowdLevelsService.GetCrowdLevelsFor(iata, terminal)))
                .Where(x => x.level.crowLevelMax > 0).ToList();
            CrowdLevelsText = string.Join("\n", levels.Select(x => $"{x.terminal}  {x.level.crowdLevel}/{x.level.crowLevelMax}"));
            // The label uses the newest lastUpdated among the kept terminals, formatted with
            // ToTime; it is an empty string when none are kept.
            CrowdLevelsUpdated = levels.Any() ? $"{Strings.Updated} {levels.Max(x => x.level.lastUpdated).ToTime()}" : "";
        }

        private void SyncSlotAdviceState()
        {
            // A missing airport or missing settings count as disabled.
            SlotAdviceVisible = ViewModelLocator.Instance.CurrentAirportViewModel?.SlotAdviceSettings?.SlotAdviceEnabled ?? false;
        }

        public void StartImportantInfoUpdateTimer()
        {
            // Stopping first keeps a single refresh timer even when start is called repeatedly.
            StopImportantInfoUpdateTimer();

            // The first refresh comes 30 seconds after the start, then one every 30 seconds.
            _importantInfoUpdateTimer = new Timer(UpdateInfoTimerCallback, null, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
        }

        public void StopImportantInfoUpdateTimer()
        {
            _importantInfoUpdateTimer?.Dispose();
            _importantInfoUpdateTimer = null;
        }

        /// <summary>
        /// Runs on a thread-pool thread. RefreshImportantInfo is not awaited and handles its own
        /// main-thread work, while the queue-time reload is posted to the main thread explicitly.
        /// </summary>
        private void UpdateInfoTimerCallback(object state)
        {
            RefreshImportantInfo();

            if (IsQueueTimesVisible)
            {
                Dispatcher.InvokeOnMainThread(() =>
                {
                    _waitingTimeViewModel.LoadData(true);
                });
            }
        }

        private async Task RefreshImportantInfo()
        {
            // Passing the live Items list lets a newly arrived message add its card to the list
            // already on screen.
            await LoadImportantInfo(Items, true);
            ImportantMessages.FinishedAddingItems();
        }


        #region SlotAdvice
        public ObservableRangeCollection<SlotAdviceItemViewModel> SlotAdviceFlights { get; set; }

        public bool SlotPopupVisible
        {
            get => _slotPopupVisible;
            set => Set(ref _slotPopupVisible, value);
        }

        public bool SlotFlightSelected
        {
            get => _slotFlightSelected;
            set => Set(ref _slotFlightSelected, value);
        }

        /// <summary>
        /// Every assignment calls the handler, including the false written by ResetSlotAdvice; the
        /// handler returns at once for false.
        /// </summary>
        public bool SlotToFavoritesSwitch
        {
            get => _slotToFavoritesSwitch;
            set
            {
                Set(ref _slotToFavoritesSwitch, value);
                HandleSlotAdviceToFavorite(_slotToFavoritesSwitch);
            }
        }

        public string SlotAdviceRecommendationText
        {
            get => _slotAdviceRecommendationText;
            set => Set(ref _slotAdviceRecommendationText, value);
        }
        public string SlotAdviceRecommendationText0
        {
            get => _slotAdviceRecommendationText0;
            set => Set(ref _slotAdviceRecommendationText0, value);
        }
        public string SlotAdviceRecommendationText1
        {
            get => _slotAdviceRecommendationText1;
            set => Set(ref _slotAdviceRecommendationText1, value);
        }
        public string SlotAdviceRecommendationText2
        {
            get => _slotAdviceRecommendationText2;
            set => Set(ref _slotAdviceRecommendationText2, value);
        }
        public string SlotAdviceRecommendationText3
        {
            get => _slotAdviceRecommendationText3;
            set => Set(ref _slotAdviceRecommendationText3, value);
        }
        public string SlotAdviceRecommendationText4
        {
            get => _slotAdviceRecommendationText4;
            set => Set(ref _slotAdviceRecommendationText4, value);
        }

        public string SlotFlightInfoText
        {
            get => _slotFlightInfoText;
            set => Set(ref _slotFlightInfoText, value);
        }

        /// <summary>
        /// Any assigned value only triggers an update: the text is "Today" for today's date,
        /// otherwise SelectedSlotDate in "d MMM" form, such as "5 Mar".
        /// </summary>
        public string SlotAdviceDateText
        {
            get => _slotAdviceDateText;
            set
            {
                if (SelectedSlotDate.Date == DateTime.Today)
                    Set(ref _slotAdviceDateText, Strings.Today);
                else
                    Set(ref _slotAdviceDateText,
                        SelectedSlotDate.Date.ToString("d MMM", CultureInfo.InvariantCulture));
            }
        }
        public string DisclaimerString
        {
            get => _disclaimerString;
            set => Set(ref _disclaimerString, value);
        }

        /// <summary>
        /// Each assignment starts a search; any non-null text, including an empty string, goes to
        /// the service.
        /// </summary>
        public string SlotAdviceText
        {
            get => _slotAdviceText;
            set
            {
                Set(ref _slotAdviceText, value);
                SearchSlotAdviceFlights(_slotAdviceText);
            }
        }

        /// <summary>
        /// Setting null only clears the field, because SelectSlotAdviceFlight returns early for
        /// null.
        /// </summary>
        public SlotAdviceItemViewModel SelectedSlotFlight
        {
            get => _selectedSlotFlight;
            set
            {
                Set(ref _selectedSlotFlight, value);
                SelectSlotAdviceFlight(_selectedSlotFlight);
            }
        }

        public DateTime MinSlotDate
        {
            get => _minSlotDate;
            set => Set(ref _minSlotDate, value);
        }

        public DateTime MaxSlotDate
        {
            get => _maxSlotDate;
            set => Set(ref _maxSlotDate, value);
        }

        /// <summary>
        /// Order matters: the date is stored first, so the date text and the re-run search both see
        /// the new date.
        /// </summary>
        public DateTime SelectedSlotDate
        {
            get => _selectedSlotDate;
            set
            {
                Set(ref _selectedSlotDate, value);
                SlotAdviceDateText = "";
                SearchSlotAdviceFlights(SlotAdviceText);
            }
        }
        private void ShowSlotAdvicePage()
        {
            SlotPopupVisible = true;
            // Opening the popup clears results left over from a previous search.
            SlotAdviceFlights.Clear();
        }
        private void HideSlotAdvicePage()
        {
            SlotPopupVisible = false;
        }

        /// <summary>
        /// A null search string skips the call. A null result keeps the current list; otherwise the
        /// whole collection is replaced in one range operation.
        /// </summary>
        private async Task SearchSlotAdviceFlights(string searchStr)
        {
            if (searchStr != null)
            {
                var result = await ServiceLocator.Instance.SlotAdviceService.GetSlotAdviceFlights(ViewModelLocator.Instance.CurrentAirportViewModel.Airport.IATA,
                    SelectedSlotDate, Strings.Language, searchStr);
                if (SlotAdviceFlights != null && result != null)
                    SlotAdviceFlights.ReplaceRange(result);
            }
        }
        /// <summary>
        /// Fetches advice for the chosen flight. With 5 or more texts the first five fill the five
        /// slots; with 3 texts only the first is shown and the others are blanked; with none, the
        /// first slot shows Strings.Error.
        /// </summary>
        private async Task SelectSlotAdviceFlight(SlotAdviceItemViewModel slotAdvice)
        {
            if (slotAdvice == null)
                return;

            IsBusy = true;
            var result = await ServiceLocator.Instance.SlotAdviceService.GetSlotAdvice(slotAdvice, Strings.Language);
            // On a null or invalid result an alert is shown and the popup stays open, with the
            // previous advice unchanged.
            if (result == null || !result.IsValidSlotAdvice)
            {
                await ServiceLocator.Instance.PopupService.DisplayAlert(Strings.Error, Strings.ErrorNoFlightsFound, Strings.Ok);
                IsBusy = false;
                return;
            }

            SlotFlightSelected = true;
            var texts = result.PopulateSlotAdviceTexts();
            if (texts.Count >= 5)
            {
                SlotAdviceRecommendationText0 = texts[0];
                SlotAdviceRecommendationText1 = texts[1];
                SlotAdviceRecommendationText2 = texts[2];
                SlotAdviceRecommendationText3 = texts[3];
                SlotAdviceRecommendationText4 = texts[4];
            }
            else if (texts.Count < 5)
            {
                SlotAdviceRecommendationText0 = texts.Count > 0 ? texts[0] : Strings.Error;
                SlotAdviceRecommendationText1 = "";
                SlotAdviceRecommendationText2 = "";
                SlotAdviceRecommendationText3 = "";
                SlotAdviceRecommendationText4 = "";
            }

            SlotFlightInfoText = result.SlotAdviceText;
            HideSlotAdvicePage();
            IsBusy = false;
        }

        /// <summary>
        /// Looks up the departure flight from the selected slot's date and flight number,
        /// subscribes to it, resets the slot advice state, then runs OnAppearing to reload the
        /// screen.
        /// </summary>
        private async Task HandleSlotAdviceToFavorite(bool add)
        {
            if (!add)
                return;

            IsBusy = true;
            var flight = await ServiceLocator.Instance.FlightsService.LoadDepartureFlight(
                SelectedSlotFlight.DepartureDateTime, SelectedSlotFlight.FlightNo);
            if (flight == null)
            {
                await ServiceLocator.Instance.PopupService.DisplayAlert(Strings.Error, Strings.AnErrorHasOccurredPleaseTryAgain, Strings.Ok);
                IsBusy = false;
                return;
            }

            // The flight is subscribed before ResetSlotAdvice clears SelectedSlotFlight, whose
            // values were already used above.
            ServiceLocator.Instance.MyFlightsService.SubscribeToFlight(flight);
            ResetSlotAdvice();
            IsBusy = false;
            // IsBusy is cleared just before, so OnAppearing passes its busy guard and takes the
            // light or full path depending on _hasLoadedData.
            OnAppearing();
        }

        /// <summary>
        /// Order of effects: clearing SelectedSlotFlight does nothing more, setting the date
        /// re-runs the search with the old text, setting "" searches again, then the results are
        /// emptied and the switch turns off.
        /// </summary>
        private void ResetSlotAdvice()
        {
            SlotFlightSelected = false;
            SelectedSlotFlight = null;
            SelectedSlotDate = DateTime.Today;
            SlotAdviceText = "";
            SlotAdviceFlights.ReplaceRange(new ObservableRangeCollection<SlotAdviceItemViewModel>());
            SlotToFavoritesSwitch = false;
        }

        private void ShowSlotFlightDetails()
        {
            // The busy flag is set around a synchronous call; the page push inside is not awaited.
            IsBusy = true;
            ShowFlightDetails(SelectedSlotFlight.FlightNo, false, SelectedSlotFlight.DepartureDateTime, SelectedSlotFlight.AirportIata);
            IsBusy = false;
        }

        /// <summary>
        /// Filled only by LoadFlightListBySearchInput.
        /// </summary>
        private List<SlotAdviceFlight> flights;
        private string _searchFlightInput = "";
        /// <summary>
        /// Computed once when the instance is created, so it keeps that day's date for the lifetime
        /// of this view model.
        /// </summary>
        private string _slotAdviceDate = DateTime.Today.Date.ToString("yyyy-MM-dd");
        private bool _isRefreshing;
        private bool _slotPopupVisible;
        private bool _slotFlightSelected;
        private bool _slotToFavoritesSwitch;
        private string _slotAdviceRecommendationText;
        private string _slotAdviceRecommendationText0;
        private string _slotAdviceRecommendationText1;
        private string _slotAdviceRecommendationText2;
        private string _slotAdviceRecommendationText3;
        private string _slotAdviceRecommendationText4;
        private string _slotFlightInfoText;
        private string _slotAdviceDateText;
        private string _disclaimerString;
        private string _slotAdviceText;
        private SlotAdviceItemViewModel _selectedSlotFlight;
        private DateTime _minSlotDate = DateTime.Today;
        /// <summary>
        /// Replaced in the constructor by the airport-based limit.
        /// </summary>
        private DateTime _maxSlotDate = DateTime.Today.AddDays(3);
        private DateTime _selectedSlotDate;

        #endregion
        #region Dispose
        private bool disposedValue = false;

        /// <summary>
        /// With disposing true, both timers are released. The flag makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _remarksAnimTimer?.Dispose();
                    _remarksAnimTimer = null;
                    StopImportantInfoUpdateTimer();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Disposes managed resources through the virtual overload.
            Dispose(true);
        }
        #endregion
    }
}
