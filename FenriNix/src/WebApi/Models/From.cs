/*
 * Origin of a flight result: departure airport codes, Swedish and English names, and the departure
 * date as text.
 */
namespace FenriNix.WebApi.Models
{
    public class From
    {
        public string departureAirportIata { get; set; }
        public string departureAirportIcao { get; set; }
        public string departureAirportSwedish { get; set; }
        public string departureAirportEnglish { get; set; }
        public string flightDepartureDate { get; set; }
    }
}
