/*
 * Codes and name of the airline operating a flight, in lowercase JSON-style names.
 */
namespace FenriNix.WebApi.Models
{
    public class AirlineOperator
    {
        public string iata { get; set; }
        public string icao { get; set; }
        public string name { get; set; }
    }
}
