/*
 * Loads and shows transport information for one kind of transport at the current airport, and
 * refreshes it while the page is visible. On navigation the type comes from "targetSource" and the
 * matching AirportTransportation is looked up. A single location reading then decides whether the
 * request is sent as at the airport or with coordinates. LoadTranportation queries the
 * transportation service with the chosen from and to stations; when the result validates, it
 * starts a 30 second delay that calls it again, so reloads chain while results stay valid. The
 * From and To commands fill the shared list picker view model, and its selection command sets the
 * station and reloads.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Location;
using FenriNix.ViewModels.Generic;
using FenriNix.ViewModels.ListPicker;
using FenriNix.WebApi.Models;
using FenriNix.Shims;

namespace FenriNix.ViewModels.Transportation
{
    public class TransportationPageViewModel : TalsarioBaseViewModel
    {
        readonly ITransportationService _transportationService;
        AirportTransportation _airportTransportation;
        public DelegateCommand FromClickedCommand { get; }
        public DelegateCommand ToClickedCommand { get; }

        public DelegateCommand StationSelectedCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand OnBackTapped { get; }

        private readonly ILocationManager _locationManager;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        /// <summary>
        /// Non-null while a reload delay is pending. StopReloadTimer cancels it, the pending delay
        /// then throws, and no reload runs.
        /// </summary>
        private CancellationTokenSource _reloadCancelToken;

        private TransportationItemViewModel _transportationItem;
        private AirportTransportation.TransportationType _transporterType;
        private TransportationsViewModel _transporter;

        public TransportationItemViewModel TransportationItem { get => _transportationItem; set => SetProperty(ref _transportationItem, value); }
        public AirportTransportation.TransportationType TransporterType { get => _transporterType; set => SetProperty(ref _transporterType, value); }
        public TransportationsViewModel Transporter { get => _transporter; set => SetProperty(ref _transporter, value); }

        bool _finishedLoading;
        public bool FinishedLoading { get => _finishedLoading; set => SetProperty(ref _finishedLoading, value); }

        /// <summary>
        /// True from navigation until the first location notification is handled. OnAppearing skips
        /// the timer meanwhile, because that notification loads the data itself.
        /// </summary>
        bool IsWaitingForLocation { get; set; }
        /// <summary>
        /// Tells StationSelected whether the picker was opened for the From station or the To
        /// station.
        /// </summary>
        bool SelectingFromStation { get; set; }
        bool IsAtAirport { get; set; }
        /// <summary>
        /// These stay 0 when no location was found, and keep earlier values when the device is at
        /// the current airport, since only the other branch sets them.
        /// </summary>
        double Longitude { get; set; } = 0;
        double Latitude { get; set; } = 0;

        public string LogoUrl
        {
            get
            {
                var app = Application.Current as App;
                // Picks the dark-mode logo when the app is in dark mode; the value is null until a
                // transport has been resolved.
                return app.IsUsingDarkMode? _airportTransportation?.LogoDarkUrl : _airportTransportation?.LogoUrl;
            }
        }

        public string TransporterName => _airportTransportation.Name;

        public string TransporterColor => _airportTransportation?.Color;

        bool _showRefreshButton = true;

        public bool ShowRefreshButton { get => _showRefreshButton; set => SetProperty(ref _showRefreshButton, value); }

        public TransportationPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, ITransportationService transportationService, ILocationManager locationManager, IAnalyticsRecorder analyticsRecorder)
            : base(dispatcher, navigation)
        {
            _transportationService = transportationService;
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
                       
            FromClickedCommand = new DelegateCommand(FromClicked);
            ToClickedCommand = new DelegateCommand(ToClicked);
            StationSelectedCommand = new DelegateCommand(StationSelected);
            // The task returned by LoadTranportation is discarded, so the command does not wait
            // for loading to finish.
            RefreshCommand = new DelegateCommand(() => LoadTranportation());
            OnBackTapped = new DelegateCommand(() => Navigation.PopAsync(true));
            _locationManager = locationManager;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            FinishedLoading = false;
            if (!IsWaitingForLocation)
                StartReloadTimer();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            StopReloadTimer();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsBusy = true;
            // "targetSource" must be present and must name a TransportationType member, otherwise
            // the lookup or Enum.Parse throws.
            var transportationTarget = parameters["targetSource"].ToString();
            var target = (AirportTransportation.TransportationType)Enum.Parse(typeof(AirportTransportation.TransportationType), transportationTarget);
            _analyticsRecorder.ViewItem("transportation", target.ToString(),"","","","");
            // This may be null when the airport has no matching transport; LoadTranportation then
            // stops at its first check and returns false.
            _airportTransportation = ViewModelLocator.Instance.CurrentAirportViewModel.Transportations.GetAirportTransportation(target);
            // Switching to another transport type clears the old item's data and the at-airport
            // flag; returning to the same type keeps them.
            if(TransporterType != target)
            {
                ClearAllData();
                ShowRefreshButton = true;
            }
            TransporterType = target;
            // Raised by hand because both properties read _airportTransportation, which sends no
            // change notification of its own.
            RaisePropertyChanged("LogoUrl");
            RaisePropertyChanged("TransporterColor");
            StartLocationLookup();
        }

        private void StartLocationLookup()
        {
            IsWaitingForLocation = true;
            _locationManager.RegisterForUpdates(LocationUpdateNotification);
            _locationManager.StartLocationUpdates(2000);
        }

        private void LocationUpdateNotification(GeoLocation location, LocationStatus locationStatus)
        {
            // Updates stop after the first notification, so each lookup uses a single reading.
            _locationManager.StopLocationUpdates();
            if(locationStatus == LocationStatus.Found)
            {
                var airport = _locationManager.IsAtAirport();
                // At the current airport the request is sent as at the airport with the
                // coordinates left as they were. Anywhere else, including another airport, the
                // last known coordinates are stored for the request.
                if(airport != null && airport.IATA == ViewModelLocator.Instance.CurrentAirportViewModel.IATA)
                {
                    IsAtAirport = true;
                }
                else
                {
                    IsAtAirport = false;
                    Longitude = _locationManager.GetLastKnownLocation().Longitude;
                    Latitude = _locationManager.GetLastKnownLocation().Latitude;
                }
            }
            else
            {
                IsAtAirport = false;
                Longitude = 0;
                Latitude = 0;
            }

            // Clears the chosen stations, so the reload after a new location asks without the
            // stations picked before.
            if (TransportationItem != null)
            {
                TransportationItem.SelectedFromStationId = "";
                TransportationItem.SelectedToStationId = "";
            }

            LoadTranportation();
            IsWaitingForLocation = false;
        }

        public void ClearAllData()
        {
            TransportationItem?.ClearAllData();
            IsAtAirport = false;
        }

        public async Task<bool> LoadTranportation()
        {
            if (_airportTransportation == null)
            {
                IsBusy = false;
                return false;
            }

            // Stops any pending reload so that two delays never run at once; the timer restarts
            // only after a valid result.
            StopReloadTimer();
            ShowRefreshButton = false;

            IsBusy = true;

            try
            {
                // Reads the stations from the item about to be replaced, so the user's choice
                // carries into the new request.
                var fromStation = TransportationItem?.SelectedFromStationId;
                var toStation = TransportationItem?.SelectedToStationId;
                // If this throws, TransportationItem keeps its earlier value, so the method may
                // still return true.
                TransportationItem = await _transportationService.LoadTransportation(_airportTransportation.Id, IsAtAirport, fromStation, toStation, Longitude, Latitude);

                if(TransportationItem != null)
                {
                    TransportationItem.BindTransportationResult();
                
                    // Example: a valid result restarts the 30 second delay, and when it elapses
                    // this method runs again. A null or invalid result, or an exception, ends the
                    // chain and shows the refresh button instead.
                    if(TransportationItem.ValidateResult())
                    {
                        StartReloadTimer();
                    }
                    else
                        ShowRefreshButton = true;
                }
                else
                    ShowRefreshButton = true;

            }
            catch(Exception)
            {
                ShowRefreshButton = true;
            }

            IsBusy = false;
            FinishedLoading = true;
            return TransportationItem != null;
        }

        private void FromClicked()
        {
            try
            {
                // Nothing opens when there are no From stations to choose from.
                if (TransportationItem.FromStations == null || !TransportationItem.FromStations.Any())
                    return;
                // The reload is paused while the picker is open; StationSelected later calls
                // LoadTranportation, which may restart it.
                StopReloadTimer();
                SelectingFromStation = true;
                var vm = ViewModelLocator.Instance.ListPickerPageViewModel;
                vm.Clear();
                vm.HeadingText = Strings.From;
                // The picker is configured through the shared view model, not through the
                // navigation parameters, which stay empty.
                vm.ItemSelectedCommand = StationSelectedCommand;
                foreach(var item in TransportationItem.FromStations)
                {
                    vm.AddItem(item.Id, item.FriendlyName);
                }

                var navParams = new NavigationParameters();
                Navigation.PushModalAsync(KnownPage.ListPicker, navParams, true);
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.CrashHandler.ReportError($"{nameof(TransportationPageViewModel)}::{nameof(FromClicked)}()", e);
            }
        }

        private void ToClicked()
        {
            try
            {
                if (TransportationItem.ToStations == null || !TransportationItem.ToStations.Any())
                    return;
                StopReloadTimer();
                SelectingFromStation = false;
                var vm = ViewModelLocator.Instance.ListPickerPageViewModel;
                vm.Clear();
                vm.HeadingText = Strings.To;
                vm.ItemSelectedCommand = StationSelectedCommand;
                foreach (var item in TransportationItem.ToStations)
                {
                    vm.AddItem(item.Id, item.FriendlyName);
                }

                var navParams = new NavigationParameters();
                Navigation.PushModalAsync(KnownPage.ListPicker, navParams, true);
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.CrashHandler.ReportError($"{nameof(TransportationPageViewModel)}::{nameof(ToClicked)}()", e);
            }
        }

        private void StationSelected()
        {
            var vm = ViewModelLocator.Instance.ListPickerPageViewModel;
            // The reload runs even when no item was picked, keeping the current stations.
            if(vm != null && vm.SelectedItemId != null)
            {
                if (SelectingFromStation)
                    TransportationItem.SetFromStation(vm.SelectedItemId);
                else
                    TransportationItem.SetToStation(vm.SelectedItemId);
            }
            LoadTranportation();
        }

        private async void StartReloadTimer()
        {
            // Only one delay is pending at a time; a second call while one is waiting returns at
            // once.
            if (_reloadCancelToken != null)
                return;

            _reloadCancelToken = new CancellationTokenSource();
            try
            {
                // Cancellation makes Task.Delay throw, and the catch then clears the field instead
                // of reloading.
                await Task.Delay(30000, _reloadCancelToken.Token);
                // Not awaited. LoadTranportation calls StopReloadTimer, which clears the field
                // before a new delay can start.
                LoadTranportation();
            }
            catch
            {
                _reloadCancelToken = null;
            }
        }
        private void StopReloadTimer()
        {
            if (_reloadCancelToken != null)
                _reloadCancelToken.Cancel();
            _reloadCancelToken = null;
        }
    }
}
