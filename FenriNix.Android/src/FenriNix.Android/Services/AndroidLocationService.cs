/*
 * Answers a location request with a found position or, after the timeout, NotFound.
 * StartLocationUpdates checks permission, picks a provider and reports the last known fix on the
 * main thread, or else listens for a new fix while a one-shot timer sets the deadline. Report
 * drops any result whose session is no longer the latest or that arrives after
 * StopLocationUpdates. The permissions service is the one MainActivity feeds with permission
 * answers.
 */
using System;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using AndroidX.Core.Content;
using LocationManager = Android.Locations.LocationManager;
using FenriNix.Services.Location;

namespace FenriNix.Droid.Services
{
    // Location from the device's GPS (the network with approximate location only): the last known fix, else a new one
    // asked for, or "not found" when no fix arrives within the timeout.
    public class AndroidLocationService : ILocationService
    {
        readonly Context _context;
        readonly AndroidDevicePermissionsService _permissions;
        /// <summary>
        /// _session counts starts so that late results of an earlier start can be recognised;
        /// _running is cleared by StopLocationUpdates.
        /// </summary>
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

        /// <summary>
        /// Returns false when location permission or the LocationManager is missing; true means a
        /// result will be reported later, not that a position was found.
        /// </summary>
        public bool StartLocationUpdates(int accuracy, int timeOutInMilliseconds)
        {
            if (!_permissions.HasLocationTrackingAccess())
                return false;

            var locationManager = _context.GetSystemService(Context.LocationService) as LocationManager;
            if (locationManager == null)
                return false;

            // Example: a start takes session 1 and a second start before the first timeout takes
            // session 2; when the first timer fires, Report(1, …) is ignored because _session is
            // now 2.
            var session = ++_session;
            _running = true;

            // reading the GPS needs fine location; coarse location alone reads the network's position
            var provider = ContextCompat.CheckSelfPermission(_context, Manifest.Permission.AccessFineLocation) == Permission.Granted
                ? LocationManager.GpsProvider
                : LocationManager.NetworkProvider;

            // With the provider switched off there is no last known fix and no update request, so
            // only the timeout reports, with NotFound.
            var location = locationManager.IsProviderEnabled(provider)
                ? locationManager.GetLastKnownLocation(provider)
                : null;

            if (location != null)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    Report(session, new LocationChangedHandlerArgs(location.Longitude, location.Latitude, LocationStatus.Found)));
            }
            else
            {
                var listener = new FixListener(fix => Report(session, new LocationChangedHandlerArgs(fix.Longitude, fix.Latitude, LocationStatus.Found)));
                if (locationManager.IsProviderEnabled(provider))
                    locationManager.RequestLocationUpdates(provider, 0, 0, listener);

                // Negative timeouts become 0. The timer returns false, so it fires once: it stops
                // listening and reports NotFound with 0,0 coordinates unless the listener already
                // had a fix.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(0, timeOutInMilliseconds)), () =>
                {
                    locationManager.RemoveUpdates(listener);
                    if (!listener.HasFix)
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

        // The first fix that the provider sends after it was asked.
        sealed class FixListener : Java.Lang.Object, ILocationListener
        {
            /// <summary>
            /// The Java.Lang.Object base lets Android hold and call this listener as a Java object.
            /// </summary>
            readonly Action<Location> _onFix;

            public FixListener(Action<Location> onFix)
            {
                _onFix = onFix;
            }

            public bool HasFix { get; private set; }

            public void OnLocationChanged(Location location)
            {
                // Only the first non-null location counts; HasFix also tells the timeout that a
                // result was sent.
                if (HasFix || location == null)
                    return;
                HasFix = true;
                _onFix(location);
            }
        }
    }
}
