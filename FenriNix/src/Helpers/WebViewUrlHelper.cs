using System;

namespace FenriNix.Helpers
{
    public static class WebViewUrlHelper
    {
        // Web pages shown inside the app are asked for without their site chrome (appcontext=1)
        public static string FormatUrl(string url)
        {
            // Blank, non-http(s) and already tagged URLs come back unchanged, so calling this
            // twice never appends twice.
            if (string.IsNullOrWhiteSpace(url) || !url.StartsWith(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || url.Contains("appcontext=", StringComparison.OrdinalIgnoreCase))
                return url;

            // A URL that already has a query gets "&appcontext=1". Otherwise "?appcontext=1"
            // starts the query.
            return url + (url.Contains("?") ? "&" : "?") + "appcontext=1";
        }
    }
}
