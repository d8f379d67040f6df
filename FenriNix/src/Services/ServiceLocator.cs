/*
 * Builds and holds the app's shared services in one lazily created instance reached through
 * Instance. The crash handler, API client, in-memory cache, UI dispatcher and navigation manager
 * are created in the constructor. Every other service is wrapped in Lazy and created the first
 * time its property is read, and its factory pulls dependencies from other Lazy fields or
 * properties at that moment. Factories run only on first access, after the constructor has
 * finished. So the order of the Lazy assignments doesn't matter, even where a factory reads a
 * field that is assigned further down.
 */
using System;
using static System.Environment;
using FenriNix.Services.IO;
using FenriNix.Services.Location;
using FenriNix.Services.Navigation;
using FenriNix.Services.Permission;
using FenriNix.Services.Popup;
using FenriNix.Services.Settings;
using FenriNix.Shims;
using FenriNix.WebApi;
using Xamarin.Forms;

namespace FenriNix.Services
{
    public class ServiceLocator : IServiceLocator
    {
        #region Singleton
        /// <summary>
        /// Uses Lazy's default thread-safe mode, so the locator is built once even when several
        /// threads read Instance at the same time.
        /// </summary>
        static readonly Lazy<ServiceLocator> _instance = new Lazy<ServiceLocator>(() => new ServiceLocator());
        public static IServiceLocator Instance => _instance.Value;
        #endregion

        #region Private Instances
        private readonly ICrashHandlerService _crashHandler;
        private readonly TalsarioApi _api;
        private readonly InMemoryCache _memCache;
        private readonly Lazy<IMessagingCenterShim> _msgCenter;
        private readonly Lazy<IAppSettings> _appSettings;
        private readonly Lazy<IConfigurationService> _configService;
        private readonly Lazy<IPopupService> _popupService;
        private readonly Lazy<IFlightsService> _flightService;
        private readonly Lazy<ISalesPointsService> _salesPointsService;
        private readonly Lazy<IMyFlightsService> _myFlightsService;
        private readonly Lazy<ITransportationService> _transportationService;
        private readonly Lazy<IDevicePermissionsService> _devicePermissionsService;
        private readonly Lazy<ILocationService> _locationService;
        private readonly Lazy<ILocationManager> _locationManager;
        private readonly Lazy<IDeepLinkingService> _deepLinkService;
        private readonly Lazy<IPushNotificationService> _pushNotificationService;
        private readonly Lazy<IImportantInfoService> _importantInfoService;
        private readonly Lazy<IQueueTimeService> _queueTimeService;
        private readonly Lazy<AppAnalyticsService> _appAnalytics;
        private readonly Lazy<ICrowdLevelsService> _crowdLevelService;
        private readonly Lazy<ISlotAdviceService> _slotAdviceService;
        #endregion

