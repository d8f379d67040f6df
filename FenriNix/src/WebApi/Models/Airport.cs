/*
 * Describes one airport: codes, several names, coordinates as text, contact and social handles,
 * transportation providers and offered service kinds. ServiceTypeConverter reads service-type
 * JSON. Transportation and Service start as empty lists, so they are non-null even when the JSON
 * omits them; Commute has no initializer and stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FenriNix.WebApi.Models
{
    public class Airport
    {
        /// <summary>
        /// Values are numbered 0 to 6 in declaration order, so a numeric JSON value maps by
        /// position; Unknown is what the converter below returns for non-array input.
        /// </summary>
        public enum AirportServiceType
        {
            MultiShop,
            MultiFood,
            SingleShop,
            SingleFood,
            Service,
            Map,
            Unknown
        }

        public string ICAO { get; set; }
        public string IATA { get; set; }

        public string SOAPName { get; set; }
        public string City { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        public List<AirportTransportation> Transportation { get; set; } = new List<AirportTransportation>();

        public string LongName { get; set; }
        /// <summary>
        /// Longitude and Latitude are kept as strings, so callers parse them before doing any math.
        /// </summary>
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string TwitterName { get; set; }
        public string InstagramName { get; set; }
        public string VimeoUrl { get; set; }
        public string FacebookID { get; set; }

        public List<AirportServiceType> Service { get; set; } = new List<AirportServiceType>();
        public List<string> Commute { get; set; }
        public bool ShowTimeOnFlightSearch { get; set; }
        public string SafirName { get; set; }
        public string SearchString { get; set; }
        public bool HasQueueTimes { get; set; }
    }

    public class ServiceTypeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }

        /// <summary>
        /// The whole token is loaded first so its kind can be tested. An array such as
        /// ["MultiShop","Map"] becomes a List of AirportServiceType, deserialized with the same
        /// serializer. A string, number or null token returns the boxed enum value Unknown.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            {
                return token.ToObject<List<Airport.AirportServiceType>>(serializer);
            }
            else
                return Airport.AirportServiceType.Unknown;
        }

        /// <summary>
        /// This matches only the single enum type, not a List of it, yet ReadJson can hand back a
        /// List when the token is an array.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Airport.AirportServiceType);
        }
    }

}
