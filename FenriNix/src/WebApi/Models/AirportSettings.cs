/*
 * Per-airport mobile settings, keyed by ICAO code. LoadAirportMobileSettings returns a list of
 * these. Each entry groups parking and terminal flags, booking, taxi and map URLs, feature toggles
 * and slot advice texts.
 */
namespace FenriNix.WebApi.Models
{
    /// <summary>
    /// A airports settings suck as available navigation buttons, mobile features etc.
    /// </summary>
    public class AirportSettings
    {
        public string Icao { get; set; }
        public bool HasParking { get; set; }
        public bool HasTerminal { get; set; }
        public string ParkingBookingUrl { get; set; }
        public string TaxiPageUrl { get; set; }
        public string MapIndoorsUrl { get; set; }
        /// <summary>
        /// The nested settings objects have no initializer, so they stay null when the JSON omits
        /// them and need a check before use.
        /// </summary>
        public MobileFeatures MobileFeatures { get; set; }
        public SlotAdviceSettings SlotAdviceSettings { get; set; }
    }

    public class MobileFeatures
    {
        public bool ParkingBookingEnabled { get; set; }
        public bool QueuetimeEnabled { get; set; }
        public bool CrowdLevelsEnabled { get; set; }
        public bool UserFeedbackEnabled { get; set; }
    }


    public class SlotAdviceSettings
    {
        public bool SlotAdviceEnabled { get; set; }
        /// <summary>
        /// MaxDaysInFuture is a plain int, so it reads as 0 when absent.
        /// </summary>
        public int MaxDaysInFuture { get; set; }
        public string Disclaimer { get; set; }
        public string ResultTextExactTime { get; set; }
        public string ResultTextTimespan { get; set; }
    }
}
