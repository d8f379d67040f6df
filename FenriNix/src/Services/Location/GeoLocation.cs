/*
 * An immutable position in degrees, stamped with the local time when it is built. It is used for
 * both device fixes and airport positions.
 */
using System;

namespace FenriNix.Services.Location
{
    public class GeoLocation
    {
        public double Longitude { get; }
        public double Latitude { get; }
        public DateTime TriggerTime { get; }

        public GeoLocation(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
            TriggerTime = DateTime.Now;
        }
    }
}
