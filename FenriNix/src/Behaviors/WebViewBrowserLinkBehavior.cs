/*
 * Attaches to a Xamarin.Forms WebView and handles its Navigating event, subscribing when the
 * behavior is attached and unsubscribing when it is detached, so the handler stays tied to the
 * view only while attached.
 */
using Prism.Behaviors;
using Xamarin.Forms;

namespace FenriNix.Behaviors
{
    public class WebViewBrowserLinkBehavior : BehaviorBase<WebView>
    {
        protected override void OnAttachedTo(WebView webView)
        {
            base.OnAttachedTo(webView);
            webView.Navigating += WebViewOnNavigating;
        }

        protected override void OnDetachingFrom(WebView webView)
        {
            base.OnDetachingFrom(webView);
            webView.Navigating -= WebViewOnNavigating;
        }

        void WebViewOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            var webView = (WebView)sender;
        }
    }
}
