/*
 * Shows one map image received through navigation parameters, sizing it to half its original pixel
 * size times a scale factor and restoring its scroll position. Scroll offsets are kept in the
 * in-memory cache under "ScrollPos_{MapId}". They are written on every scroll and read back when
 * the image finishes loading, so reopening the same map id restores the offset while the cache
 * holds it. IsBusy follows the image commands: it is set when a download starts and cleared on
 * failure or load. The page pops itself when the current airport differs from the one it opened
 * with, or after an airport change started from this page.
 */
using System;
using System.Globalization;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Converters;
using FenriNix.Services;
using FenriNix.Services.IO;
using FenriNix.Services.Navigation;
using FenriNix.Shims;

namespace FenriNix.ViewModels.Maps
{
    public class ShowMapPageViewModel : TalsarioBaseViewModel, INavigationAware
    {
        private readonly IInMemoryCache _memCache;
        private readonly IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;

        public ShowMapPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IInMemoryCache memCache, IMessagingCenterShim msgCenter, IAnalyticsRecorder analyticsRecorder)
            : base(dispatcher, navigation)
        {
            _memCache = memCache ?? throw new ArgumentNullException(nameof(memCache));
            _msgCenter = msgCenter ?? throw new ArgumentNullException(nameof(msgCenter));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));

            _imageSizeScaleFactor = 1.0;
            ImageDownloadStartedCommand = new DelegateCommand(ImageDownloadStarted);
            ImageDownloadFailureCommand = new DelegateCommand(ImageDownloadFailure);
            ImageLoadedCommand = new DelegateCommand<ImageSizeInfo>(ImageLoadedSuccessfully);
            ImageViewScrolledCommand = new DelegateCommand<ScrollOffset>(ImageViewScrolled);

            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);

            ChangeAirportCommand = new DelegateCommand(ChangeAirportOverride);
        }

        /// <summary>
        /// Flags the change as started here, so OnAirportChanged pops this page when the next
        /// "AirportChanged" message arrives.
        /// </summary>
        private void ChangeAirportOverride()
        {
            _changeAirportInProgress = true;
            ChangeAirport();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Pops only when an IATA code was stored by OnNavigatedTo and the current airport's
            // code now differs from it.
            if (!string.IsNullOrWhiteSpace(_airportIata) && _airportIata != ViewModelLocator.Instance.CurrentAirportViewModel.IATA)
            {
                _airportIata = ViewModelLocator.Instance.CurrentAirportViewModel.IATA;
                Navigation.PopAsync();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            MapId = parameters.GetValue<int>("mapId");
            Title = parameters.GetValue<string>("title");
            ImageUrl = parameters.GetValue<string>("imageUrl");
            // scaleFactor is optional; without it the image is shown at half its original size.
            if (parameters.TryGetValue("scaleFactor", out double imageSizeScaleFactor))
                _imageSizeScaleFactor = imageSizeScaleFactor;
            else
                _imageSizeScaleFactor = 1.0;

            // Remembered so OnAppearing can detect an airport change made elsewhere.
            _airportIata = ViewModelLocator.Instance.CurrentAirportViewModel.IATA;

            if (parameters.TryGetValue<bool>("singleMap", out bool singleMap))
                SingleMap = singleMap;
            else
                SingleMap = false;

            _analyticsRecorder.ViewItem("", MapId.ToString(CultureInfo.InvariantCulture), "map", "map_details");
        }

        public DelegateCommand ImageDownloadStartedCommand { get; }
        public DelegateCommand ImageDownloadFailureCommand { get; }
        public DelegateCommand<ImageSizeInfo> ImageLoadedCommand { get; }
        public DelegateCommand<ScrollOffset> ImageViewScrolledCommand { get; }
        /// <summary>
        /// Assigned from outside this class to scroll the view; while it is null, the scroll
        /// requests below are skipped.
        /// </summary>
        public Action<double, double, bool> ScrollToRef { get; set; }

        private int _mapId;
        public int MapId
        {
            get => _mapId;
            set => SetProperty(ref _mapId, value);
        }

        private string _airportIata { get; set; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _imageUrl;
        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(ref _imageUrl, value);
        }

        private double _imageWidth;
        public double ImageWidth
        {
            get => _imageWidth;
            set => SetProperty(ref _imageWidth, value);
        }

        private double _imageHeight;
        public double ImageHeight
        {
            get => _imageHeight;
            set => SetProperty(ref _imageHeight, value);
        }

        /// <summary>
        /// Multiplier applied on top of the fixed 0.5 factor when sizing the image; the parking map
        /// passes 0.6.
        /// </summary>
        private double _imageSizeScaleFactor;

        private bool _singleMap;
        public bool SingleMap
        {
            get => _singleMap;
            set => SetProperty(ref _singleMap, value);
        }

        private void ImageDownloadStarted()
        {
            IsBusy = true;
        }

        private void ImageDownloadFailure()
        {
            IsBusy = false;
        }

        private void ImageLoadedSuccessfully(ImageSizeInfo imgInfo)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            Dispatcher.InvokeOnMainThread(() =>
            {
                IsBusy = false;
                if (HasSavedScrollOffset())
                {
                    // Uses the same sizing as the first-load branch, then reapplies the cached
                    // offset instead of computing one.
                    ImageWidth = imgInfo.OriginalWidth * 0.5 * _imageSizeScaleFactor;
                    ImageHeight = imgInfo.OriginalHeight * 0.5 * _imageSizeScaleFactor;
                    var (savedScrollX, savedScrollY) = _memCache.GetValue($"ScrollPos_{MapId}", (0.0, 0.0));
                    ScrollToRef?.Invoke(savedScrollX, savedScrollY, false);
                }
                else
                {
                    var originalWidth = imgInfo.OriginalWidth;
                    var originalHeight = imgInfo.OriginalHeight;
                    var maxWidth = originalWidth * 0.5 * _imageSizeScaleFactor;
                    var maxHeight = originalHeight * 0.5 * _imageSizeScaleFactor;
                    ImageWidth = maxWidth;
                    ImageHeight = maxHeight;
                    // These hold a quarter of the displayed size: a 2000 by 1000 image with scale
                    // factor 0.6 is shown at 600 by 300 and first scrolled to 150, 75.
                    var halfImgWidth = ImageWidth * 0.25;
                    var halfImgHeight = ImageHeight * 0.25;

                    var (scrollX, scrollY) = (halfImgWidth, halfImgHeight);
                    // Caching the start offset makes the next load of this map take the restore
                    // branch.
                    _memCache.SetValue($"ScrollPos_{MapId}", (scrollX, scrollY));

                    ScrollToRef?.Invoke(scrollX, scrollY, false);
                }
            });
        }

        private void ImageViewScrolled(ScrollOffset offset)
        {
            // Saved on every scroll event, overwriting the previous offset for this MapId.
            _memCache.SetValue($"ScrollPos_{MapId}", (offset.X, offset.Y));
        }

        private bool HasSavedScrollOffset()
        {
            var (savedScrollX, savedScrollY) = _memCache.GetValue($"ScrollPos_{MapId}", (0.0, 0.0));
            // Any positive coordinate counts as saved; a stored (0, 0), like the default returned
            // for a missing key, means none, so the initial offset is computed again.
            return (savedScrollX > 0.0) || (savedScrollY > 0.0);
        }

        private bool _changeAirportInProgress;

        private void OnAirportChanged()
        {
            IsBusy = false;
            // IsBusy is cleared for every airport change, but only a change started through
            // ChangeAirportCommand pops the page here; changes made elsewhere are caught by the
            // IATA check in OnAppearing.
            if (_changeAirportInProgress)
            {
                _changeAirportInProgress = false;
                Navigation.PopAsync();
            }
        }
    }
}
