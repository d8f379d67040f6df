/*
 * Wraps Xamarin.Essentials Browser and Launcher so callers can open pages in the system-preferred
 * browser, hand URIs to other apps, or ask whether a URI can be opened.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenriNix.Shims
{
    public class UrlHandlingShim : IUrlHandlingShim
    {
        public Task<bool> OpenBrowserAsync(Uri uri, bool showTitle = false)
        {
            return Browser.OpenAsync(uri, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = showTitle ? BrowserTitleMode.Show : BrowserTitleMode.Hide
            });
        }


        public Task OpenUrlAsync(Uri uri)
        {
            return Launcher.OpenAsync(uri);
        }

        public Task OpenUrlAsync(string uri)
        {
            return Launcher.OpenAsync(uri);
        }

        public Task<bool> CanOpenUrlAsync(string uri)
        {
            return Launcher.CanOpenAsync(uri);
        }
    }
}
