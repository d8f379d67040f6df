/*
 * One intermediate stop's IATA code and its Swedish and English names.
 */
namespace FenriNix.WebApi.Models
{
    public class Viadestination
    {
        public string airportIATA { get; set; }
        public string airportSwedish { get; set; }
        public string airportEnglish { get; set; }
    }
}
