/*
 * Gives the app one place to get page view models from, each built with services taken from
 * ServiceLocator. Most are held in Lazy fields set up in the constructor: each is built on its
 * first read and the same object is returned after that. FlightDetailsPageViewModel,
 * ImportantInfoPageViewModel, InfoScreenPageViewModel and ProvideFeedbackPageViewModel build a new
 * object on every read instead. The dispatcher and navigation manager are fetched when the locator
 * is built. The other services are fetched only when a given view model is first created. So
 * ServiceLocator must already be usable when Instance is first read.
 */
using System;
using FenriNix.Services;
using FenriNix.ViewModels;
using FenriNix.ViewModels.Airports;
using FenriNix.ViewModels.Debug;
using FenriNix.ViewModels.Feedback;
using FenriNix.ViewModels.Flights;
using FenriNix.ViewModels.InfoScreen;
using FenriNix.ViewModels.ListPicker;
using FenriNix.ViewModels.Loading;
using FenriNix.ViewModels.Maps;
using FenriNix.ViewModels.More;
using FenriNix.ViewModels.Onboarding;
using FenriNix.ViewModels.Parking;
using FenriNix.ViewModels.SalesPoints;
using FenriNix.ViewModels.Start;
using FenriNix.ViewModels.Taxi;
using FenriNix.ViewModels.Terminals;
using FenriNix.ViewModels.Transportation;
using FenriNix.ViewModels.WebViews;

namespace FenriNix.ViewModels
{
    public class ViewModelLocator
    {


        /// <summary>
        /// Built on the first read of Instance using the parameterless constructor; because this
        /// Lazy is thread-safe, racing first reads still get a single locator.
        /// </summary>
        static readonly Lazy<ViewModelLocator> _instance = new Lazy<ViewModelLocator>(isThreadSafe: true);
        public static ViewModelLocator Instance => _instance.Value;

        readonly Lazy<CurrentAirportViewModel> _currentAirportViewModel;
        /// <summary>
        /// Shared instance; it is created on first read and reused for the life of the locator.
        /// </summary>
        public CurrentAirportViewModel CurrentAirportViewModel => _currentAirportViewModel.Value;

        readonly Lazy<MainPageViewModel> _mainPageViewModel;
        public MainPageViewModel MainPageViewModel => _mainPageViewModel.Value;

        readonly Lazy<LoadingPageViewModel> _loadingPageViewModel;
        public LoadingPageViewModel LoadingPageViewModel => _loadingPageViewModel.Value;

        readonly Lazy<StartPageViewModel> _startPageViewModel;
        public StartPageViewModel StartPageViewModel => _startPageViewModel.Value;

        readonly Lazy<FlightsViewModel> _flightsViewModel;
        public FlightsViewModel FlightsViewModel => _flightsViewModel.Value;

        /// <summary>
        /// Each read builds a new object with empty state, so reading this property twice gives two
        /// different view models; its services are fetched from ServiceLocator.Instance at that
        /// moment.
        /// </summary>
        public FlightDetailsPageViewModel FlightDetailsPageViewModel => new FlightDetailsPageViewModel(
                            ServiceLocator.Instance.UIDispatcher,
                            ServiceLocator.Instance.NavigationManager,
                            ServiceLocator.Instance.FlightsService,
                            ServiceLocator.Instance.MyFlightsService,
                            ServiceLocator.Instance.TalsarioApi,
                            ServiceLocator.Instance.DeepLinkingService,
                            ServiceLocator.Instance.PopupService,
                            ServiceLocator.Instance.AnalyticsRecorder);

        readonly Lazy<ParkingPageViewModel> _parkingPageViewModel;
        public ParkingPageViewModel ParkingPageViewModel => _parkingPageViewModel.Value;

        readonly Lazy<MapsPageViewModel> _mapsPageViewModel;
        public MapsPageViewModel MapsPageViewModel => _mapsPageViewModel.Value;

        readonly Lazy<SelectAirportPageViewModel> _selectAirportPageViewModel;
        public SelectAirportPageViewModel SelectAirportPageViewModel => _selectAirportPageViewModel.Value;

        readonly Lazy<OnboardingPageViewModel> _onboardingPageViewModel;
        public OnboardingPageViewModel OnboardingPageViewModel => _onboardingPageViewModel.Value;

        readonly Lazy<MorePageViewModel> _morePageViewModel;
        public MorePageViewModel MorePageViewModel => _morePageViewModel.Value;

        readonly Lazy<SalesPointsPageViewModel> _salesPointsPageViewModel;
        public SalesPointsPageViewModel SalesPointsPageViewModel => _salesPointsPageViewModel.Value;

        readonly Lazy<SalesPointDetailsPageViewModel> _salesPointDetailsPageViewModel;
        public SalesPointDetailsPageViewModel SalesPointDetailsPageViewModel => _salesPointDetailsPageViewModel.Value;

