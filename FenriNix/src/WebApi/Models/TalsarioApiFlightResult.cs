/*
 * Response to a flights board request: a count, the flight array, a nullable last-update time,
 * origin and destination info, and optional ticks.
 */
using Newtonsoft.Json;
using System;

namespace FenriNix.WebApi.Models
{
    /// <summary>
    /// Represent the result sent from a flights request.
    /// </summary>
    public class TalsarioApiFlightResult
    {
        /// <summary>
        /// numberOfFlights is taken as sent and is not computed from flights, which may itself be
        /// null.
        /// </summary>
        public int numberOfFlights { get; set; }
        public Flight[] flights { get; set; }
        public DateTime? lastUpdated { get; set; }
        public From from { get; set; }
        public To to { get; set; }

        /// <summary>
        /// timeTicks is omitted from output when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long? timeTicks { get; set;}
    }
}
