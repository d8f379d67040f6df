/*
 * One flight from the flights board. It carries Swedish and English airport names, times, location
 * and status, check-in, baggage, codeshares, legs, remarks and via stops. It also has optional
 * epi-prefixed content objects, which are left out of the output when null. IsDeparture is
 * computed on each read and not stored, so it changes if departureTime is reassigned.
 */
using Newtonsoft.Json;
using FenriNix.WebApi.Models;

namespace FenriNix.WebApi.Models
{
    /// <summary>
    /// Represents a flight from the Talsario API.
    /// </summary>
    public class Flight
    {
        /// <summary>
        /// Gets if the flight is a departure or not.
        /// </summary>
        public bool IsDeparture
        {
            // if no departure time, it's an arrival
            get => departureTime != null;
        }

        public string flightId { get; set; }
        public string arrivalAirportSwedish { get; set; }
        public string arrivalAirportEnglish { get; set; }
        public string departureAirportSwedish { get; set; }
        public string departureAirportEnglish { get; set; }
        /// <summary>
        /// Nested objects have no initializers and stay null when the JSON lacks them, so code
        /// reading gate, check-in or baggage data must check for null first.
        /// </summary>
        public AirlineOperator airlineOperator { get; set; }
        public FlightTime departureTime { get; set; }
        public FlightTime arrivalTime { get; set; }
        public Locationandstatus locationAndStatus { get; set; }
        public Checkin checkIn { get; set; }
        public Baggage baggage { get; set; }
        /// <summary>
        /// Arrays such as codeShareData, the remarks and viaDestinations stay null rather than
        /// empty when absent.
        /// </summary>
        public string[] codeShareData { get; set; }
        public Flightlegidentifier flightLegIdentifier { get; set; }
        public Remark[] remarksEnglish { get; set; }
        public Remark[] remarksSwedish { get; set; }
        public Viadestination[] viaDestinations { get; set; }
        public string diIndicator { get; set; }

        /// <summary>
        /// Ignore applies to serialization, so a flight without these objects gets no epi
        /// properties at all in its output.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Airline epiAirline { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public LinkItemJsonModel epiDestinationPage { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public LocalizedTerminalModel epiTerminal { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public AirportInformation epiAirport { get; set; }
    }
}
