/*
 * Shows a parking booking site in a WebView. Each time the page appears, it uses the current
 * airport's configured booking URL, or a pending deep link's "webUrl" when that link is http or
 * https on the same host. The pending deep link is cleared once it has been read, whether it was
 * used or not. The WebView stays hidden and the page busy until the view reports that it navigated
 * or finished loading. With no usable URL, an error alert is shown instead.
 */
using System.Collections.Generic;
using System.Web;
using Prism.Commands;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Services.Popup;
using Xamarin.Forms;
using Strings = FenriNix.Globalization.Strings;

namespace FenriNix.ViewModels.Parking
{
    public class ParkingPageViewModel : TalsarioBaseViewModel
    {
        public ParkingPageViewModel(
            IUIDispatcher dispatcher,
            ITalsarioNavigation navigation,
            IConfigurationService configService,
            IPopupService popupService,
            IDeepLinkingService deepLinkingService
        )
            : base(dispatcher, navigation)
        {
            _configService = configService ?? throw new System.ArgumentNullException(nameof(configService));
            _popupService = popupService ?? throw new System.ArgumentNullException(nameof(popupService));
            _deepLinkingService = deepLinkingService ?? throw new System.ArgumentNullException(nameof(deepLinkingService));

            WebViewNavigatedCommand = new DelegateCommand(WebViewNavigated);

            WebViewNavigatingCommand = new DelegateCommand<WebViewSource>(WebViewNavigating);
            WebViewFinishedLoadingCommand = new DelegateCommand(WebViewFinishedLoading);
        }

        public DelegateCommand WebViewNavigatedCommand { get; }

        public DelegateCommand<WebViewSource> WebViewNavigatingCommand { get; }

        public DelegateCommand WebViewFinishedLoadingCommand { get; }

        public string ParkingWebViewUrl
        {
            get => _parkingWebViewUrl;
            set => SetProperty(ref _parkingWebViewUrl, value);
        }

        public bool WebViewVisible
        {
            get => _webViewVisible;
            set => SetProperty(ref _webViewVisible, value);
        }

        public override void OnAppearing()
        {
            IsBusy = true;

            var pendingDeeplink = TryGetDeepLinkUrl();

            // MobileSettings may be null, in which case url is null and only an accepted deep link
            // can supply one.
            var url = ViewModelLocator.Instance.CurrentAirportViewModel.MobileSettings?.ParkingBookingUrl;

            if (!string.IsNullOrWhiteSpace(pendingDeeplink))
            {
                if (IsParkingBookingSiteUrl(pendingDeeplink, url))
                    url = pendingDeeplink;
                _deepLinkingService.ClearPendingDeepLinkData();
            }

            if (!string.IsNullOrWhiteSpace(url))
            {
                // The load flag is reset only when the URL changes, which forces the new page to
                // load as if for the first time.
                if (url != ParkingWebViewUrl)
                {
                    ParkingWebViewUrl = url;
                    _hasLoadedWebView = false;
                }
            }
            else
            {
                // No URL at all: the view is hidden, the busy state ends, the user is alerted, and
                // the next appearance starts over.
                _hasLoadedWebView = false;
                IsBusy = false;
                WebViewVisible = false;
                _popupService.DisplayAlert(
                    Strings.Error,
                    Strings.AnErrorHasOccurredPleaseTryAgain,
                    Strings.Ok
                );
                return;
            }

            // WebView takes too long to get visible so it's not loaded until the page appears.
            // HasLoadedWebView ensures it loads only the first time it appears
            if (_hasLoadedWebView)
            {
                IsBusy = false;
                return;
            }

            // First load for this URL: the view is hidden and stays busy until WebViewNavigated or
            // WebViewFinishedLoading runs.
            _hasLoadedWebView = true;
            WebViewVisible = false;
            IsBusy = true;
        }

        private string TryGetDeepLinkUrl()
        {
            IDictionary<string, string> deepLinkDic = _deepLinkingService.PendingDeeplinkData;

            // Returns null when there is no pending data or it has no "webUrl" entry.
            if (deepLinkDic == null || !deepLinkDic.ContainsKey("webUrl"))
                return null;

            // The entry is URL-encoded, so, for example, "%2F" becomes "/" before the URL is
            // compared.
            return HttpUtility.UrlDecode(deepLinkDic["webUrl"]);
        }

        private static bool IsParkingBookingSiteUrl(string candidate, string bookingUrl)
        {
            // Both strings must parse as absolute URIs, otherwise the candidate is rejected.
            if (!System.Uri.TryCreate(candidate, System.UriKind.Absolute, out var candidateUri)
                || !System.Uri.TryCreate(bookingUrl, System.UriKind.Absolute, out var bookingUri))
                return false;

            // Only the candidate's scheme is checked, and the host comparison ignores case; port
            // and path are not compared.
            return (candidateUri.Scheme == System.Uri.UriSchemeHttps || candidateUri.Scheme == System.Uri.UriSchemeHttp)
                && string.Equals(candidateUri.Host, bookingUri.Host, System.StringComparison.OrdinalIgnoreCase);
        }

        private void WebViewNavigated()
        {
            // Either WebView event ends the busy state and shows the view.
            IsBusy = false;
            WebViewVisible = true;
        }

        private void WebViewFinishedLoading()
        {
            IsBusy = false;
            WebViewVisible = true;
        }

        private void WebViewNavigating(WebViewSource source)
        {
        }

        private bool _hasLoadedWebView;

        /// <summary>
        /// Starts non-null, so the first configured URL differs from it and resets
        /// _hasLoadedWebView.
        /// </summary>
        private string _parkingWebViewUrl = "https://hej";

        bool _webViewVisible = false;

        private readonly IConfigurationService _configService;
        private readonly IPopupService _popupService;
        private readonly IDeepLinkingService _deepLinkingService;
    }
}
