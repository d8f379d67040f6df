/*
 * Opens URIs in a browser, reporting success, or through the system, and checks whether a URL
 * string can be opened.
 */
using System;
using System.Threading.Tasks;

namespace FenriNix.Shims
{
    public interface IUrlHandlingShim
    {
        Task<bool> OpenBrowserAsync(Uri uri, bool showTitle = false);
        Task OpenUrlAsync(Uri uri);
        Task OpenUrlAsync(string uri);
        Task<bool> CanOpenUrlAsync(string uri);
    }
}
