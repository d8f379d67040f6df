/*
 * Customises the Android web view behind Xamarin.Forms: each time a new element is attached, the
 * renderer installs a page client and a chrome client on the native control. The page client runs
 * the element's loaded command after every page finishes and tracks a payment flag. For requests
 * to certain hosts, it adds a client header and reloads main-frame navigations so that the header
 * is sent. The chrome client sends new-window requests to the system browser instead of opening a
 * window inside the view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using FenriNix.Controls;
using FenriNix.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;

namespace FenriNix.Droid
{
    public class AppWebViewRenderer : WebViewRenderer
    {
        public AppWebViewRenderer(Context context) : base(context)
        {
        }

        private void FinishedLoading()
        {
            System.Diagnostics.Debug.WriteLine("FinishedLoading");
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // There is nothing to set up when the element is being detached.
            if (e.NewElement == null)
                return;

            // This is an exact type check, so only an AppWebView hands over its loaded command.
            // Any other web view gets a client with no command.
            if (e.NewElement.GetType() == typeof(AppWebView))
            {
                Control.SetWebViewClient(new MyWebViewClient(((AppWebView)e.NewElement).LoadedCommand));
            }
            else
            {
                Control.SetWebViewClient(new MyWebViewClient(null));
            }

            Control.SetWebChromeClient(new MyChromeWebViewClient());
        }
    }

    public class MyChromeWebViewClient : WebChromeClient
    {
        public override bool OnCreateWindow(Android.Webkit.WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg)
        {
            try
            {
                // The link comes from the hit test of the tapped element. It is formatted and
                // opened outside the app, and returning false tells the web view that no window
                // was created.
                Browser.OpenAsync(WebViewUrlHelper.FormatUrl(view.GetHitTestResult()?.Extra), BrowserLaunchMode.SystemPreferred);
                return false;
            }
            catch (Exception)
            {
            }

            // If opening the browser fails, the error is ignored, and no window is created either
            // way.
            return false;
        }
    }

    public class MyWebViewClient : WebViewClient
    {
        /// <summary>
        /// Null when the element is not an AppWebView; the null-conditional call in OnPageFinished
        /// then skips it.
        /// </summary>
        Prism.Commands.DelegateCommand _loadedCommand;

        /// <summary>
        /// Set when a booking request is seen. Cleared when a page finishes on a URL outside the
        /// payment flow. While it is set, matching requests get neither the added header nor the
        /// reload.
        /// </summary>
        public bool PaymentActive { get; set; }

        public MyWebViewClient(Prism.Commands.DelegateCommand loadedCommand)
        {
            _loadedCommand = loadedCommand;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            _loadedCommand?.Execute();

            // The payment state stays on only while the finished URL contains one of these payment
            // or confirmation markers. Any other page ends it.
            if (!url.Contains("bekraftelse", StringComparison.OrdinalIgnoreCase) &&
               !url.Contains("confirmation", StringComparison.OrdinalIgnoreCase) &&
               !url.Contains("cardinalcommerce", StringComparison.OrdinalIgnoreCase) &&
               !url.Contains("https://webbank.advam.com", StringComparison.OrdinalIgnoreCase))
            {
                PaymentActive = false;
            }

            base.OnPageFinished(view, url);
        }

        public override WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            if (request.Url?.ToString() == "about:blank")
            {
                base.ShouldInterceptRequest(view, request);
            }

            if (request.Url.Host != null && (request.Url.Host.Contains("talsario.se") || request.Url.Host.Contains("talsario.com")))
            {
                if (!PaymentActive)
                {

                    if (request.Url.Path.Contains("/services/bookparking/BookParking", StringComparison.OrdinalIgnoreCase))
                    {
                        PaymentActive = true;
                    }

                    // Because the reload below carries this header, the reloaded request is not
                    // reloaded again.
                    if (!request.RequestHeaders.ContainsKey("TalsarioClient"))
                    {
                        request.RequestHeaders.Add("TalsarioClient", "TalsarioApp");

                        if (request.IsForMainFrame)
                        {
                            // This callback runs off the UI thread, but LoadUrl must run on it, so
                            // the reload is posted to the main thread.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                            {
                                var url = WebViewUrlHelper.FormatUrl(request.Url.ToString());
                                // Comparing with the current URL avoids reloading the page that is
                                // already shown.
                                if (url != view.Url)
                                {
                                    view.LoadUrl(url, request.RequestHeaders);
                                }
                            });
                        }
                    }
                }
            }

            // Returning the base response lets the web view load the request normally.
            return base.ShouldInterceptRequest(view, request);
        }
    }
}
