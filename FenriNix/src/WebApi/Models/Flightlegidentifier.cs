/*
 * Identifiers for one flight leg: ifplId, callsign, aircraft registration, ssrCode, flight id, a
 * departure date string, and IATA and ICAO codes for both airports. All of them are strings.
 */
namespace FenriNix.WebApi.Models
{
    public class Flightlegidentifier
    {
        public string ifplId { get; set; }
        public string callsign { get; set; }
        public string aircraftRegistration { get; set; }
        public string ssrCode { get; set; }
        public string flightId { get; set; }
        public string flightDepartureDateUtc { get; set; }
        public string departureAirportIata { get; set; }
        public string arrivalAirportIata { get; set; }
        public string departureAirportIcao { get; set; }
        public string arrivalAirportIcao { get; set; }
    }
}
