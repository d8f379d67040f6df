/*
 * Shows the current airport's taxi web page and switches between a loading spinner and the web
 * view. The URL comes from the current airport's MobileSettings through ViewModelLocator.
 * BindTaxiPage keeps the already loaded page when the URL is unchanged; otherwise it sets
 * TaxiWebViewUrl so the view loads the new page. OnAppearing and the "AirportChanged" message both
 * rebind, and the web view's navigated event reveals the page.
 */
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using System;

namespace FenriNix.ViewModels.Taxi
{
    public class TaxiPageViewModel : TalsarioBaseViewModel
    {
        private bool _hasLoadedWebView;
        private IMessagingCenterShim _msgCenter;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        private string _url;

        public TaxiPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IMessagingCenterShim msgCenter, IAnalyticsRecorder analyticsRecorder)
            : base(dispatcher, navigation)
        {

            WebViewNavigatedCommand = new DelegateCommand(WebViewNavigated);
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            _msgCenter = msgCenter;
            // An airport change clears the loaded flag and rebinds, so the new airport's URL is
            // loaded.
            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);
        }

        public DelegateCommand WebViewNavigatedCommand { get; private set; }


        private string _taxiWebViewUrl;

        private bool _webViewVisible = true;

        private bool _loadingSpinnerVisible = true;

        public void OnAirportChanged()
        {
            _hasLoadedWebView = false;
            BindTaxiPage();
        }

        public string TaxiWebViewUrl
        {
            get { return _taxiWebViewUrl; }
            set { SetProperty(ref _taxiWebViewUrl, value); }
        }
        public bool WebViewVisible
        {
            get { return _webViewVisible; }
            set { SetProperty(ref _webViewVisible, value); }
        }


        public bool LoadingSpinnerVisible
        {
            get { return _loadingSpinnerVisible; }
            set { SetProperty(ref _loadingSpinnerVisible, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

        }

        /// <summary>
        /// On a first appearance the web view is hidden and the spinner is shown. They stay that
        /// way until WebViewNavigated reports that loading has finished. Later appearances with the
        /// flag set skip this step.
        /// </summary>
        public override void OnAppearing()
        {
            _analyticsRecorder.ViewItemList("taxi");
            BindTaxiPage();
            if(_hasLoadedWebView)
                return;


            _hasLoadedWebView = true;

            WebViewVisible = false;
            LoadingSpinnerVisible = true;
            IsBusy = true;
        }

        private void BindTaxiPage()
        {
            // The same non-null URL as the last bind means the page is already loaded, so it is
            // shown at once. A null MobileSettings yields a null URL and always takes the else
            // branch.
            if (_url !=null && _url == ViewModelLocator.Instance.CurrentAirportViewModel.MobileSettings?.TaxiPageUrl)
            {
                _hasLoadedWebView = true;

                WebViewVisible = true;
                LoadingSpinnerVisible = false;
                IsBusy = false;
            }
            else
            {
                // Setting TaxiWebViewUrl makes the bound web view navigate. The visibility flags
                // are left for WebViewNavigated to switch.
                _url = ViewModelLocator.Instance.CurrentAirportViewModel.MobileSettings?.TaxiPageUrl;
                TaxiWebViewUrl = _url;

            }
        }



        /// <summary>
        /// Runs when the web view finishes a navigation. It hides the spinner and shows the page.
        /// </summary>
        void WebViewNavigated()
        {
            IsBusy = false;
            LoadingSpinnerVisible = false;
            WebViewVisible = true;
        }
    }
}
