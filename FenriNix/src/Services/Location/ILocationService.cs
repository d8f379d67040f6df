/*
 * Device location: requests when-in-use authorization, starts updates with an accuracy and
 * millisecond timeout, stops them, and raises LocationChanged. Another implementation is passed in
 * through RegisterDeviceDependentImpl.
 */
using System;

namespace FenriNix.Services.Location
{
    using System;

    /// <summary>
    /// Found or NotFound, the status passed to location callbacks.
    /// </summary>
    public enum LocationStatus
    {
        Found,
        NotFound,
    }

    public delegate void LocationUpdatedDelegate(GeoLocation location);

    public interface ILocationService
    {
        void RegisterDeviceDependentImpl(ILocationService locService);
        void RequestWhenInUseAuthorization();
        bool StartLocationUpdates(int accuracy, int timeOutInMilliseconds);
        void StopLocationUpdates();
        event EventHandler<LocationChangedHandlerArgs> LocationChanged;
    }
}
