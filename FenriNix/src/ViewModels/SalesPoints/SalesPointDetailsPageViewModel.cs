/*
 * View model for a single sales point's details page. On navigation it either looks up a sales
 * point by id and type, or loads one by type alone, and then raises the ShowMap change by hand
 * once SalesPointItem is set. A command animates LargeMapScale to grow or shrink a large map. An
 * "AirportChanged" message sets a flag, and OnAppearing then pops the page; navigating to the page
 * or leaving it clears that flag.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using Xamarin.Forms;
using Strings = FenriNix.Globalization.Strings;
using FenriNix.WebApi.Models;
using FenriNix.Extensions;

namespace FenriNix.ViewModels.SalesPoints
{
    public class SalesPointDetailsPageViewModel : TalsarioBaseViewModel
    {
        /// <summary>
        /// Optional: when no shim is passed, nothing subscribes, so AirportWasChanged can only stay
        /// false.
        /// </summary>
        private Shims.IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        /// <summary>
        /// Set by the AirportChanged message and read by OnAppearing; reset in OnNavigatedTo and
        /// OnDisappearing, so only a change made while the page is away from view causes a pop.
        /// </summary>
        private bool AirportWasChanged { get; set; }

        public DelegateCommand<string> ShowLargeMapCommand { get; }
        public DelegateCommand SmallWebViewNavigatedCommand { get; }

        /// <summary>
        /// Stays -1 until a SalesPointId parameter parses as an int; a failed parse keeps whatever
        /// value was there before.
        /// </summary>
        int _id = -1;
        /// <summary>
        /// Id and type joined with a dash using invariant digits, e.g. id 12 with type Unknown
        /// gives "12-Unknown".
        /// </summary>
        public string Test => string.Format("{0}-{1}", _id.ToString(CultureInfo.InvariantCulture), _type);

        private SalesPointType _type;
        private readonly ISalesPointsService _salesPointsService;
        private SalesPointItemViewModel _salesPointItem;
        public SalesPointItemViewModel SalesPointItem
        {
            get => _salesPointItem;
            set => SetProperty(ref _salesPointItem, value);
        }

        /// <summary>
        /// Computed and never raised by its own setter, so GetSalesPoint and LoadSingleSalesPoint
        /// raise it after replacing SalesPointItem.
        /// </summary>
        public bool ShowMap => !string.IsNullOrWhiteSpace(SalesPointItem?.MapIndoorsUrl);

        private bool _largeMapVisible = false;
        public bool LargeMapVisible
        {
            get => _largeMapVisible;
            set => SetProperty(ref _largeMapVisible, value);
        }

        /// <summary>
        /// Runs from 0 (hidden) to 1 (full size) and is stepped by ShowLargeMap.
        /// </summary>
        private double _largeMapScale;
        public double LargeMapScale
        {
            get => _largeMapScale;
            set => SetProperty(ref _largeMapScale, value);
        }

        private bool _smallLoadingSpinnerVisible = false;
        public bool SmallLoadingSpinnerVisible
        {
            get => _smallLoadingSpinnerVisible;
            set => SetProperty(ref _smallLoadingSpinnerVisible, value);
        }

        private bool _largeLoadingSpinnerVisible = false;
        public bool LargeLoadingSpinnerVisible
        {
            get => _largeLoadingSpinnerVisible;
            set => SetProperty(ref _largeLoadingSpinnerVisible, value);
        }

        public SalesPointDetailsPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, ISalesPointsService salespointsservice, IAnalyticsRecorder analyticsRecorder, Shims.IMessagingCenterShim msgCenter = null) : base(dispatcher, navigation)
        {
            _msgCenter = msgCenter;
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            // The lambda starts the async animation without awaiting it, so the command returns
            // while the steps continue on later delays.
            ShowLargeMapCommand = new DelegateCommand<string>((showMap) => ShowLargeMap(showMap));
            SmallWebViewNavigatedCommand = new DelegateCommand(SmallWebViewLoaded);
            _salesPointsService = salespointsservice;
            _msgCenter?.Subscribe("AirportChanged", OnAirportChanged);
        }

        private void OnAirportChanged()
        {
            //If the airport is changed while we are on this page, mark that fact and go back to the SalesPoints list
            AirportWasChanged = true;
        }

        /// <summary>
        /// Animates in whichever direction the current visibility implies, in steps of 0.1 every 25
        /// ms. The final visibility comes only from the argument: any non-blank string leaves the
        /// map visible and a blank or null one hides it.
        /// </summary>
        private async Task ShowLargeMap(string show)
        {
            bool showLargeMap = !string.IsNullOrWhiteSpace(show);
            if (LargeMapVisible)
            {
                //Fade out
                for (double i = 0.0; i <= 1.0; i += 0.1)
                {
                    await Task.Delay(25);
                    LargeMapScale = 1.0 - i;
                }
                LargeMapVisible = false;
            }
            else
            {
                //Scale up fade in
                LargeMapScale = 0.0;
                LargeMapVisible = true;
                for (double i = 0.0; i <= 1.0; i += 0.1)
                {
                    await Task.Delay(25);
                    LargeMapScale = i;
                }
            }
            //Set visible states for final position
            LargeMapVisible = showLargeMap;
        }

        /// <summary>
        /// Two parameter routes: SalesPointId (with SalesPointType) for a known item, or
        /// targetSource for a type-only load. If neither key is present, no item is loaded.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            SmallLoadingSpinnerVisible = true;
            AirportWasChanged = false;
            if (parameters.ContainsKey("SalesPointId"))
            {
                if (int.TryParse(parameters["SalesPointId"].ToString(), out int id))
                    _id = id;
                // Recorded before the type is parsed and even when the id did not parse, in which
                // case -1 or an earlier id is sent.
                _analyticsRecorder.ViewItem("salespointdetails", _id.ToString(CultureInfo.InvariantCulture), "", "", "", "");
                try
                {
                    // A missing or empty type, or a name that is not in the enum, makes Enum.Parse
                    // throw, and the catch turns that into Unknown.
                    string type = parameters["SalesPointType"]?.ToString() ?? "";
                    _type = (SalesPointType)Enum.Parse(typeof(SalesPointType), type);
                }
                catch
                {
                    _type = SalesPointType.Unknown;
                }
                GetSalesPoint();
            }
            else if (parameters.ContainsKey("targetSource"))
            {
                if (Enum.TryParse(parameters["targetSource"].ToString(), out SalesPointType type))
                {
                    _type = type;
                    // Not awaited: the spinner is hidden below before this load finishes.
                    LoadSingleSalesPoint();
                }
                else
                {
                    // Reached when targetSource does not parse as a SalesPointType name or number.
                    throw new Exception("Unknown SalesPointType passes to SalesPointsDetails");
                }
            }
            SmallLoadingSpinnerVisible = false;
        }

        public override void OnAppearing()
        {
            // Returns to the previous page when the airport changed while this page was not shown.
            if (AirportWasChanged)
                Navigation.PopAsync(true);
        }

        public override void OnDisappearing()
        {
            AirportWasChanged = false;
        }

        /// <summary>
        /// Synchronous lookup by the type and id parsed in OnNavigatedTo.
        /// </summary>
        private void GetSalesPoint()
        {
            SalesPointItem = _salesPointsService.GetSalesPoint(_type, _id);
            RaisePropertyChanged(nameof(ShowMap));
        }

        /// <summary>
        /// Here no id comes from navigation, so analytics uses the loaded item's Id. A null result
        /// skips analytics but still refreshes ShowMap.
        /// </summary>
        private async Task LoadSingleSalesPoint()
        {
            SalesPointItem = await _salesPointsService.LoadSingleSalesPoints(_type, true);
            if (SalesPointItem != null)
                _analyticsRecorder.ViewItem("salespointdetails", SalesPointItem.Id.ToString(CultureInfo.InvariantCulture), "", "", "", "");
            RaisePropertyChanged(nameof(ShowMap));
        }

        /// <summary>
        /// Bound through SmallWebViewNavigatedCommand, so the small spinner hides once the small
        /// web view reports navigation.
        /// </summary>
        private void SmallWebViewLoaded()
        {
            SmallLoadingSpinnerVisible = false;
        }
    }
}
