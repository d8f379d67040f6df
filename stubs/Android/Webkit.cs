// Stand-in for Mono.Android: Android.Webkit. Loading a page is recorded on the screen ([web] url) after the client saw the request; nothing is fetched. Not the real SDK.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        IDictionary<string, string> RequestHeaders { get; }
        bool IsForMainFrame { get; }
    }

    public class WebResourceResponse { }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
    }

    public class WebChromeClient
    {
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg) => false;
    }

    public class WebView : Android.Views.ViewGroup
    {
        WebViewClient _client = new WebViewClient();
        WebChromeClient _chrome = new WebChromeClient();

        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }

        public class HitTestResult
        {
            internal HitTestResult(string extra) { Extra = extra; }
            public string Extra { get; }
        }

        /// <summary>
        /// Extra is always null here; Android's WebView reports the type and extra data of the
        /// element last touched.
        /// </summary>
        public HitTestResult GetHitTestResult() => new HitTestResult(null);

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) => _chrome = client ?? new WebChromeClient();

        public void LoadUrl(string url) => LoadUrl(url, new Dictionary<string, string>());

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Url = url;
            var headers = new Dictionary<string, string>(additionalHttpHeaders ?? new Dictionary<string, string>());
            Xamarin.Forms.UiLoop.Post(() =>
            {
                if (Url != url) return; // another load replaced this one
                var request = new Request(Android.Net.Uri.Parse(url), headers);
                // The returned response is ignored and the page is only logged; on Android a
                // non-null response is used in place of loading the resource.
                _client.ShouldInterceptRequest(this, request);
                Xamarin.Forms.TextScreen.Log("[web] " + url + (headers.ContainsKey("TalsarioClient") ? " (TalsarioClient header)" : ""));
                _client.OnPageFinished(this, url);
            });
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var url = baseUrl ?? "about:blank";
            Url = url;
            Xamarin.Forms.UiLoop.Post(() =>
            {
                if (Url != url) return;
                _client.OnPageFinished(this, url);
            });
        }

        sealed class Request : IWebResourceRequest
        {
            public Request(Android.Net.Uri url, IDictionary<string, string> headers) { Url = url; RequestHeaders = headers; }
            public Android.Net.Uri Url { get; }
            public IDictionary<string, string> RequestHeaders { get; }
            public bool IsForMainFrame => true;
        }
    }
}
