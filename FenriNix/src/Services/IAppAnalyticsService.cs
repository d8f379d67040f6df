/*
 * Sends analytics events by id with no parameters, one named string parameter, or a dictionary of
 * them; another implementation, named native, is passed in through RegisterDeviceDependentImpl.
 */
using System.Collections.Generic;

namespace FenriNix.Services
{
    public interface IAppAnalyticsService
    {
        void RegisterDeviceDependentImpl(IAppAnalyticsService native);
        void SendEvent(string eventId);
        void SendEvent(string eventId, string paramName, string value);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
