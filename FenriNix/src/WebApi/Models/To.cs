/*
 * Destination of a flight result: arrival airport codes, Swedish and English names, and the
 * arrival date as text.
 */
namespace FenriNix.WebApi.Models
{
    public class To
    {
        public string arrivalAirportIata { get; set; }
        public string arrivalAirportIcao { get; set; }
        public string arrivalAirportSwedish { get; set; }
        public string arrivalAirportEnglish { get; set; }
        public string flightArrivalDate { get; set; }
    }
}
