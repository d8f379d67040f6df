/*
 * Builds the tiles and contact actions of the More page for the current airport, and routes taps
 * to pages, to the mail, phone and Messenger apps, or to web pages. OnAppearing rebuilds the tiles
 * only when the airport's ICAO code differs from the one they were last built for. The tiles are
 * exposed both as two collections and as six fixed slots, U1 to U3 and L1 to L3. The view passes a
 * tile's index as a string, which the selection handlers parse and look up. Any failure along the
 * way is reported to the crash handler instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.ViewModels.Airports;
using FenriNix.WebApi.Models;
using Xamarin.Forms;
using Airport = FenriNix.WebApi.Models.Airport;

namespace FenriNix.ViewModels.More
{
    public class MorePageViewModel : TalsarioBaseViewModel
    {
        private readonly IAnalyticsRecorder _analyticsRecorder;
        private readonly IUrlHandlingShim _urlHandlingShim;

        public MorePageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IAnalyticsRecorder analyticsRecorder, IUrlHandlingShim urlHandlingShim = null)
            : base(dispatcher, navigation)
        {
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));

            UpperItems = new ObservableCollection<MorePageItemViewModel>();
            LowerItems = new ObservableCollection<MorePageItemViewModel>();
            ContactCommand = new DelegateCommand<string>(OpenContact);
            UpperMoreSelectedCommand = new DelegateCommand<string>(OpenUpperSelected);
            LowerMoreSelectedCommand = new DelegateCommand<string>(OpenLowerSelected);

            // urlHandlingShim is optional; without one a new UrlHandlingShim is created.
            _urlHandlingShim = urlHandlingShim ?? new UrlHandlingShim();
        }

        public override void OnAppearing()
        {
            // Recorded on every appearance, even when the tiles are not rebuilt.
            _analyticsRecorder.ViewItemList("more");

            var currentAirport = ViewModelLocator.Instance.CurrentAirportViewModel;
            // AirportIcao starts null, so the first appearance builds the tiles for any airport
            // with a non-null ICAO code.
            if (currentAirport.ICAO != AirportIcao)
            {
                AirportIcao = currentAirport.ICAO;

                // Populated collections are replaced by new instances rather than cleared; the
                // property-changed calls at the end make bindings pick them up.
                if (UpperItems.Count > 0)
                {
                    UpperItems = new ObservableCollection<MorePageItemViewModel>();
                    LowerItems = new ObservableCollection<MorePageItemViewModel>();
                }

                PopulateContacts(currentAirport);

                // With MultiFood the tile opens SalesPoints, with only SingleFood it opens
                // SalesPointDetails; MultiFood wins when both are set, and the shop tile below
                // follows the same rule.
                if (currentAirport.HasAirportService(Airport.AirportServiceType.MultiFood))
                    UpperItems.Add(new MorePageItemViewModel { Text = Strings.FoodAndBeverages, ImageName = "more_food", TargetPage = KnownPage.SalesPoints, TargetPageSource = SalesPointType.Restaurant.ToString() });
                else if (currentAirport.HasAirportService(Airport.AirportServiceType.SingleFood))
                    UpperItems.Add(new MorePageItemViewModel { Text = Strings.FoodAndBeverages, ImageName = "more_food", TargetPage = KnownPage.SalesPointDetails, TargetPageSource = SalesPointType.Restaurant.ToString() });

                if (currentAirport.HasAirportService(Airport.AirportServiceType.MultiShop))
                    UpperItems.Add(new MorePageItemViewModel { Text = Strings.Shopping, ImageName = "more_shop", TargetPage = KnownPage.SalesPoints, TargetPageSource = SalesPointType.Shop.ToString() });
                else if (currentAirport.HasAirportService(Airport.AirportServiceType.SingleShop))
                    UpperItems.Add(new MorePageItemViewModel { Text = Strings.Shopping, ImageName = "more_shop", TargetPage = KnownPage.SalesPointDetails, TargetPageSource = SalesPointType.Shop.ToString() });

                // The Service tile is always added, so UpperItems holds one to three entries,
                // which U1 to U3 cover exactly.
                UpperItems.Add(new MorePageItemViewModel { Text = Strings.Service, ImageName = "more_service", TargetPage = KnownPage.SalesPoints, TargetPageSource = SalesPointType.Service.ToString() });

                // Taxi is always present and has no TargetPageSource, so OpenSelected pushes it
                // without parameters; train and bus are optional, which keeps LowerItems at one to
                // three entries.
                LowerItems.Add(new MorePageItemViewModel { Text = Strings.Taxi, ImageName = "more_taxi", TargetPage = KnownPage.Taxi });
                if (currentAirport.Transportations != null && currentAirport.Transportations.HasTransportation(AirportTransportation.TransportationType.Train))
                    LowerItems.Add(new MorePageItemViewModel { Text = Strings.Train, ImageName = "more_train", TargetPage = KnownPage.Transportation, TargetPageSource = "Train" });
                if (currentAirport.Transportations != null && currentAirport.Transportations.HasTransportation(AirportTransportation.TransportationType.Bus))
                    LowerItems.Add(new MorePageItemViewModel { Text = Strings.Bus, ImageName = "more_bus", TargetPage = KnownPage.Transportation, TargetPageSource = "Bus" });

                // UpperItems, LowerItems and the slot properties raise no change notification of
                // their own, so all eight are announced here after a rebuild.
                RaisePropertyChanged(nameof(UpperItems));
                RaisePropertyChanged(nameof(LowerItems));
                RaisePropertyChanged(nameof(U1));
                RaisePropertyChanged(nameof(U2));
                RaisePropertyChanged(nameof(U3));
                RaisePropertyChanged(nameof(L1));
                RaisePropertyChanged(nameof(L2));
                RaisePropertyChanged(nameof(L3));
            }
        }

        public string AirportIcao { get; set; }

        public DelegateCommand<string> ContactCommand { get; }
        public DelegateCommand<string> UpperMoreSelectedCommand { get; }
        public DelegateCommand<string> LowerMoreSelectedCommand { get; }

        public ObservableCollection<MorePageItemViewModel> UpperItems { get; set; }
        public ObservableCollection<MorePageItemViewModel> LowerItems { get; set; }

        /// <summary>
        /// Shared blank placeholder returned by a slot whose index has no item, so the bindings
        /// never see null.
        /// </summary>
        private MorePageItemViewModel _emptyPageItem = new MorePageItemViewModel { ImageName = "", Text = "" };
        public MorePageItemViewModel U1 => UpperItems.Count > 0 ? UpperItems[0] : _emptyPageItem;
        public MorePageItemViewModel U2 => UpperItems.Count > 1 ? UpperItems[1] : _emptyPageItem;
        public MorePageItemViewModel U3 => UpperItems.Count > 2 ? UpperItems[2] : _emptyPageItem;

        public MorePageItemViewModel L1 => LowerItems.Count > 0 ? LowerItems[0] : _emptyPageItem;
        public MorePageItemViewModel L2 => LowerItems.Count > 1 ? LowerItems[1] : _emptyPageItem;
        public MorePageItemViewModel L3 => LowerItems.Count > 2 ? LowerItems[2] : _emptyPageItem;

        private string _phoneNumberString;
        public string PhoneNumberString
        {
            get => _phoneNumberString;
            set => SetProperty(ref _phoneNumberString, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private void OpenUpperSelected(string selectedItem)
        {
            try
            {
                // selectedItem is the tile index as text, for example "1" selects the second upper
                // item; a non-numeric or out-of-range value throws and lands in the catch.
                var item = UpperItems[int.Parse(selectedItem)];
                OpenSelected(item);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MorePageViewModel::OpenUpperSelected()", ex);
            }
        }

        private void OpenLowerSelected(string selectedItem)
        {
            try
            {
                var item = LowerItems[int.Parse(selectedItem)];
                OpenSelected(item);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MorePageViewModel::OpenLowerSelected()", ex);
            }
        }

        private void OpenSelected(MorePageItemViewModel item)
        {
            if (item == null)
                return;
            // Every tile tap is logged under its display text before navigating.
            _analyticsRecorder.RecordTapOrClick(item.Text);

            // A blank TargetPageSource means no parameters; otherwise it goes under the
            // "targetSource" key, for example "Restaurant" for the food tile.
            if (string.IsNullOrWhiteSpace(item.TargetPageSource))
                Navigation.PushAsync(item.TargetPage);
            else
            {
                var navParams = new Prism.Navigation.NavigationParameters
                {
                    { "targetSource", item.TargetPageSource }
                };
                Navigation.PushAsync(item.TargetPage, navParams);
            }
        }

        private void PopulateContacts(CurrentAirportViewModel currentAirport)
        {
            // The null-conditional reads leave both contact fields null when no airport is given.
            PhoneNumberString = currentAirport?.PhoneNumber;
            Email = currentAirport?.Email;
        }

        /// <summary>
        /// async void handler: exceptions from the awaited actions are caught here and reported
        /// with the contact type, and unknown types do nothing.
        /// </summary>
        private async void OpenContact(string contactType)
        {
            try
            {
                switch (contactType)
                {
                    case "Messenger":
                        await OpenMessenger();
                        break;
                    case "Mail":
                        await OpenMail();
                        break;
                    case "Call":
                        await MakePhoneCall();
                        break;
                    case "Disclaimer":
                        await OpenDisclaimer();
                        break;
                    case "Settings":
                        OpenSettings();
                        break;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("MorePageViewModel::OpenContact(). Type = " + contactType, ex);
            }
        }
  
        private async Task OpenMessenger()
        {
            _analyticsRecorder.RecordTapOrClick("Messenger");
            // Opens the Messenger app by its URL scheme when the device can handle it, otherwise a
            // web link; both use the current airport's FacebookId.
            if (await _urlHandlingShim.CanOpenUrlAsync("fb-messenger:"))
            {
                 await _urlHandlingShim.OpenUrlAsync("fb-messenger://" + ViewModelLocator.Instance.CurrentAirportViewModel.FacebookId);
            }
            else
            {
                await _urlHandlingShim.OpenUrlAsync("https://m.me/" + ViewModelLocator.Instance.CurrentAirportViewModel.FacebookId);
            }
        }

        /// <summary>
        /// Unlike the other contact actions, settings are opened without an analytics event.
        /// </summary>
        private void OpenSettings()
        {
            Navigation.PushAsync(KnownPage.UserSettings);
        }


        private async Task OpenDisclaimer()
        {
            _analyticsRecorder.RecordTapOrClick("Disclaimer");
            // The Swedish terms page is used only when the app language is "sv"; every other
            // language gets the English page.
            if (Strings.Language == "sv")
                await _urlHandlingShim.OpenUrlAsync("https://www.airport-operator.example/om-operatoren/anvandarvillkor/anvandarvillkor-for-appen?appcontext=1");
            else
                await _urlHandlingShim.OpenUrlAsync("https://www.airport-operator.example/about-operator/terms-and-conditions/terms-and-conditions-for-mobile-application?appcontext=1");
        }
        
        private async Task OpenMail()
        {
            _analyticsRecorder.RecordTapOrClick("Mail");
                // Reads the address from the current airport at tap time rather than from the
                // Email property set when the tiles were built.
                await _urlHandlingShim.OpenUrlAsync("mailto:" + ViewModelLocator.Instance.CurrentAirportViewModel.Email);
        }

        private async Task MakePhoneCall()
        {
            _analyticsRecorder.RecordTapOrClick("PhoneCall");
            // When the device cannot open "Tel:" links, the tap only records analytics and nothing
            // is dialled.
            if (await _urlHandlingShim.CanOpenUrlAsync("Tel:"))
                await _urlHandlingShim.OpenUrlAsync("Tel:" + ViewModelLocator.Instance.CurrentAirportViewModel.PhoneNumber);
        }
    }
}
