using System;
using System.Xml.Serialization;

namespace FenriNix.WebApi.Models
{
    /// <summary>
    /// These are public fields rather than properties, named in lower case. The dates and times
    /// stay as strings and are not parsed here.
    /// </summary>
    public class SlotAdvice
    {
        public string message;
        public string startTime;
        public string endTime;
        public string flightDetailsUrl;
        public string flightId;
        public string scheduledDepartureDate;
    }

    public class SlotAdviceFlight
    {
        public string FlightId { get; set; }
        public DateTime DepartureTime { get; set; }
        public string ArrivalAirport { get; set; }
        public string DepartureAirport { get; set; }
        public string Terminal { get; set; }
        public bool IsFlightCanceled { get; set; }
    }
}