        #region c-tor
        public ServiceLocator()
        {
            _crashHandler = new CrashHandlerService();
            // The API client receives the locator itself while the remaining fields are still
            // unassigned.
            _api = new TalsarioApi(this);
            _memCache = new InMemoryCache();

            // Passing false selects no locking, so the factory is meant for first access from a
            // single thread. Passing true, as for flights, makes concurrent first reads share one
            // instance.
            _msgCenter = new Lazy<IMessagingCenterShim>(() => new MessagingCenterShim(), false);
            UIDispatcher = new UIDispatcher();
            NavigationManager = new TalsarioNavigationManager();

            _appSettings = new Lazy<IAppSettings>(() => new AppSettings(), false);
            // The configuration service gets the LocalCache instance created at the moment this
            // factory runs.
            _configService = new Lazy<IConfigurationService>(() => new ConfigurationService(_api, LocalCache, _appSettings.Value), false);
            _popupService = new Lazy<IPopupService>(() => new PopupService(), false);
            _flightService = new Lazy<IFlightsService>(() => new FlightsService(_api, _msgCenter.Value), true);
            // Without a flag, Lazy defaults to thread-safe creation.
            _salesPointsService = new Lazy<ISalesPointsService>(() => new SalesPointsService(_api));
            _transportationService = new Lazy<ITransportationService>(() => new TransportationService(_api));
            // Reading these Values first creates the flight, messaging and push notification
            // services if they don't exist yet.
            _myFlightsService = new Lazy<IMyFlightsService>(() => new MyFlightsService(_api, LocalCache, _flightService.Value, _msgCenter.Value, _pushNotificationService.Value), true);

            _devicePermissionsService = new Lazy<IDevicePermissionsService>(() => new DevicePermissionsService(), false);
            _locationService = new Lazy<ILocationService>(() => new LocationService(), false);
            _locationManager = new Lazy<ILocationManager>(() => new LocationManager(_locationService.Value, _configService.Value, _appSettings.Value), false);
            // Reads _appAnalytics, which is assigned later in the constructor. This works because
            // the factory runs only on first access.
            _deepLinkService = new Lazy<IDeepLinkingService>(() => new DeepLinkingService(NavigationManager, _appAnalytics.Value), true);
            _pushNotificationService = new Lazy<IPushNotificationService>(() => new PushNotificationService(), true);
            _importantInfoService = new Lazy<IImportantInfoService>(() => new ImportantInfoService(_api), false);
            _queueTimeService = new Lazy<IQueueTimeService>(() => new QueueTimeService(_api), false);
            _appAnalytics = new Lazy<AppAnalyticsService>(() => new AppAnalyticsService(), false);
            _crowdLevelService = new Lazy<ICrowdLevelsService>(() => new CrowdLevelsService(_api));
            _slotAdviceService = new Lazy<ISlotAdviceService>(() => new SlotAdviceService());
        }
        #endregion

        #region Public Properties
        public ICrashHandlerService CrashHandler => _crashHandler;
        public ITalsarioApi TalsarioApi => _api;
        public IInMemoryCache InMemoryCache => _memCache;
        public IMessagingCenterShim MessageCenter => _msgCenter.Value;

        public ITalsarioNavigation NavigationManager { get; }

        public IUIDispatcher UIDispatcher { get; }

        /// <summary>
        /// Each read constructs a new LocalCache over the local application data folder. No
        /// instance is kept.
        /// </summary>
        public ILocalCache LocalCache => new LocalCache(GetFolderPath(SpecialFolder.LocalApplicationData));
        public IAppSettings AppSettings => _appSettings.Value;

        public IConfigurationService ConfigurationService => _configService.Value;

        public IPopupService PopupService => _popupService.Value;

        public IFlightsService FlightsService => _flightService.Value;

        public ISalesPointsService SalesPointsService => _salesPointsService.Value;

        public IMyFlightsService MyFlightsService => _myFlightsService.Value;
        public ITransportationService TransportationService => _transportationService.Value;

        public IDevicePermissionsService DevicePermissionsService => _devicePermissionsService.Value;

        public ILocationService LocationService => _locationService.Value;

        public ILocationManager LocationManager => _locationManager.Value;

        public IDeepLinkingService DeepLinkingService => _deepLinkService.Value;

        public IPushNotificationService PushNotificationService => _pushNotificationService.Value;
        public IImportantInfoService ImportantInfoService => _importantInfoService.Value;

        public IQueueTimeService QueueTimeService => _queueTimeService.Value;

        /// <summary>
        /// This property and AnalyticsRecorder return the same analytics instance under two
        /// interfaces.
        /// </summary>
        public IAppAnalyticsService AppAnalyticsService => _appAnalytics.Value;
        public IAnalyticsRecorder AnalyticsRecorder => _appAnalytics.Value;

        public ICrowdLevelsService CrowdLevelsService => _crowdLevelService.Value;

        public ISlotAdviceService SlotAdviceService => _slotAdviceService.Value;
        #endregion

    }
}
