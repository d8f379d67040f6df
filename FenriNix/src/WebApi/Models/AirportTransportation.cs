/*
 * One transport provider shown for an airport, with logo, dark-mode logo and color. Each JSON name
 * is pinned to exactly the property name, whatever naming the serializer is otherwise set to use.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class AirportTransportation
    {
        [JsonProperty(PropertyName ="Id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName ="Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "LogoUrl")]
        public string LogoUrl { get; set; }

        [JsonProperty(PropertyName = "LogoDarkUrl")]
        public string LogoDarkUrl { get; set; }

        [JsonProperty(PropertyName = "Color")]
        public string Color { get; set; }

        /// <summary>
        /// This is a nested enum numbered Bus 0, Train 1, Unknown 2.
        /// </summary>
        public enum TransportationType
        {
            Bus,
            Train,
            Unknown
        }
    }
}
