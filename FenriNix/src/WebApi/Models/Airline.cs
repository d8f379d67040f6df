/*
 * Holds one airline's codes and name, plus optional logo, terminal list, contact, check-in and
 * luggage details. When an instance is serialized, Newtonsoft leaves each of these optional
 * members out of the JSON while it is null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class Airline
    {
        public string AirlineIata
        {
            get; set;
        }

        public string AirlineIcao
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Ignore affects output only: a null Logotype produces no property at all, not a JSON
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public MediaReferenceItem Logotype { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> PresentOnTerminals { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Contact Contact { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public CheckInOptions CheckInOptions { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public LuggageHandler LuggageHandler { get; set; }
    }
}
