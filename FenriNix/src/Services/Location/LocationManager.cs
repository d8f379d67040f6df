/*
 * Tracks the device position reported by the location service and maps it to configured airports.
 * OnLocationChanged stores each found fix and forwards it to the single registered delegate.
 * IsAtAirport and FindClosestAirport then scan the configured airport list and measure
 * great-circle distances in kilometres from that stored fix. A manual airport choice recorded by
 * LogManualAirportSelect suppresses automatic switching for 30 minutes through
 * ShouldSwitchAirport.
 */
using System;
using System.Globalization;
using System.Linq;
using FenriNix.Services.Settings;
using FenriNix.ViewModels;
using FenriNix.WebApi.Models;

namespace FenriNix.Services.Location
{
    public class LocationManager : ILocationManager
    {
        private readonly ILocationService _locationService;
        private readonly IConfigurationService _configService;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Only one listener is kept, and RegisterForUpdates replaces any earlier delegate.
        /// </summary>
        private LocationNotificationDelegate notificationDelegate;
        private GeoLocation lastKnownLocation;

        private DateTime? lastManualAirportSelect; // used as flag for automatic position checks


        public LocationManager(ILocationService locationService, IConfigurationService configService, IAppSettings appSettings)
        {
            _locationService = locationService ?? throw new ArgumentNullException(nameof(locationService));
            _configService = configService ?? throw new ArgumentNullException(nameof(configService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            // Subscribing in the constructor means fixes are collected from construction on, for
            // the lifetime of this instance.
            _locationService.LocationChanged += OnLocationChanged;
        }

        public void RegisterForUpdates(LocationNotificationDelegate delegateMethod)
        {
            notificationDelegate = delegateMethod;
        }

        public void LogManualAirportSelect()
        {
            lastManualAirportSelect = DateTime.Now;
        }

        public bool ShouldSwitchAirport()
        {
            if (lastManualAirportSelect.HasValue)
            {
                // Example: a manual selection at 10:00 gives false at 10:20 and true again from
                // 10:30 on, because exactly 30 minutes is not below the limit.
                var diffInMinutes = DateTime.Now.Subtract(lastManualAirportSelect.Value);
                if (diffInMinutes.TotalMinutes < 30) // not switching automatically airport within 30 minutes after a manual selection (cool off period)
                {
                    return false;
                }
            }

            return true;
        }

        public bool StartLocationUpdates(int timeOutInMilliseconds)
        {
            // The accuracy argument is fixed at 100, and only the timeout comes from the caller.
            return _locationService.StartLocationUpdates(100, timeOutInMilliseconds);
        }

        public void StopLocationUpdates()
        {
            _locationService.StopLocationUpdates();
        }

        public GeoLocation GetLastKnownLocation()
        {
            return lastKnownLocation;
        }

        public Airport IsAtAirport()
        {
            // Without a stored fix there is nothing to measure, so no airport is reported.
            if (lastKnownLocation == null)
                return null;

            Airport foundAirport = null;
            double closestDistance = Double.MaxValue;
            double currDistance = 0;
            double distanceToESSB = -1;
            double distanceToESSA = -1;

            foreach (Airport airport in _configService.ConfigurationData.AirportsContainer.Airports)
            {
                // Airport coordinates are stored as strings and parsed with the invariant culture,
                // so a '.' decimal separator is expected. A value that is not a number throws
                // FormatException.
                currDistance = CalcDistance(new GeoLocation(Double.Parse(airport.Longitude, CultureInfo.InvariantCulture), Double.Parse(airport.Latitude, CultureInfo.InvariantCulture)), lastKnownLocation);
                if (currDistance < closestDistance)
                {
                    closestDistance = currDistance;
                    foundAirport = airport;
                    if (airport.ICAO == "ESSA")
                        distanceToESSA = currDistance;
                    else if (airport.ICAO == "ESSB")
                        distanceToESSB = currDistance;
                }
            }


            // if user is at the arrival terminal
            if (closestDistance < 2)
            {
                // Being within 2 km of the nearest airport counts as being at it. Anything farther
                // returns null.
                return foundAirport;
            }

            return null;
        }

        /// <summary>
        /// Find airport nearest the last known geolocation.
        /// Code copied from Android app to preserve the logic/behaviour, even if it is not great.
        /// </summary>
        /// <returns>The closest airport to the current/last known location</returns>
        public Airport FindClosestAirport()
        {
            if (lastKnownLocation == null)
                return null;

            Airport foundAirport = null;
            double closestDistance = Double.MaxValue;
            double currDistance = 0;
            double distanceToESSB = -1;
            double distanceToESSA = -1;

            foreach (Airport airport in _configService.ConfigurationData.AirportsContainer.Airports)
            {
                currDistance = CalcDistance(new GeoLocation(Double.Parse(airport.Longitude, CultureInfo.InvariantCulture), Double.Parse(airport.Latitude, CultureInfo.InvariantCulture)), lastKnownLocation);
                if (currDistance < closestDistance)
                {
                    closestDistance = currDistance;
                    foundAirport = airport;
                    // A Stockholm distance is recorded only when that airport is the closest seen
                    // so far. If a nearer airport came earlier in the list, the value stays -1 and
                    // the Stockholm branch below is skipped.
                    if (airport.ICAO == "ESSA")
                        distanceToESSA = currDistance;
                    else if (airport.ICAO == "ESSB")
                        distanceToESSB = currDistance;
                }
            }

            // if we are located in or close to Stockholm (Arlanda or Bromma), try to be smart about it.
            if(distanceToESSB != -1 && distanceToESSA != -1 && distanceToESSB < 80.0 && distanceToESSA < 80.0)
            {
                // if user is at the arrival terminal, pick that immediately
                if (distanceToESSA < 2)
                {
                    return _configService.ConfigurationData.AirportsContainer.Airports.FirstOrDefault(ap => ap.ICAO == "ESSA");
                }
                // if user is at the arrival terminal, pick that immediately
                if (distanceToESSB < 2)
                {
                    return _configService.ConfigurationData.AirportsContainer.Airports.FirstOrDefault(ap => ap.ICAO == "ESSB");
                }

                // if both airports are "close", use old value
                string lastSthlm = _appSettings.LastStockholmAirport;
                // If the stored setting names an ICAO code that is not in the list, FirstOrDefault
                // yields null.
                if (!string.IsNullOrEmpty(lastSthlm))
                {
                    return _configService.ConfigurationData.AirportsContainer.Airports.FirstOrDefault(ap => ap.ICAO == lastSthlm);
                }

                return _configService.ConfigurationData.AirportsContainer.Airports.FirstOrDefault(ap => ap.ICAO == "ESSA"); // default value if none stored in settings
            }

            // Outside the Stockholm case, the nearest airport counts only when it is within 80 km;
            // otherwise the result is null.
            if (closestDistance < 80)
                return foundAirport;

            return null;
        }

        private void OnLocationChanged(object sender, LocationChangedHandlerArgs e)
        {
            // if disabled by UserSettings, bail out
            if (!ViewModelLocator.Instance.UserSettingsViewModel.SelectAirportfromGPS)
                return;

            // The settings check returns first, so no fix is stored while GPS airport selection is
            // off. For any status other than Found, the previous fix is passed on again with that
            // status, and it is null if no fix has been found yet.
            if(e.LocationStatus == LocationStatus.Found)
                lastKnownLocation = new GeoLocation(e.Longitude, e.Latitude);

            notificationDelegate?.Invoke(lastKnownLocation, e.LocationStatus);
        }

        private double CalcDistance(GeoLocation a, GeoLocation b)
        {
            // Uses the spherical law of cosines. The central angle in degrees is converted to
            // nautical miles (60 per degree), then statute miles (×1.1515), then kilometres
            // (×1.609344). Example: two points one degree of latitude apart on the same meridian
            // give 60 × 1.1515 × 1.609344 ≈ 111.19 km.
            var theta = a.Longitude - b.Longitude;
            var dist = Math.Sin(DegToRad(a.Latitude)) * Math.Sin(DegToRad(b.Latitude)) + Math.Cos(DegToRad(a.Latitude)) * Math.Cos(DegToRad(b.Latitude)) * Math.Cos(DegToRad(theta));
            dist = Math.Acos(dist);
            dist = RadToDeg(dist);
            dist = dist * 60 * 1.1515 * 1.609344;

            return dist;
        }

        private double DegToRad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double RadToDeg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
