/*
 * Backs a settings page where the user sets two notification switches, a default airport (or
 * selection by GPS), a theme and a language, then saves or leaves. The constructor and the first
 * OnAppearing load stored values into properties and into the "_initial" snapshot fields. Initiate
 * fills the airport, theme and language lists and turns stored values into displayed selections.
 * The shared list picker writes its choice back through SelectedAirportName, SelectedTheme or
 * SelectedLanguage, whose setters map display strings to DefaultAirportIcao, DarkThemeSelected and
 * EnglishSelected. Leaving compares current values with the snapshots, and saving may start a GPS
 * lookup that closes the page when it finishes.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Location;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using FenriNix.Services.Settings;
using FenriNix.Shims;
using FenriNix.ViewModels.Airports;
using FenriNix.ViewModels.ListPicker;
using FenriNix.WebApi.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenriNix.ViewModels
{
    public class UserSettingsViewModel : TalsarioBaseViewModel
    {
        private readonly IAnalyticsRecorder _analyticsRecorder;
        private readonly IConfigurationService _configService;
        private readonly IPopupService _popupService;
        private readonly ILocationManager _locationManager;
        private readonly IAppSettings _appSettings;
        private readonly IUrlHandlingShim _urlHandlingShim;

        /// <summary>
        /// Snapshot of the values as loaded or last saved. ExitPage compares against these to
        /// detect unsaved changes and restores from them on discard, and SaveUserSettings compares
        /// against them to decide what to reapply.
        /// </summary>
        private bool _initialImportantInfoSetting;
        private bool _initialFlightNotifications;
        /// <summary>
        /// For both nullable snapshots, null means "Automatic". For theme, false is light and true
        /// is dark. For language, true is English and false is Svenska.
        /// </summary>
        private bool? _initialThemeSetting;
        private bool? _initialEnglishSelected;

        public DelegateCommand<string> DisclaimerCommand { get; }
        public ObservableCollection<SelectAirportItemViewModel> Airports { get; }
        public ObservableCollection<string> AirportNames { get; }
        public ObservableCollection<string> Languages { get; set; }
        public ObservableCollection<string> Themes { get; set; }
        private string _initialDefaultAirport;
        /// <summary>
        /// Both flags are refreshed from the platform service. They decide whether turning a switch
        /// on, or choosing GPS, shows an alert pointing to the system settings.
        /// </summary>
        private bool _notificationsDisabled;
        private bool _locationDisabled;
        /// <summary>
        /// Ensures LoadUserSettings runs a second time only on the first appearance.
        /// </summary>
        private bool _hasAppeared;
        /// <summary>
        /// Set by SaveAndClose so that the SelectedAirportName setter no longer raises the GPS
        /// alert once saving has begun. OnAppearing clears it again.
        /// </summary>
        private bool IsLeavingPage { get; set; }

        public DelegateCommand SaveAndCloseCommand { get; }
        public DelegateCommand ExitAirportSearch { get; }
        public DelegateCommand OnBackTapped { get; }
        public DelegateCommand AirportClickedCommand { get; }
        public DelegateCommand AirportSelectedCommand { get; }
        public DelegateCommand LanguageClickedCommand { get; }
        public DelegateCommand LanguageSelectedCommand { get; }
        public DelegateCommand ThemeClickedCommand { get; }
        public DelegateCommand ThemeSelectedCommand { get; }

        /// <summary>
        /// The two collections must exist before LoadUserSettings runs, because the notification
        /// setters read AirportNames.Count whenever notifications are disabled. Initiate(false)
        /// only refreshes the permission flags. The lists are built on appearance, so the picker
        /// commands are created afterwards. When no URL shim is passed, a new UrlHandlingShim is
        /// used.
        /// </summary>
        public UserSettingsViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IAnalyticsRecorder analyticsRecorder, IConfigurationService configService, IPopupService popupService, ILocationManager locationManager, IAppSettings appSettings, IUrlHandlingShim urlHandlingShim = null) : base(dispatcher, navigation)
        {
            _urlHandlingShim = urlHandlingShim ?? new UrlHandlingShim();
            _analyticsRecorder = analyticsRecorder;
            _configService = configService;
            _popupService = popupService;
            _locationManager = locationManager;
            _appSettings = appSettings;
            SaveAndCloseCommand = new DelegateCommand(async () => await SaveAndClose());
            ExitAirportSearch = new DelegateCommand(StopLocationUpdates);
            OnBackTapped = new DelegateCommand(async () => await ExitPage());
            DisclaimerCommand = new DelegateCommand<string>(OpenDisclaimer);
            Airports = new ObservableCollection<SelectAirportItemViewModel>();
            AirportNames = new ObservableCollection<string>();
            LoadUserSettings();
            Initiate(false);

            AirportClickedCommand = new DelegateCommand(AirportClicked);
            AirportSelectedCommand = new DelegateCommand(AirportSelected);
            LanguageClickedCommand = new DelegateCommand(LanguageClicked);
            LanguageSelectedCommand = new DelegateCommand(LanguageSelected);
            ThemeClickedCommand = new DelegateCommand(ThemeClicked);
            ThemeSelectedCommand = new DelegateCommand(ThemeSelected);
        }

        /// <summary>
        /// Entry point for DisclaimerCommand. It swallows and reports any exception from opening
        /// the page, and uses the contact type only in that report.
        /// </summary>
        private async void OpenDisclaimer(string contactType)
        {
            try
            {
                await OpenDisclaimer();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MorePageViewModel::OpenContact(). Type = " + contactType, ex);
            }
        }

        private async Task OpenDisclaimer()
        {
            _analyticsRecorder.RecordTapOrClick("Disclaimer", "");
            // Picks the Swedish terms page when the UI language is "sv" and the English page for
            // every other language.
            if (Strings.Language == "sv")
                await _urlHandlingShim.OpenUrlAsync(
                    "https://www.airportoperator.example/om-oss/anvandarvillkor/anvandarvillkor-for-appen?appcontext=1");
            else
                await _urlHandlingShim.OpenUrlAsync(
                    "https://www.airportoperator.example/about-us/terms-and-conditions/terms-and-conditions-for-the-mobile-app?appcontext=1");
        }

        public override void OnAppearing()
        {
            IsLeavingPage = false; // Referring to the possible popup that could be displayed based on the selected airport.
                                   // Needs to be reset if the user clicks the back button in the nav bar
            if (_hasAppeared == false)
            {
                _hasAppeared = true;
                // Reload settings the first time. This solves the problem of the default theme being set to Dark on some devices, even if the phone is configured as light
                LoadUserSettings();
            }

            // Runs on every appearance. The airport list is re-read from configuration data each
            // time, and selections are re-derived from the current, possibly unsaved, property
            // values.
            Initiate(true);
        }

        /// <summary>
        /// True when no default ICAO is set, which is how the "choose by GPS" entry is represented.
        /// </summary>
        public bool SelectAirportfromGPS
        {
            get => string.IsNullOrWhiteSpace(DefaultAirportIcao);
        }
        private string _selectedAirportName;
        public string SelectedAirportName
        {
            get => _selectedAirportName;
            set
            {
                // There should be more than one name of airport (or 'Select automatically')
                if (AirportNames.Count > 1)
                {
                    // The guard skips mapping until Initiate has built the list, whose first entry
                    // is the GPS choice. Once built, a name is mapped to its ICAO. The GPS entry
                    // matches no airport, so picking it sets DefaultAirportIcao to null and
                    // rechecks location permission.
                    DefaultAirportIcao = Airports.FirstOrDefault(a => a.Name == value)?.ICAO;
                    if (DefaultAirportIcao == null)
                        CheckLocationSettings();
                    if (DefaultAirportIcao == null && _locationDisabled && !IsLeavingPage)
                    {
                        // Not awaited, so the chosen name is stored first. After the alert closes,
                        // SetSelectedAirportToCurrent replaces it with the current airport.
                        GpsSettingsAlert();
                    }
                }
                
                SetProperty(ref _selectedAirportName, value);
            }
        }

        private string _selectedTheme;
        public string SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                // Before Initiate creates Themes, the null-conditional comparison is false, so no
                // mapping happens.
                if (Themes?.Count > 2)
                {
                    // The mapping goes by position: 0 (Automatic) gives null, 1 (Light) gives
                    // false, and 2 (Dark) gives true. A value not in the list leaves
                    // DarkThemeSelected unchanged.
                    if (value == Themes[0])
                        DarkThemeSelected = null;
                    else if (value == Themes[1])
                        DarkThemeSelected = false;
                    else if (value == Themes[2])
                        DarkThemeSelected = true;
                }

                SetProperty(ref _selectedTheme, value, "SelectedTheme");
            }
        }

        private bool _importantInfoNotifications;
        public bool ImportantInfoNotifications
        {
            get => _importantInfoNotifications;
            set
            {
                // Permission is re-queried on every set. A missing platform service counts as
                // notifications enabled. The alert appears only once the airport list is filled
                // and the user turns the switch on. The value is still stored, and the alert later
                // turns both switches off.
                var platformService = DependencyService.Get<IPlatformService>();
                _notificationsDisabled = platformService != null ? !platformService.GetNotificationStatus() : false;
                if (_notificationsDisabled && AirportNames.Count > 1 && value)
                    NotificationSettingsAlert();

                SetProperty(ref _importantInfoNotifications, value);
            }
        }

        private bool _flightNotifications;
        public bool FlightNotifications
        {
            get => _flightNotifications;
            set
            {
                // Same check as ImportantInfoNotifications. Both setters share one alert, which
                // resets both switches.
                var platformService = DependencyService.Get<IPlatformService>();
                _notificationsDisabled = platformService != null ? !platformService.GetNotificationStatus() : false;
                if (_notificationsDisabled && AirportNames.Count > 1 && value)
                    NotificationSettingsAlert();

                SetProperty(ref _flightNotifications, value);
            }
        }
        private bool? _darkThemeSelected;
        public bool? DarkThemeSelected
        {
            get => _darkThemeSelected;
            set
            {
                SetProperty(ref _darkThemeSelected, value, "DarkThemeSelected");
            }
        }
        private string _defaultAirportIcao;
        public string DefaultAirportIcao
        {
            get => _defaultAirportIcao;
            set => SetProperty(ref _defaultAirportIcao, value, "DefaultAirportIcao");
        } 

        private bool? _englishSelected;
        public bool? EnglishSelected
        {
            get => _englishSelected;
            set => SetProperty(ref _englishSelected, value, "EnglishSelected");
        }

        private string _selectedLanguage;
        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                // A list shorter than three, or the first "Automatic" entry, gives null. Otherwise
                // EnglishSelected is true only for Languages[2] ("English") and false for
                // "Svenska". A null value with a full list leaves EnglishSelected unchanged.
                if (Languages?.Count < 3 || value == Languages[0])
                    EnglishSelected = null;
                else if (value != null)
                    EnglishSelected = value == Languages[2];

                SetProperty(ref _selectedLanguage, value);
            }
        }

        private bool _searchingAirport;
        public bool SearchingAirport { get => _searchingAirport; set => SetProperty(ref _searchingAirport, value); }

        /// <summary>
        /// An unsaved change in any one of the five values triggers the warning.
        /// </summary>
        private async Task ExitPage()
        {
            // Ask user if chanegd values should be saved
            if (_initialImportantInfoSetting != ImportantInfoNotifications || _initialFlightNotifications != FlightNotifications ||
                _initialThemeSetting != DarkThemeSelected || _initialDefaultAirport != DefaultAirportIcao ||
                _initialEnglishSelected != EnglishSelected)
            {
                // The user settings have been changed
                bool result = await Application.Current.MainPage.DisplayAlert(Strings.Warning, Strings.QuitNoSave, Strings.Cancel, Strings.Ok);
                // DisplayAlert returns true for its accept button, which here is labelled Cancel,
                // so true means the user stays on the page.
                if (result)
                {
                    // The user canceled the warning popup
                    return;
                }
                else
                {
                    // Discarding restores the in-memory values from the snapshots. Nothing is
                    // written to app settings.
                    ImportantInfoNotifications = _initialImportantInfoSetting;
                    DarkThemeSelected = _initialThemeSetting;
                    DefaultAirportIcao = _initialDefaultAirport;
                    EnglishSelected = _initialEnglishSelected;
                    FlightNotifications = _initialFlightNotifications;
                }
            }

            Navigation.PopAsync();
        }

        private async Task SaveAndClose()
        {
            IsLeavingPage = true;
            // Save the useres confguration settings
            bool airportChanged = _initialDefaultAirport != DefaultAirportIcao;
            // airportChanged must be captured before this call, because SaveUserSettings
            // overwrites _initialDefaultAirport with the current value. Checking afterwards would
            // always give false.
            await SaveUserSettings();

            // Check if the app should locate one airport from GPS or not
            if (SelectAirportfromGPS && airportChanged)
            {
                // The page stays open with the search indicator showing until
                // LocationUpdateNotification or ExitAirportSearch closes it. If GPS is chosen but
                // unchanged, the else branch simply pops the page.
                SearchingAirport = true;
                StartLocationLookup();
            }
            else
            {
                // A fixed airport is applied at once through ChangeAirport.
                if (airportChanged)
                    ChangeAirport(DefaultAirportIcao);
                Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Permission flags are checked only after onboarding. List building happens only when
        /// called from OnAppearing.
        /// </summary>
        private void Initiate(bool fromAppearing = false)
        {
            // Setup the resstriction values
            if (ServiceLocator.Instance.AppSettings.OnboardingCompleted)
            {
                // Is the user allowing push notifications?
                IPlatformService platform = DependencyService.Get<IPlatformService>();
                // With no platform service or with notifications off, both switches and their
                // snapshots are forced to false. The blocked permission then shows as off and does
                // not count as an unsaved change.
                if (platform == null || !platform.GetNotificationStatus())
                {
                    _notificationsDisabled = true;
                    ImportantInfoNotifications = _initialImportantInfoSetting = false;
                    FlightNotifications = _initialFlightNotifications = false;
                }
                else
                {
                    _notificationsDisabled = false;
                }

                // Is location service allowed
                CheckLocationSettings(platform);
            }
            if (fromAppearing)
            {
                // Get default airport
                Airports.Clear();
                foreach (Airport airport in _configService.ConfigurationData.AirportsContainer.Airports)
                    Airports.Add(new SelectAirportItemViewModel() { ICAO = airport.ICAO, Name = airport.LongName });
                AirportNames.Clear();
                foreach (SelectAirportItemViewModel airport in Airports)
                    AirportNames.Add(airport.Name);
                // The GPS entry at index 0 makes AirportNames one longer than Airports. That is
                // why the setter guard "> 1" means at least one real airport is present.
                AirportNames.Insert(0, Strings.ChooseByGPS);
                if (string.IsNullOrWhiteSpace(DefaultAirportIcao))
                {
                    // With no default airport and location disabled, the current airport is shown
                    // instead of the GPS entry, and that fallback becomes the snapshot too.
                    if (_locationDisabled)
                        SetSelectedAirportToCurrent();
                    else
                        SelectedAirportName = AirportNames[0];
                }
                else
                    SelectedAirportName = Airports.FirstOrDefault(a => a.ICAO == DefaultAirportIcao)?.Name;

                // Get theme values
                Themes = new ObservableCollection<string>() { Strings.Automatic, Strings.Light, Strings.Dark };
                // Themes is replaced with a new collection and its auto-property raises no change
                // notification, so the binding is told here.
                RaisePropertyChanged("Themes");
                // Reverse of the SelectedTheme mapping: null gives Automatic, false gives Light,
                // and true gives Dark.
                if (DarkThemeSelected == null)
                    SelectedTheme = Themes[0];
                else if (DarkThemeSelected == false)
                    SelectedTheme = Themes[1];
                else
                    SelectedTheme = Themes[2];

                // Get langauge values
                Languages = new ObservableCollection<string>() { Strings.Automatic, "Svenska", "English" };
                RaisePropertyChanged("Languages");
                // Reverse of the SelectedLanguage mapping: null gives Automatic, true gives
                // English, and false gives Svenska.
                if (EnglishSelected == null)
                    SelectedLanguage = Languages[0];
                else if (EnglishSelected == true)
                    SelectedLanguage = Languages[2];
                else
                    SelectedLanguage = Languages[1];
            }
        }

        /// <summary>
        /// Before onboarding is completed, both switches default to on. After it, stored switch
        /// values are used only if the platform allows notifications. Theme, airport and language
        /// are always read from app settings and copied into the snapshots.
        /// </summary>
        private void LoadUserSettings()
        {
            if (ServiceLocator.Instance.AppSettings.OnboardingCompleted)
            {
                // If the user is allowing push notifications specified by the app
                IPlatformService platform = DependencyService.Get<IPlatformService>();
                if (platform != null && platform.GetNotificationStatus())
                {
                    ImportantInfoNotifications = _initialImportantInfoSetting = ServiceLocator.Instance.AppSettings.ImportantInfoNotifications;
                    FlightNotifications = _initialFlightNotifications = ServiceLocator.Instance.AppSettings.FlightNotifications;
                }
                else
                {
                    ImportantInfoNotifications = _initialImportantInfoSetting = false;
                    FlightNotifications = false;
                }
            }
            else
            {
                ImportantInfoNotifications = _initialImportantInfoSetting = true;
                FlightNotifications = _initialFlightNotifications = true;
            }

            // Theme
            _initialThemeSetting = DarkThemeSelected = ServiceLocator.Instance.AppSettings.DarkThemeSelected;
            _initialDefaultAirport = DefaultAirportIcao = ServiceLocator.Instance.AppSettings.DefaultAirportIcao;
            _initialEnglishSelected = EnglishSelected = ServiceLocator.Instance.AppSettings.EnglishSelected;
        }

        /// <summary>
        /// All five values are written first. Theme, push subscriptions and the restart notice are
        /// then handled by comparing with the snapshots, which are refreshed afterwards.
        /// </summary>
        private async Task SaveUserSettings()
        {
            bool showRestartInfo = false;
            ServiceLocator.Instance.AppSettings.ImportantInfoNotifications = ImportantInfoNotifications;
            ServiceLocator.Instance.AppSettings.FlightNotifications = FlightNotifications;
            ServiceLocator.Instance.AppSettings.DarkThemeSelected = DarkThemeSelected;
            ServiceLocator.Instance.AppSettings.DefaultAirportIcao = DefaultAirportIcao;
            ServiceLocator.Instance.AppSettings.EnglishSelected = EnglishSelected;

            // If theme is changed activate the theme
            if (_initialThemeSetting != DarkThemeSelected)
            {
                // On Android the theme is applied immediately. Other platforms only set the
                // restart notice.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (DarkThemeSelected == true)
                    {
                        var app = Application.Current as App;
                        app?.ActivateDarkTheme();
                    }
                    else if (DarkThemeSelected != null)
                    {
                        var app = Application.Current as App;
                        app?.ActivateLightTheme();
                    }
                    else
                    {
                        // "Automatic" resolves to the system theme as it is when saving.
                        var currentAppTheme = AppInfo.RequestedTheme;

                        if (currentAppTheme == AppTheme.Dark)
                        {
                            var app = Application.Current as App;
                            app?.ActivateDarkTheme();
                        }
                        else
                        {
                            var app = Application.Current as App;
                            app?.ActivateLightTheme();
                        }
                    }
                }
                else
                {
                    showRestartInfo = true;
                }
            }

            // If push notifications are changed
            if (_initialImportantInfoSetting != ImportantInfoNotifications)
            {
                // Push subscriptions are refreshed only when the important-info switch changed. A
                // change to the flight switch alone does not trigger this.
                ServiceLocator.Instance.MyFlightsService.BulkUpdatePushSubscriptions();
            }

            // If language is changed inform the user that a restart is required
            if (_initialEnglishSelected != EnglishSelected)
            {
                showRestartInfo = true;
            }

            // Save the current selections, so the user can navigate again immediately
            _initialImportantInfoSetting = ImportantInfoNotifications;
            // After the snapshots are refreshed, ExitPage sees no unsaved changes if the user
            // leaves right away.
            _initialFlightNotifications = FlightNotifications;
            _initialThemeSetting = DarkThemeSelected;
            _initialDefaultAirport = DefaultAirportIcao;
            _initialEnglishSelected = EnglishSelected;

            // Only one restart notice is shown, even when both theme and language changed.
            if (showRestartInfo)
                await _popupService.DisplayAlert(Strings.RestartRequired, Strings.RestartInformation, "OK");
        }

        /// <summary>
        /// The accept button is labelled Cancel, so a false result means the user chose Open
        /// Settings.
        /// </summary>
        private async Task NotificationSettingsAlert()
        {
            bool result = await Application.Current.MainPage.DisplayAlert(Strings.AllowNotification, Strings.AllowNotificationsInfo, Strings.Cancel, Strings.OpenSettings);
            if (!result)
            {
                IPlatformService service = DependencyService.Get<IPlatformService>();
                service?.OpenSettings();
            }
            // Both switches are turned off whatever the answer, since permission is still missing
            // at this point. Setting false raises no further alert.
            ImportantInfoNotifications = FlightNotifications = false;
        }

        private async Task GpsSettingsAlert()
        {
            // The same button order as the notification alert: false means Open Settings was
            // chosen.
            bool result = await Application.Current.MainPage.DisplayAlert(Strings.AllowLocation, Strings.AllowLocationInfo, Strings.Cancel, Strings.OpenSettings);
            if (!result)
            {
                IPlatformService service = DependencyService.Get<IPlatformService>();
                service?.OpenSettings();
            }
            // Whatever the answer, the selection falls back to the current airport.
            SetSelectedAirportToCurrent();
        }

        /// <summary>
        /// Matches the airport the app is currently showing by ICAO. The name is set through its
        /// setter, which maps it back to DefaultAirportIcao. The snapshot is updated too, so this
        /// fallback is not treated as an unsaved change. A current airport missing from Airports
        /// gives null for both.
        /// </summary>
        private void SetSelectedAirportToCurrent()
        {
            var airport=Airports.FirstOrDefault(a => a.ICAO == ViewModelLocator.Instance.CurrentAirportViewModel.Airport.ICAO);
            SelectedAirportName = airport?.Name;
            _initialDefaultAirport = airport?.ICAO;
        }

        private void AirportClicked()
        {
            try
            {
                // Before the first appearance the list is empty, so a tap does nothing.
                if (!AirportNames.Any())
                    return;

                CreateList(Strings.SelectAirport, AirportSelectedCommand, AirportNames);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("UserSettingsViewmodel::AirportClicked()", ex);
            }
        }
        private void AirportSelected()
        {
            ListPickerPageViewModel pickerViewModel = ViewModelLocator.Instance.ListPickerPageViewModel;
            // CreateList used each display string as its own id, so the id maps back through the
            // setter unchanged.
            SelectedAirportName = pickerViewModel.SelectedItemId;
        }

        private void LanguageClicked()
        {
            try
            {
                if (!Languages.Any())
                    return;

                CreateList(Strings.SettingsLanguage, LanguageSelectedCommand, Languages);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("UserSettingsViewmodel::LanguageClicked()", ex);
            }
        }
        private void LanguageSelected()
        {
            ListPickerPageViewModel pickerViewModel = ViewModelLocator.Instance.ListPickerPageViewModel;
            SelectedLanguage = pickerViewModel.SelectedItemId;
        }

        private void ThemeClicked()
        {
            try
            {
                if (!Themes.Any())
                    return;

                CreateList(Strings.SettingsTheme, ThemeSelectedCommand, Themes);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("UserSettingsViewmodel::ThemeClicked()", ex);
            }
        }
        private void ThemeSelected()
        {
            ListPickerPageViewModel pickerViewModel = ViewModelLocator.Instance.ListPickerPageViewModel;
            SelectedTheme = pickerViewModel.SelectedItemId;
        }

        /// <summary>
        /// The picker view model is shared, so it is cleared before being refilled. Each item uses
        /// the same string as id and text, and ItemSelectedCommand points back to this view model's
        /// selection command.
        /// </summary>
        private void CreateList(string headingstring, DelegateCommand SelectedCommand, ObservableCollection<string> ListItems)
        {
            try
            {
                ListPickerPageViewModel pickerViewModel = ViewModelLocator.Instance.ListPickerPageViewModel;
                pickerViewModel.Clear();

                pickerViewModel.HeadingText = headingstring;
                pickerViewModel.ItemSelectedCommand = SelectedCommand;
                for (int i = 0; i < ListItems.Count; i++)
                {
                    pickerViewModel.AddItem(ListItems[i], ListItems[i]);
                }
                // Empty parameters are passed, because the data travels through the shared picker
                // view model instead.
                NavigationParameters parameters = new NavigationParameters();
                Navigation.PushModalAsync(KnownPage.ListPicker, parameters, true);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("UserSettingsViewmodel::CreateList()", ex);
            }
        }

        private void CheckLocationSettings(IPlatformService service = null)
        {
            // With no service at all, location counts as enabled, so _locationDisabled becomes
            // false.
            if (service == null)
                service = DependencyService.Get<IPlatformService>();
            if(service != null && !service.GetLocationStatus())
            {
                _locationDisabled = true;
            }
            else
                _locationDisabled = false;
        }

        private void StartLocationLookup()
        {
            // LocationUpdateNotification receives the updates and finishes the save flow.
            _locationManager.RegisterForUpdates(LocationUpdateNotification);
            _locationManager.StartLocationUpdates(5000);
        }

        private void LocationUpdateNotification(GeoLocation location, LocationStatus locationStatus)
        {
            // Any status other than Found ends the search and shows the could-not-detect message.
            if (locationStatus == LocationStatus.Found)
            {
                SearchingAirport = false;
                _locationManager.StopLocationUpdates();
                // Updates are stopped before the lookup so the callback does not run again. No
                // airport found leads to the same message as a failed search.
                Airport airport = _locationManager.FindClosestAirport();
                if (airport != null)
                {
                    ChangeAirport(airport.ICAO);
                    Navigation.PopAsync();
                }
                else
                {
                    ExitWithoutAirport();
                }
            }
            else
            {
                SearchingAirport = false;
                _locationManager.StopLocationUpdates();
                ExitWithoutAirport();
            }
        }
        /// <summary>
        /// The page closes only after the message is dismissed. The saved default stays empty,
        /// meaning GPS selection.
        /// </summary>
        private async Task ExitWithoutAirport()
        {
            await _popupService.DisplayAlert(Strings.Information, Strings.CouldNotDetectAirport, "OK");
            Navigation.PopAsync();
        }

        /// <summary>
        /// Bound to ExitAirportSearch so the user can abandon the search. Settings already saved
        /// stay as they are.
        /// </summary>
        private void StopLocationUpdates()
        {
            _locationManager.StopLocationUpdates();
            SearchingAirport = false;
            Navigation.PopAsync();
        }

        private void ChangeAirport(string icao)
        {
            // Records the airport in the injected settings and tells the configuration service to
            // switch to it.
            _appSettings.SelectedAirport = icao;
            _configService.ChangeAirport(icao);
        }
    }
}