        readonly Lazy<TaxiPageViewModel> _taxiPageViewModel;
        public TaxiPageViewModel TaxiPageViewModel => _taxiPageViewModel.Value;

        readonly Lazy<TransportationPageViewModel> _transportationPageViewModel;
        /// <summary>
        /// Shared across visits, so any state the transportation page holds survives leaving and
        /// coming back to it.
        /// </summary>
        public TransportationPageViewModel TransportationPageViewModel => _transportationPageViewModel.Value;

        readonly Lazy<ShowMapPageViewModel> _showMapPageViewModel;
        public ShowMapPageViewModel ShowMapPageViewModel => _showMapPageViewModel.Value;

        readonly Lazy<ViewWebContentPageViewModel> _viewWebContentPageViewModel;
        /// <summary>
        /// A single shared instance; the web view page relies on this to remember its last url and
        /// loaded flag between navigations.
        /// </summary>
        public ViewWebContentPageViewModel ViewWebContentPageViewModel => _viewWebContentPageViewModel.Value;

        readonly Lazy<TerminalFilterPageViewModel> _terminalFilterPageViewModel;
        public TerminalFilterPageViewModel TerminalFilterPageViewModel => _terminalFilterPageViewModel.Value;

        readonly Lazy<ListPickerPageViewModel> _listPickerPageViewModel;
        public ListPickerPageViewModel ListPickerPageViewModel => _listPickerPageViewModel.Value;

        /// <summary>
        /// Also built new on every read; no instance is kept.
        /// </summary>
        public ImportantInfoPageViewModel ImportantInfoPageViewModel => new ImportantInfoPageViewModel(
            ServiceLocator.Instance.UIDispatcher,
                            ServiceLocator.Instance.NavigationManager,
                            ServiceLocator.Instance.ImportantInfoService);

        /// <summary>
        /// Reads the services straight from ServiceLocator.Instance on each read and does not use
        /// the references taken in the constructor.
        /// </summary>
        public InfoScreenPageViewModel InfoScreenPageViewModel => new InfoScreenPageViewModel(
                            ServiceLocator.Instance.UIDispatcher,
                            ServiceLocator.Instance.NavigationManager,
                            ServiceLocator.Instance.TalsarioApi
                            );


        readonly Lazy<DebugPageViewModel> _debugPageViewModel;
        public DebugPageViewModel DebugPageViewModel => _debugPageViewModel.Value;

        /// <summary>
        /// A new instance per read, so each feedback page starts from a fresh view model.
        /// </summary>
        public ProvideFeedbackPageViewModel ProvideFeedbackPageViewModel => new ProvideFeedbackPageViewModel(
            ServiceLocator.Instance.UIDispatcher,
                            ServiceLocator.Instance.NavigationManager,
                            ServiceLocator.Instance.TalsarioApi,
                            ServiceLocator.Instance.PopupService);

        readonly Lazy<UserSettingsViewModel> _userSettingsViewModel;
        public UserSettingsViewModel UserSettingsViewModel => _userSettingsViewModel.Value;

