/*
 * Routes incoming URIs to app pages. NavigateTo parses an absolute URI and branches on its scheme.
 * The custom talsario scheme is dispatched by host to tab pages, flight details, the info screen
 * or the important-info modal. http and https links open in the in-app web page, and any other
 * scheme goes to the operating system. For talsario links, the parsed query string is kept in
 * PendingDeeplinkData for pages that read it after navigating, and ClearPendingDeepLinkData resets
 * it. Most branches record a deep-link or push-notification analytics event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Prism.Navigation;
using FenriNix.Shims;
using FenriNix.Services.Navigation;

namespace FenriNix.Services
{
    public sealed class DeepLinkingService : IDeepLinkingService
    {
        private readonly ITalsarioNavigation _navigationService;
        private readonly IAnalyticsRecorder _analyticsRecorder;
        private readonly IUrlHandlingShim _urlHandlerShim;

        public DeepLinkingService(
            ITalsarioNavigation navigationService, 
            IAnalyticsRecorder analyticsRecorder,
            IUrlHandlingShim urlHandlerShim = null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _analyticsRecorder = analyticsRecorder ?? throw new ArgumentNullException(nameof(analyticsRecorder));
            _urlHandlerShim = urlHandlerShim ?? new UrlHandlingShim();
            // Ensures PendingDeeplinkData is never null, even before any link arrives.
            ClearPendingDeepLinkData();
        }

        public IDictionary<string, string> PendingDeeplinkData {get; private set;}

        public async Task NavigateTo(string uri)
        {   
            // Strings that are not absolute URIs are ignored without navigating or recording
            // anything.
            if(Uri.TryCreate(uri, UriKind.Absolute, out var parsedUri)) {
                switch(parsedUri.Scheme)
                {
                    case "talsario":
                        await HandleTalsarioNavigation(parsedUri);
                        break;
                    case "http":
                    case "https":
                        var navParams = new NavigationParameters();
                        navParams.Add("url", uri);
                        _analyticsRecorder.RecordDeepLink(uri.ToString(CultureInfo.InvariantCulture));
                        // The page receives the original string under the key url.
                        await _navigationService.PushAsync(KnownPage.ViewWebContent, navParams, true);
                        break;
                    default:
                        _analyticsRecorder.RecordDeepLink(uri.ToString(CultureInfo.InvariantCulture));
                        await _urlHandlerShim.OpenUrlAsync(parsedUri);
                        break;
                }
            }
        }

        public void ClearPendingDeepLinkData()
        {
            // Clearing first also empties the old dictionary for any caller still holding a
            // reference, and then a fresh instance is assigned.
            PendingDeeplinkData?.Clear();
            PendingDeeplinkData = new Dictionary<string, string>();
        }

        private async Task HandleTalsarioNavigation(Uri uri)
        {
            var queryData = ParseQueryString(uri.Query);
            // Set for every talsario host, including unknown ones, before the switch runs.
            PendingDeeplinkData = queryData;

            switch(uri.Host)
            {
                case "start":
                    await _navigationService.GoToAsync(KnownPage.Start, false);
                    break;
                case "importantinfo":
                    await _navigationService.GoToAsync(KnownPage.Start, false);
                    _analyticsRecorder.RecordPushNotificationDeepLink(uri.ToString());

                    // The path must parse as a boolean true, which bool.TryParse accepts in any
                    // letter case, for the modal to open. An empty path or any other text only
                    // lands on Start.
                    var urgentInfo = uri.LocalPath.Trim(new [] { '/', ' '});
                    if(string.IsNullOrEmpty(urgentInfo))
                        break;

                    if(bool.TryParse(urgentInfo, out var urgent) && urgent)
                    {
                        // The raw query, including its leading question mark, is handed to Prism
                        // to parse into the modal's parameters.
                        await _navigationService.PushModalAsync(KnownPage.ImportantInfo, new NavigationParameters(uri.Query), true);
                    }                   
                    
                    break;
                case "flight":
                    await _navigationService.GoToAsync(KnownPage.Start, false);
                    //PopToRoot works only after last navigation action is complete, so have to wait until navigation is complete
                    await _navigationService.PopToRoot();
                    
                    var flightInfo = uri.LocalPath.Trim(new [] { '/', ' '});
                    // Expects the path as airport_type_flightId_day separated by underscores, with
                    // the day in yyyyMMdd form. Empty segments are removed, so doubled underscores
                    // do not shift the positions.
                    var flightParts = flightInfo.Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // With fewer than four parts, the user is left on the root Start page and no
                    // analytics event is recorded.
                    if(flightParts.Length < 4)
                        return;

                    // Recorded before the day is checked, so a link with a bad day is still
                    // counted but does not navigate further.
                    _analyticsRecorder.RecordPushNotificationDeepLink(uri.ToString());
                    if (!DateTime.TryParseExact(flightParts[3], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var flightDay))
                        return;
                    var flightDate = flightDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

                    var queryParams = new NavigationParameters();
                    // Only A, in any case, means arrival; for example, a type segment of D or X
                    // gives Departure.
                    var flightsType = flightParts[1].ToUpper(CultureInfo.InvariantCulture) == "A" ? FlightsType.Arrival : FlightsType.Departure;
                    queryParams.Add("flightType", flightsType.ToString());
                    queryParams.Add("flightId", flightParts[2]);
                    queryParams.Add("date", flightDate);
                    queryParams.Add("fetch", "True");
                    queryParams.Add("airport", flightParts[0]);
                    queryParams.Add("notification", "True");
                    await _navigationService.PushAsync(KnownPage.FlightDetails, queryParams, true);
                    break;
                case "flights":
                    _analyticsRecorder.RecordDeepLink(uri.ToString());
                    await _navigationService.GoToAsync(KnownPage.Flights, false);
                    break;
                case "parking":
                    _analyticsRecorder.RecordDeepLink(uri.ToString());
                    await _navigationService.GoToAsync(KnownPage.Parking, false);
                    break;
                case "infoscreen":
                    // Keys missing from the query add null values to the parameters.
                    queryData.TryGetValue("iata", out var iata);
                    queryData.TryGetValue("id", out var id);
                    queryData.TryGetValue("lang", out var lang);
                    {
                        var navParams = new NavigationParameters();
                        navParams.Add("iata", iata);
                        navParams.Add("id", id);
                        navParams.Add("lang", lang);
                        _analyticsRecorder.RecordDeepLink(uri.ToString());

                        // InformationScreen should be displayed in non tab container so that terminal map doesn't overlap
                        await _navigationService.PushAsync(KnownPage.InfoScreen, navParams, true);
                    }
                    break;
                case "map":
                    _analyticsRecorder.RecordDeepLink(uri.ToString());
                    await _navigationService.GoToAsync(KnownPage.Maps, false);
                    break;
                case "more":
                    _analyticsRecorder.RecordDeepLink(uri.ToString());
                    await _navigationService.GoToAsync(KnownPage.More, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Splits on ampersands and then equals signs without URL-decoding. A pair is kept only if
        /// it has exactly one equals sign, and a repeated key keeps its last value. For example,
        /// "?a=1&amp;b&amp;c=2=3&amp;a=4" gives only a=4.
        /// </summary>
        private static IDictionary<string, string> ParseQueryString(string query)
        {
            var result = new Dictionary<string, string>();
            if(string.IsNullOrWhiteSpace(query))
                return result;
            
            if(query.StartsWith("?", StringComparison.Ordinal))
                query = query.Substring(1);

            var parts = query.Split(new [] {'&'}, StringSplitOptions.RemoveEmptyEntries);
            foreach(var part in parts)
            {
                var keyValue = part.Split(new [] { '=' });
                if(keyValue.Length == 2)
                {
                    result[keyValue[0]] = keyValue[1];
                }
            }

            return result;
        }
    }
}
