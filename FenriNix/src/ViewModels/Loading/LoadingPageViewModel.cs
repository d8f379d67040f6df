/*
 * Runs app start-up: onboarding on first launch, loading configuration, choosing an airport and
 * preloading data before switching the app into shell mode. OnAppearing leads to LoadAll, which
 * retries, forces an upgrade or calls ChangeAirportIfNeeded. That method then uses the default
 * airport, the stored one, a location lookup or manual selection. The _isChangingAirport and
 * _manualSelectAirportTriggered flags and the single _locationCancelToken timer coordinate these
 * paths across repeated OnAppearing calls and location callbacks.
 */
using Prism.Navigation;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Location;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using FenriNix.Services.Settings;
using FenriNix.Shims;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenriNix.ViewModels.Loading
{
	public class LoadingPageViewModel : TalsarioBaseViewModel
	{
		readonly IConfigurationService _configService;
		readonly IAppSettings _appSettings;
		readonly IPopupService _popupService;
		readonly IFlightsService _flightsService;
		readonly IMyFlightsService _myFlightsService;
		readonly ILocationManager _locationManager;
		readonly IImportantInfoService _importantInfoService;
		readonly IMessagingCenterShim _msgCenter;
		readonly IAppShim _appShim;
		IUrlHandlingShim _urlHandlingShim;
		bool _isChangingAirport;
		bool _hasTriggeredOnboarding;
		CancellationTokenSource _locationCancelToken;
		bool _manualSelectAirportTriggered;
		bool _showAnimatedCircle;

		public LoadingPageViewModel(IUIDispatcher dispatcher,
								    ITalsarioNavigation navigation,
								    IConfigurationService configService,
								    IAppSettings appSettings,
								    IPopupService popupService,
								    IFlightsService flightsService,
								    IMyFlightsService myFlightsService,
								    ILocationManager locationManager,
								    IImportantInfoService importantInfoService,
								    IMessagingCenterShim msgCenter,
								    IAppShim appShim = null,
								    IUrlHandlingShim urlHandlingShim = null) :
			base(dispatcher, navigation)
		{
			_configService = configService;
			_appSettings = appSettings;
			_popupService = popupService;
			_flightsService = flightsService;
			_myFlightsService = myFlightsService;
			_locationManager = locationManager;
			_importantInfoService = importantInfoService;

			// Missing shims are replaced by default implementations, so only the other services
			// must be supplied.
			_appShim = appShim ?? new AppShim();
			_msgCenter = msgCenter ?? new MessagingCenterShim();
			_urlHandlingShim = urlHandlingShim ?? new UrlHandlingShim();

			ShowAnimatedCircle = true;
		}

		public bool ShowAnimatedCircle
		{
			get => _showAnimatedCircle;
			set => SetProperty(ref _showAnimatedCircle, value);
		}

		public Func<Task> AnimateLeaveScreen { get; set; }

		public override async void OnAppearing()
		{
			var hasOnboarded = _appSettings.OnboardingCompleted;

			// Onboarding is entered at most once per instance; later appearances skip this branch
			// even if onboarding is still incomplete.
			if (!hasOnboarded && !_hasTriggeredOnboarding)
			{
				_hasTriggeredOnboarding = true;
				_appShim.EnterOnboardingMode();
				return;
			}
			else if (_isChangingAirport)
			{
				// This flag is set during manual airport selection, so the next appearance resumes
				// airport selection instead of reloading configuration.
				_isChangingAirport = false;
				ChangeAirportIfNeeded(() => SetAirport());
			}
			else
			{
				await LoadAll();
			}
		}

		async Task LoadAll()
		{
			var config = await _configService.LoadConfigurations();
			var wasForceUpdated = config.VersionContainer != null ? config.VersionContainer.ForceUpgrade : false;
			// The airport list counts as empty when its container is missing or has no entries. A
			// null Airports list gives false, because the lifted comparison null < 1 is false.
			var wasAirportsEmpty = config?.AirportsContainer != null ? config.AirportsContainer.Airports?.Count < 1 : true;

			if (!wasForceUpdated && wasAirportsEmpty)
			{
				_isChangingAirport = false;
				await _popupService.DisplayAlert(Strings.Error, Strings.AnErrorHasOccurredPleaseTryAgain, Strings.Ok);
				await Task.Delay(500); // Delay isn't a nice solution, but we don't have a callback from DisplayAlert
				// Calling OnAppearing again retries the whole load, repeating until the
				// configuration has airports or demands an upgrade.
				OnAppearing();
			}
			else if (wasForceUpdated)
			{
				// A forced upgrade stops here: after the alert, the upgrade URL is opened and no
				// airport is chosen.
				ShowAnimatedCircle = false;
				await _popupService.DisplayAlert(Strings.Information, config.VersionContainer.UpgradeMessage.Message, Strings.Ok);
				await _urlHandlingShim.OpenUrlAsync(config.VersionContainer.UpgradeUrl);
			}
			else
			{
				ChangeAirportIfNeeded(() => SetAirport());
			}
		}

		void StartLocationLookup()
		{
			StartLocationTimer();
			_locationManager.RegisterForUpdates(LocationUpdateNotification);
			_locationManager.StartLocationUpdates(3000);
		}

		void LocationUpdateNotification(GeoLocation location, LocationStatus locationStatus)
		{
			// The first callback ends the lookup, stopping both the timer and further updates.
			StopLocationTimer();
			_locationManager.StopLocationUpdates();

			if (locationStatus == LocationStatus.Found)
			{
				var closestAirport = _locationManager.FindClosestAirport();
				if (closestAirport != null)
				{
					_appSettings.SelectedAirport = closestAirport.ICAO;
					SetAirport();
				}
				else
				{
					SelectAirportManually();

				}
			}
			else
			{
				SelectAirportManually();
			}
		}

		void SelectAirportManually()
		{
			StopLocationTimer();

			_msgCenter?.Subscribe("AirportChanged", AirportSelectedManually);
			// The flag blocks GoToStartScreen until AirportSelectedManually clears it.
			// _manualSelectAirportTriggered keeps later calls from starting another location
			// lookup.
			_isChangingAirport = true;

			_manualSelectAirportTriggered = true;
			ViewModelLocator.Instance.SelectAirportPageViewModel.ShowCloseButton = false;
			ChangeAirport();
		}

		void AirportSelectedManually()
		{
			// The handler unsubscribes itself, so a later airport change does not rerun start-up
			// navigation.
			Dispatcher.InvokeOnMainThread(() => _msgCenter?.UnSubscribe("AirportChanged", AirportSelectedManually));
			_isChangingAirport = false;
			GoToStartScreen();
		}

		void ChangeAirportIfNeeded(Action onAirportSelected)
		{
			var selectedAirportIcao = _appSettings.SelectedAirport;

			var platformService = DependencyService.Get<IPlatformService>(DependencyFetchTarget.GlobalInstance);
			var hasLocationServicesEnabled = platformService?.GetLocationStatus() ?? false;
			// The order of choice is: a user default airport first; then a location lookup, if
			// location services are on, no manual selection has happened and nothing is stored;
			// then manual selection when nothing is stored; otherwise the stored airport.
			if (!string.IsNullOrWhiteSpace(ViewModelLocator.Instance.UserSettingsViewModel.DefaultAirportIcao)) // Use default airport first
			{
				_appSettings.SelectedAirport = ViewModelLocator.Instance.UserSettingsViewModel.DefaultAirportIcao;
				onAirportSelected?.Invoke();
			}
			else if (hasLocationServicesEnabled && !_manualSelectAirportTriggered && string.IsNullOrWhiteSpace(selectedAirportIcao))
			{
				StartLocationLookup();
			}
			else if (string.IsNullOrWhiteSpace(selectedAirportIcao))
			{
				CancelLocationUpdates();
			}
			else // We've already selected and airport, so just continue
			{
				onAirportSelected?.Invoke();
			}
		}

		async void SetAirport()
		{
			string airportIcao = _appSettings.SelectedAirport;
			_configService.ChangeAirport(airportIcao);
			// PreLoadFlightData reports its own errors, so the start screen is reached even when
			// preloading fails.
			await PreLoadFlightData();
			GoToStartScreen();
		}

		async Task PreLoadFlightData()
		{
			try
			{
				await _importantInfoService.Load(true);
				await _myFlightsService.LoadFlights(false);
			}
			catch (Exception error)
			{
				ServiceLocator.Instance.CrashHandler.ReportError($"{nameof(LoadingPageViewModel)}::{nameof(PreLoadFlightData)}()", error);
			}
		}

		void GoToStartScreen()
		{
			if (_isChangingAirport)
				return;

			_locationManager.StopLocationUpdates();
			StopLocationTimer();
			ViewModelLocator.Instance.SelectAirportPageViewModel.ShowCloseButton = true;

			// ContinueWith may run off the UI thread, hence the dispatch. If AnimateLeaveScreen is
			// unset, the whole chain is skipped and shell mode is never entered.
			AnimateLeaveScreen?.Invoke().ContinueWith(t =>
			{
				Dispatcher.InvokeOnMainThread(() =>
				{
					_appShim.EnterShellMode();
				});
			});
		}

		async void StartLocationTimer()
		{
			// Only one timer runs at a time; the token source both marks it active and cancels it.
			if (_locationCancelToken is not null)
				return;

			_locationCancelToken = new CancellationTokenSource();

			try
			{
				// After 50000 ms (50 seconds) without a location, the lookup is abandoned for
				// manual selection. Cancelling the delay throws into the catch instead.
				await Task.Delay(50000, _locationCancelToken.Token);
				CancelLocationUpdates();
			}
			catch
			{
				_locationCancelToken = null;
			}
			finally
			{
				StopLocationTimer();
			}
		}

		void CancelLocationUpdates()
		{
			StopLocationTimer();
			_locationManager.StopLocationUpdates();
			SelectAirportManually();
		}

		void StopLocationTimer()
		{
			_locationCancelToken?.Cancel();
			_locationCancelToken = null;
		}
	}
}
