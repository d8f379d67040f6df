/*
 * Navigates to deep-link URIs and holds pending link data as key-value pairs until
 * ClearPendingDeepLinkData is called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenriNix.Services
{
    public interface IDeepLinkingService
    {
        IDictionary<string, string> PendingDeeplinkData { get; }
        Task NavigateTo(string uri);
        void ClearPendingDeepLinkData();
    }
}
