/*
 * Name, phone and email of an airline's luggage handler. Null members are omitted when serialized
 * instead of written as null.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class LuggageHandler
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }
    }
}
