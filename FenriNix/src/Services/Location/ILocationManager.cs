/*
 * Registers callbacks that receive a GeoLocation with a LocationStatus, starts updates with a
 * millisecond timeout, and exposes the last known location, the airport the user is at, the
 * closest airport, and whether to switch airports.
 */
using FenriNix.WebApi.Models;
using Xamarin.Forms;

namespace FenriNix.Services.Location
{
    /// <summary>
    /// The callback gets both the location and whether it was found.
    /// </summary>
    public delegate void LocationNotificationDelegate(GeoLocation location, LocationStatus locationStatus);

    public interface ILocationManager
    {
        void RegisterForUpdates(LocationNotificationDelegate delegateMethod);
        void LogManualAirportSelect();
        bool ShouldSwitchAirport();
        bool StartLocationUpdates(int timeOutInMilliseconds);
        void StopLocationUpdates();
        GeoLocation GetLastKnownLocation();
        Airport IsAtAirport();
        Airport FindClosestAirport();
    }
}
