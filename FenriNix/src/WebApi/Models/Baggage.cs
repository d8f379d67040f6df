/*
 * Baggage claim unit and estimated, first and last bag times, all as strings.
 */
namespace FenriNix.WebApi.Models
{
    public class Baggage
    {
        public string estimatedFirstBagUtc { get; set; }
        public string baggageClaimUnit { get; set; }
        public string firstBagUtc { get; set; }
        public string lastBagUtc { get; set; }
    }
}