        /// <summary>
        /// Only sets up factories; no view model is built here.
        /// </summary>
        public ViewModelLocator()
        {
            // These two objects are fetched now, so every lazily built view model gets these same
            // references even if the service locator hands out others later.
            var dispatcher = FenriNix.Services.ServiceLocator.Instance.UIDispatcher;
            var navigation = FenriNix.Services.ServiceLocator.Instance.NavigationManager;
            // The locator itself is captured instead of its services, so each service property is
            // read inside a factory when that view model is first created.
            var sl = FenriNix.Services.ServiceLocator.Instance;

            // With isThreadSafe false the Lazy does no locking, and its behaviour when first reads
            // come at the same time is undefined; it depends on the first read not overlapping
            // another.
            _loadingPageViewModel = new Lazy<LoadingPageViewModel>(() => new LoadingPageViewModel(
                    dispatcher,
                    navigation,
                    sl.ConfigurationService,
                    sl.AppSettings,
                    sl.PopupService,
                    sl.FlightsService,
                    sl.MyFlightsService,
                    sl.LocationManager,
                    sl.ImportantInfoService,
                    sl.MessageCenter), isThreadSafe: false);
            // Thread-safe: racing first reads all get one instance, and the factory runs once.
            _currentAirportViewModel = new Lazy<CurrentAirportViewModel>(() => new CurrentAirportViewModel(sl.MessageCenter, sl.AppSettings), isThreadSafe: true);
            _mainPageViewModel = new Lazy<MainPageViewModel>(() => new MainPageViewModel(
                dispatcher,
                navigation), isThreadSafe: false);
            // Also thread-safe, so the start page view model is created only once even if several
            // threads ask for it at the same time.
            _startPageViewModel = new Lazy<StartPageViewModel>(() => new StartPageViewModel(
                dispatcher,
                navigation,
                sl.TalsarioApi,
                sl.MyFlightsService,
                sl.ImportantInfoService,
                sl.QueueTimeService,
                sl.DeepLinkingService,
                sl.AnalyticsRecorder,
                sl.MessageCenter,
                sl.ConfigurationService), isThreadSafe: true);
            // No isThreadSafe argument is given, so this Lazy uses the default mode, which is
            // fully thread-safe.
            _flightsViewModel = new Lazy<FlightsViewModel>(() => new FlightsViewModel(
                    dispatcher,
                    navigation,
                    sl.FlightsService,
                    sl.MyFlightsService,
                    sl.MessageCenter,
                    sl.AnalyticsRecorder));
            // Like most of the factories below, this one does no locking, so the first read has to
            // come from one thread at a time.
            _parkingPageViewModel = new Lazy<ParkingPageViewModel>(() => new ParkingPageViewModel(
                dispatcher,
                navigation,
                sl.ConfigurationService,
                sl.PopupService,
                sl.DeepLinkingService), isThreadSafe: false);
            _mapsPageViewModel = new Lazy<MapsPageViewModel>(() => new MapsPageViewModel(
                dispatcher,
                navigation,
                sl.TalsarioApi,
                sl.MessageCenter,
                sl.AnalyticsRecorder), isThreadSafe: false);
            // Thread-safe like the current-airport and start page factories.
            _selectAirportPageViewModel = new Lazy<SelectAirportPageViewModel>(() => new SelectAirportPageViewModel(
                dispatcher,
                navigation,
                sl.ConfigurationService,
                sl.LocationManager), isThreadSafe: true);
            _onboardingPageViewModel = new Lazy<OnboardingPageViewModel>(() => new OnboardingPageViewModel(
                dispatcher,
                navigation,
                sl.AppSettings,
                sl.DevicePermissionsService,
                sl.AnalyticsRecorder), isThreadSafe: false);
            _morePageViewModel = new Lazy<MorePageViewModel>(() => new MorePageViewModel(
                dispatcher,
                navigation,
                sl.AnalyticsRecorder), isThreadSafe: false);
            _salesPointsPageViewModel = new Lazy<SalesPointsPageViewModel>(() => new SalesPointsPageViewModel(
                dispatcher,
                navigation,
                sl.SalesPointsService,
                sl.AnalyticsRecorder,
                sl.MessageCenter), isThreadSafe: false);
            _salesPointDetailsPageViewModel = new Lazy<SalesPointDetailsPageViewModel>(() => new SalesPointDetailsPageViewModel(
                dispatcher,
                navigation,
                sl.SalesPointsService,
                sl.AnalyticsRecorder,
                sl.MessageCenter), isThreadSafe: false);
            _taxiPageViewModel = new Lazy<TaxiPageViewModel>(() => new TaxiPageViewModel(
                dispatcher,
                navigation,
                sl.MessageCenter,
                sl.AnalyticsRecorder), isThreadSafe: false);
            // This view model gets TransportationService and LocationManager, fetched from the
            // locator when the page is first opened.
            _transportationPageViewModel = new Lazy<TransportationPageViewModel>(() => new TransportationPageViewModel(
                dispatcher,
                navigation,
                sl.TransportationService,
                sl.LocationManager,
                sl.AnalyticsRecorder), isThreadSafe: false);
            // The map view model gets InMemoryCache, read from the service locator at first
            // creation.
            _showMapPageViewModel = new Lazy<ShowMapPageViewModel>(() => new ShowMapPageViewModel(
                dispatcher,
                navigation,
                sl.InMemoryCache,
                sl.MessageCenter,
                sl.AnalyticsRecorder), isThreadSafe: false);
            // Because the instance is shared, its url and loaded flag carry over to the next
            // navigation.
            _viewWebContentPageViewModel = new Lazy<ViewWebContentPageViewModel>(() => new ViewWebContentPageViewModel(
                dispatcher,
                navigation), isThreadSafe: false);
            _terminalFilterPageViewModel = new Lazy<TerminalFilterPageViewModel>(() => new TerminalFilterPageViewModel(
                dispatcher,
                navigation,
                sl.MessageCenter), isThreadSafe: false);
            _listPickerPageViewModel = new Lazy<ListPickerPageViewModel>(() => new ListPickerPageViewModel(
                dispatcher,
                navigation,
                sl.MessageCenter), isThreadSafe: false);
            _debugPageViewModel = new Lazy<DebugPageViewModel>(() => new DebugPageViewModel(
                dispatcher,
                navigation,
                sl.AppSettings), isThreadSafe: false);
            // Last factory; the user settings view model gets the app settings and location
            // services when it is first read.
            _userSettingsViewModel = new Lazy<UserSettingsViewModel>(() => new UserSettingsViewModel(
                dispatcher,
                navigation,
                sl.AnalyticsRecorder,
                sl.ConfigurationService,
                sl.PopupService,
                sl.LocationManager,
                sl.AppSettings), isThreadSafe: false);
        }
    }
}
