/*
 * Phone, email, website and link text for an airline. Each member is dropped from serialized
 * output when null rather than written as null.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class Contact
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Website { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string WebsiteLinkText { get; set; }
    }
}
