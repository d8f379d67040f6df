/*
 * Image reference with URLs, alt text and size. Width and Height are ints and can never be null,
 * so the null-ignore setting never drops them; an unset size is written as 0.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class MediaReferenceItem
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AltText { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalUrl { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int Width { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int Height { get; set; }
    }
}
