using System;

namespace FenriNix.WebApi.Models
{
    /// <summary>
    /// Crowd level data sent from web service.
    /// </summary>
    public class CrowdLevelModel
    {
        /// <summary>
        /// Three letter code that defines the airport's iata code.
        /// </summary>
        public string AirportIata { get; set; }

        /// <summary>
        /// Four letter code that defines a terminal name.
        /// </summary>
        public string TerminalCode { get; set; }

        public string Pir { get; set; }

        /// <summary>
        /// This DateTime is non-nullable, so an absent value reads as DateTime.MinValue.
        /// </summary>
        public DateTime RequestTime { get; set; }

        /// <summary>
        /// Both CrowdLevel and CrowdLevelMax default to 0 when absent. A ratio of the two must
        /// handle a max of 0.
        /// </summary>
        public int CrowdLevel { get; set; }

        public int CrowdLevelMax { get; set; }

        public DateTime LastUpdated { get; set; }
    }
}
