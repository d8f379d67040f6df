/*
 * Defines the event data for a position update and a platform-neutral location service. The
 * service forwards every call to a device-specific implementation registered at run time and
 * re-raises that implementation's LocationChanged events with itself as the sender.
 */
using System;
namespace FenriNix.Services.Location
{
    public class LocationChangedHandlerArgs : EventArgs
    {
        public double Longitude { private set; get; }
        public double Latitude { private set; get; }
        public LocationStatus LocationStatus { private set; get; }

        public LocationChangedHandlerArgs(double longitude, double latitude, LocationStatus locationStatus)
        {
            Longitude = longitude;
            Latitude = latitude;
            this.LocationStatus = locationStatus;
        }
    }

    public class LocationService : ILocationService
    {
        /// <summary>
        /// The empty delegate keeps the event from ever being null, even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler<LocationChangedHandlerArgs> LocationChanged = delegate { };

        private ILocationService _deviceDependentService;

        public void RegisterDeviceDependentImpl(ILocationService locService)
        {
            // Registration must happen before the start, stop or authorization methods are called,
            // because each of them calls through this field.
            _deviceDependentService = locService ?? throw new ArgumentNullException(nameof(locService));
            _deviceDependentService.LocationChanged += OnDeviceDependentLocationChange;
        }

        public void RequestWhenInUseAuthorization()
        {
            _deviceDependentService.RequestWhenInUseAuthorization();
        }

        public bool StartLocationUpdates(int accuracy, int timeOutInMilliseconds)
        {
            return _deviceDependentService.StartLocationUpdates(accuracy, timeOutInMilliseconds);
        }

        public void StopLocationUpdates()
        {
            _deviceDependentService.StopLocationUpdates();
        }

        private void OnDeviceDependentLocationChange(object sender, LocationChangedHandlerArgs e)
        {
            LocationChanged?.Invoke(this, e);
        }
    }
}
