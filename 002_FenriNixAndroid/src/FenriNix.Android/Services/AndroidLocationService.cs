using System;
using Android.Content;
using Android.Locations;
using LocationManager = Android.Locations.LocationManager;
using FenriNix.Services.Location;

namespace FenriNix.Droid.Services
{
    // Location from the device's GPS: the last known fix, or "not found" when no fix arrives within the timeout.
    public class AndroidLocationService : ILocationService
    {
        readonly Context _context;
        readonly AndroidDevicePermissionsService _permissions;
        int _session;
        bool _running;

        public event EventHandler<LocationChangedHandlerArgs> LocationChanged;

        public AndroidLocationService(Context context, AndroidDevicePermissionsService permissions)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _permissions = permissions ?? throw new ArgumentNullException(nameof(permissions));
        }

        public void RegisterDeviceDependentImpl(ILocationService locService)
        {
            throw new NotSupportedException("This is the device dependent implementation.");
        }

        public void RequestWhenInUseAuthorization()
        {
            _permissions.RequestLocationTrackingAccess(null);
        }

        public bool StartLocationUpdates(int accuracy, int timeOutInMilliseconds)
        {
            if (!_permissions.HasLocationTrackingAccess())
                return false;

            var locationManager = _context.GetSystemService(Context.LocationService) as LocationManager;
            if (locationManager == null)
                return false;

            var session = ++_session;
            _running = true;

            var location = locationManager.IsProviderEnabled(LocationManager.GpsProvider)
                ? locationManager.GetLastKnownLocation(LocationManager.GpsProvider)
                : null;

            if (location != null)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    Report(session, new LocationChangedHandlerArgs(location.Longitude, location.Latitude, LocationStatus.Found)));
            }
            else
            {
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(0, timeOutInMilliseconds)), () =>
                {
                    Report(session, new LocationChangedHandlerArgs(0, 0, LocationStatus.NotFound));
                    return false;
                });
            }

            return true;
        }

        public void StopLocationUpdates()
        {
            _running = false;
        }

        void Report(int session, LocationChangedHandlerArgs args)
        {
            if (!_running || session != _session)
                return;
            LocationChanged?.Invoke(this, args);
        }
    }
}
