/*
 * Loads the terminal maps and an optional parking map into Maps when the page first appears, and
 * opens a detail page with the chosen map's values. Loading happens once per airport:
 * _hasLoadedData blocks repeat loads, and an "AirportChanged" message clears it. The maps then
 * reload at once if the page is visible, or on its next appearance otherwise. When there are no
 * terminal maps but a parking map exists, that map is opened straight away.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.WebApi;

namespace FenriNix.ViewModels.Maps
{
    public class MapsPageViewModel : TalsarioBaseViewModel
    {
        private readonly ITalsarioApi _api;
        private readonly IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;

        public MapsPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, ITalsarioApi api, IMessagingCenterShim msgCenter, IAnalyticsRecorder analyticsRecorder)
            : base(dispatcher, navigation)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));

            Maps = new ObservableCollection<MapsItemViewModel>();
            MapSelectedCommand = new DelegateCommand<MapsItemViewModel>(MapSelected);

            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);
        }

        public override async void OnAppearing()
        {
            // Set before the load guard so that OnAirportChanged knows whether to reload
            // immediately.
            _isVisible = true;
            if (_hasLoadedData)
                return;
            // Set before the first await, so an appearance while a load is still running does not
            // start a second one.
            _hasLoadedData = true;

            _analyticsRecorder.ViewItemList("maps", "", ViewModelLocator.Instance.CurrentAirportViewModel.IATA);

            try
            {
                IsBusy = true;

                Maps.Clear();

                var terminalData = await _api.LoadTerminalMaps();
                if (terminalData == null)
                {
                    // Resetting the flag lets the next appearance retry; the finally block still
                    // clears IsBusy on this early return.
                    _hasLoadedData = false;
                    return;
                }

                // True only when the terminal list is empty, in which case the parking map, if
                // present, becomes Maps[0] and the only entry.
                _singleMap = ! terminalData.TerminalMaps.Any();

                foreach (var terminalMap in terminalData.TerminalMaps)
                {
                    Maps.Add(new MapsItemViewModel { Id = terminalMap.MapId, LongName = terminalMap.Title, ImageUrl = terminalMap.ImageUrl });
                }

                var parkingData = await _api.LoadParkingMap();
                if (parkingData != null)
                {
                    // The parking entry takes its Id from the hash of its UpdateTime and a 0.6
                    // scale, which the detail page multiplies into the displayed image size.
                    Maps.Add(new MapsItemViewModel { Id = parkingData.UpdateTime.GetHashCode(), LongName = Globalization.Strings.Parking, ImageUrl = parkingData.ImageUrl, ScaleFactor = 0.6 });
                    if (_singleMap)
                    {
                        // only one map available, select it, which will trigger navigation to the map details page
                        MapSelected(Maps[0]);
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // With the flag cleared, an airport change waits for the page to reappear before
            // reloading.
            _isVisible = false;
        }

        public ObservableCollection<MapsItemViewModel> Maps { get; }

        public DelegateCommand<MapsItemViewModel> MapSelectedCommand { get; }

        private MapsItemViewModel _selectedMap;
        public MapsItemViewModel SelectedMap
        {
            set => SetProperty(ref _selectedMap, value);
            get => _selectedMap;
        }
        private bool _hasLoadedData;
        private bool _singleMap;
        private bool _isVisible;

        private void MapSelected(MapsItemViewModel map)
        {
            if(map == null)
                return;

            // Values are copied from the argument, so clearing SelectedMap below leaves them
            // intact.
            var mapId = map.Id;
            var title = map.LongName;
            var imageUrl = map.ImageUrl;
            var scaleFactor = map.ScaleFactor;

            SelectedMap = null; // clear the selection

            _analyticsRecorder.RecordTapOrClick("map", mapId.ToString(CultureInfo.InvariantCulture));

            // These keys must match the ones read in ShowMapPageViewModel.OnNavigatedTo; a missing
            // scaleFactor falls back to 1.0 there and a missing singleMap to false.
            var navParams = new NavigationParameters
            {
                { "mapId", mapId },
                { "title", title },
                { "imageUrl", imageUrl },
                { "scaleFactor", scaleFactor },
                { "singleMap", _singleMap }
            };

            Navigation.PushAsync(KnownPage.MapsDetails, navParams);
        }
        
        private void OnAirportChanged()
        {
            // If no load has started yet, the next appearance will load the new airport anyway.
            if(!_hasLoadedData)
                return;
            IsBusy = false;
            _hasLoadedData = false;
            // Reload now only when the page is on screen; otherwise the cleared flag makes the
            // next OnAppearing load the new airport's maps.
            if(_isVisible)
            {
                OnAppearing();
            }
            else
            {
                _hasLoadedData = false;
            }
        }
    }
}
