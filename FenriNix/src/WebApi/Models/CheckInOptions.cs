/*
 * Check-in links, text and flags for an airline. Null members are left out when serialized, except
 * HasAutomatCheckIn.
 */
using Newtonsoft.Json;

namespace FenriNix.WebApi.Models
{
    public class CheckInOptions
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DesktopUrl { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string MobileUrl { get; set; }

        /// <summary>
        /// Include overrides the serializer setting, so a null HasAutomatCheckIn is written as an
        /// explicit JSON null while other unset members disappear.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public bool? HasAutomatCheckIn { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CheckInText { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasArlandaExpressCheckIn { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasDiskCheckIn { get; set; }
    }
}
