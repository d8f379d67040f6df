/*
 * Country name, airport name and city code attached to a flight as its airport.
 */
namespace FenriNix.WebApi.Models
{
    public class AirportInformation
    {
        public string CountryName { get; set; }
        public string AirportName { get; set; }
        public string CityCode { get; set; }
    }
}
